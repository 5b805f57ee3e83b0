/*
 * Defines the YouTube Music request settings, their localized defaults, and the entry point that
 * shows the settings dialog. Show runs through WpfBootstrap.Run, so the dialog always gets an STA
 * thread. A splash window stays up while the initial model loads off the UI thread. The settings
 * view then opens with that model and the save, connect and reset handlers. Those handlers return
 * SettingsOperationResult, which carries success, a non-null message and, when built with Ok, a
 * model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MelvaVio.YTMusic {
    /// <summary>
    /// Plain record with public fields; nothing here assigns them, so each stays null until a
    /// caller does.
    /// </summary>
    public sealed class MusicSearchItem {
        public string Key;
        public string Title;
        public string Artist;
        public string Album;
        public string Artwork;
        public string BrowseId;
    }

    public sealed class YTMusicSettingsModel {
        public string PearApiAddress { get; set; }
        public bool AcceptSongRequests { get; set; }
        public bool AllowDuplicateSongs { get; set; }
        public bool UseFairRequesterOrder { get; set; }
        public int MaximumActiveRequestsPerUser { get; set; }
        public int QueuePreviewCount { get; set; }
        public bool AnnounceSongs { get; set; }
        public int DurationLimitSeconds { get; set; }
        public int SkipVotes { get; set; }
        /// <summary>
        /// Delegate properties come from the host and are copied by reference in Clone, so a clone
        /// invokes the same callbacks as the original.
        /// </summary>
        public Func<string, Dictionary<string, string>> SearchSongs { get; set; }
        public int PerStreamLimit { get; set; }
        public string BlockedArtists { get; set; }
        public Func<string, Dictionary<string, string>> SearchArtists { get; set; }
        public string BlockedVideos { get; set; }
        public string Language { get; set; }
        public string ResponseRequestAdded { get; set; }
        public string ResponseRequestsClosed { get; set; }
        public string ResponseDuplicate { get; set; }
        public string ResponseNoResult { get; set; }
        public string ResponseQueueEmpty { get; set; }
        public bool IsConnected { get; set; }
        public string ConnectionStatus { get; set; }
        public Action<YTMusicSettingsModel> RefreshBlocks { get; set; }
        public Action<MusicSearchItem[]> CompleteSongCatalog { get; set; }
        public Action<string> PlayCatalogSong { get; set; }
        public Func<string, bool, MusicSearchItem[]> SearchCatalog { get; set; }
        public Action<bool, bool, string, string> ChangeBlock { get; set; }
        /// <summary>
        /// These are fields initialized to empty dictionaries, so a new instance never has them
        /// null. Messages maps names such as "Vote" or "Limit" to texts with %name% placeholders.
        /// </summary>
        public Dictionary<string, MusicSearchItem> SongDetails = new Dictionary<string, MusicSearchItem>();
        public Dictionary<string, string> SongNames = new Dictionary<string, string>();
        public Dictionary<string, string> Messages = new Dictionary<string, string>();

        /// <summary>
        /// MemberwiseClone copies every member, then the three dictionaries are rebuilt so adding
        /// or removing entries on the clone leaves the original untouched. The MusicSearchItem
        /// objects in SongDetails are still shared, so editing an item's fields shows in both.
        /// </summary>
        public YTMusicSettingsModel Clone() {
            var clone = (YTMusicSettingsModel)MemberwiseClone();
            clone.SongDetails = new Dictionary<string, MusicSearchItem>(SongDetails);
            clone.SongNames = new Dictionary<string, string>(SongNames);
            clone.Messages = new Dictionary<string, string>(Messages);
            return clone;
        }

        /// <summary>
        /// The parameterless form yields the English defaults.
        /// </summary>
        public static YTMusicSettingsModel Defaults() {
            return Defaults("en");
        }

        /// <summary>
        /// Only "es" in any case selects Spanish, and only lowercase "pt" selects Portuguese;
        /// anything else, including null, gives English. Portuguese starts from the English values
        /// and overwrites them, so Defaults("PT") stays English while Defaults("pt") has Language
        /// "pt".
        /// </summary>
        public static YTMusicSettingsModel Defaults(string language) {
            var spanish = string.Equals(language, "es", StringComparison.OrdinalIgnoreCase);
            // Properties not set here keep their type defaults. AnnounceSongs is false;
            // DurationLimitSeconds, SkipVotes and PerStreamLimit are 0; BlockedArtists,
            // BlockedVideos and the delegates are null.
            var settings = new YTMusicSettingsModel {
                PearApiAddress = "http://127.0.0.1:26538",
                AcceptSongRequests = true,
                AllowDuplicateSongs = false,
                UseFairRequesterOrder = true,
                MaximumActiveRequestsPerUser = 5,
                QueuePreviewCount = 5,
                Language = spanish ? "es" : "en",
                ResponseRequestAdded = spanish ? "Agregada a la cola de YouTube Music: %song% (posición #%position%)." :
                    "Added to the YouTube Music request queue: %song% (position #%position%).",
                ResponseRequestsClosed = spanish ? "Las solicitudes de YouTube Music están cerradas." :
                    "YouTube Music requests are currently closed.",
                ResponseDuplicate = spanish ? "Esa canción ya está en la cola o reproduciéndose." :
                    "That song is already queued or currently playing.",
                ResponseNoResult = spanish ? "No se encontró un resultado reproducible para: %query%" :
                    "No playable YouTube Music result was found for: %query%",
                ResponseQueueEmpty = spanish ? "La cola de solicitudes de YouTube Music está vacía." :
                    "The YouTube Music request queue is empty.",
                ConnectionStatus = spanish ? "No se ha comprobado la conexión." : "Connection has not been checked."
            };
            // Announcement is "-" in every language, since the Portuguese block below does not
            // override it.
            settings.Messages["Announcement"] = "-";
            settings.Messages["RequestedAnnouncement"] = spanish ? "Ahora suena %song%, solicitada por %requester%." :
                "Now playing %song%, requested by %requester%.";
            settings.Messages["Playing"] = spanish ? "Reproducción reanudada." : "Playback resumed.";
            settings.Messages["Paused"] = spanish ? "Reproducción en pausa." : "Playback paused.";
            settings.Messages["Next"] = spanish ? "Se solicitó la siguiente canción." : "Next song requested.";
            settings.Messages["AlreadyVoted"] = spanish ? "Ya votaste para saltar esta canción." :
                "You already voted to skip this song.";
            settings.Messages["ArtistBlocked"] = spanish ? "Las canciones de %artist% están bloqueadas." :
                "Songs by %artist% are blocked.";
            settings.Messages["StreamLimit"] = spanish ? "Se alcanzó el límite de %limit% solicitudes en este directo." :
                "This stream reached its limit of %limit% requests.";
            settings.Messages["Limit"] = spanish ? "%user%, ya tienes %limit% solicitudes en la cola. Espera a que suene una antes de pedir otra." :
                "%user%, you already have %limit% requests in the queue. Wait for one to play before requesting another.";
            settings.Messages["NowPlaying"] = spanish ? "Ahora suena: %song%" : "Now playing: %song%";
            settings.Messages["Blocked"] = spanish ? "Esta canción está bloqueada: %song%" : "This song is blocked: %song%";
            settings.Messages["TooLong"] = spanish ? "%song% supera el límite de %limit% segundos." : "%song% exceeds the limit of %limit% seconds.";
            settings.Messages["UnknownDuration"] = spanish ? "No se pudo comprobar la duración de %song%." :
                "Cannot verify the duration of %song%.";
            settings.Messages["RequestsOpened"] = spanish ? "Ya puedes pedir canciones" : "Song requests are open";
            settings.Messages["RequestsDisabled"] = spanish ? "Las solicitudes de canciones están cerradas" :
                "Song requests are closed";
            settings.Messages["Usage"] = spanish ? "Escribe !sr seguido de una canción o enlace de YouTube." :
                "Use !sr followed by a song or YouTube link.";
            settings.Messages["SongLink"] = spanish ? "Canción actual: %link%" : "Current song: %link%";
            settings.Messages["NoPlayback"] = spanish ? "No hay ninguna canción en reproducción." : "No song is playing.";
            settings.Messages["Queue"] = spanish ? "Solicitudes: %queue%" : "Requests: %queue%";
            settings.Messages["Count"] = spanish ? "Canciones en cola: %count%" : "Songs in the queue: %count%";
            settings.Messages["Permission"] = spanish ? "Solo el streamer o un moderador puede controlar la reproducción." :
                "Only the broadcaster or a moderator can control playback.";
            settings.Messages["Error"] = spanish ? "Error de YouTube Music: %error%" : "YouTube Music error: %error%";
            settings.Messages["Vote"] = spanish ? "Votos para saltar: %votes%/%limit%." : "Skip votes: %votes%/%limit%.";
            settings.Messages["Skipped"] = spanish ? "Votación completada. Se pidió saltar %song%." :
                "Vote passed. Skip requested for %song%.";
            settings.Messages["VotingOff"] = spanish ? "La votación está desactivada." : "Skip voting is off.";
            // Overrides every response and message set above except Announcement; the numeric and
            // boolean defaults are shared by all languages.
            if (language == "pt") {
                settings.Language = "pt";
                settings.ResponseRequestAdded = "Adicionada à fila: %song% (posição %position%).";
                settings.ResponseRequestsClosed = "Os pedidos do YouTube Music estão fechados.";
                settings.ResponseDuplicate = "Essa música já está na fila ou tocando.";
                settings.ResponseNoResult = "Nenhum resultado para %query%.";
                settings.ResponseQueueEmpty = "A fila de pedidos está vazia.";
                settings.ConnectionStatus = "A conexão ainda não foi verificada.";
                settings.Messages["RequestedAnnouncement"] = "Tocando agora: %song%, pedida por %requester%.";
                settings.Messages["Playing"] = "Reprodução retomada.";
                settings.Messages["Paused"] = "Reprodução pausada.";
                settings.Messages["Next"] = "Próxima música solicitada.";
                settings.Messages["AlreadyVoted"] = "Você já votou para pular esta música.";
                settings.Messages["ArtistBlocked"] = "As músicas de %artist% estão bloqueadas.";
                settings.Messages["StreamLimit"] = "Limite de %limit% pedidos nesta transmissão atingido.";
                settings.Messages["Limit"] = "%user%, você já tem %limit% pedidos na fila. Aguarde uma música tocar antes de pedir outra.";
                settings.Messages["NowPlaying"] = "Tocando agora: %song%";
                settings.Messages["Blocked"] = "Esta música está bloqueada: %song%";
                settings.Messages["TooLong"] = "%song% excede o limite de %limit% segundos.";
                settings.Messages["UnknownDuration"] = "Não foi possível verificar a duração de %song%.";
                settings.Messages["RequestsOpened"] = "Os pedidos de músicas estão abertos.";
                settings.Messages["RequestsDisabled"] = "Os pedidos de músicas estão fechados.";
                settings.Messages["Usage"] = "Use !sr seguido de uma música ou link do YouTube.";
                settings.Messages["SongLink"] = "Música atual: %link%";
                settings.Messages["NoPlayback"] = "Nenhuma música está tocando.";
                settings.Messages["Queue"] = "Pedidos: %queue%";
                settings.Messages["Count"] = "Músicas na fila: %count%";
                settings.Messages["Permission"] = "Somente o streamer ou um moderador pode controlar a reprodução.";
                settings.Messages["Error"] = "Erro do YouTube Music: %error%";
                settings.Messages["Vote"] = "Votos para pular: %votes%/%limit%.";
                settings.Messages["Skipped"] = "Votação concluída. Solicitado pular %song%.";
                settings.Messages["VotingOff"] = "A votação está desativada.";
            }
            return settings;
        }
    }

    /// <summary>
    /// Outcome returned by the settings handlers. The constructor is private, so instances come
    /// only from Ok and Fail, and the setters are private too.
    /// </summary>
    public sealed class SettingsOperationResult {
        public bool Success { get; private set; }
        public string Message { get; private set; }
        public YTMusicSettingsModel Settings { get; private set; }

        SettingsOperationResult(bool ok, string message, YTMusicSettingsModel settings) {
            Success = ok;
            // A null message becomes an empty string, so Message can be shown without a null
            // check.
            Message = message ?? string.Empty;
            Settings = settings;
        }

        public static SettingsOperationResult Ok(string message, YTMusicSettingsModel settings) {
            return new SettingsOperationResult(true, message, settings);
        }

        public static SettingsOperationResult Fail(string message) {
            // A failure never carries settings, so Settings is null.
            return new SettingsOperationResult(false, message, null);
        }
    }

    public static class YTMusicSettingsWindow {
        public static void Show(YTMusicSettingsModel initial,
            Func<YTMusicSettingsModel, SettingsOperationResult> saveHandler,
            Func<YTMusicSettingsModel, SettingsOperationResult> connectHandler,
            Func<SettingsOperationResult> resetConnectionHandler) {
            // The fixed model is wrapped in a lambda so both overloads share one loading path; a
            // null model is rejected here, before any thread starts.
            if (initial == null) throw new ArgumentNullException("initial");
            Show(() => initial, saveHandler, connectHandler, resetConnectionHandler);
        }

        public static void Show(Func<YTMusicSettingsModel> loadInitial,
            Func<YTMusicSettingsModel, SettingsOperationResult> saveHandler,
            Func<YTMusicSettingsModel, SettingsOperationResult> connectHandler,
            Func<SettingsOperationResult> resetConnectionHandler) {
            // All four delegates are required and checked before any thread or window is created.
            if (loadInitial == null || saveHandler == null || connectHandler == null || resetConnectionHandler == null)
                throw new ArgumentNullException("Settings arguments cannot be null.");

            WpfBootstrap.Run(() => {
                // The splash is shown modally. Its ContentRendered handler does the loading and
                // hands the outcome back through the captured view and loadError locals.
                var splash = new InitializingWindow(false);
                YTMusicSettingsView view = null;
                Exception loadError = null;
                // Waiting for ContentRendered lets the splash appear before loading starts.
                // Task.Run moves loadInitial to the thread pool, and the await resumes on the
                // dialog thread through the WPF synchronization context, so the view is built on
                // the UI thread.
                splash.ContentRendered += async delegate {
                    try {
                        var settings = await Task.Run(loadInitial);
                        // If the splash was closed during loading, no view is created and the
                        // loaded model is dropped.
                        if (splash.IsVisible)
                            view = new YTMusicSettingsView(settings, saveHandler, connectHandler, resetConnectionHandler);
                    } catch (Exception error) {
                        // The error is stored instead of rethrown; thrown from this async void
                        // handler, it would go to the dispatcher and never reach the code after
                        // ShowDialog.
                        loadError = error;
                    }
                    // Setting DialogResult closes the modal splash and makes ShowDialog return
                    // true on both success and failure. It is skipped when the window is already
                    // closed.
                    if (splash.IsVisible)
                        splash.DialogResult = true;
                };
                // A splash closed any other way does not return true, and the call ends quietly
                // without opening the view.
                if (splash.ShowDialog() == true) {
                    // A load failure surfaces as InvalidOperationException with the original as
                    // InnerException. When the caller is not STA, WpfBootstrap wraps it once more.
                    if (loadError != null)
                        throw new InvalidOperationException("Could not load settings.", loadError);
                    // view is always set here when loadError is null. DialogResult is set only
                    // while the splash is visible, the same condition under which the view was
                    // built.
                    view.ShowDialog();
                }
            });
        }
    }
}

namespace MelvaVio {
    /// <summary>
    /// Runs a UI action on an STA thread, which WPF windows require, and blocks the caller until it
    /// finishes.
    /// </summary>
    internal static class WpfBootstrap {
        public static void Run(Action action) {
            // An STA caller runs the action inline, so its exceptions propagate unwrapped and no
            // thread or dispatcher is created.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) {
                action();
                return;
            }
            Exception failure = null;
            var thread = new Thread(() => {
                // Reading CurrentDispatcher creates this thread's dispatcher up front, so the
                // finally can shut it down even if the action never used it.
                var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                try {
                    action();
                }
                catch (Exception error) {
                    // An exception cannot cross to the caller's thread directly, so it is stored
                    // and rethrown after Join.
                    failure = error;
                }
                finally {
                    // Shutting the dispatcher down ends this thread's WPF message handling once
                    // the action returns; the check skips it if shutdown has already begun.
                    if (!dispatcher.HasShutdownStarted)
                        dispatcher.InvokeShutdown();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not by itself keep the process running.
            thread.IsBackground = true;
            thread.Start();
            // Join blocks the calling thread for the whole life of the dialog, so Run is
            // synchronous on both paths.
            thread.Join();
            // Any failure, including a load error from Show, is rethrown wrapped in
            // InvalidOperationException with the original as the inner exception.
            if (failure != null)
                throw new InvalidOperationException("The settings window could not be opened.", failure);
        }
    }
}
