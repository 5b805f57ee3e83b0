/*
 * Loads a settings model into the window's controls, localizes every visible string for English,
 * Spanish or Portuguese, and shows connection state and short-lived notices. Operation results
 * reach ApplyResult, which reloads the model through LoadModel; LoadModel sets the language flags,
 * calls UpdateLanguage and then SetConnectionState. The portuguese and spanish flags are shared by
 * T, LocalizeStatus and the rich-text builders. changingLanguage is raised around every
 * programmatic change to the language combo box. hasVerifiedConnection decides whether the connect
 * button tests a connection or resets it.
 */
namespace MelvaVio.YTMusic;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

internal sealed partial class YTMusicSettingsView : Window
{
    /// <summary>
    /// Returns 0 when the box has a switch that is not checked; a null (indeterminate) check state
    /// also counts as off. Otherwise it returns the parsed integer, or -1 when the text does not
    /// parse. Boxes without a switch entry are always parsed. Examples: switch off gives 0, "12"
    /// gives 12, and "abc" with the switch on gives -1.
    /// </summary>
    private int Number(TextBox input)
    {
        return (switches.ContainsKey(input) && switches[input].IsChecked != true) ? 0 : int.TryParse(input.Text, out int value) ? value : -1;
    }

    /// <summary>
    /// Each limit sets its switch from value &gt; 0, but the box text is only replaced when the
    /// value is positive. A zero limit therefore unchecks the switch and leaves the box's previous
    /// number in place for when the switch is turned back on.
    /// </summary>
    private void LoadModel(YTMusicSettingsModel m)
    {
        // The blocked lists and song names are only taken from the model while changeBlock is
        // null, so a load does not replace lists that are held elsewhere at that moment.
        if (changeBlock == null) blockedArtists = m.BlockedArtists ?? "";
        switches[streamLimit].IsChecked = m.PerStreamLimit > 0;
        if (m.PerStreamLimit > 0) streamLimit.Text = m.PerStreamLimit.ToString();
        switches[maxValue].IsChecked = m.MaximumActiveRequestsPerUser > 0;
        switches[durationLimit].IsChecked = m.DurationLimitSeconds > 0;
        switches[skipVotes].IsChecked = m.SkipVotes > 0;
        switches[previewCount].IsChecked = m.QueuePreviewCount > 0;
        if (m.QueuePreviewCount > 0) previewCount.Text = m.QueuePreviewCount.ToString();
        if (m.DurationLimitSeconds > 0) durationLimit.Text = m.DurationLimitSeconds.ToString();
        if (m.SkipVotes > 0) skipVotes.Text = m.SkipVotes.ToString();
        if (m.MaximumActiveRequestsPerUser > 0) maxValue.Text = m.MaximumActiveRequestsPerUser.ToString();
        if (changeBlock == null) { blockedIds = m.BlockedVideos ?? ""; songNames = new(m.SongNames); }
        announce.IsChecked = m.AnnounceSongs;
        // Every key in the model's Messages must already have an input in messageInputs, because
        // the indexer is used to look it up.
        foreach (KeyValuePair<string, string> item in m.Messages) messageInputs[item.Key].Text = item.Value;
        address.Text = m.PearApiAddress ?? "";
        requestsOpen.IsChecked = m.AcceptSongRequests;
        duplicates.IsChecked = m.AllowDuplicateSongs;
        fair.IsChecked = m.UseFairRequesterOrder;
        added.Text = m.ResponseRequestAdded;
        closed.Text = m.ResponseRequestsClosed;
        duplicate.Text = m.ResponseDuplicate;
        noResult.Text = m.ResponseNoResult;
        empty.Text = m.ResponseQueueEmpty;
        // Any language other than "pt" or "es", including null, leaves both flags false and so
        // selects English. The indexes 0, 1 and 2 follow the item order built in UpdateLanguage.
        portuguese = m.Language == "pt";
        spanish = m.Language == "es";
        // The flag is raised while SelectedIndex is assigned, so code that reads changingLanguage
        // can tell this programmatic selection from a user's choice.
        changingLanguage = true;
        language.SelectedIndex = portuguese ? 2 : spanish ? 1 : 0;
        changingLanguage = false;
        // UpdateLanguage runs before SetConnectionState. The model's status text is then shown as
        // given, replacing the text UpdateLanguage just localized.
        UpdateLanguage();
        SetConnectionState(m.IsConnected, m.ConnectionStatus);
    }

    /// <summary>
    /// Builds defaults for the current language but copies the address, the verified flag and the
    /// status text into them. This lets a reset of the settings keep the connection display,
    /// because LoadModel writes all three back.
    /// </summary>
    private void LoadDefaultsPreservingConnection()
    {
        YTMusicSettingsModel defaults = YTMusicSettingsModel.Defaults(LanguageCode);
        defaults.PearApiAddress = address.Text;
        defaults.IsConnected = hasVerifiedConnection;
        defaults.ConnectionStatus = connectionState.Text;
        LoadModel(defaults);
    }

    /// <summary>
    /// Turns an operation result into UI feedback. A null result becomes a failure with a localized
    /// message, and any returned settings are reloaded first.
    /// </summary>
    private void ApplyResult(SettingsOperationResult r)
    {
        if (r == null) r = SettingsOperationResult.Fail(T("The operation returned no result.", "La operación no devolvió ningún resultado."));
        if (r.Settings != null) LoadModel(r.Settings);
        string message = LocalizeStatus(r.Message);
        // The removed check is a case-insensitive substring test, so LocalizeStatus's capitalized
        // Spanish "Eliminada" still matches. The saved check needs an exact "Saved" or "Guardado",
        // which LocalizeStatus produces for either language.
        bool removed = message.IndexOf("removed", StringComparison.OrdinalIgnoreCase) >= 0 || message.IndexOf("eliminada", StringComparison.OrdinalIgnoreCase) >= 0;
        bool saved = message == "Saved" || message == "Guardado";
        // Off the connection page, or for a save, the message goes to the transient notice,
        // coloured red when something was removed or the operation failed and amber otherwise. On
        // the connection page, other messages update the connection state instead. Without
        // settings, success passes null (unverified, yellow) and failure passes false.
        if (currentPage != "connection" || saved) SetTransientNotice(message, removed || !r.Success ? Ui.Red : Amber);
        if (currentPage == "connection" && !saved) SetConnectionState(r.Settings == null ? (r.Success ? (bool?)null : false) : r.Settings.IsConnected, message, removed);
    }

    /// <summary>
    /// When a connection is already verified, the reset handler runs on a worker thread through
    /// Safe. After the await, ApplyResult continues on the UI thread. Otherwise the click is
    /// forwarded to TestConnection.
    /// </summary>
    private async void ConnectClicked(object sender, RoutedEventArgs e)
    {
        if (hasVerifiedConnection) ApplyResult(await Task.Run(() => Safe(resetConnectionHandler)));
        else TestConnection(sender, e);
    }

    /// <summary>
    /// Turns any exception from the operation into a failed result carrying the exception message,
    /// so the awaiting async void handler receives a result instead of an exception.
    /// </summary>
    private SettingsOperationResult Safe(Func<SettingsOperationResult> operation)
    {
        try { return operation(); } catch (Exception ex) { return SettingsOperationResult.Fail(ex.Message); }
    }

    private void SetConnectionState(bool? connected, string message)
    {
        SetConnectionState(connected, message, false);
    }

    /// <summary>
    /// Only connected == true counts as verified; null and false both show Connect and hide Reset.
    /// For the indicator colour, removed wins with red, then a verified connection uses a fixed hex
    /// colour, and anything else is yellow. The status text always uses the normal foreground, so
    /// only the indicator carries the colour.
    /// </summary>
    private void SetConnectionState(bool? connected, string message, bool removed)
    {
        hasVerifiedConnection = connected == true;
        connect.Visibility = hasVerifiedConnection ? Visibility.Collapsed : Visibility.Visible;
        resetConnection.Visibility = hasVerifiedConnection ? Visibility.Visible : Visibility.Collapsed;
        Color color = removed ? Ui.Red : connected == true ? Ui.C("#72D7A6") : Ui.Yellow;
        connectionState.Text = message ?? "";
        connectionState.Foreground = Ui.B(Ui.Foreground);
        connectionIndicator.Fill = Ui.B(color);
    }

    /// <summary>
    /// A 16-unit block line height with a 32-unit maximum height limits the notice to two lines,
    /// and overflow ends in a character ellipsis.
    /// </summary>
    private static TextBlock NoticeText()
    {
        TextBlock notice = Ui.Text("", 12, Ui.Secondary, FontWeights.Normal);
        notice.LineHeight = 16;
        notice.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
        notice.MaxHeight = 32;
        notice.TextWrapping = TextWrapping.Wrap;
        notice.TextTrimming = TextTrimming.CharacterEllipsis;
        notice.VerticalAlignment = VerticalAlignment.Center;
        return notice;
    }

    /// <summary>
    /// Both notices are cleared first, so only one shows at a time. On the connection page, a
    /// message identical to the current connection state is not repeated. The connection notice
    /// always uses amber and ignores the colour argument.
    /// </summary>
    private void SetTransientNotice(string message, Color color)
    {
        savedNotice.Text = connectionNotice.Text = "";
        TextBlock target = currentPage == "connection" ? connectionNotice : savedNotice;
        if (target == savedNotice) savedNotice.Text = message ?? "";
        else if (message != connectionState.Text) target.Text = message ?? "";
        connectionNotice.Visibility = target == connectionNotice && target.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        target.Foreground = Ui.B(target == connectionNotice ? Amber : color);
        // The previous timer is stopped and replaced, so only the latest notice is cleared. After
        // 3.5 seconds the tick clears the TextBlock captured as target and hides the connection
        // notice.
        if (noticeTimer != null) noticeTimer.Stop();
        noticeTimer = new() { Interval = TimeSpan.FromSeconds(3.5) };
        noticeTimer.Tick += (_, _) => { noticeTimer.Stop(); target.Text = ""; connectionNotice.Visibility = Visibility.Collapsed; };
        noticeTimer.Start();
    }

    /// <summary>
    /// Builds a combo box item as an anonymous object with Flag and Label. The flag image resource
    /// name is formed as "SG.Flag." + country + ".png".
    /// </summary>
    private static object LanguageChoice(string country, string label)
    {
        return new { Flag = Ui.ResourceImage("SG.Flag." + country + ".png"), Label = label };
    }

    /// <summary>
    /// Re-applies every user-facing string through T, so calling it again after the language flags
    /// change retranslates the whole window in place.
    /// </summary>
    private void UpdateLanguage()
    {
        nav["connection"].Content = NavLabel("\uE71B", T("Connection", "Conexión"));
        nav["general"].Content = NavLabel("\uE713", T("General", "General"));
        nav["dock"].Content = NavLabel("\uE7F4", "Dock");
        nav["responses"].Content = NavLabel("\uE8BD", T("Chat Responses", "Respuestas de Chat"));
        nav["help"].Content = NavLabel("\uE897", T("Help", "Ayuda"));
        connectionTitle.Text = T("Authorization", "Autorización");
        SetConnectionIntroduction();
        connectionHint.Text = T("Your Pear Desktop access token remains private in this Streamer.bot installation", "Tu token de acceso de Pear Desktop permanece privado en esta instalación de Streamer.bot");
        apiLabel.Text = T("Pear Desktop API address", "Dirección API de Pear Desktop");
        apiHint.Text = T("Use Pear Desktop's local API Server address. 127.0.0.1 identifies this computer; 26538 is Pear Desktop's default port.", "Usa la dirección local del servidor API de Pear Desktop. 127.0.0.1 identifica este equipo; 26538 es el puerto predeterminado de Pear Desktop.");
        connect.Content = ConsoleIcon("\uE71B", true);
        SetButtonTip(connect, T("Connect", "Conectar")); SetButtonTip(resetConnection, T("Reset connection", "Restablecer conexión"));
        changingLanguage = true;
        // Language names are written in the current interface language. Replacing ItemsSource
        // drops the selection, so the index is restored inside the same changingLanguage guard.
        language.ItemsSource = new object[] { LanguageChoice("gb", portuguese ? "Inglês" : spanish ? "Inglés" : "English"), LanguageChoice("es", portuguese ? "Espanhol" : spanish ? "Español" : "Spanish"), LanguageChoice("br", portuguese ? "Português" : spanish ? "Portugués" : "Portuguese") };
        language.SelectedIndex = portuguese ? 2 : spanish ? 1 : 0;
        changingLanguage = false;
        // Each registered action re-applies one label of the General page in the current language.
        foreach (Action labelAction in generalTranslations)
            labelAction();
        streamLabel.Text = T("Maximum Song Requests per Stream", "Solicitudes Máximas por Directo");
        previewLabel.Text = T("Queue Preview in Chat", "Resumen de la Cola en el Chat");
        durationLabel.Text = T("Maximum Song Duration", "Duración Máxima por Canción");
        votesLabel.Text = T("Votes Required to Skip", "Votos para Saltar la Canción");
        manageBlocks.Content = T("Edit", "Editar");
        blocksLabel.Text = T("Blocked Songs", "Canciones Bloqueadas");
        announce.Content = T("Announce Song Changes in Chat", "Anunciar Cambios de Canción en el Chat");
        messageLabels["Playing"].Text = T("Resume playback", "Reanudar Reproducción");
        messageLabels["Paused"].Text = T("Pause playback", "Pausar Reproducción");
        messageLabels["Next"].Text = T("Next song", "Siguiente Canción");
        messageLabels["AlreadyVoted"].Text = T("Already voted", "Voto Repetido");
        messageLabels["ArtistBlocked"].Text = T("Blocked artist", "Artista Bloqueado");
        messageLabels["StreamLimit"].Text = T("Stream Request Limit", "Límite de Solicitudes por Directo");
        messageLabels["Limit"].Text = T("Request limit", "Límite por Persona"); messageLabels["NowPlaying"].Text = T("Current song", "Canción Actual"); messageLabels["Announcement"].Text = T("New Song (Not Requested)", "Nueva Canción (No Solicitada)"); messageLabels["RequestedAnnouncement"].Text = T("New Song (Requested)", "Nueva Canción (Solicitada)"); messageLabels["Blocked"].Text = T("Blocked song", "Canción Bloqueada"); messageLabels["TooLong"].Text = T("Duration exceeded", "Duración Excedida"); messageLabels["UnknownDuration"].Text = T("Unknown duration", "Duración Desconocida"); messageLabels["RequestsOpened"].Text = T("Requests Opened", "Apertura de Solicitudes"); messageLabels["RequestsDisabled"].Text = T("Requests Closed", "Cierre de Solicitudes"); messageLabels["Usage"].Text = T("Request without a title or link", "Solicitud sin Título ni Enlace"); messageLabels["SongLink"].Text = T("Song link", "Enlace de la Canción"); messageLabels["NoPlayback"].Text = T("Nothing playing", "Sin Reproducción"); messageLabels["Queue"].Text = T("Queue summary", "Resumen de la Cola"); messageLabels["Count"].Text = T("Queue count", "Cantidad en Cola"); messageLabels["Permission"].Text = T("Playback permission", "Permisos de Reproducción"); messageLabels["Error"].Text = T("Playback or request error", "Error de Reproducción o Solicitud"); messageLabels["Vote"].Text = T("Vote count", "Recuento de Votos"); messageLabels["Skipped"].Text = T("Vote passed", "Votación Completada"); messageLabels["VotingOff"].Text = T("Voting disabled", "Votación Desactivada");
        generalTitle.Text = "General";
        languageLabel.Text = T("Interface Language", "Idioma de la Interfaz"); languageHint.Text = T("Changes instantly. Save to use it next time.", "Cambia al instante. Guarda para usarlo la próxima vez.");
        requestsOpen.Content = T("Accept Song Requests", "Aceptar Solicitudes de Canciones"); requestInfo.Text = T("Queued songs keep playing when requests are closed.", "Al desactivarlo, las canciones que ya están en cola siguen su curso.");
        duplicates.Content = T("Allow Duplicate Songs", "Permitir Canciones Duplicadas"); duplicateInfo.Text = T("Allow requests for a song already queued or playing.", "Permite pedir otra vez una canción que ya está en cola o que está sonando.");
        fair.Content = T("Fair Request Order", "Orden Justo por Solicitante"); fairInfo.Text = T("Rotates between requesters so one person cannot occupy the entire queue.", "Alterna entre solicitantes para que una persona no ocupe toda la cola.");
        maxLabel.Text = T("Active Requests per Person", "Solicitudes de Canciones Activas por Persona");
        dockIntro.Text = T("OBS → Docks → Custom Browser Docks → Name and URL → Apply", "OBS → Paneles → Paneles de Navegador Personalizados → Nombre y URL → Aplicar");
        dockServerTitle.Text = T("Local connection", "Conexión local");
        dockServerText.Text = T("Streamer.bot → Servers/Clients → WebSocket Server → Start Server", "Streamer.bot → Servers/Clients → WebSocket Server → Activar servidor");
        HighlightLocation(dockIntro, "→");
        HighlightLocation(dockServerText, "→");
        copyDock.Content = T("Copy URL", "Copiar URL"); openPearFolder.Content = T("Open Pear folder", "Abrir Carpeta de Pear");
        responsesTitle.Text = T("Chat Responses", "Respuestas de Chat");
        responsesIntro.Text = T("Edit the default bot replies. The variables available for each reply are listed below its text box.", "Edita los mensajes predeterminados del bot. Debajo de cada campo encontrarás las variables disponibles para esa respuesta.");
        addedLabel.Text = T("Song request accepted", "Solicitud Aceptada");
        closedLabel.Text = T("Requests closed", "Solicitudes Cerradas");
        duplicateLabel.Text = T("Duplicate song", "Canción Duplicada");
        noResultLabel.Text = T("No playable result", "Sin Resultado Reproducible");
        emptyLabel.Text = T("Queue empty", "Cola Vacía");
        helpTitle.Text = T("Need Help?", "¿Necesitas Ayuda?");
        // The rich-text paragraphs branch only on spanish, so the Portuguese interface shows the
        // English runs here.
        SetRuns(helpIntro, spanish
            ? new[] { Tuple.Create("Únete a mi ", Ui.Foreground), Tuple.Create("Discord", Ui.C("#7289FF")), Tuple.Create(" para recibir soporte, resolver dudas y conocer novedades sobre mis extensiones de Streamer.bot.", Ui.Foreground) }
            : new[] { Tuple.Create("Join my ", Ui.Foreground), Tuple.Create("Discord", Ui.C("#7289FF")), Tuple.Create(" to get support, ask questions and follow updates about my Streamer.bot extensions.", Ui.Foreground) });
        openDiscord.Content = T("Join my Discord", "Unirme al Discord");
        linksTitle.Text = T("My Socials", "Mis Redes");
        SetRuns(linksText, spanish
            ? new[] { Tuple.Create("Explora mi contenido más allá de las automatizaciones. Encuentra mis canales de ", Ui.Foreground), Tuple.Create("YouTube", Ui.C("#FF6B6B")), Tuple.Create(" y todas mis ", Ui.Foreground), Tuple.Create("Redes Sociales", Ui.C("#45E873")), Tuple.Create(" en un solo lugar.", Ui.Foreground) }
            : new[] { Tuple.Create("Explore my content beyond automation. Find my ", Ui.Foreground), Tuple.Create("YouTube", Ui.C("#FF6B6B")), Tuple.Create(" channels and all my ", Ui.Foreground), Tuple.Create("Social Networks", Ui.C("#45E873")), Tuple.Create(" in one place.", Ui.Foreground) });
        openLinks.Content = T("Explore my socials", "Ver mis redes");
        supportTitle.Text = T("Voluntary Support", "Aportes Voluntarios");
        supportText.Text = T("My extensions are free and are not intended to stop being so. If you would like to support the time invested in them, you can leave a voluntary contribution. <3 :)", "Mis extensiones son gratuitas y no pretenden dejar de serlo. Si quieres apoyar el tiempo invertido en ellas, puedes dejar un aporte voluntario. <3 :)");
        privacyTitle.Text = T("Privacy", "Privacidad");
        SetRuns(privacyText, spanish
            ? new[] { Tuple.Create("Tu configuración y la autorización de ", Ui.Foreground), Tuple.Create("Pear Desktop", Ui.C("#FF8178")), Tuple.Create(" permanecen en tu propia instalación de ", Ui.Foreground), Tuple.Create("Streamer.bot", Ui.Cyan), Tuple.Create(". MelvaVio no recopila, sube ni almacena tus ", Ui.Foreground), Tuple.Create("credenciales", Ui.Yellow), Tuple.Create(".", Ui.Foreground) }
            : new[] { Tuple.Create("Your settings and ", Ui.Foreground), Tuple.Create("Pear Desktop", Ui.C("#FF8178")), Tuple.Create(" authorization stay on your own ", Ui.Foreground), Tuple.Create("Streamer.bot", Ui.Cyan), Tuple.Create(" installation. MelvaVio does not collect, upload or store your ", Ui.Foreground), Tuple.Create("credentials", Ui.Yellow), Tuple.Create(".", Ui.Foreground) });
        AutomationProperties.SetName(openStreamElements, T("Open StreamElements", "Abrir StreamElements")); AutomationProperties.SetName(openPayPal, T("Open PayPal", "Abrir PayPal"));
        save.Content = FooterLabel("\uE74E", T("Save", "Guardar")); saveExit.Content = FooterLabel("\uE8FB", T("Save & Exit", "Guardar y Salir")); reset.Content = FooterLabel("\uE7A7", T("Reset", "Restablecer")); exit.Content = FooterLabel("\uE8BB", T("Exit", "Salir"));
        footerText.Text = "© 2026 MimeRa. " + T("All rights reserved.", "Todos los derechos reservados.");
        // These assignments replace the plain languageLabel and languageHint text set earlier in
        // this method. The styled runs let single words be highlighted, and because they come
        // later they are what stays visible.
        languageHint.FontStyle = FontStyles.Italic;
        languageLabel.Text = T("Language", "Idioma"); languageLabel.FontFamily = Ui.SemiBoldFont(); languageLabel.FontSize = 17; languageLabel.Foreground = Brushes.White; languageLabel.FontWeight = FontWeights.Bold;
        languageHint.Inlines.Clear(); languageHint.Inlines.Add(new Run(T("The interface language changes immediately. ", "El idioma de la interfaz cambia al instante. "))); languageHint.Inlines.Add(new Run(T("Save", "Guarda")) { Foreground = Ui.B(Amber), FontStyle = FontStyles.Italic }); languageHint.Inlines.Add(new Run(T(" to use it next time.", " para usarlo la próxima vez.")));
        fairInfo.Inlines.Clear(); fairInfo.Inlines.Add(new Run(T("Alternates requests from each ", "Alterna las solicitudes de cada "))); fairInfo.Inlines.Add(new Run(T("person", "persona")) { Foreground = Ui.B(Ui.Yellow), FontStyle = FontStyles.Italic }); fairInfo.Inlines.Add(new Run(T(" in the ", " en la "))); fairInfo.Inlines.Add(new Run(T("queue.", "cola.")) { Foreground = Ui.B(Ui.Red), FontStyle = FontStyles.Italic });
        // The current status is passed through LocalizeStatus, so a known message follows the
        // language switch.
        connectionState.Text = LocalizeStatus(connectionState.Text);
    }

    /// <summary>
    /// Rebuilds the introduction as coloured runs. Only the Spanish flag is checked, so Portuguese
    /// falls through to the English text after the early return.
    /// </summary>
    private void SetConnectionIntroduction()
    {
        connectionIntro.Inlines.Clear();
        if (spanish)
        {
            connectionIntro.Inlines.Add(new Run("Para conectar esta extensión, inicia ")); connectionIntro.Inlines.Add(new Run("Pear Desktop") { Foreground = Ui.B(Ui.C("#FF6B72")), FontWeight = FontWeights.Bold }); connectionIntro.Inlines.Add(new Run(" y activa su ")); connectionIntro.Inlines.Add(new Run("servidor API local") { Foreground = Ui.B(Ui.C("#80D4AC")), FontWeight = FontWeights.Bold }); connectionIntro.Inlines.Add(new Run(". Después, pulsa Conectar para autorizar Streamer.bot."));
            return;
        }
        connectionIntro.Inlines.Add(new Run("To connect this extension, start ")); connectionIntro.Inlines.Add(new Run("Pear Desktop") { Foreground = Ui.B(Ui.C("#FF6B72")), FontWeight = FontWeights.Bold }); connectionIntro.Inlines.Add(new Run(" and enable its ")); connectionIntro.Inlines.Add(new Run("local API Server") { Foreground = Ui.B(Ui.C("#80D4AC")), FontWeight = FontWeights.Bold }); connectionIntro.Inlines.Add(new Run(". Then click Connect to authorize Streamer.bot."));
    }

    /// <summary>
    /// Portuguese uses the Portuguese dictionary keyed by the English text. A missing entry falls
    /// back to the English text, because LoadModel never sets both flags at once.
    /// </summary>
    private string T(string en, string es) { return portuguese && Portuguese.TryGetValue(en, out string pt) ? pt : spanish ? es : en; }

    /// <summary>
    /// Maps known status messages between the languages and passes unknown messages through
    /// unchanged. Null or blank input comes back as-is, with null becoming "".
    /// </summary>
    private string LocalizeStatus(string message)
    {
        const string unavailable = "Pear Desktop is unavailable: ";
        if (string.IsNullOrWhiteSpace(message)) return message ?? "";
        while (message.StartsWith(unavailable, StringComparison.OrdinalIgnoreCase)) message = message.Substring(unavailable.Length);
        if (string.Equals(message, "Pear Desktop is unavailable. Start Pear and enable API Server.", StringComparison.OrdinalIgnoreCase) || message == "Pear Desktop no está disponible. Abre la aplicación de escritorio y activa el servidor API.")
            return T("Pear Desktop is unavailable. Start Pear and enable API Server.", "Pear Desktop no está disponible. Abre la aplicación de escritorio y activa el servidor API.");
        // The non-Spanish branch also serves Portuguese, translating the known Spanish messages
        // into English.
        if (!spanish)
        {
            if (message == "Guardado") return "Saved";
            if (message == "Conectado a Pear Desktop") return "Connected to Pear Desktop";
            if (message == "Autorización de Pear eliminada" || string.Equals(message, "Autorización de Pear Desktop eliminada", StringComparison.OrdinalIgnoreCase)) return "Pear Desktop authorization removed";
            if (message == "La autorización de Pear no está configurada" || message == "La autorización de Pear Desktop no está configurada") return "Pear Desktop authorization is not configured";
            return message;
        }
        if (message == "Saved") return "Guardado";
        if (message == "Connected to Pear Desktop") return "Conectado a Pear Desktop";
        if (string.Equals(message, "Autorización de Pear Desktop eliminada", StringComparison.OrdinalIgnoreCase) || message == "Pear authorization removed" || message == "Pear Desktop authorization removed") return "Autorización de Pear Desktop Eliminada";
        if (message == "Pear authorization is not configured" || message == "Pear Desktop authorization is not configured") return "La autorización de Pear Desktop no está configurada";
        return message;
    }
    /// <summary>
    /// The button's look comes from a control template parsed at run time. Every "{0}" in the
    /// template is replaced before parsing, giving a glyph size of 11 for the large variant and 9
    /// otherwise. The button is not focusable, and its background changes only on hover.
    /// </summary>
    private static Button ClearButton(bool large)
    {
        Button clear = new Button { Content = "×", Width = 22, Height = 22, VerticalAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, Foreground = Brushes.White, BorderThickness = new Thickness(0), Focusable = false, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 7, 0) };
        clear.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse("<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='Button'><Border Name='bg' CornerRadius='4' Background='{TemplateBinding Background}'><Path Data='M0,0 L8,8 M8,0 L0,8' Width='{0}' Height='{0}' Stretch='Fill' Stroke='White' StrokeThickness='1' HorizontalAlignment='Center' VerticalAlignment='Center'/></Border></ControlTemplate>".Replace("{0}", large ? "11" : "9"));
        clear.MouseEnter += (_, _) => clear.Background = Ui.B(Ui.C("#303237")); clear.MouseLeave += (_, _) => clear.Background = Brushes.Transparent;
        return AnimatePress(clear);
    }
    /// <summary>
    /// Each tuple becomes one Run in its colour. Runs in the normal foreground colour use the body
    /// font, and every other colour uses the semi-bold font, so highlighted words stand out by
    /// typeface as well as colour.
    /// </summary>
    private static void SetRuns(TextBlock target, Tuple<string, Color>[] runs)
    {
        target.Inlines.Clear();
        foreach (Tuple<string, Color> run in runs) target.Inlines.Add(new Run(run.Item1) { Foreground = Ui.B(run.Item2), FontFamily = run.Item2 == Ui.Foreground ? Ui.BodyFont() : Ui.SemiBoldFont(), FontWeight = FontWeights.Normal });
    }
    /// <summary>
    /// Shell execution hands the URL to the system's default handler. Any exception from the launch
    /// is caught and ignored, so a failed open never reaches the caller.
    /// </summary>
    private static void OpenUrl(string url)
    {
        try { Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true }); } catch { }
    }
}
