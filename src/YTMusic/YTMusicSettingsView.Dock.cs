/*
 * Builds the dock page of the settings window from reusable WPF pieces: amber-edged section
 * headings, number cards that pair a slider with a clamped text box, toggle rows with hint text,
 * and a compatibility panel. Labels and hints start with empty text and get their strings from
 * callbacks added to generalTranslations, so their text appears when those callbacks run and
 * changes language each time they rerun. BuildDock adds the page's parts in display order and then
 * resets the top margins of its children so the spacing is even. PlayerPreview draws over an
 * embedded screenshot, and HighlightLocation recolours phrases in a text block after its text is
 * set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace MelvaVio.YTMusic
{
    internal sealed partial class YTMusicSettingsView : Window
    {
        /// <summary>
        /// Adds a heading bar to parent. Its text comes only from the registered translation
        /// callback and is upper-cased with the invariant culture, so "WebSocket server" shows as
        /// "WEBSOCKET SERVER". The 5-wide left border draws the amber stripe.
        /// </summary>
        private void GeneralSection(Panel parent, string en, string es)
        {
            TextBlock heading = Ui.Text("", 20, Amber, System.Windows.FontWeights.Bold);
            heading.FontFamily = Ui.DisplayFont();
            // The lambda captures this heading, so every translation pass rewrites the same
            // element instead of creating a new one.
            generalTranslations.Add(() => heading.Text = T(en, es).ToUpperInvariant());
            heading.Margin = new Thickness(0);
            Border section = new Border { Child = heading, Background = Ui.B(Ui.C("#1D1F24")), CornerRadius = new CornerRadius(2),
                Margin = new Thickness(0, 10, 0, 4), BorderBrush = Ui.B(Amber), BorderThickness = new Thickness(5, 0, 0, 0), Padding = new Thickness(11, 7, 10, 7) };
            parent.Children.Add(section);
        }

        /// <summary>
        /// Builds a card with a label row, a slider and a centred text box that stay in sync, and
        /// returns the text box so the caller can read the value. The label comes back through the
        /// out parameter so the caller sets its text. When min is 0 the setting gets an on/off
        /// toggle. Typed values are clamped to 1..max whatever min is.
        /// </summary>
        private TextBox NumberCard(Panel parent, int value, int min, int max, out TextBlock label,
            string en, string es)
        {
            StackPanel content = new StackPanel();
            label = Ui.Text("", 16, Ui.Foreground, System.Windows.FontWeights.SemiBold);
            label.FontFamily = Ui.SemiBoldFont();
            label.FontSize = 16;
            DockPanel row = new DockPanel();
            content.Children.Add(row);

            DockPanel controls = new DockPanel { Width = 450, MaxWidth = 450, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Margin = new Thickness(0, 8, 0, 8) };
            TextBox input = ConsoleInput(value.ToString(), false); input.TextAlignment = TextAlignment.Center;
            input.BorderThickness = new Thickness(1.5);
            input.Width = 110; input.Height = input.MinHeight = 38;
            input.Padding = new Thickness(6, 1, 6, 1); input.VerticalContentAlignment = VerticalAlignment.Center;
            input.FontSize = 15;
            input.Foreground = System.Windows.Media.Brushes.White;
            input.BorderBrush = Ui.B(Amber);
            // The grid holds the clear button in the same cell as the text box, so the button
            // overlays the input.
            Grid editor = new Grid();
            editor.Children.Add(input);
            DockPanel.SetDock(editor, Dock.Right); controls.Children.Add(editor);
            Button clear = ClearButton(false);
            clear.Visibility = Visibility.Hidden;
            editor.Children.Add(clear);
            // Measures the current text in the input's font and places the clear button just right
            // of the centred text, at most 24 from the right edge. With width 110 and text 30
            // wide: (110+30)/2-6 = 64. With text 90 wide: 94, capped to 86.
            Action positionClear = () => {
                TextBlock measure = new TextBlock {
                    Text = input.Text, FontFamily = input.FontFamily, FontSize = input.FontSize };
                measure.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                double left = Math.Min(input.Width - 24, (input.Width + measure.DesiredSize.Width) / 2 - 6);
                clear.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                clear.Margin = new Thickness(left, 0, 0, 0);
            };
            input.TextChanged += (sender, arguments) => positionClear();
            input.GotKeyboardFocus += (sender, arguments) => {
                // While focused, the padding shifts the text left to leave room for the button.
                input.Padding = new Thickness(3, 1, 19, 1); positionClear(); clear.Visibility = Visibility.Visible; };
            input.LostKeyboardFocus += (sender, arguments) => { input.Padding = new Thickness(6, 1, 6, 1);
                // An empty box on focus loss becomes "1". The clamping TextChanged handler then
                // sets the slider to 1.
                clear.Visibility = Visibility.Hidden; if (input.Text.Length == 0) input.Text = "1"; };
            clear.Click += (sender, arguments) => { input.Clear(); input.Focus(); };
            // The first click on an unfocused box focuses it and puts the caret at the end.
            // Handled stops the default caret placement at the click point.
            input.PreviewMouseLeftButtonDown += (sender, e) => { if (!input.IsKeyboardFocusWithin) { e.Handled = true; input.Focus(); input.CaretIndex = input.Text.Length; } };
            // This value is used only when value is 0 or less and min is 0: 600 if max is 86400,
            // 10 if max is 1000, otherwise 5.
            int fallback = max == 86400 ? 600 : max == 1000 ? 10 : 5;
            // For example, value 0 with min 0 and max 1000 shows "10", value 0 with min 3 shows
            // "3", and value 25 shows "25".
            input.Text = (value > 0 ? value : (min == 0 ? fallback : min)).ToString();
            // The slider starts from the parsed text. IsMoveToPointEnabled makes a click on the
            // track jump straight to that point.
            Slider slider = new Slider {
                Minimum = 1, Maximum = max, Value = int.Parse(input.Text), TickFrequency = 1, IsSnapToTickEnabled = false,
                IsMoveToPointEnabled = true, SmallChange = 1, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center
            };
            if (min == 0) {
                CheckBox enabled = Ui.Toggle("", value > 0, Amber);
                enabled.Margin = new Thickness(0, 0, 12, 0); enabled.Width = 42; enabled.ClipToBounds = true;
                DockPanel.SetDock(enabled, Dock.Right); row.Children.Add(enabled);
                // Stores the toggle in switches under this input.
                switches[input] = enabled;
                // Enables or disables the slider and editor together with the toggle and fades
                // them to 0.45 opacity over 140 ms when off. It runs once right away so the first
                // state matches value > 0.
                Action sync = () => {
                    slider.IsEnabled = editor.IsEnabled = enabled.IsChecked == true;
                    double opacity = slider.IsEnabled ? 1 : 0.45;
                    foreach (UIElement control in new UIElement[] { slider, editor })
                        control.BeginAnimation(OpacityProperty, new DoubleAnimation(opacity, TimeSpan.FromMilliseconds(140)));
                };
                enabled.Checked += (sender, arguments) => sync();
                enabled.Unchecked += (sender, arguments) => sync();
                sync(); ToggleHint(enabled);
            }
            // This flag stops a loop: a slider change writes the text, and without the flag the
            // TextChanged handler would write the slider back.
            bool draggingValue = false;
            slider.ValueChanged += (sender, e) => { draggingValue = true; input.Text = ((int)Math.Round(slider.Value)).ToString(); draggingValue = false; };
            // Empty text is left alone so the user can clear the box and retype; losing focus
            // fills it in. All-digit text too big for long counts as max, and other text that
            // won't parse falls back to the slider value. The result is then clamped, so with max
            // 1000, "5000" becomes 1000, "0" and "-3" become 1, and "12a" reverts to the slider
            // value.
            input.TextChanged += (sender, e) => {
                if (draggingValue || input.Text.Length == 0) return;
                long requested;
                if (!long.TryParse(input.Text, out requested))
                    requested = Regex.IsMatch(input.Text, "^\\d+$") ? max : (int)slider.Value;
                int number = (int)Math.Max(1, Math.Min(max, requested));
                // Rewriting the text runs this handler again, but then the text already equals
                // number, so it stops there.
                if (input.Text != number.ToString()) { input.Text = number.ToString(); input.CaretIndex = input.Text.Length; }
                slider.Value = number;
            };
            row.Children.Add(WithLeader(label)); controls.Children.Add(slider);
            TextBlock hint = GeneralHint(); generalTranslations.Add(() => hint.Text = T(en, es));
            hint.FontFamily = Ui.BodyFont();
            hint.FontSize = 14;
            hint.Margin = new Thickness(0, 4, 0, 5); hint.FontStyle = System.Windows.FontStyles.Italic;
            // The hint sits under the controls, and its text comes from the translation callback.
            content.Children.Add(controls); hint.Margin = new Thickness(0, 16, 0, 0); content.Children.Add(hint);
            Border card = ConsoleRow(content); card.Padding = new Thickness(16, 16, 0, 16);
            parent.Children.Add(card);
            return input;
        }

        /// <summary>
        /// Shared style for secondary text: 14-point grey italic with empty text that callers fill
        /// in.
        /// </summary>
        private static TextBlock GeneralHint()
        {
            TextBlock hint = Ui.Text("", 14, Ui.C("#B4B4B4"), System.Windows.FontWeights.Normal);
            hint.FontStyle = System.Windows.FontStyles.Italic;
            return hint;
        }

        /// <summary>
        /// Creates a toggle and its matching hint block. WrapSetting replaces the hint's 58 left
        /// margin if the pair goes through it.
        /// </summary>
        private CheckBox SettingToggle(bool value, out TextBlock info)
        {
            CheckBox toggle = Ui.Toggle("", value, Amber);
            info = GeneralHint();
            info.Margin = new Thickness(58, 7, 0, 0);
            return toggle;
        }

        /// <summary>
        /// Lays out a two-column row: the label and hint are stacked in the stretching left column
        /// and the toggle sits in the auto-width right column. The label's content is bound to the
        /// toggle's Content, so the toggle's text shows in the label, and Target sends the label's
        /// access key to the toggle.
        /// </summary>
        private UIElement WrapSetting(CheckBox toggle, TextBlock info)
        {
            ToggleHint(toggle);
            Grid row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition());
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Label label = new Label { Target = toggle, Padding = new Thickness(0), FontFamily = Ui.SemiBoldFont(), FontWeight = System.Windows.FontWeights.Bold, FontSize = 16,
                Foreground = Ui.B(Ui.Foreground) };
            label.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding("Content") { Source = toggle });
            StackPanel text = new StackPanel();
            text.Children.Add(WithLeader(label));
            info.Margin = new Thickness(0, 5, 12, 0); info.FontSize = 14;
            info.FontFamily = Ui.BodyFont();
            info.FontStyle = System.Windows.FontStyles.Italic;
            text.Children.Add(info);
            row.Children.Add(text);
            // Keeps the toggle 42 wide and clips anything beyond that, since its text is shown by
            // the bound label.
            toggle.Width = 42; toggle.ClipToBounds = true; toggle.VerticalAlignment = VerticalAlignment.Top;
            Grid.SetColumn(toggle, 1); row.Children.Add(toggle);
            return row;
        }

        /// <summary>
        /// Stores dockTitle, dockIntro, copyDock, dockServerTitle and dockServerText in fields;
        /// their text is not set here. The order of the additions to page sets the visual order,
        /// and the two loops at the end override the margins set along the way.
        /// </summary>
        private UIElement BuildDock()
        {
            dockTitle = Ui.Text("OBS Dock", 25, Ui.Foreground, System.Windows.FontWeights.Bold);
            StackPanel page = BasePage(dockTitle);
            dockTitle.FontSize = 29;
            AddCompatibilityPanel(page);
            page.Children.Add(Guide());
            GeneralSection(page, "OBS panel", "Panel de OBS");
            ((Border)page.Children[0]).Padding = new Thickness(0, 0, 0, 8);
            StackPanel panel = new StackPanel();
            dockIntro = Ui.Text("", 16, Ui.Foreground, System.Windows.FontWeights.Normal);
            panel.Children.Add(dockIntro);
            TextBlock usage = GeneralHint(); usage.Margin = new Thickness(0, 8, 0, 0); generalTranslations.Add(() => usage.Text = T("Use the panel to see what is playing, check the queue and control playback.", "Desde el panel puedes ver qué suena, consultar la cola y controlar la reproducción."));
            WrapPanel buttons = new WrapPanel { Margin = new Thickness(0, 12, 0, 0) };
            copyDock = ConsoleButton(false, false);
            copyDock.Height = 36; copyDock.Padding = new Thickness(12, 0, 12, 0);
            copyDock.Margin = new Thickness(0, 0, 8, 0); copyDock.Click += (sender, arguments) => CopyDockUrl();
            copyDock.Width = 116; copyDock.Height = 45; copyDock.FontSize = 15;
            buttons.Children.Add(copyDock);
            // Inserting at index 0 puts the usage hint above dockIntro; the preview is inserted at
            // index 1 between them.
            panel.Children.Insert(0, usage);
            StackPanel previewStack = new StackPanel { Margin = new Thickness(0) };
            TextBlock previewCaption = Ui.Text("", 14, Ui.Foreground, System.Windows.FontWeights.SemiBold);
            BitmapImage previewCapture = new BitmapImage();
            // OnLoad decodes the pixels during EndInit, so the stream can be disposed in finally.
            // Freeze then makes the bitmap immutable.
            Stream previewStream = typeof(YTMusicSettingsView).Assembly.GetManifestResourceStream("YTMusic.Dock.Preview.png");
            try {
                previewCapture.BeginInit();
                previewCapture.CacheOption = BitmapCacheOption.OnLoad;
                previewCapture.StreamSource = previewStream;
                previewCapture.EndInit();
                previewCapture.Freeze();
            } finally { if (previewStream != null) previewStream.Dispose(); }
            previewStack.Children.Add(new Border { Child = previewCaption, Background = Ui.B(Ui.C("#27292F")),
                Padding = new Thickness(9, 5, 9, 5) });
            previewStack.Children.Add(PlayerPreview(previewCapture));
            generalTranslations.Add(() => previewCaption.Text = T("OBS dock preview", "Vista previa del panel de OBS"));
            // The border caps the preview at 380 wide and keeps it left-aligned.
            panel.Children.Insert(1, new Border { Child = previewStack, MaxWidth = 380, HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Background = Ui.B(Ui.C("#111111")),
                BorderBrush = Ui.B(ShellDivider), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(6) });
            panel.Children.Add(buttons);
            panel.Margin = new Thickness(0, 12, 0, 16);
            page.Children.Add(panel);
            StackPanel server = new StackPanel();
            page.Children.Add(Guide());
            dockServerTitle = Ui.Text("", 20, Ui.Foreground, System.Windows.FontWeights.SemiBold);
            dockServerText = Ui.Text("", 16, Ui.Foreground, System.Windows.FontWeights.Normal); dockServerText.Margin = new Thickness(0, 8, 0, 0);
            server.Children.Add(dockServerTitle); server.Children.Add(dockServerText);
            TextBlock authHint = GeneralHint(); authHint.Margin = new Thickness(0, 16, 0, 0);
            // Called after the guide and before the server stack is added, so the order is guide,
            // heading, server.
            GeneralSection(page, "WebSocket server", "Servidor WebSocket");
            server.Margin = new Thickness(0, 12, 0, 16);
            page.Children.Add(server);
            server.Children.Add(authHint);
            TextBlock reconnectHint = GeneralHint(); reconnectHint.Foreground = System.Windows.Media.Brushes.White;
            reconnectHint.FontStyle = FontStyles.Italic;
            // After these inserts the server stack reads: title, reconnect hint, dockAccess,
            // dockServerText, auth hint.
            reconnectHint.Margin = new Thickness(0, 16, 0, 0); server.Children.Insert(1, reconnectHint);
            TextBlock dockAccess = Ui.Text("", 15, Ui.Foreground, System.Windows.FontWeights.Normal);
            server.Children.Insert(2, dockAccess);
            // Each translation pass sets the text first and then calls HighlightLocation. That
            // order matters because HighlightLocation reads Text and rebuilds the inlines from it.
            // In English, "Enable" and "WebSocket" turn amber.
            generalTranslations.Add(() => { dockAccess.Text = T("Enable the WebSocket server to use the dock.", "Para usar el dock necesitas Activar el servidor WebSocket"); HighlightLocation(dockAccess, T("Enable", "Activar"), "WebSocket"); authHint.Text = T("If authentication is enabled, enter the server password in the dock settings.", "Si usas autenticación, escribe la contraseña del servidor en los ajustes del dock."); reconnectHint.Text = T("The dock reconnects automatically when Streamer.bot restarts.", "El WebSocket lleva los controles del dock a Streamer.bot y devuelve la canción y la cola. El dock se reconecta al reiniciar Streamer.bot"); });
            // Gives every child after the first a top margin of 16, replacing the margins set
            // earlier on hints and buttons.
            foreach (StackPanel section in new StackPanel[] { panel, server }) { section.Margin = new Thickness(0); for (int index = 0; index < section.Children.Count; index++) ((FrameworkElement)section.Children[index]).Margin = new Thickness(0, index == 0 ? 0 : 16, 0, 0); }
            // Same rule for the page's own children: the first gets no top margin and each later
            // one gets 16.
            for (int index = 0; index < page.Children.Count; index++) ((FrameworkElement)page.Children[index]).Margin = new Thickness(0, index == 0 ? 0 : 16, 0, 0);
            return page;
        }

        /// <summary>
        /// Draws the capture into a fixed 750x345 space. It then redraws chosen regions enlarged
        /// about their own centres, sometimes over a #0F0F0F patch that hides the original first,
        /// and adds a speaker icon and a progress bar. The frozen drawing goes into an Image with
        /// Uniform stretch, so it scales to fit.
        /// </summary>
        private static Image PlayerPreview(BitmapSource capture)
        {
            DrawingGroup group = new DrawingGroup();
            using (DrawingContext dc = group.Open()) {
                Rect source = new Rect(0, 0, 750, 345);
                dc.DrawImage(capture, source);
                // The crop rectangle is in the capture's pixels while the drawing uses the 750x345
                // space, so they line up only when the image is that size. For example,
                // (137,60,159,37,1.12) draws at x 127.46, y 57.78, size 178.08x41.44, which keeps
                // the same centre.
                Action<int, int, int, int, double> drawBakedIcon = (x, y, width, height, factor) => {
                    CroppedBitmap crop = new CroppedBitmap(capture, new Int32Rect(x, y, width, height));
                    dc.DrawImage(crop, new Rect(x - width * (factor - 1) / 2, y - height * (factor - 1) / 2,
                        width * factor, height * factor));
                };
                // The pushed translate moves this enlarged copy 9 right, and Pop restores the
                // previous transform.
                dc.PushTransform(new TranslateTransform(9, 0));
                drawBakedIcon(137, 60, 159, 37, 1.12);
                dc.Pop();
                // The patch hides the original region, and the enlarged copy is then drawn 12 to
                // the left.
                dc.DrawRectangle(Ui.B(Ui.C("#0F0F0F")), null, new Rect(620, 52, 130, 39));
                dc.PushTransform(new TranslateTransform(-12, 0));
                drawBakedIcon(629, 59, 111, 26, 1.18);
                dc.Pop();
                dc.DrawRectangle(Ui.B(Ui.C("#0F0F0F")), null, new Rect(282, 225, 193, 62));
                dc.PushTransform(new TranslateTransform(0, -7));
                drawBakedIcon(286, 229, 181, 57, 1.13);
                dc.Pop();
                // Seven 32x32 crops centred on x, spaced 103 apart, each scaled 1.45 about its
                // centre.
                foreach (int x in new int[] { 66, 169, 272, 375, 478, 581, 684 })
                    drawBakedIcon(x - 16, 301, 32, 32, 1.45);
                SolidColorBrush volumePanel = Ui.B(Ui.C("#0F0F0F"));
                dc.DrawRectangle(volumePanel, null, new Rect(482, 237, 46, 42));
                // The speaker path is drawn in 24-unit coordinates, scaled 1.25 and placed with
                // its origin at (490,237) on the patch drawn just above.
                dc.PushTransform(new TranslateTransform(490, 237));
                dc.PushTransform(new ScaleTransform(1.25, 1.25));
                Pen speakerOutline = new Pen(System.Windows.Media.Brushes.White, 1.6);
                dc.DrawGeometry(null, speakerOutline, Geometry.Parse("M2 9h4l5-5v16l-5-5H2z M16 8q4 4 0 8 M19 5q7 7 0 14"));
                dc.DrawEllipse(System.Windows.Media.Brushes.White, null, new System.Windows.Point(14, 12), .7, .7);
                dc.Pop(); dc.Pop();
                // The track is 718 wide and the fill 229 wide. The knob at x 245 = 16+229 sits at
                // the fill's end, about 32% along.
                dc.DrawRoundedRectangle(Ui.B(Ui.C("#646464")), null, new Rect(16, 183, 718, 8), 4, 4);
                dc.DrawRoundedRectangle(Ui.B(Ui.C("#A879EF")), null, new Rect(16, 183, 229, 8), 4, 4);
                dc.DrawEllipse(Ui.B(Ui.C("#A879EF")), null, new System.Windows.Point(245, 187), 7, 7);
            }
            group.Freeze();
            return new Image { Source = new DrawingImage(group), Stretch = Stretch.Uniform };
        }

        /// <summary>
        /// Repeatedly finds the earliest case-insensitive occurrence of any phrase from start, adds
        /// the text before it as a plain run and the match in amber, then continues after the
        /// match. A tie at the same index goes to the earlier listed phrase, and runs keep the
        /// message's own casing. Empty text leaves no inlines.
        /// </summary>
        private static void HighlightLocation(TextBlock text, params string[] phrases)
        {
            string message = text.Text;
            text.Inlines.Clear();
            int start = 0;
            while (start < message.Length) {
                int position = message.Length; string match = null;
                foreach (string phrase in phrases) {
                    int index = message.IndexOf(phrase, start, StringComparison.OrdinalIgnoreCase);
                    if (index >= 0 && index < position) { position = index; match = phrase; }
                }
                text.Inlines.Add(new Run(message.Substring(start, position - start)));
                if (match == null) break;
                text.Inlines.Add(new Run(message.Substring(position, match.Length)) { Foreground = Ui.B(Amber) });
                start = position + match.Length;
            }
        }

        /// <summary>
        /// Adds a heading and a panel whose state and handlers live in a CompatibilitySection that
        /// holds references to the controls. Its status, tips and supported-versions text are
        /// registered as translation callbacks, so they are rebuilt on every translation pass.
        /// Click and visibility handlers are connected last.
        /// </summary>
        private void AddCompatibilityPanel(StackPanel page)
        {
            GeneralSection(page, "Pear Desktop compatibility", "Compatibilidad de Pear Desktop");
            StackPanel panel = new StackPanel();
            TextBlock status = GeneralHint();
            Button action = ConsoleButton(false, false);
            action.HorizontalAlignment = System.Windows.HorizontalAlignment.Left; action.Height = 38;
            Hyperlink releases = new Hyperlink(new Run("Pear Desktop · GitHub"));
            // UseShellExecute hands the address to the shell, so the default browser opens it.
            releases.Click += (sender, arguments) => Process.Start(new ProcessStartInfo("https://github.com/pear-devs/pear-desktop/releases/latest") { UseShellExecute = true });
            TextBlock intro = Ui.Text("", 16, Ui.Foreground, System.Windows.FontWeights.SemiBold);
            releases.Foreground = Ui.B(Amber); intro.Inlines.Add(releases);
            Button choose = ConsoleButton(false, false);
            openPearFolder = ConsoleButton(false, false); openPearFolder.Click += (sender, arguments) => OpenPearFolder();
            TextBlock setupIntro = GeneralHint(), customIntro = GeneralHint(), locationIntro = GeneralHint();
            setupIntro.Foreground = status.Foreground = System.Windows.Media.Brushes.White;
            setupIntro.FontSize = status.FontSize = 16; status.FontStyle = FontStyles.Normal;
            Button supported = ConsoleButton(false, false);
            CompatibilitySection section = new CompatibilitySection { panel = panel, status = status, action = action, releases = releases, choose = choose,
                intro = setupIntro, custom = customIntro, locate = locationIntro, supported = supported, folder = PearInstallation.Folder(), view = this };
            section.refresh = section.ShowStatus;
            generalTranslations.Add(section.UpdateTips);
            panel.Children.Add(setupIntro);
            intro.Margin = new Thickness(0, 6, 0, 16); panel.Children.Add(intro);
            generalTranslations.Add(section.UpdateSupported);
            supported.Click += (sender, arguments) => CompatibilityNotice(
                T("Supported Pear versions", "Versiones Compatibles de Pear"), null, null, null, null);
            // Each step adds a guide and its numbered label to the panel.
            section.AddStep("1. Check compatibility", "1. Comprueba la compatibilidad");
            status.Margin = new Thickness(0, 6, 0, 7); panel.Children.Add(status);
            foreach (Button button in new Button[] { action, supported, choose, openPearFolder }) {
                button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left; button.Height = 40; button.FontSize = 15;
                button.Padding = new Thickness(14, 0, 14, 0); button.Margin = new Thickness(0, 8, 10, 4); }
            WrapPanel supportedButtons = new WrapPanel();
            supportedButtons.Children.Add(action); supportedButtons.Children.Add(supported);
            panel.Children.Add(supportedButtons);
            customIntro.Margin = new Thickness(0, 12, 0, 0);
            section.AddStep("2. Only if the installation path is incorrect", "2. Solo si la ubicación de Pear es incorrecta");
            panel.Children.Add(customIntro); panel.Children.Add(choose); panel.Children.Add(Guide());
            panel.Children.Add(locationIntro); panel.Children.Add(openPearFolder);
            // setupIntro gets no top margin and every other direct child gets 12, replacing the
            // margins set earlier on status, intro and customIntro.
            foreach (FrameworkElement element in panel.Children) element.Margin = new Thickness(0, element == setupIntro ? 0 : 12, 0, 0);
            foreach (Button button in new Button[] { action, supported }) button.Margin = new Thickness(0, 0, 10, 0);
            page.Children.Add(panel);
            generalTranslations.Add(section.refresh);
            choose.Click += section.ChooseInstallation;
            action.Click += section.Compatibility;
            // The section is notified each time the panel is shown or hidden.
            panel.IsVisibleChanged += section.PanelVisibilityChanged;
        }
    }
}
