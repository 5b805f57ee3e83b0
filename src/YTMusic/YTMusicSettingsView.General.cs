/*
 * Builds the General settings page and the modal dialog used to edit the blocked-songs and
 * blocked-artists lists. BuildGeneral lays the page out top to bottom from the model's values.
 * Many labels start empty, and delegates added to generalTranslations write their English or
 * Spanish text later. Each blocklist card's button calls OpenSongManager, which splits the stored
 * newline-separated list and builds a two-column dialog: catalog search on the left, blocked
 * entries on the right. It hands the dialog's controls to a BlockDialog that runs searching and
 * redrawing. SongRow draws one entry for either column, and CommitBlock sends each block or
 * unblock through changeBlock, showing failures in a status line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MelvaVio.YTMusic
{
    internal sealed partial class YTMusicSettingsView
    {
        /// <summary>
        /// Reads the starting values from m into the toggle and number-card fields. Children are
        /// appended in the order they appear on screen, so moving a call moves its row on the page.
        /// </summary>
        UIElement BuildGeneral(YTMusicSettingsModel m)
        {
            // The heading starts with empty text; nothing in this method assigns
            // generalTitle.Text.
            generalTitle = Ui.Text("", 29, Ui.Foreground, FontWeights.Bold);
            StackPanel panel = BasePage(generalTitle);
            GeneralSection(panel, "General preferences", "Preferencias generales");
            Grid languageRow = new Grid();
            languageRow.ColumnDefinitions.Add(new ColumnDefinition());
            // The first column takes the remaining width by star sizing, and the combo box gets a
            // fixed 174 px column.
            languageRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(174) });
            StackPanel languageText = new StackPanel();
            languageLabel = Ui.Text("", 16, Ui.Foreground, FontWeights.SemiBold);
            languageHint = Ui.Text("", 12, Ui.Foreground, FontWeights.Normal);
            languageHint.Margin = new Thickness(0, 2, 12, 0);
            // The hint is collapsed, so it takes no space and only the label with its leader
            // shows.
            languageText.Children.Add(WithLeader(languageLabel)); languageHint.Visibility = Visibility.Collapsed;
            languageRow.Children.Add(languageText); languageText.VerticalAlignment = VerticalAlignment.Center;
            // SelectedIndex is 1 (Español) when spanish is set, and 0 (English) otherwise.
            language = new ComboBox { ItemTemplate = (DataTemplate)System.Windows.Markup.XamlReader.Parse("<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><StackPanel Orientation='Horizontal'><Image Source='{Binding Flag}' Width='24' Height='16' Margin='0,0,8,0'/><TextBlock Text='{Binding Label}' FontSize='15' VerticalAlignment='Center'/></StackPanel></DataTemplate>"), Height = 40, FontFamily = Ui.BodyFont(), FontSize = 15, ItemsSource = new string[] { "English", "Español" }, SelectedIndex = spanish ? 1 : 0 };
            Grid.SetColumn(language, 1); languageRow.Children.Add(language);
            panel.Children.Add(ConsoleRow(languageRow));
            // ComboBox raises no event when IsDropDownOpen changes, so a property-descriptor
            // value-changed hook passes each new open state to AnimateLanguageMenu.
            DependencyPropertyDescriptor menuState = DependencyPropertyDescriptor.FromProperty(ComboBox.IsDropDownOpenProperty, typeof(ComboBox));
            EventHandler animateMenu = delegate { AnimateLanguageMenu(language.IsDropDownOpen); };
            // The descriptor keeps a reference to the combo box and handler, so the handler is
            // removed when the window closes rather than left registered.
            menuState.AddValueChanged(language, animateMenu); Closed += delegate { menuState.RemoveValueChanged(language, animateMenu); };
            // Each SettingToggle returns the toggle and outputs its info text. The fair toggle is
            // created here but only added to the page later, under Request limits.
            requestsOpen = SettingToggle(m.AcceptSongRequests, out requestInfo); duplicates = SettingToggle(m.AllowDuplicateSongs, out duplicateInfo); fair = SettingToggle(m.UseFairRequesterOrder, out fairInfo);
            panel.Children.Add(ConsoleRow(WrapSetting(requestsOpen, requestInfo))); panel.Children.Add(ConsoleRow(WrapSetting(duplicates, duplicateInfo)));
            GeneralSection(panel, "Playback and queue", "Reproducción y cola");
            // NumberCard adds its own card to panel and limits the value to the given range. Here
            // that is 0 to 86400 seconds (24 × 3600, one day). The two strings are the English and
            // Spanish descriptions.
            durationLimit = NumberCard(panel, m.DurationLimitSeconds, 0, 86400, out durationLabel, "Maximum duration, in seconds, of a song accepted into the request queue.", "Duración máxima, en segundos, que puede tener una canción para entrar en la cola.");
            GeneralSection(panel, "Request limits", "Límites de solicitudes"); panel.Children.Add(ConsoleRow(WrapSetting(fair, fairInfo)));
            // Per-user pending requests are bounded 0–100. The following cards use 0–1000 per
            // stream, 0–10 preview songs and 0–100 skip votes.
            maxValue = NumberCard(panel, m.MaximumActiveRequestsPerUser, 0, 100, out maxLabel, "Pending requests allowed per person.", "Máximo de canciones que una persona puede tener en la cola al mismo tiempo.");
            streamLimit = NumberCard(panel, m.PerStreamLimit, 0, 1000, out streamLabel, "Total requests available to everyone in each stream.", "Total de canciones que se pueden pedir entre todos en cada directo.");
            previewCount = NumberCard(panel, m.QueuePreviewCount, 0, 10, out previewLabel, "Songs shown when someone asks for the queue in chat.", "Cantidad de canciones que aparecen al consultar la cola en el chat.");
            skipVotes = NumberCard(panel, m.SkipVotes, 0, 100, out votesLabel, "Votes needed to skip the current song.", "Número de votos necesarios para pasar de la canción actual a la siguiente.");
            // GeneralSection appends its heading as the panel's last child, so reading index Count
            // - 1 right after the call captures the Chat heading.
            GeneralSection(panel, "Chat", "Chat"); chatHeading = (FrameworkElement)panel.Children[panel.Children.Count - 1]; announce = Ui.Toggle("", m.AnnounceSongs, Amber);
            TextBlock chatHint = GeneralHint(); chatHint.Margin = new Thickness(21, 12, 0, 0);
            // Each run of this delegate rebuilds the hint's inlines in the current language.
            // Clearing first stops an earlier language's text and link from piling up.
            generalTranslations.Add(delegate
            {
                chatHint.Inlines.Clear();
                chatHint.Inlines.Add(new Run(T("Edit the song announcement in ", "Edita el anuncio de canción en ")));
                Hyperlink chatResponsesLink = new Hyperlink(new Run(T("‘Chat Responses’", "‘Respuestas de Chat’"))) { Foreground = Ui.B(Amber), FontStyle = FontStyles.Italic };
                chatResponsesLink.Click += delegate
                {
                    ShowPage("responses");
                    // BeginInvoke at Loaded priority waits until the newly shown page has been
                    // laid out. The offset is the heading's Y inside the content panel plus that
                    // panel's top margin. For example, a heading at Y 640 in a panel with a 24 px
                    // top margin scrolls to 664.
                    Dispatcher.BeginInvoke(new Action(delegate { ScrollViewer responsesScroll = (ScrollViewer)pages["responses"]; responsesScroll.UpdateLayout(); FrameworkElement responsesPanel = (FrameworkElement)responsesScroll.Content; responsesScroll.ScrollToVerticalOffset(announcementsHeading.TranslatePoint(new Point(0, 0), responsesPanel).Y + responsesPanel.Margin.Top); }), DispatcherPriority.Loaded);
                };
                chatHint.Inlines.Add(chatResponsesLink);
            });
            panel.Children.Add(ConsoleRow(WrapSetting(announce, chatHint)));
            // A null BlockedVideos becomes an empty string, so the Split in OpenSongManager yields
            // an empty list instead of failing.
            GeneralSection(panel, "Blocklists", "Bloqueos"); blockedIds = m.BlockedVideos ?? "";
            StackPanel songBlockText = new StackPanel(); blocksLabel = Ui.Text("", 16, Ui.Foreground, FontWeights.SemiBold); songBlockText.Children.Add(blocksLabel);
            manageBlocks = ConsoleButton(false, false); manageBlocks.HorizontalAlignment = System.Windows.HorizontalAlignment.Left; manageBlocks.Margin = new Thickness(0, 10, 0, 0); songBlockText.Children.Add(manageBlocks);
            // Passing false marks this as the song card, so AddBlockCard also appends the Guide
            // element after it.
            AddBlockCard(panel, songBlockText, manageBlocks, false); manageBlocks.Click += delegate { OpenSongManager(false); };
            Button artistButton = ConsoleButton(false, false); artistButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left; artistButton.Margin = new Thickness(0, 8, 0, 0);
            StackPanel artistCard = new StackPanel(); TextBlock artistTitle = Ui.Text("", 16, Ui.Foreground, FontWeights.SemiBold); artistCard.Children.Add(artistTitle); artistCard.Children.Add(artistButton);
            AddBlockCard(panel, artistCard, artistButton, true);
            // The artist card's title and button text exist only through this delegate; they stay
            // blank until it runs.
            generalTranslations.Add(delegate { artistTitle.Text = T("Blocked Artists", "Artistas Bloqueados"); artistButton.Content = T("Edit", "Editar"); });
            artistButton.Click += delegate { OpenSongManager(true); };
            // UpdateLanguage lists three languages, so index 2 is Portuguese; changingLanguage
            // stops the handler from reacting when the selection is set from code.
            language.SelectionChanged += delegate { if (changingLanguage) { return; } portuguese = language.SelectedIndex == 2; spanish = language.SelectedIndex == 1; UpdateLanguage(); };
            return panel;
        }
        /// <summary>
        /// Adds a localized note under the card's content and sizes the button. It wraps the
        /// content in a borderless console row and appends it to parent. Only the song card
        /// (artists false) is followed by Guide.
        /// </summary>
        void AddBlockCard(Panel parent, StackPanel panel, Button button, bool artists)
        {
            // The note is created empty and receives its text only from the translation delegate.
            TextBlock note = GeneralHint(); note.Margin = new Thickness(0, 11, 0, 0); generalTranslations.Add(delegate { note.Text = artists ? T("Review the artists whose songs cannot be requested.", "Revisa los artistas cuyas canciones no se pueden solicitar.") : T("Find a song to block or allow it again.", "Busca una canción para bloquearla o volver a permitirla."); }); panel.Children.Add(note);
            button.MinWidth = 88; button.Height = 36; button.FontSize = 14; button.Padding = new Thickness(14, 5, 14, 5); Border blockedCard = ConsoleRow(panel); blockedCard.BorderThickness = new Thickness(0);
            parent.Children.Add(blockedCard);
            if (!artists)
            {
                parent.Children.Add(Guide());
            }
        }
        /// <summary>
        /// Serves both lists: artists chooses blockedArtists and artistDetails, otherwise
        /// blockedIds and songDetails. ShowDialog at the end blocks until the dialog closes.
        /// </summary>
        void OpenSongManager(bool artists)
        {
            // The blocked list is held as newline-separated text; blank lines are dropped, so
            // CR/LF pairs and trailing newlines add no empty ids. This local copy is edited in
            // place as blocks are committed, and BlockDialog writes it back to the field each time.
            List<string> ids = new List<string>((artists ? blockedArtists : blockedIds).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)); MusicSearchItem[] results = new MusicSearchItem[0];
            Dictionary<string, MusicSearchItem> details = artists ? artistDetails : songDetails;
            // Width is 900 or the owner's current width, whichever is smaller. Height follows
            // content, capped at the work area.
            Window dialog = new Window { Title = artists ? T("Blocked Artists", "Artistas Bloqueados") : blocksLabel.Text, Owner = this, Width = Math.Min(900, ActualWidth), SizeToContent = SizeToContent.Height, MaxHeight = SystemParameters.WorkArea.Height, MinWidth = 570, MinHeight = 340, WindowStartupLocation = WindowStartupLocation.CenterOwner, Background = Ui.B(Ui.C("#101216")), FontFamily = Ui.BodyFont() };
            DockPanel body = new DockPanel { Margin = new Thickness(20) };
            // With no system window style, WindowParts supplies the chrome and title bar.
            // CanMinimize leaves the dialog without a resize border.
            dialog.WindowStyle = WindowStyle.None; dialog.ResizeMode = ResizeMode.CanMinimize; WindowParts.ApplyChrome(dialog, 8, false); WindowParts.AnimateWindow(dialog, true);
            // Keying the style by ScrollBar's type makes it the implicit style for every scrollbar
            // inside the dialog.
            dialog.Resources.Add(typeof(System.Windows.Controls.Primitives.ScrollBar), BuildScrollBarStyle()); DockPanel chromed = new DockPanel(); Grid titleBar = WindowParts.TitleBar(dialog, dialog.Title, true); DockPanel.SetDock(titleBar, Dock.Top); chromed.Children.Add(titleBar); chromed.Children.Add(body); dialog.Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Ui.B(ShellDivider), Child = chromed };
            // The text is replaced by two runs: an amber "//  " prefix followed by the title.
            TextBlock dialogTitle = Ui.Text(dialog.Title, 26, Ui.Foreground, FontWeights.Bold); dialogTitle.FontFamily = Ui.DisplayFont(); dialogTitle.Inlines.Clear(); dialogTitle.Inlines.Add(new Run("//  ") { Foreground = Ui.B(Amber) }); dialogTitle.Inlines.Add(new Run(dialog.Title));
            Border dialogTitleLine = new Border { Child = dialogTitle, Padding = new Thickness(0, 0, 0, 8), BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Ui.B(Amber) }; DockPanel.SetDock(dialogTitleLine, Dock.Top); body.Children.Add(dialogTitleLine);
            TextBlock dialogHint = Ui.Text(artists ? T("Blocking an artist immediately prevents new requests for their songs.", "Al bloquear un artista, sus canciones dejan de admitirse de inmediato.") : T("Blocking a song immediately prevents new requests for it.", "Al bloquear una canción, deja de admitirse de inmediato."), 14, Ui.Secondary, FontWeights.Normal); dialogHint.FontSize = 13; dialogHint.Margin = new Thickness(0, 6, 0, 12); DockPanel.SetDock(dialogHint, Dock.Top); body.Children.Add(dialogHint);
            // A first click into an unfocused box that has text selects all of it. Marking the
            // event handled stops that click from placing the caret and dropping the selection.
            DockPanel searchRow = SearchField(out var input, out var search); input.PreviewMouseLeftButtonDown += (s, e) => { if (!input.IsKeyboardFocusWithin && input.Text.Length > 0) { input.SelectAll(); e.Handled = true; } };
            TextBlock status = Ui.Text(artists ? T("Search by artist or song, then press Enter.", "Busca por artista o canción y pulsa Enter.") : T("Enter a title or YouTube link and press Enter.", "Escribe un título o pega un enlace de YouTube y pulsa Enter."), 13, Ui.Secondary, FontWeights.Normal);
            TextBlock count = Ui.Text("", 13, Ui.Secondary, FontWeights.Normal); Button done = ConsoleButton(false, false);
            done.Content = T("Done", "Listo"); done.Width = 94; done.Height = 36; done.Margin = new Thickness(0, 0, 31, 0); done.HorizontalAlignment = HorizontalAlignment.Right; done.Click += (s, e) => dialog.Close(); DockPanel.SetDock(done, Dock.Bottom); body.Children.Add(done);
            // Everything docked Top or Bottom is added before lists. As the last child, lists
            // fills the remaining space.
            Grid lists = new Grid(); lists.ColumnDefinitions.Add(new ColumnDefinition()); lists.ColumnDefinitions.Add(new ColumnDefinition()); body.Children.Add(lists);
            StackPanel matches = SongColumn(lists, 0, searchRow, status);
            // The right column reuses a search field as a filter over blocked entries, with count
            // as its note line.
            DockPanel blockHeader = SearchField(out var filter, out var findBlocked); StackPanel bans = SongColumn(lists, 1, blockHeader, count);
            AutomationProperties.SetName(filter, dialog.Title);

            Grid columnLabels = new Grid();
            columnLabels.ColumnDefinitions.Add(new ColumnDefinition());
            columnLabels.ColumnDefinitions.Add(new ColumnDefinition());
            TextBlock matchesLabel = Ui.Text(T("Search catalog", "Buscar en el catálogo"), 14, Ui.Foreground, FontWeights.SemiBold);
            TextBlock bansLabel = Ui.Text(dialog.Title, 14, Ui.Foreground, FontWeights.SemiBold);
            Grid.SetColumn(bansLabel, 1);
            columnLabels.Children.Add(matchesLabel);
            columnLabels.Children.Add(bansLabel);
            DockPanel.SetDock(columnLabels, Dock.Top);
            // Inserting just before lists keeps lists as the last child, so it still fills.
            // Appending would make the labels fill instead.
            body.Children.Insert(body.Children.IndexOf(lists), columnLabels);
            // BlockDialog holds the dialog's state and handlers; each committed block or unblock is
            // written back to the view's lists.
            BlockDialog block = new BlockDialog { ids = ids, results = results, details = details, dialog = dialog, input = input, search = search, status = status, count = count,
                matches = matches, filter = filter, findBlocked = findBlocked, bans = bans, view = this, artists = artists };
            // The redraw delegates point at the BlockDialog's own methods, so its handlers can
            // redraw either column.
            block.redraw = block.RedrawMatches; block.redrawBans = block.RedrawBans;
            search.Click += block.SearchClicked; input.KeyDown += block.InputKeyDown;
            filter.TextChanged += block.FilterChanged; filter.KeyDown += block.FilterKeyDown; findBlocked.Click += block.FindBlockedClicked;
            // There is no refresh button: once loaded, the dialog focuses the search box and reloads both lists.
            dialog.Loaded += block.RefreshClicked;
            // Draws the matches column once with the empty results array before the dialog is
            // shown.
            block.redraw();
            // Loaded handlers run in subscription order, so the pulse starts after RefreshClicked.
            dialog.Loaded += delegate { PulseSearch(search); };
            dialog.ShowDialog();
        }
        /// <summary>
        /// Nudges the button's content down 2 px and back, over 85 ms each way. It does nothing
        /// when client-area animation is off or the template has no part named pressContent.
        /// FillBehavior.Stop returns the offset to 0 when the animation ends.
        /// </summary>
        static void PulseSearch(Button button)
        {
            if (!SystemParameters.ClientAreaAnimation) { return; }
            // Forces the template to be applied so that FindName can locate the part before the
            // button has rendered.
            button.ApplyTemplate();
            ContentPresenter content = button.Template.FindName("pressContent", button) as ContentPresenter;
            if (content == null) { return; }
            TranslateTransform translate = new TranslateTransform();
            content.RenderTransform = translate;
            translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(0, 2, TimeSpan.FromMilliseconds(85))
            {
                AutoReverse = true,
                FillBehavior = FillBehavior.Stop
            });
        }
        /// <summary>
        /// The search button docks right. The text box and clear button share one grid cell, with
        /// the button drawn over the box; the box's 32 px right padding keeps typed text out from
        /// under it.
        /// </summary>
        DockPanel SearchField(out TextBox fieldBox, out Button submit)
        {
            DockPanel group = new DockPanel(); Button search = ConsoleButton(false, true);
            search.UseLayoutRounding = true; search.SnapsToDevicePixels = true;
            search.Content = T("Search", "Buscar"); search.Width = 94; search.Margin = new Thickness(6, 0, 0, 0); search.Height = 34; DockPanel.SetDock(search, Dock.Right); group.Children.Add(search);
            TextBox input = Ui.TextBox("", false, false, 3); input.Cursor = Cursors.IBeam; EditClicks(input);
            input.CaretBrush = Brushes.White;
            input.MinHeight = 32; input.Padding = new Thickness(3, 4, 32, 4); input.Background = Ui.B(Ui.C("#15171C")); input.BorderBrush = Ui.B(Ui.Outline);
            Grid inputRow = new Grid(); inputRow.Children.Add(input);
            Button clear = ClearButton(true);
            ToolTip clearTip = DarkToolTip();
            // Centers the tooltip horizontally under the button, 6 px below it. For a 24 px button
            // and a 100 px tip, x = (24 − 100) / 2 = −38.
            clearTip.CustomPopupPlacementCallback = (size, target, offset) => new[] { new CustomPopupPlacement(new Point((target.Width - size.Width) / 2, target.Height + 6), PopupPrimaryAxis.Horizontal) };
            clearTip.Content = T("Clear search", "Borrar búsqueda");
            clear.ToolTip = clearTip;
            inputRow.Children.Add(clear); group.Children.Add(inputRow);
            // Clearing puts focus back in the box so typing can continue at once.
            clear.Click += delegate
            {
                input.Clear();
                input.Focus();
            };
            fieldBox = input;
            submit = search;
            return group;
        }
        /// <summary>
        /// Returns true only when changeBlock ran without throwing. A missing callback is raised as
        /// an exception, so it shares the catch path that writes the message in red into status.
        /// </summary>
        bool CommitBlock(bool artists, bool block, string key, string label, TextBlock status)
        {
            try
            {
                if (changeBlock == null)
                {
                    throw new InvalidOperationException(T("Update the Settings action to edit this list.", "Actualiza la acción de Settings para editar la lista."));
                }
                changeBlock(artists, block, key, label);
                return true;
            }
            catch (Exception error)
            {
                status.Text = error.Message;
                status.Foreground = Ui.B(Ui.Red);
                return false;
            }
        }
        /// <summary>
        /// Builds one dialog column: header, note and a scroll area, all stacked in a DockPanel.
        /// Returns the inner StackPanel that callers fill with rows.
        /// </summary>
        static StackPanel SongColumn(Grid grid, int column, FrameworkElement header, TextBlock note)
        {
            DockPanel wrapper = new DockPanel { Margin = new Thickness(0, 10, 14, 20) }; Grid.SetColumn(wrapper, column); grid.Children.Add(wrapper);
            header.Margin = new Thickness(0, 0, 17, 0);
            header.Height = 36;
            DockPanel.SetDock(header, Dock.Top); wrapper.Children.Add(header);
            // A 40 px height with a 20 px line height fits exactly two lines before the text is
            // trimmed with an ellipsis.
            note.Height = 40;
            note.LineHeight = 20;
            note.TextWrapping = TextWrapping.Wrap;
            note.TextTrimming = TextTrimming.CharacterEllipsis;
            note.Margin = new Thickness(0, 8, 0, 8);
            DockPanel.SetDock(note, Dock.Top);
            wrapper.Children.Add(note);
            StackPanel panel = new StackPanel();
            // A fixed 384 px height and an always-visible scrollbar keep both columns the same
            // size whatever their row counts.
            ScrollViewer scroll = new ScrollViewer { Content = panel, Height = 384, MaxHeight = 384, VerticalAlignment = VerticalAlignment.Top, VerticalScrollBarVisibility = ScrollBarVisibility.Visible };
            EnableMiddleScroll(scroll);
            wrapper.Children.Add(scroll);
            return panel;
        }
        /// <summary>
        /// Builds a 72 px card for one id. When enabled, it shows an action button that calls
        /// clicked through CatalogEntry; otherwise it shows the action as italic muted text.
        /// </summary>
        Border SongRow(bool artists, string id, string name, string action, Color color, bool enabled, Action clicked)
        {
            DockPanel row = new DockPanel();
            CatalogEntry entry = new CatalogEntry { view = this, artists = artists, id = id, clicked = clicked };
            if (enabled)
            {
                // Amber selects the console button style; any other color uses Ui.Button with the
                // press animation.
                Button button = color == Amber ? ConsoleButton(false, false) : AnimatePress(Ui.Button(action, color, false, true));
                button.Content = action;
                button.Height = 34;
                button.MinWidth = 102;
                button.FontSize = 12;
                button.Margin = new Thickness(10, 0, 10, 0);
                button.VerticalAlignment = VerticalAlignment.Center;
                button.Click += entry.LinkClicked;
                DockPanel.SetDock(button, Dock.Right); row.Children.Add(button);
            }
            else
            {
                TextBlock alreadyBlocked = Ui.Text(action, 12, Ui.Muted, FontWeights.Normal);
                alreadyBlocked.FontStyle = FontStyles.Italic;
                alreadyBlocked.VerticalAlignment = VerticalAlignment.Center;
                alreadyBlocked.Margin = new Thickness(10, 0, 6, 0);
                DockPanel.SetDock(alreadyBlocked, Dock.Right); row.Children.Add(alreadyBlocked);
            }
            // A cached detail replaces the passed name with its Title; with no detail, the given
            // name is shown.
            MusicSearchItem detail; (artists ? artistDetails : songDetails).TryGetValue(id, out detail);
            if (detail != null) { name = detail.Title; }
            entry.detail = detail;
            string artwork = detail == null ? null : detail.Artwork;
            // For songs with no artwork, an id of exactly 11 letters, digits, '_' or '-' (the
            // YouTube video id form) gets its standard thumbnail URL.
            if (string.IsNullOrEmpty(artwork) && !artists && Regex.IsMatch(id, "^[A-Za-z0-9_-]{11}$")) { artwork = "https://i.ytimg.com/vi/" + id + "/mqdefault.jpg"; }
            Uri artworkUri;
            // Only absolute https URLs produce a cover. A null or relative artwork value fails
            // here and the row has no image.
            if (Uri.TryCreate(artwork, UriKind.Absolute, out artworkUri) && artworkUri.Scheme == "https")
            {
                BitmapImage image;
                if (!coverCache.TryGetValue(artwork, out image))
                {
                    // Once the cache reaches 240 entries, it is emptied completely before the new
                    // image is added.
                    if (coverCache.Count >= 240) { coverCache.Clear(); }
                    image = new BitmapImage(artworkUri); coverCache[artwork] = image;
                }
                Border cover = new Border { CornerRadius = new CornerRadius(7), Width = 48, Height = 48, Margin = new Thickness(0, 0, 10, 0), Background = new ImageBrush(image) { Stretch = Stretch.UniformToFill, AlignmentX = AlignmentX.Center, AlignmentY = AlignmentY.Center } };
                row.Children.Add(cover);
            }
            StackPanel text = new StackPanel { VerticalAlignment = VerticalAlignment.Center }; var title = Ui.Text(name, 14, Ui.Foreground, FontWeights.SemiBold); title.TextWrapping = TextWrapping.NoWrap; title.TextTrimming = TextTrimming.CharacterEllipsis; entry.title = title;
            // Songs link to the watch page with the escaped id. Artists link only when the detail
            // has a BrowseId; otherwise destination is null and the title stays plain text.
            string destination = !artists ? "https://music.youtube.com/watch?v=" + Uri.EscapeDataString(id) : detail != null && !string.IsNullOrEmpty(detail.BrowseId) ? "https://music.youtube.com/channel/" + Uri.EscapeDataString(detail.BrowseId) : null;
            entry.destination = destination;
            if (destination != null)
            {
                // A plain title link connects named results to their YouTube Music item without adding extra
                // click targets to every matching song row.
                Hyperlink link = new Hyperlink(new Run(name)); link.Foreground = title.Foreground; link.TextDecorations = null;
                ToolTip linkTip = DarkToolTip(); linkTip.Content = T("Open in YouTube Music", "Abrir en YouTube Music");
                linkTip.Placement = PlacementMode.Mouse; link.ToolTip = linkTip;
                // Centering the transform origin makes the title scale about its middle. Left
                // alignment keeps the TextBlock only as wide as its text.
                ScaleTransform titleScale = new ScaleTransform(1, 1); title.RenderTransform = titleScale; title.HorizontalAlignment = System.Windows.HorizontalAlignment.Left; title.RenderTransformOrigin = new Point(.5, .5);
                // The link animates the title on press and hover and opens the item in Pear Desktop.
                CatalogLink catalogLink = new CatalogLink { entry = entry, link = link, titleScale = titleScale }; catalogLink.pressTitle = catalogLink.AnimateTitle;
                // Press, release and leave events drive the title's scale animation, while enter
                // and leave toggle its highlight.
                title.PreviewMouseLeftButtonDown += catalogLink.TitleMouseDown; title.PreviewMouseLeftButtonUp += catalogLink.TitleMouseUp; title.MouseLeave += catalogLink.TitleMouseLeave; title.MouseEnter += catalogLink.Highlight; title.MouseLeave += catalogLink.Unhighlight;
                link.Click += catalogLink.OpenClicked;
                // The title's inlines are replaced by the link, so the name is shown only through
                // the link's run.
                title.Inlines.Clear(); title.Inlines.Add(link);
            }
            text.Children.Add(title);
            if (detail != null)
            {
                // Artist and album each add a muted line under the title, but only when non-blank.
                foreach (string secondary in new[] { detail.Artist, detail.Album })
                {
                    if (!string.IsNullOrWhiteSpace(secondary)) { TextBlock line = Ui.Text(secondary, 12, Ui.Muted, FontWeights.Normal); line.TextWrapping = TextWrapping.NoWrap; line.TextTrimming = TextTrimming.CharacterEllipsis; text.Children.Add(line); }
                }
            }
            // Each card is 72 px tall with 6 px below it, so rows stack evenly in the column.
            row.Children.Add(text); Border card = Ui.Card(row); card.Background = Ui.B(Ui.C("#232323")); card.BorderBrush = Ui.B(Ui.C("#313131")); card.Height = 72; card.CornerRadius = new CornerRadius(9); card.Padding = new Thickness(8); card.Margin = new Thickness(0, 0, 0, 6); return card;
        }
    }
}
