/*
 * Builds the settings window's help page and footer, switches pages with a sliding sidebar
 * indicator, and tracks unsaved edits. BuildHelp stacks sections made by HelpSection, each a
 * title, a 64-pixel icon, body text and an optional action, with most titles and texts created
 * empty and kept in fields. Edit tracking compares strings: MarkSaved stores a fingerprint of
 * Capture() as the baseline, and CheckEdits, run at most once per dispatcher turn, compares a
 * fresh fingerprint against it. UpdateSaveIndicator reacts only when the dirty state flips,
 * starting or stopping the amber pulse on Save through SetSavePulse and PulseFill. Until MarkSaved
 * has run once, savedFields is null and CheckEdits does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace MelvaVio.YTMusic
{
    internal sealed partial class YTMusicSettingsView : Window
    {
        /// <summary>
        /// For a title later passed to HelpSection, the colour, font family, size and margin set
        /// here are overwritten there, so only the text and the bold weight survive.
        /// </summary>
        private static TextBlock HelpSectionTitle(string text)
        {
            var title = Ui.Text(text, 19, Amber, FontWeights.Bold);
            title.FontFamily = Ui.SemiBoldFont();
            title.Margin = new Thickness(0, 0, 0, 18);
            return title;
        }

        /// <summary>
        /// Four sections separated by Guide() rows, then a right-aligned footer line. The section
        /// titles and body texts are stored in fields and, except the Discord title, start empty,
        /// so the page shows no wording until something assigns their Text.
        /// </summary>
        private System.Windows.UIElement BuildHelp()
        {
            helpTitle = Ui.Text("", 29, Ui.Foreground, FontWeights.Bold);
            var root = BasePage(helpTitle);
            helpIntro = HelpBody();
            openDiscord = HelpActionButton(Ui.C("#5865F2"));
            openDiscord.Click += delegate { OpenUrl("https://discord.example/invite/streamer-community"); };
            var discordSectionTitle = HelpSectionTitle("Discord");
            root.Children.Add(HelpSection(discordSectionTitle,
                BrandIcon("MelvaVio.Brand.Discord.png"), helpIntro, openDiscord));
            root.Children.Add(Guide());

            linksTitle = HelpSectionTitle("");
            linksText = HelpBody();
            openLinks = HelpActionButton(Ui.C("#5865F2"));
            openLinks.Click += delegate { OpenUrl("https://links.example/streamer"); };
            root.Children.Add(HelpSection(linksTitle,
                BrandIcon("MelvaVio.Brand.Linktree.png"), linksText, openLinks));
            root.Children.Add(Guide());

            privacyTitle = HelpSectionTitle("");
            privacyText = HelpBody();
            // The privacy section passes a null action, so HelpSection adds only the text to its
            // body.
            root.Children.Add(HelpSection(privacyTitle, PrivacyIcon(), privacyText, null));
            root.Children.Add(Guide());

            supportTitle = HelpSectionTitle("");
            supportText = HelpBody();
            // The support text overrides HelpBody's 15.5 size and 25 line height.
            supportText.FontSize = 16;
            supportText.LineHeight = 26;
            // The 40-pixel right margin centres the logos in a narrower area, shifting the pair 20
            // pixels left of the section's centre.
            var logos = new WrapPanel { Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 18, 40, 0) };
            // A 170 by 102 link holds a 150 by 88 image, per LogoLink's insets.
            openStreamElements = LogoLink("MelvaVio.Brand.StreamElements.png", 170, 102);
            openPayPal = LogoLink("MelvaVio.Brand.PayPal.png", 170, 102);
            openStreamElements.Click += delegate { OpenUrl("https://tips.example/streamer/tip"); };
            openPayPal.Click += delegate { OpenUrl("https://pay.example/streamer"); };
            logos.Children.Add(openStreamElements);
            logos.Children.Add(openPayPal);
            var support = HelpSection(supportTitle,
                BrandIcon("MelvaVio.Brand.SGStreamerbot.png"), supportText, logos);
            support.BorderThickness = new Thickness(0);
            support.Margin = new Thickness(0, 0, 0, 0);
            root.Children.Add(support);
            footerText = Ui.Text("", 12, Ui.Muted);
            footerText.Margin = new Thickness(0, 18, 0, 0);
            footerText.HorizontalAlignment = HorizontalAlignment.Right;
            root.Children.Add(footerText);
            return root;
        }

        private static TextBlock HelpBody()
        {
            var text = Ui.Text("", 15.5, Ui.Foreground);
            text.FontFamily = Ui.BodyFont();
            text.LineHeight = 25;
            return text;
        }

        private static Image BrandIcon(string resource)
        {
            return new Image { Source = Ui.ResourceImage(resource), Width = 64, Height = 64,
                Stretch = Stretch.Uniform, HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top };
        }

        /// <summary>
        /// Mutates the title it is given rather than copying it. The icon sits in a fixed 88-pixel
        /// column, leaving 24 pixels between the 64-pixel icon and the text; the text and optional
        /// action stack in the remaining star column. The ConsoleRow box loses its border and gets
        /// 22 pixels of vertical padding.
        /// </summary>
        private static Border HelpSection(TextBlock title, FrameworkElement icon, TextBlock text, UIElement action)
        {
            var stack = new StackPanel();
            title.Foreground = Brushes.White;
            title.FontFamily = Ui.DisplayFont();
            title.FontSize = 23;
            title.Margin = new Thickness(0, 0, 0, 12);
            stack.Children.Add(title);
            var content = new Grid();
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(88) });
            content.ColumnDefinitions.Add(new ColumnDefinition());
            // Forces every icon, including the PrivacyIcon grid, to the same 64 by 64 square so
            // section text lines up.
            icon.Width = 64;
            icon.Height = 64;
            icon.Margin = new Thickness(0, 1, 0, 0);
            content.Children.Add(icon);
            var body = new StackPanel();
            body.Children.Add(text);
            if (action != null) body.Children.Add(action);
            Grid.SetColumn(body, 1);
            content.Children.Add(body);
            stack.Children.Add(content);
            var box = ConsoleRow(stack);
            box.BorderThickness = new Thickness(0);
            box.Padding = new Thickness(0, 22, 0, 22);
            return box;
        }

        /// <summary>
        /// Replaces the button's template with a rounded border in the given colour. Hovering turns
        /// background and border dark grey, and pressing scales the border to 97% around its
        /// centre; the result then passes through AnimatePress.
        /// </summary>
        private static Button HelpActionButton(Color color)
        {
            var button = Ui.Button("", color, true, false);
            button.Foreground = Ui.B(Ui.Foreground);
            button.HorizontalAlignment = HorizontalAlignment.Left;
            button.MinWidth = 150;
            button.Margin = new Thickness(0, 14, 0, 0);
            var template = new ControlTemplate(typeof(Button));
            // The trigger setters below target the element named "border", so this name and theirs
            // must match or the hover and press effects fail.
            var border = new FrameworkElementFactory(typeof(Border)); border.Name = "border";
            border.SetValue(Border.BackgroundProperty, Ui.B(color));
            border.SetValue(Border.BorderBrushProperty, Ui.B(color));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(7));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content); template.VisualTree = border;
            var hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            hover.Setters.Add(new Setter(Border.BackgroundProperty, Ui.B(Ui.C("#3A3A3A")), "border"));
            hover.Setters.Add(new Setter(Border.BorderBrushProperty, Ui.B(Ui.C("#3A3A3A")), "border"));
            template.Triggers.Add(hover);
            var press = new Trigger { Property = Button.IsPressedProperty, Value = true };
            press.Setters.Add(new Setter(UIElement.RenderTransformProperty, new ScaleTransform(.97, .97), "border"));
            press.Setters.Add(new Setter(UIElement.RenderTransformOriginProperty, new Point(.5, .5), "border"));
            template.Triggers.Add(press);
            button.Template = template;
            return AnimatePress(button);
        }

        /// <summary>
        /// A filled triangle spanning x 3 to 61 and y 4 to 57 inside a 64-pixel square, with a
        /// centred "!" pushed down 11 pixels so it sits in the triangle's wider lower part.
        /// </summary>
        private static Grid PrivacyIcon()
        {
            var root = new Grid { Width = 64, Height = 64 };
            root.Children.Add(new Polygon
            {
                Points = new PointCollection { new Point(32, 4), new Point(61, 57), new Point(3, 57) },
                Fill = Ui.B(Ui.C("#F4C45E")), Stroke = Ui.B(Ui.C("#FFD97D")), StrokeThickness = 1.5
            });
            var mark = Ui.Text("!", 30, Ui.C("#261D0D"), FontWeights.ExtraBold);
            mark.FontFamily = Ui.DisplayFont();
            mark.HorizontalAlignment = HorizontalAlignment.Center;
            mark.VerticalAlignment = VerticalAlignment.Center;
            mark.Margin = new Thickness(0, 11, 0, 0);
            root.Children.Add(mark);
            return root;
        }

        private static Button LogoLink(string resource, double width, double height)
        {
            // The image is 20 pixels narrower and 14 shorter than the button, leaving room for the
            // hover growth: at 170 by 102 it is 150 by 88, and at 1.07 scale about 160.5 by 94.2,
            // still inside.
            var image = new Image { Source = Ui.ResourceImage(resource), Width = width - 20, Height = height - 14,
                Stretch = Stretch.Uniform, RenderTransformOrigin = new Point(.5, .5),
                RenderTransform = new ScaleTransform(1, 1) };
            var link = new Button { Content = image, Width = width, Height = height, Background = Brushes.Transparent,
                BorderThickness = new Thickness(0), Cursor = Cursors.Hand,
                Margin = new Thickness(0), Padding = new Thickness(4) };
            // A bare transparent border with centred content, so the only hover and press feedback
            // is the image scaling below.
            var template = new ControlTemplate(typeof(Button));
            var border = new FrameworkElementFactory(typeof(Border)); border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content); template.VisualTree = border; link.Template = template;
            Action refresh = () =>
            {
                var scale = (ScaleTransform)image.RenderTransform;
                // Pressed while the pointer is over gives 0.96, pointer over alone gives 1.07,
                // otherwise 1. Each animation starts from the current scale, so quick changes
                // blend instead of jumping.
                double target = link.IsPressed && link.IsMouseOver ? .96 : link.IsMouseOver ? 1.07 : 1;
                var animation = new DoubleAnimation(target, TimeSpan.FromMilliseconds(135));
                scale.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
            };
            link.MouseEnter += delegate { refresh(); }; link.MouseLeave += delegate { refresh(); };
            // Capture changes are handled on a later dispatcher turn, so refresh reads IsPressed
            // and IsMouseOver after the capture change has been processed rather than during it.
            link.IsMouseCaptureWithinChanged += delegate { link.Dispatcher.BeginInvoke(refresh); };
            return link;
        }

        /// <summary>
        /// Lays out a console icon for the glyph followed by the text, side by side.
        /// </summary>
        private static UIElement FooterLabel(string glyph, string text)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(ConsoleIcon(glyph, false));
            panel.Children.Add(new TextBlock { Text = text });
            return panel;
        }

        /// <summary>
        /// Three columns, star, auto and star: the notice fills the left star, the buttons sit in
        /// the auto middle, and the empty right star balances the left so the buttons stay centred
        /// in the window.
        /// </summary>
        private Border BuildFooter()
        {
            var footer = new Grid { Margin = new Thickness(12, 4, 12, 4) };
            footer.ColumnDefinitions.Add(new ColumnDefinition());
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            footer.ColumnDefinitions.Add(new ColumnDefinition());
            // The notice gets up to three wrapped rows beside the centred actions.
            savedNotice = NoticeText();
            savedNotice.VerticalAlignment = VerticalAlignment.Top;
            // With a LineHeight of 18, for example, MaxHeight is 54 and a fourth wrapped line is
            // clipped.
            savedNotice.MaxHeight = 3 * savedNotice.LineHeight;
            savedNotice.Margin = new Thickness(0, 6, 12, 0);
            footer.Children.Add(savedNotice);
            var actions = new StackPanel { Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center };
            // Only Save is created with the first flag set.
            save = ConsoleButton(true, false); saveExit = ConsoleButton(false, false);
            reset = ConsoleButton(false, false); exit = ConsoleButton(false, false);
            // Save is the primary action; the remaining sizes keep these translations readable.
            save.Width = 145; saveExit.Width = 174; reset.Width = 154; exit.Width = 112;
            actions.Children.Add(save); actions.Children.Add(saveExit);
            actions.Children.Add(reset); actions.Children.Add(exit);
            Grid.SetColumn(actions, 1); actions.HorizontalAlignment = HorizontalAlignment.Center;
            footer.Children.Add(actions);
            // MinWidth 0 keeps any style minimum from enlarging the fixed widths set above.
            foreach (Button button in new[] { save, saveExit, reset, exit })
            {
                button.Margin = new Thickness(5, 0, 5, 0); button.Height = 36; button.MinWidth = 0;
                button.Padding = new Thickness(6, 0, 6, 0); button.FontSize = 13.5;
            }
            save.Padding = new Thickness(0);
            // Both save handlers call SaveChanges, differing only in the flag, which is true for
            // the save-and-exit button.
            save.Click += async delegate { await SaveChanges(false); };
            saveExit.Click += async delegate { await SaveChanges(true); };
            reset.Click += delegate
            {
                // Only an explicit Yes loads defaults; any other dialog result is reported as a
                // cancelled reset.
                var answer = BrandedConfirmDialog.Ask(this, T("Reset Settings", "Restablecer Configuración"), T("Load the default General and Chat Responses settings? Your Pear Desktop connection will remain unchanged. Nothing changes permanently until you click Save.", "¿Cargar los valores predeterminados de General y Mensajes? La conexión con Pear Desktop permanecerá intacta. Nada cambiará permanentemente hasta pulsar Guardar."), T("Yes, reset", "Sí, restablecer"), T("No", "No"));
                if (answer == BrandedDialogResult.Yes)
                {
                    // Defaults are editable, but nothing is written until Save. This preserves
                    // the understanding that people can experiment and back out freely.
                    LoadDefaultsPreservingConnection();
                    SetTransientNotice(T("Defaults loaded. Click Save to apply them.", "Valores predeterminados cargados. Pulsa Guardar para aplicarlos."), Ui.Yellow);
                }
                else SetTransientNotice(T("Settings reset cancelled.", "Restablecimiento de configuración cancelado."), Ui.Yellow);
            };
            // Exit calls Close directly, with no save step in this handler.
            exit.Click += delegate { Close(); };
            return new Border { Background = Ui.B(Ui.C("#0C0D10")), BorderBrush = Ui.B(ShellDivider),
                BorderThickness = new Thickness(0, 1, 0, 0), Child = footer };
        }

        /// <summary>
        /// The key must exist in both pages and nav, since both are indexed with it. Only the
        /// matching page stays visible, and each sidebar button's Tag becomes true only for the
        /// selected one.
        /// </summary>
        private void ShowPage(string key)
        {
            if (connectionNotice != null) connectionNotice.Visibility = Visibility.Collapsed;
            currentPage = key; foreach (var pair in pages) pair.Value.Visibility = pair.Key == key ? Visibility.Visible : Visibility.Collapsed;
            foreach (var button in nav.Values)
            {
                button.Tag = button == nav[key];
                button.Foreground = Brushes.White;
                button.Background = Brushes.Transparent;
                button.BorderThickness = new Thickness(0);
                // Do not inherit transparent-button focus visuals: they can appear detached
                // from the glowing vertical indicator after a sidebar click.
                button.FocusVisualStyle = null;
            }
            // The indicator's target offset is the button's index times its height. For example,
            // index 2 with Height 51 gives 102. This assumes every sidebar button has the same
            // Height.
            var parent = (StackPanel)nav[key].Parent;
            double top = parent.Children.IndexOf(nav[key]) * nav[key].Height;
            // Reading Y while a slide is running returns the animated value, so a new slide starts
            // from where the indicator currently is.
            double previousTop = navigationPosition.Y;
            // Removing the old animation and then setting the base value to the target means that
            // when the FillBehavior.Stop slide ends, the indicator stays at the new position.
            navigationPosition.BeginAnimation(TranslateTransform.YProperty, null);
            navigationPosition.Y = top;
            navigationIndicator.BorderThickness = new Thickness(5, 0, 0, 0);
            // Slides only when the system allows client-area animation and the move exceeds one
            // pixel; otherwise the indicator jumps and its 5-pixel left border shows at once.
            if (SystemParameters.ClientAreaAnimation && Math.Abs(previousTop - top) > 1)
            {
                // The indicator border is hidden while sliding and restored on completion only if
                // this page is still current, so a slide superseded by a later click does not
                // reveal it early.
                navigationIndicator.BorderThickness = new Thickness(0);
                var slide = new DoubleAnimation(previousTop, top, TimeSpan.FromMilliseconds(320))
                {
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                    FillBehavior = FillBehavior.Stop
                };
                slide.Completed += delegate
                {
                    if (currentPage == key)
                        navigationIndicator.BorderThickness = new Thickness(5, 0, 0, 0);
                };
                navigationPosition.BeginAnimation(TranslateTransform.YProperty, slide);
            }
            Ui.FadeIn(pages[key]);
        }

        private string SettingsFingerprint()
        {
            return SettingsFingerprint(Capture());
        }

        /// <summary>
        /// Length-prefixing each value keeps the string unambiguous: "ab" then "c" gives "2:ab1:c",
        /// while "a" then "bc" gives "1:a2:bc". A null value gives "0:", the same as an empty
        /// string. IsConnected, ConnectionStatus, ChangeBlock, the blocked lists and SongNames are
        /// left out, so changing them alone never marks the settings dirty.
        /// </summary>
        private static string SettingsFingerprint(YTMusicSettingsModel model)
        {
            var scalars = new List<string> { model.PearApiAddress, model.Language,
                model.AcceptSongRequests.ToString(), model.AllowDuplicateSongs.ToString(),
                model.UseFairRequesterOrder.ToString(), model.AnnounceSongs.ToString(),
                model.QueuePreviewCount.ToString(), model.DurationLimitSeconds.ToString(),
                model.SkipVotes.ToString(), model.MaximumActiveRequestsPerUser.ToString(),
                model.PerStreamLimit.ToString(), model.ResponseRequestAdded,
                model.ResponseRequestsClosed, model.ResponseDuplicate, model.ResponseNoResult,
                model.ResponseQueueEmpty };
            // Message keys are sorted so dictionary order does not change the result; only the
            // values are appended.
            foreach (string key in new SortedSet<string>(model.Messages.Keys))
                scalars.Add(model.Messages[key]);
            return string.Concat(scalars.ConvertAll(value =>
                (value ?? "").Length + ":" + value));
        }

        private void CheckEdits(object sender, RoutedEventArgs args)
        {
            // checkScheduled collapses many edit events within one dispatcher turn into a single
            // comparison.
            if (saving || checkScheduled || savedFields == null) return;
            checkScheduled = true;
            Dispatcher.BeginInvoke(new Action(delegate
            {
                checkScheduled = false;
                // saving is checked again because a save may have begun between scheduling and
                // running.
                if (!saving) UpdateSaveIndicator(SettingsFingerprint() != savedFields);
            }));
        }

        /// <summary>
        /// Returns at once when the state is unchanged, so repeated calls do not restart the pulse.
        /// Going clean fades the current glow out and removes it afterwards only if still clean and
        /// that glow is still on Save.
        /// </summary>
        private void UpdateSaveIndicator(bool pending)
        {
            if (pending == dirty) return;
            dirty = pending;
            var glow = save.Effect as DropShadowEffect;
            if (!pending && glow != null)
            {
                var fade = FadeOut(glow.Opacity, 0);
                fade.Completed += delegate { if (!dirty && save.Effect == glow) save.Effect = null; };
                glow.BeginAnimation(DropShadowEffect.OpacityProperty, fade);
            }
            SetSavePulse(pending);
        }

        /// <summary>
        /// A 300 ms ease-out animation with FillBehavior.Stop, so the property returns to its base
        /// value when it ends.
        /// </summary>
        private static DoubleAnimation FadeOut(double from, double to)
        {
            return new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(300))
            {
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
                FillBehavior = FillBehavior.Stop
            };
        }

        /// <summary>A rapid, readable amber fill behind the label rather than a surface blink.</summary>
        private static void PulseFill(Button button, RepeatBehavior repeat)
        {
            // Each call makes a new brush and glow, which lets the Completed check below tell
            // whether a later pulse has replaced them.
            var normal = new SolidColorBrush(Ui.C("#15171C"));
            button.Background = normal;
            var glow = new DropShadowEffect { Color = Amber, BlurRadius = 17, ShadowDepth = 0, Opacity = 0 };
            button.Effect = glow;
            // A forever pulse takes 1150 ms each way, a finite one 500 ms, with colour and glow
            // opacity sharing the duration and auto-reversing.
            var duration = TimeSpan.FromMilliseconds(repeat == RepeatBehavior.Forever ? 1150 : 500);
            var animation = new ColorAnimation(normal.Color, Amber, duration) { AutoReverse = true, RepeatBehavior = repeat };
            animation.Completed += delegate
            {
                // A finished pulse only clears the button if no newer pulse has replaced its fill.
                if (button.Background != normal) return;
                button.ClearValue(Control.BackgroundProperty);
                button.Effect = null;
            };
            normal.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            glow.BeginAnimation(DropShadowEffect.OpacityProperty, new DoubleAnimation(0, 1, duration) { AutoReverse = true, RepeatBehavior = repeat });
        }

        /// <summary>
        /// Pending starts an endless pulse. Otherwise, with no local brush or when immediate, the
        /// fill and effect are cleared at once; else the current colour fades to the resting dark
        /// colour over 220 ms and is cleared only if no other brush has replaced it.
        /// </summary>
        private void SetSavePulse(bool pending, bool immediate = false)
        {
            if (pending) { PulseFill(save, RepeatBehavior.Forever); return; }
            var fill = save.ReadLocalValue(Control.BackgroundProperty) as SolidColorBrush;
            if (fill == null || immediate) { save.ClearValue(Control.BackgroundProperty); save.Effect = null; return; }
            var fade = new ColorAnimation(fill.Color, Ui.C("#15171C"), TimeSpan.FromMilliseconds(220));
            fade.Completed += delegate { if (save.Background == fill) save.ClearValue(Control.BackgroundProperty); };
            // Starting this animation on the same property replaces the endless pulse animation on
            // that brush.
            fill.BeginAnimation(SolidColorBrush.ColorProperty, fade);
        }

        /// <summary>
        /// Sets the current form state as the clean baseline; edits after this compare against it.
        /// </summary>
        private void MarkSaved()
        {
            savedFields = SettingsFingerprint();
            UpdateSaveIndicator(false);
        }

        /// <summary>
        /// Reads every control into a new model. The change block and blocked lists are assigned as
        /// they are, while SongNames is copied into a new dictionary, so later edits to songNames
        /// do not alter this model.
        /// </summary>
        private YTMusicSettingsModel Capture()
        {
            var model = new YTMusicSettingsModel
            {
                PearApiAddress = address.Text,
                AcceptSongRequests = requestsOpen.IsChecked == true,
                AllowDuplicateSongs = duplicates.IsChecked == true,
                UseFairRequesterOrder = fair.IsChecked == true,
                Language = LanguageCode,
                ResponseRequestAdded = added.Text,
                ResponseRequestsClosed = closed.Text,
                ResponseDuplicate = duplicate.Text,
                ResponseNoResult = noResult.Text,
                ResponseQueueEmpty = empty.Text,
                IsConnected = hasVerifiedConnection,
                ConnectionStatus = connectionState.Text
            };
            model.AnnounceSongs = announce.IsChecked == true;
            model.QueuePreviewCount = Number(previewCount);
            model.DurationLimitSeconds = Number(durationLimit);
            model.SkipVotes = Number(skipVotes);
            model.MaximumActiveRequestsPerUser = Number(maxValue);
            model.PerStreamLimit = Number(streamLimit);
            model.ChangeBlock = changeBlock; model.BlockedArtists = blockedArtists; model.BlockedVideos = blockedIds;
            model.SongNames = new Dictionary<string, string>(songNames);
            // Each message input writes its text under its key, replacing any value already stored
            // there.
            foreach (var pair in messageInputs) model.Messages[pair.Key] = pair.Value.Text;
            return model;
        }
    }
}
