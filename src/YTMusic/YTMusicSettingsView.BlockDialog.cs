/*
 * Runs a dialog for searching the catalogue and blocking or unblocking songs or artists, along
 * with the clickable catalogue rows that open a result. BlockDialog holds the dialog's controls
 * and one in-memory id list, whose kind is set by its artists flag. Each block or unblock first
 * calls CommitBlock, then edits that list, writes it back to the view as newline-joined text, and
 * redraws. Searches and reloads run their slow calls on worker threads and resume on the UI
 * thread, where they check that the dialog is still visible before touching it. CatalogEntry
 * carries one result's data, and CatalogLink adds the press animation, hover colours and the open
 * action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelvaVio.YTMusic
{
    /// <summary>
    /// Diálogo estilizado para añadir desbloqueos y bloquear/desbloquear canciones o artistas en
    /// Pear Desktop, a partir de los IDs que la extensión bloquea.
    /// </summary>
    internal sealed partial class YTMusicSettingsView : Window
    {
        /// <summary>
        /// Holds the state and event handlers of one open block dialog. The controls and the redraw
        /// actions are assigned from outside, and the handlers below use them directly.
        /// </summary>
        private sealed class BlockDialog
        {
            /// <summary>
            /// Blocked keys for the current mode. Each change is written back to view.blockedIds or
            /// view.blockedArtists as one key per line.
            /// </summary>
            public List<string> ids;
            /// <summary>
            /// Results of the latest search. They must be set before RedrawMatches runs, because it
            /// enumerates them.
            /// </summary>
            public MusicSearchItem[] results;
            /// <summary>
            /// Cache of search results by key. Each search adds to it, and a later item with the
            /// same key replaces the earlier one; nothing here clears it.
            /// </summary>
            public Dictionary<string, MusicSearchItem> details;
            public Window dialog;
            public TextBox input;
            public Button search;
            public TextBlock status;
            public TextBlock count;
            public StackPanel matches;
            public TextBox filter;
            public Button findBlocked;
            public StackPanel bans;
            public Action redraw;
            public Action redrawBans;
            /// <summary>
            /// Re-entry guard for SearchClicked. It is set before the first await and cleared in
            /// its finally block.
            /// </summary>
            public bool searching;
            public YTMusicSettingsView view;
            /// <summary>
            /// Chooses artist mode or song mode. It changes key comparison, display names, texts
            /// and which view field is written.
            /// </summary>
            public bool artists;

            public void InputDoubleClicked(object sender, MouseButtonEventArgs e)
            {
                // Only a double click selects the whole query. Marking the event handled keeps
                // later handling of the same click from changing that selection.
                if (e.ClickCount == 2)
                {
                    input.Focus();
                    input.SelectAll();
                    e.Handled = true;
                }
            }

            public void CloseClicked(object sender, RoutedEventArgs e)
            {
                dialog.Close();
            }

            /// <summary>
            /// Rebuilds the blocked list from ids, keeping only the rows whose name or id contains
            /// the filter text.
            /// </summary>
            public void RedrawBans()
            {
                bans.Children.Clear();
                string query = filter.Text.Trim();
                foreach (string id in ids)
                {
                    string name;
                    // Artists are shown by their key. A song falls back to its id when
                    // view.songNames has no title for it.
                    if (artists || !view.songNames.TryGetValue(id, out name))
                    {
                        name = id;
                    }
                    // An empty query matches every row, because IndexOf of an empty string returns
                    // 0. Names are compared by culture and ids ordinally, both ignoring case.
                    if (name.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) >= 0 || id.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        bans.Children.Add(view.SongRow(artists, id, name, view.T("Unblock", "Desbloquear"), YTMusicSettingsView.Amber, true, delegate
                        {
                            // The blocklist is committed first. If CommitBlock fails, the local
                            // list, the view fields and the screen stay unchanged.
                            if (!view.CommitBlock(artists, false, id, name, status))
                            {
                                return;
                            }
                            // Remove drops only the first equal entry, so a duplicated id would
                            // still leave one row.
                            ids.Remove(id);
                            if (artists)
                            {
                                view.blockedArtists = string.Join(Environment.NewLine, ids.ToArray());
                            }
                            else
                            {
                                view.songNames.Remove(id);
                                view.blockedIds = string.Join(Environment.NewLine, ids.ToArray());
                            }
                            status.Foreground = Ui.B(Ui.C("#FFD480"));
                            status.FontStyle = FontStyles.Italic;
                            status.Text = (artists ? view.T("Unblocked artist: ", "Artista desbloqueado: ") : view.T("Unblocked song: ", "Canción desbloqueada: ")) + name;
                            redraw();
                        }));
                    }
                }
                // The cast expects every row built by SongRow to be a Border. Only the last row
                // has its margin cleared.
                if (bans.Children.Count > 0)
                {
                    ((Border)bans.Children[bans.Children.Count - 1]).Margin = new Thickness(0.0);
                }
                count.Text = ids.Count == 0 ? view.T("The list is empty.", "La lista está vacía.") : ids.Count + (artists ? (ids.Count == 1 ? view.T(" artist", " artista") : view.T(" artists", " artistas")) : (ids.Count == 1 ? view.T(" song", " canción") : view.T(" songs", " canciones")));
                // While a filter is active, the count shows shown rows over total rows. For
                // example, 3 rows matching out of 10 reads "3 / 10".
                if (query.Length > 0)
                {
                    count.Text = bans.Children.Count + " / " + ids.Count;
                }
            }

            /// <summary>
            /// Rebuilds the result rows from results, then calls redrawBans, so one call refreshes
            /// both lists.
            /// </summary>
            public void RedrawMatches()
            {
                matches.Children.Clear();
                foreach (MusicSearchItem item in results)
                {
                    string id = item.Key;
                    string name = item.Title;
                    // Artist keys match without regard to case, so a blocked "abc" marks a result
                    // keyed "ABC". Song ids must match exactly.
                    bool blocked = ids.Exists((string key) => string.Equals(key, id, artists ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
                    // A row that is already blocked gets its button disabled, because !blocked is
                    // passed as the enabled flag.
                    matches.Children.Add(view.SongRow(artists, id, name, blocked ? view.T("Blocked", artists ? "Bloqueado" : "Bloqueada") : view.T("Block", "Bloquear"), Ui.Red, !blocked, delegate
                    {
                        // The label passed to CommitBlock is "Title - Artist", or the title alone
                        // when there is no artist. For example, "Song" by "Band" gives "Song -
                        // Band".
                        if (!view.CommitBlock(artists, true, id, string.IsNullOrEmpty(item.Artist) ? name : name + " - " + item.Artist, status))
                        {
                            return;
                        }
                        ids.Add(id);
                        if (artists)
                        {
                            view.blockedArtists = string.Join(Environment.NewLine, ids.ToArray());
                        }
                        else
                        {
                            // The same combined label is stored as the song's name, so the blocked
                            // list later shows it instead of the bare id.
                            view.songNames[id] = string.IsNullOrEmpty(item.Artist) ? name : name + " - " + item.Artist;
                            view.blockedIds = string.Join(Environment.NewLine, ids.ToArray());
                        }
                        status.Foreground = Ui.B(Ui.C("#FFD480"));
                        status.FontStyle = FontStyles.Italic;
                        status.Text = (artists ? view.T("Blocked artist: ", "Artista bloqueado: ") : view.T("Blocked song: ", "Canción bloqueada: ")) + name;
                        redraw();
                    }));
                }
                if (matches.Children.Count > 0)
                {
                    ((Border)matches.Children[matches.Children.Count - 1]).Margin = new Thickness(0.0);
                }
                redrawBans();
            }

            public void FilterChanged(object sender, TextChangedEventArgs e)
            {
                // Runs on every text change, so the blocked list filters live while typing.
                redrawBans();
            }

            public void FindBlockedClicked(object sender, RoutedEventArgs e)
            {
                redrawBans();
                filter.Focus();
            }

            public void FilterKeyDown(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Return)
                {
                    // Held-down Enter repeats are swallowed, so the filter runs once for each key
                    // press.
                    if (e.IsRepeat)
                    {
                        e.Handled = true;
                        return;
                    }
                    YTMusicSettingsView.PulseSearch(findBlocked);
                    redrawBans();
                    e.Handled = true;
                }
            }

            /// <summary>
            /// Runs a catalogue search in two phases: first the results, then, for songs only, an
            /// optional completion pass followed by a second redraw.
            /// </summary>
            public async void SearchClicked(object sender, RoutedEventArgs e)
            {
                Func<string, Dictionary<string, string>> lookup;
                string query;
                {
                    query = input.Text.Trim();
                    // An empty query is ignored. So is a click that arrives while an earlier
                    // search is still awaiting.
                    if (query.Length != 0 && !searching)
                    {
                        status.Foreground = Ui.B(Ui.Secondary);
                        status.FontStyle = FontStyles.Normal;
                        searching = true;
                        status.Text = view.T("Searching…", "Buscando…");
                        try
                        {
                            lookup = artists ? view.searchArtists : view.searchSongs;
                            // With neither search delegate set, the throw lands in the catch
                            // below, which shows its message in the status line.
                            if (lookup == null && view.searchCatalog == null)
                            {
                                throw new InvalidOperationException(view.T("Update the Settings action to search.", "Actualiza la acción de Settings para buscar."));
                            }
                            // searchCatalog is preferred when set. The fallback maps each
                            // dictionary pair to an item with Key and Title only, so those items
                            // have no artist.
                            results = await Task.Run(() => view.searchCatalog != null ? view.searchCatalog(query, artists) : lookup(query).Select(item => new MusicSearchItem { Key = item.Key, Title = item.Value }).ToArray());
                            // The dialog may have closed during the await. The finally block still
                            // resets searching on this early return.
                            if (!dialog.IsVisible)
                            {
                                return;
                            }
                            foreach (MusicSearchItem item in results)
                            {
                                details[item.Key] = item;
                            }
                            redraw();
                            // Shows the count with a singular or plural phrase, followed by the
                            // query in guillemets.
                            status.Text = results.Length + (results.Length == 1 ? view.T(" result for ", " resultado para ") : view.T(" results for ", " resultados para ")) + "«" + query + "»";
                            if (!artists && view.blockSource.CompleteSongCatalog != null)
                            {
                                try
                                {
                                    // The completion pass gets the same results array to work on.
                                    // Any failure is ignored, so the first-phase results stay on
                                    // screen.
                                    await Task.Run(() => view.blockSource.CompleteSongCatalog(results));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (dialog.IsVisible && !artists)
                            {
                                redraw();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only an exception whose type name is exactly HttpRequestException
                            // gets the connection hint. Every other exception shows its own
                            // Message.
                            status.Text = ex.GetType().Name == "HttpRequestException" ? view.T("Could not reach Pear. Open Pear Desktop, enable API Server, then test Connection.", "No se pudo contactar con Pear. Abre Pear Desktop, activa API Server y prueba Conectar.") : ex.Message;
                        }
                        finally
                        {
                            searching = false;
                        }
                    }
                }
            }

            public void InputKeyDown(object sender, KeyEventArgs e)
            {
                // Repeated Enter presses fall through without being handled here.
                if (e.Key == Key.Return && !e.IsRepeat)
                {
                    YTMusicSettingsView.PulseSearch(search);
                    // Raises the button's Click event, so the search starts the same way as a
                    // mouse click.
                    search.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    e.Handled = true;
                }
            }

            /// <summary>
            /// Reloads both blocklists and the song names from blockSource, then rebuilds this
            /// dialog's id list for the current mode.
            /// </summary>
            public async void RefreshClicked(object sender, RoutedEventArgs e)
            {
                input.Focus();
                if (view.blockSource.RefreshBlocks != null)
                {
                    // Both lists are disabled during the reload so no block or unblock can run
                    // meanwhile. The finally block re-enables them even on failure or when the
                    // dialog has closed.
                    matches.IsEnabled = bans.IsEnabled = false;
                    try
                    {
                        await Task.Run(RefreshBlocks);
                        if (dialog.IsVisible)
                        {
                            // A null list becomes an empty string. The song names are copied into
                            // a new dictionary instead of sharing blockSource's instance.
                            view.blockedIds = view.blockSource.BlockedVideos ?? "";
                            view.blockedArtists = view.blockSource.BlockedArtists ?? "";
                            view.songNames = new Dictionary<string, string>(view.blockSource.SongNames);
                            ids.Clear();
                            // Splitting on both CR and LF with RemoveEmptyEntries handles either
                            // line ending. For example, "a\r\nb" yields "a" and "b", with no empty
                            // entry between them.
                            ids.AddRange((artists ? view.blockedArtists : view.blockedIds).Split(new char[]
                            {
                                '\r',
                                '\n'
                            }, StringSplitOptions.RemoveEmptyEntries));
                            // The results are redrawn too, so their block state follows the
                            // reloaded list; redraw also redraws the blocked list.
                            redraw();
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure during the reload or the rebuild shows this single generic
                        // message.
                        status.Text = view.T("Could not read blocklists", "No se pudieron leer los bloqueos");
                    }
                    finally
                    {
                        matches.IsEnabled = bans.IsEnabled = true;
                    }
                }
            }

            /// <summary>
            /// Runs on a worker thread through Task.Run and passes blockSource to its own
            /// RefreshBlocks delegate.
            /// </summary>
            private void RefreshBlocks()
            {
                view.blockSource.RefreshBlocks(view.blockSource);
            }
        }

        /// <summary>
        /// Data for one catalogue result row. LinkClicked only forwards the click to the clicked
        /// action.
        /// </summary>
        private sealed class CatalogEntry
        {
            public MusicSearchItem detail;

            public TextBlock title;

            /// <summary>
            /// Address passed to the compatibility notice and opened by OpenUrl when the user
            /// chooses the browser.
            /// </summary>
            public string destination;

            public YTMusicSettingsView view;

            public bool artists;

            /// <summary>
            /// Key handed to PlayCatalogSong when a song is opened.
            /// </summary>
            public string id;

            public Action clicked;

            public void LinkClicked(object sender, RoutedEventArgs e)
            {
                clicked();
            }
        }

        /// <summary>
        /// Adds the press animation, hover colours and open behaviour to a CatalogEntry's title and
        /// link.
        /// </summary>
        private sealed class CatalogLink
        {
            public CatalogEntry entry;

            public Hyperlink link;

            public ScaleTransform titleScale;

            public Action<double> pressTitle;

            /// <summary>
            /// Re-entry guard for OpenClicked, cleared in its finally block.
            /// </summary>
            public bool opening;

            public void AnimateTitle(double target)
            {
                // Pressing shrinks the title in 75 ms and releasing restores it in 160 ms. The
                // same animation drives both axes, so the scaling stays uniform.
                DoubleAnimation animation = new DoubleAnimation(target, TimeSpan.FromMilliseconds(target == 1.0 ? 160 : 75));
                titleScale.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                titleScale.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
            }

            public void TitleMouseDown(object sender, MouseButtonEventArgs e)
            {
                pressTitle(0.95);
            }

            public void TitleMouseUp(object sender, MouseButtonEventArgs e)
            {
                pressTitle(1.0);
            }

            public void TitleMouseLeave(object sender, MouseEventArgs e)
            {
                // Leaving the title while it is pressed also restores full size, so it cannot stay
                // shrunk.
                pressTitle(1.0);
            }

            public void Highlight(object sender, MouseEventArgs e)
            {
                // The link and the title share one brush, so they change colour together.
                SolidColorBrush brush = Ui.B(YTMusicSettingsView.Amber);
                link.Foreground = brush;
                entry.title.Foreground = brush;
            }

            public void Unhighlight(object sender, MouseEventArgs e)
            {
                SolidColorBrush brush = Ui.B(Ui.Foreground);
                link.Foreground = brush;
                entry.title.Foreground = brush;
            }

            /// <summary>
            /// Opens a result. Songs go through PlayCatalogSong, and artists are opened through the
            /// installed player or, on request, the browser.
            /// </summary>
            public async void OpenClicked(object sender, RoutedEventArgs e)
            {
                if (opening)
                {
                    return;
                }
                opening = true;
                // The owner is captured before any await. The notice and the later checks use it
                // to skip work once that window is gone.
                Window owner = Window.GetWindow(entry.title);
                Action notice = () =>
                {
                    if (owner == null || !owner.IsVisible)
                    {
                        return;
                    }
                    string text = entry.artists ? entry.view.T("Open Pear Desktop to view this artist in the player.", "Abre Pear Desktop para ver este artista en el reproductor.") : entry.view.T("Open Pear Desktop and enable API Server to play this song.", "Abre Pear Desktop. Activa API Server para reproducir esta canción.");
                    entry.view.CompatibilityNotice("Pear Desktop", text, null, owner, entry.destination);
                };
                try
                {
                    // Artists always need the local player process. Songs need it only when the
                    // API address is not absolute or is a loopback address; a remote address skips
                    // this check.
                    if (entry.artists || !Uri.TryCreate(entry.view.blockSource.PearApiAddress, UriKind.Absolute, out Uri uri) || uri.IsLoopback)
                    {
                        // Only the number of processes matters, so each Process object is disposed
                        // as soon as it has been counted.
                        Process[] running = Process.GetProcessesByName("YouTube Music");
                        foreach (Process process in running)
                        {
                            process.Dispose();
                        }
                        if (running.Length == 0)
                        {
                            notice();
                            return;
                        }
                    }
                    if (entry.artists)
                    {
                        string folder = PearInstallation.Folder();
                        // The capability check runs on a worker thread. The owner is checked again
                        // afterwards, because it may have closed meanwhile.
                        bool supported = await Task.Run(() => PearCompatibility.SupportsArtistNavigation(folder));
                        if (owner == null || !owner.IsVisible)
                        {
                            return;
                        }
                        if (!supported)
                        {
                            // Yes opens the artist in the browser. FollowLink leads to the
                            // compatibility settings, and any other answer just returns.
                            BrandedDialogResult dialogResult = BrandedConfirmDialog.Ask(entry.view, entry.view.T("Artist Profile", "Perfil del Artista"), entry.view.T("Opening an artist in Pear requires compatibility", "Abrir un Artista en Pear requiere Compatibilidad"), entry.view.T("Open", "Abrir"), entry.view.T("Cancel", "Cancelar"), true, entry.view.T("Apply compatibility", "Aplicar Compatibilidad"), entry.view.T("Open the artist in your browser?", "¿Quieres abrir su ficha en el Navegador?"), true);
                            if (dialogResult == BrandedDialogResult.Yes)
                            {
                                YTMusicSettingsView.OpenUrl(entry.destination);
                            }
                            if (dialogResult == BrandedDialogResult.FollowLink)
                            {
                                // The hosting window is closed only when it is not the settings
                                // view itself, because the settings view must stay open to show
                                // the page.
                                Window window = Window.GetWindow(entry.title);
                                if (window != null && window != entry.view)
                                {
                                    window.Close();
                                }
                                entry.view.ShowPage("dock");
                                ScrollViewer scrollViewer = (ScrollViewer)entry.view.pages["dock"];
                                // UpdateLayout comes first so that TranslatePoint reads current
                                // positions. The offset is the second child's Y inside the panel
                                // plus the panel's top margin, so Y 300 with a top margin of 20
                                // scrolls to 320.
                                scrollViewer.UpdateLayout();
                                StackPanel stackPanel = (StackPanel)scrollViewer.Content;
                                scrollViewer.ScrollToVerticalOffset(((FrameworkElement)stackPanel.Children[1]).TranslatePoint(new Point(), stackPanel).Y + stackPanel.Margin.Top);
                            }
                            return;
                        }
                        // Nothing is started unless BrowseId is "UC" followed by exactly 22
                        // letters, digits, underscores or hyphens.
                        if (!Regex.IsMatch(entry.detail.BrowseId, "^UC[A-Za-z0-9_-]{22}$"))
                        {
                            return;
                        }
                        ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(folder, "YouTube Music.exe"), "youtubemusic://artist%20" + entry.detail.BrowseId);
                        // With shell execute off, the executable in the installation folder is
                        // started directly with the built argument.
                        startInfo.UseShellExecute = false;
                        // Start can return null, hence the conditional Dispose. The handle is not
                        // kept.
                        Process.Start(startInfo)?.Dispose();
                        return;
                    }
                    if (entry.view.blockSource.PlayCatalogSong == null)
                    {
                        return;
                    }
                    try
                    {
                        // Playback runs on a worker thread. Any failure shows the notice, and only
                        // while the owner window is still visible.
                        await Task.Run(() => entry.view.blockSource.PlayCatalogSong(entry.id));
                    }
                    catch (Exception)
                    {
                        notice();
                    }
                }
                finally
                {
                    opening = false;
                }
            }
        }
    }
}
