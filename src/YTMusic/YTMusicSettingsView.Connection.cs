/*
 * Builds the settings window's pages and the styled controls they share. BuildPages creates five
 * pages, wraps each in a scroll viewer with middle-button auto-scroll, adds them all collapsed to
 * the host, then shows the initial connection state. The connection page stores its labels, input
 * and buttons in fields, registers some text callbacks in generalTranslations, and wires connect,
 * reset and address edits. Static factories build buttons, inputs, tooltips, rows and dashed
 * leader lines. Their templates come either from code-built element factories or from parsed XAML
 * strings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace MelvaVio.YTMusic
{
    internal sealed partial class YTMusicSettingsView : Window
    {
        /// <summary>
        /// The template binds the border's background, brush and thickness to the button's own
        /// properties, so setting those on the button restyles it. The hover tint needs Tag to
        /// equal a boxed false: a Tag of true or null turns the hover off.
        /// </summary>
        private static Button CreateNavigationButton(string text)
        {
            var button = new Button { Content = text, Height = 51, Margin = new Thickness(0), Padding = new Thickness(16, 0, 16, 0), HorizontalContentAlignment = HorizontalAlignment.Left, Background = Ui.B(Ui.Raised), BorderBrush = Ui.B(Ui.Outline), BorderThickness = new Thickness(1), Foreground = Ui.B(Ui.Muted), FontFamily = Ui.SemiBoldFont(), FontSize = 14, FontWeight = FontWeights.Normal, Cursor = System.Windows.Input.Cursors.Hand };
            var template = new ControlTemplate(typeof(Button));
            var border = new FrameworkElementFactory(typeof(Border)); border.Name = "border";
            border.SetValue(Border.BackgroundProperty, new Binding("Background") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.SetValue(Border.BorderBrushProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.SetValue(Border.BorderThicknessProperty, new Binding("BorderThickness") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(0));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left); content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center); content.SetValue(MarginProperty, new Thickness(16, 0, 12, 0));
            border.AppendChild(content); template.VisualTree = border;
            // The setter names its target "border", so it depends on the Name given to the factory
            // above.
            var hover = new MultiTrigger(); hover.Conditions.Add(new Condition(IsMouseOverProperty, true)); hover.Conditions.Add(new Condition(TagProperty, false)); hover.Setters.Add(new Setter(Border.BackgroundProperty, Ui.B(Color.FromArgb(12, 255, 255, 255)), "border")); template.Triggers.Add(hover);
            button.Template = template; return button;
        }
        private void BuildPages(YTMusicSettingsModel m)
        {
            // Each page is keyed by a string and wrapped in its own scroll viewer before it is
            // stored.
            pages["connection"] = WrapPage(BuildConnection(m)); pages["general"] = WrapPage(BuildGeneral(m)); pages["dock"] = WrapPage(BuildDock()); pages["responses"] = WrapPage(BuildResponses(m)); pages["help"] = WrapPage(BuildHelp());
            // Every page starts collapsed, so none is visible until its Visibility is changed.
            foreach (var page in pages.Values) { page.Visibility = Visibility.Collapsed; pageHost.Children.Add(page); }
            // When connected, a fixed connected message is shown. Otherwise the model's status
            // text goes through LocalizeStatus. T takes an English and a Spanish string.
            SetConnectionState(m.IsConnected, m.IsConnected ? T("Connected to Pear Desktop", "Conectado a Pear Desktop") : LocalizeStatus(m.ConnectionStatus));
        }
        private FrameworkElement WrapPage(UIElement content)
        {
            // CanContentScroll is false so the viewer scrolls by pixels, which the pixel offsets
            // of the middle-button scrolling rely on. The scroll bar stays visible even when
            // content fits.
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Visible, HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, CanContentScroll = false, PanningMode = PanningMode.VerticalOnly, Content = content };
            EnableMiddleScroll(scroll); return scroll;
        }

        /// <summary>
        /// A middle press anchors at the pointer's Y, captures the mouse and hooks a per-frame
        /// rendering callback that scrolls by the pointer's distance from that anchor. A quick
        /// click latches scrolling until the next middle press, and a drag makes it hold-to-scroll.
        /// All gesture state lives in the closure variables below, shared by the handlers.
        /// </summary>
        private static void EnableMiddleScroll(ScrollViewer viewer)
        {
            var stopwatch = new Stopwatch(); double origin = 0;
            bool latched = false, dragged = false;
            Cursor previousCursor = null;
            EventHandler frame = null;
            // Removing a handler that is not attached does nothing, so stop can safely run from
            // several paths in a row.
            Action stop = () => CompositionTarget.Rendering -= frame;
            frame = (_, __) =>
            {
                // Restarting the stopwatch each frame makes elapsed the time since the previous
                // frame. Multiplying by 60 later scales movement to a 60 fps frame: at velocity
                // 10.8 and 1/60 s, the offset moves 10.8 px.
                var elapsed = stopwatch.Elapsed.TotalSeconds; stopwatch.Restart();
                var delta = Mouse.GetPosition(viewer).Y - origin;
                // Speed grows with the square of the distance from the anchor, with a 5-pixel dead
                // zone where the factor is zero, and the factor is capped at 72. At 20
                // px below the anchor the factor is 15, so velocity is 20 × 15 × 0.036 = 10.8.
                var velocity = delta * Math.Max(0, Math.Min(72, Math.Abs(delta) - 5)) * 0.036;
                // Velocities up to 0.05 are skipped. A pointer below the anchor lowers the offset,
                // and the result is clamped between 0 and ScrollableHeight.
                if (Math.Abs(velocity) > 0.05) viewer.ScrollToVerticalOffset(Math.Max(0, Math.Min(viewer.ScrollableHeight, Math.Max(0, viewer.VerticalOffset - velocity * elapsed * 60d))));
            };
            viewer.PreviewMouseDown += (_, e) =>
            {
                // Non-middle buttons are ignored, and so is content that already fits with nothing
                // to scroll.
                if (e.ChangedButton != MouseButton.Middle || viewer.ExtentHeight <= viewer.ViewportHeight) return;
                // A middle press while latched ends auto-scroll and is marked handled. Releasing
                // capture also raises LostMouseCapture, which repeats the same cleanup.
                if (latched) { stop(); latched = false; ContextMenuService.SetIsEnabled(viewer, true); viewer.Cursor = previousCursor; viewer.ReleaseMouseCapture(); e.Handled = true; return; }
                dragged = false;
                previousCursor = viewer.Cursor;
                // Capture keeps move and release events coming even outside the viewer. The
                // context menu is disabled so the middle press cannot open it mid-gesture.
                origin = e.GetPosition(viewer).Y; viewer.Cursor = System.Windows.Input.Cursors.ScrollAll; ContextMenuService.SetIsEnabled(viewer, false); viewer.CaptureMouse(); stopwatch.Restart(); CompositionTarget.Rendering += frame; e.Handled = true;
            };
            // Moving more than 5 pixels above or below the anchor while the button is held turns the
            // gesture into a hold-to-scroll. Releasing the button then ends it instead of latching.
            viewer.PreviewMouseMove += (_, e) => { if (viewer.IsMouseCaptured && Math.Abs(e.GetPosition(viewer).Y - origin) > 5) dragged = true; };
            viewer.PreviewMouseUp += (_, e) =>
            {
                // Only a release that ends a press which started auto-scroll counts, so the release
                // of the press that ended a latch passes through. A release after a drag ends
                // auto-scroll: releasing capture stops it through LostMouseCapture.
                if (e.ChangedButton != MouseButton.Middle || !viewer.IsMouseCaptured) return;
                if (dragged) { viewer.ReleaseMouseCapture(); e.Handled = true; return; }
                // This release was a click, so capture and the rendering hook stay in place.
                // Scrolling then continues until another middle press or a loss of capture.
                latched = true; e.Handled = true;
            };
            // Any loss of capture ends auto-scroll, turns the context menu back on and clears the
            // latch. The cursor is restored only while it still shows the scroll cursor, so a
            // cursor set by other code is kept.
            viewer.LostMouseCapture += (_, e) => { stop(); ContextMenuService.SetIsEnabled(viewer, true); if (viewer.Cursor == System.Windows.Input.Cursors.ScrollAll) viewer.Cursor = previousCursor; latched = false; };
            // Unloading unhooks the rendering callback, so a viewer removed from the tree stops
            // receiving per-frame work.
            viewer.Unloaded += (_, e) => { stop(); viewer.Cursor = previousCursor; };
        }
        /// <summary>
        /// The heading Border is always Children[0] of the returned panel, and callers cast it by
        /// that index, so this order must hold. The title is indented 30 px to clear the two
        /// slanted strokes drawn by the Path.
        /// </summary>
        private StackPanel BasePage(TextBlock title)
        {
            title.FontFamily = Ui.DisplayFont(); var panel = new StackPanel { Margin = new Thickness(20, 14, 2, 8) };
            var headingGrid = new Grid();
            title.VerticalAlignment = VerticalAlignment.Top; title.FontSize = 25; title.Margin = new Thickness(30, 0, 0, 0);
            headingGrid.Children.Add(new System.Windows.Shapes.Path { Data = Geometry.Parse("M2,19 L9,3 M12,19 L19,3"), Stroke = Ui.B(Amber), StrokeThickness = 2.7, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center });
            headingGrid.Children.Add(title);
            panel.Children.Add(new Border { Child = headingGrid, BorderBrush = Ui.B(Amber), BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(0, 0, 10, 8), Margin = new Thickness(0, 0, 0, 5) });
            return panel;
        }
        private UIElement BuildConnection(YTMusicSettingsModel m)
        {
            // Several labels are created with empty text here; the heading Border from BasePage is
            // fetched by index and given tighter spacing.
            connectionTitle = Ui.Text("", 29, Ui.Foreground, FontWeights.Bold); connectionTitle.FontFamily = Ui.DisplayFont(); var page = BasePage(connectionTitle); var heading = (Border)page.Children[0]; heading.Padding = new Thickness(0, 0, 0, 8); heading.Margin = new Thickness(0, 0, 0, 12);
            var setup = new StackPanel(); connectionIntro = Ui.Text("", 16, Ui.Foreground, FontWeights.Normal); connectionIntro.LineHeight = 24; setup.Children.Add(connectionIntro);
            connectionHint = Ui.Text("", 15, Amber, FontWeights.SemiBold); connectionHint.Margin = new Thickness(0, 14, 0, 0); setup.Children.Add(connectionHint);
            var setupRow = ConsoleRow(setup); setupRow.Padding = new Thickness(0, 0, 0, 12); setupRow.BorderThickness = new Thickness(0); setupRow.Margin = new Thickness(0); page.Children.Add(setupRow);
            page.Children.Add(Guide());
            // BasePage is reused only to get a matching heading for the API section. Its first
            // child is again the Border, cast by index.
            var apiTitle = Ui.Text("", 25, Ui.Foreground, FontWeights.Bold); var apiHeading = BasePage(apiTitle); ((Border)apiHeading.Children[0]).Padding = new Thickness(0, 0, 10, 16); apiHeading.Margin = new Thickness(0, 18, 0, 8);
            // Registering the setter in generalTranslations lets a language change re-run it. It
            // is not called here, so the title stays empty until the list is run.
            generalTranslations.Add(() => apiTitle.Text = T("Local API", "API local")); page.Children.Add(apiHeading);
            var apiPanel = new StackPanel();
            apiLabel = Ui.Text("", 15.5, Ui.Foreground, FontWeights.SemiBold); apiLabel.FontFamily = Ui.SemiBoldFont(); apiPanel.Children.Add(apiLabel);
            // MinHeight stays 32 while the next line sets Height to 38, which is the height that
            // applies.
            address = ConsoleInput(m.PearApiAddress, false); address.Height = address.MinHeight = 32; address.Padding = new Thickness(8, 2, 8, 2); address.BorderBrush = Ui.B(Amber);
            // FocusEditor moves the input's alignment and margin onto its wrapper, so both must be
            // set before that call.
            address.HorizontalAlignment = HorizontalAlignment.Left; address.FontSize = 16; address.Height = 38; address.MinWidth = 260; address.MaxWidth = 450; address.Margin = new Thickness(0, 16, 0, 0); apiPanel.Children.Add(FocusEditor(address));
            apiHint = Ui.Text("", 15, Ui.Muted, FontWeights.Normal); apiHint.FontStyle = FontStyles.Italic; apiHint.LineHeight = 23; apiHint.Margin = new Thickness(0, 16, 0, 0); apiPanel.Children.Add(apiHint);
            var apiRow = ConsoleRow(apiPanel); apiRow.Padding = new Thickness(0, 6, 0, 0); apiRow.BorderThickness = new Thickness(0); apiRow.Margin = new Thickness(0, 0, 0, 16); page.Children.Add(apiRow);
            connectionState = Ui.Text("", 17, Ui.Foreground, FontWeights.SemiBold);
            var statusPanel = new DockPanel(); connectionIndicator = new Ellipse { Width = 8, Height = 8, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 9, 0) }; statusPanel.Children.Add(connectionIndicator); statusPanel.Children.Add(connectionState);
            // Both buttons dock right in the order added: reset sits at the far right and connect
            // to its left. The status border is added last and fills the remaining width.
            var buttonRow = new DockPanel { HorizontalAlignment = HorizontalAlignment.Left }; resetConnection = ResetIconButton(); connect = ConsoleButton(false); connect.Width = 38;
            foreach (var btn in new[] { resetConnection, connect }) { btn.Height = 38; btn.Margin = new Thickness(8, 0, 0, 0); DockPanel.SetDock(btn, Dock.Right); buttonRow.Children.Add(btn); }
            buttonRow.Children.Add(new Border { Child = statusPanel, Background = Ui.B(Ui.C("#191C20")), CornerRadius = new CornerRadius(3), Padding = new Thickness(15, 11, 16, 11) });
            page.Children.Add(buttonRow);
            connectionNotice = NoticeText(); connectionNotice.FontSize = 14; connectionNotice.Margin = new Thickness(20, 8, 20, 10); connectionNotice.Visibility = Visibility.Collapsed;
            connect.Click += ConnectClicked;
            // Only after a connection has been verified does editing the address mark it
            // disconnected. Before that, edits leave the shown state alone.
            address.TextChanged += (_, __) => { if (hasVerifiedConnection) SetConnectionState(false, T("Connect to verify this address.", "Pulsa Conectar para verificar esta dirección.")); };
            resetConnection.Click += (_, __) =>
            {
                var confirm = BrandedConfirmDialog.Ask(this, T("Reset Pear Desktop connection", "Restablecer Conexión de Pear Desktop"), T("Remove the saved Pear Desktop authorization from this Streamer.bot installation?", "¿Eliminar la autorización guardada de Pear Desktop\nen esta instalación de Streamer.bot?"), T("Yes, reset", "Sí, restablecer"), T("No", "No"), true, null, null, true);
                // Any answer other than Yes, including closing the dialog, counts as cancelling
                // and shows a notice.
                if (confirm != BrandedDialogResult.Yes) { SetTransientNotice(T("Connection reset cancelled.", "Restablecimiento cancelado."), Ui.Yellow); return; }
                // The result may be null. ApplyResult gets it either way, but the success notice
                // needs a non-null result with Success set.
                var result = Safe(resetConnectionHandler);
                ApplyResult(result);
                if (result != null && result.Success) SetTransientNotice(T("Connection reset.", "Conexión restablecida."), Amber);
            };
            return page;
        }

        /// <summary>
        /// The wrapper takes over the input's alignment and margin, and the input stretches inside
        /// it. A clear button overlays the same grid cell and shows only while focus is within the
        /// input. The padding captured here is the one restored when focus leaves.
        /// </summary>
        private Grid FocusEditor(TextBox input)
        {
            var wrapper = new Grid { HorizontalAlignment = input.HorizontalAlignment, Margin = input.Margin }; input.Margin = new Thickness(0); input.HorizontalAlignment = HorizontalAlignment.Stretch;
            var padding = input.Padding; wrapper.Children.Add(input);
            var clear = ClearButton(true); var clearTip = DarkToolTip(); generalTranslations.Add(() => clearTip.Content = T("Clear", "Borrar")); clear.ToolTip = clearTip; clear.Visibility = Visibility.Collapsed; wrapper.Children.Add(clear);
            // Refocusing after clearing keeps the clear button visible and the caret in the box.
            clear.Click += (_, __) => { input.Clear(); input.Focus(); };
            // While focused, the right padding grows to 34 so typed text does not run under the
            // clear button.
            input.IsKeyboardFocusWithinChanged += (_, __) => { var focused = input.IsKeyboardFocusWithin; input.Padding = focused ? new Thickness(padding.Left, padding.Top, 34, padding.Bottom) : padding; clear.Visibility = focused ? Visibility.Visible : Visibility.Collapsed; };
            return wrapper;
        }

        /// <summary>
        /// A double click selects all the text. A first click into an unfocused box puts the caret
        /// at the end instead of at the click point. Clicks while already focused reach the TextBox
        /// unchanged.
        /// </summary>
        private static void EditClicks(TextBox input)
        {
            input.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // Marking the click handled stops the TextBox's own caret placement from
                // overriding the selection or caret set here.
                if (e.ClickCount == 2) { input.Focus(); input.SelectAll(); e.Handled = true; }
                else if (!input.IsKeyboardFocusWithin) { input.Focus(); input.CaretIndex = input.Text.Length; e.Handled = true; }
            };
        }

        private static TextBox ConsoleInput(string value, bool multiline)
        {
            // EditClicks is attached so every console input gets select-all on double click and
            // caret-at-end on first focus.
            var box = Ui.TextBox(value, multiline, false, 4); EditClicks(box); box.Background = Ui.B(Ui.C("#101216")); box.BorderBrush = Ui.B(Amber); box.CaretBrush = Brushes.White;
            return box;
        }

        /// <summary>
        /// Pressing scales the button to 0.95 over 75 ms, and releasing scales it back to 1 over
        /// 160 ms. Each change starts a new animation from the current scale, so a quick release
        /// reverses smoothly. The listener is added on Loaded and removed on Unloaded because
        /// descriptor value-changed handlers hold the button strongly.
        /// </summary>
        internal static Button AnimatePress(Button button)
        {
            var scale = new ScaleTransform(1, 1);
            button.RenderTransformOrigin = new Point(.5, .5); button.RenderTransform = scale;
            var descriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ButtonBase.IsPressedProperty, typeof(Button));
            EventHandler changed = (_, __) => { var animation = new DoubleAnimation(button.IsPressed ? .95 : 1, TimeSpan.FromMilliseconds(button.IsPressed ? 75 : 160)) { EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut } }; scale.BeginAnimation(ScaleTransform.ScaleXProperty, animation); scale.BeginAnimation(ScaleTransform.ScaleYProperty, animation); };
            button.Loaded += (_, __) => descriptor.AddValueChanged(button, changed);
            button.Unloaded += (_, __) => descriptor.RemoveValueChanged(button, changed);
            return button;
        }

        internal static Button ConsoleButton(bool savePulse = false, bool fixedOutline = false)
        {
            var button = new Button { Cursor = System.Windows.Input.Cursors.Hand, FontFamily = Ui.SemiBoldFont() };
            // Foreground and Background come from a Style rather than local values. Template
            // triggers outrank style setters, so the hover trigger can switch Foreground to black.
            button.Style = new Style(typeof(Button)) { Setters = { new Setter(Button.ForegroundProperty, Brushes.White), new Setter(Button.BackgroundProperty, Ui.B(Ui.C("#15171C"))) } };
            // With savePulse, a blurred amber inner border named innerGlow is added at opacity 0
            // and does not take hits.
            var template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse("<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='Button'><Border Name='surface' Background='{TemplateBinding Background}' BorderBrush='#FFB319' BorderThickness='1' CornerRadius='4' Padding='{TemplateBinding Padding}'><Grid ClipToBounds='True'>" + (savePulse ? "<Border Name='innerGlow' Margin='-3' BorderThickness='4' BorderBrush='#FFB319' CornerRadius='3' Opacity='0' IsHitTestVisible='False'><Border.Effect><BlurEffect Radius='9'/></Border.Effect></Border>" : "") + "<ContentPresenter Name='pressContent' HorizontalAlignment='Center' VerticalAlignment='Center'/></Grid></Border></ControlTemplate>");
            { var hover = new Trigger { Property = IsMouseOverProperty, Value = true }; hover.Setters.Add(new Setter(Border.BackgroundProperty, Ui.B(Amber), "surface")); hover.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black)); template.Triggers.Add(hover); }
            button.Template = template; return AnimatePress(button);
        }

        /// <summary>
        /// With X2 = 1 and Stretch Fill, the line stretches across the available width as a
        /// horizontal 5-on, 5-off dash.
        /// </summary>
        private static System.Windows.Shapes.Line Guide() => new System.Windows.Shapes.Line { X2 = 1, Height = 1, Stretch = Stretch.Fill, VerticalAlignment = VerticalAlignment.Center, Stroke = Brushes.White, Opacity = .55, StrokeDashArray = new DoubleCollection { 5, 5 } };
        private static DockPanel WithLeader(FrameworkElement text)
        { var panel = new DockPanel(); panel.Children.Add(text); var line = Guide(); line.Margin = new Thickness(12, 0, 12, 0); panel.Children.Add(line); return panel; }
        /// <summary>
        /// The tooltip follows the check state and is registered for language changes, then run
        /// once to fill it now. An indeterminate (null) state shows Disabled.
        /// </summary>
        private void ToggleHint(CheckBox box)
        {
            var tip = DarkToolTip();
            Action update = () => tip.Content = box.IsChecked == true ? T("Enabled", "Activado") : T("Disabled", "Desactivado");
            box.Checked += (_, __) => update(); box.Unchecked += (_, __) => update(); generalTranslations.Add(update); update(); box.ToolTip = tip;
        }
        private static ToolTip DarkToolTip()
        {
            var tip = new ToolTip { Foreground = Brushes.White, Background = Brushes.Black, FontSize = 14, Placement = System.Windows.Controls.Primitives.PlacementMode.Custom };
            // The first placement centres the tip 7 px above the target, and the second, below it,
            // is the fallback. Example: a 40 px target and a 60 px tip give x = (40 − 60) / 2 =
            // −10.
            tip.CustomPopupPlacementCallback = (popup, target, offset) => new[] {
                new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point((target.Width - popup.Width) / 2, -popup.Height - 7), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal),
                new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point((target.Width - popup.Width) / 2, target.Height + 7), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal)
            };
            tip.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse("<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='ToolTip'><Border Background='#101010' BorderBrush='#555555' BorderThickness='1' CornerRadius='7' Padding='10,5'><ContentPresenter/></Border></ControlTemplate>");
            return tip;
        }
        /// <summary>
        /// Only a bottom border is drawn, as a divider between rows; callers often override
        /// padding, border and margin.
        /// </summary>
        private static Border ConsoleRow(UIElement content) => new Border { Child = content, Padding = new Thickness(16, 14, 12, 14), BorderBrush = Ui.B(Ui.Outline), BorderThickness = new Thickness(0, 0, 0, 1) };
    }
}
