/*
 * Supplies the custom window frame: chrome setup, a drawn title bar with its own minimize and
 * close buttons, and fading of whole windows. ApplyChrome removes the system caption, so
 * TitleBar's drag handler and buttons take over its work. AnimateWindow fades a window in once it
 * has loaded, then cancels the first close so it can fade out before closing for real. Windows
 * without AllowsTransparency fade through a private attached property, whose handler sets the
 * native layered-window alpha.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Windows.Shell;
using MelvaVio.YTMusic;

namespace MelvaVio
{
    internal static class WindowParts
    {
        /// <summary>
        /// The icon is an X for close or a flat line for minimize. Hover is the only state change:
        /// dark red for close, raised gray otherwise.
        /// </summary>
        internal static Button ChromeButton(bool close)
        {
            var icon = new Path
            {
                Data = Geometry.Parse(close ? "M 1,1 L 11,11 M 11,1 L 1,11" : "M 1,6 L 11,6"),
                Stroke = Brushes.White, StrokeThickness = 1.5, StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round, Width = 12, Height = 12, Stretch = Stretch.None
            };
            var button = new Button { Content = icon, Width = 40, Height = 32, Background = Brushes.Transparent,
                BorderThickness = new Thickness(0), Cursor = Cursors.Hand };
            var template = new ControlTemplate(typeof(Button));
            var root = new FrameworkElementFactory(typeof(Border));
            root.Name = "root";
            root.SetValue(Border.CornerRadiusProperty, new CornerRadius(5));
            root.SetValue(Border.MarginProperty, new Thickness(3, 2, 3, 2));
            root.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            root.AppendChild(presenter);
            template.VisualTree = root;
            var hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            hover.Setters.Add(new Setter(Border.BackgroundProperty, Ui.B(close ? Ui.C("#642E36") : Ui.Raised2), "root"));
            template.Triggers.Add(hover);
            button.Template = template;
            return YTMusicSettingsView.AnimatePress(button);
        }

        /// <summary>
        /// The columns are a star column for the icon and title, an optional 42px minimize column,
        /// a 42px close column and a trailing 8px gap. With showMinimize false the columns are
        /// star, 42 and 8, and close sits in column 1.
        /// </summary>
        internal static Grid TitleBar(Window owner, string title, bool showMinimize)
        {
            var bar = new Grid { Height = 38, Background = Ui.B(Ui.C("#111111")) };
            bar.ColumnDefinitions.Add(new ColumnDefinition());
            if (showMinimize) bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42) });
            bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42) });
            var text = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(11, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            text.Children.Add(new Image { Source = Ui.ResourceImage("MelvaVio.Brand.SGStreamerbot.png"), Width = 21, Height = 21, Margin = new Thickness(0, 0, 9, 0) });
            text.Children.Add(Ui.Text(title, 13.5, Ui.Foreground, FontWeights.SemiBold));
            bar.Children.Add(text);
            int buttonColumn = 1;
            if (showMinimize)
            {
                var minimize = ChromeButton(false);
                minimize.Click += delegate { Minimize(owner); };
                Grid.SetColumn(minimize, 1);
                bar.Children.Add(minimize);
                buttonColumn = 2;
            }
            bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            var close = ChromeButton(true);
            close.Click += delegate { owner.Close(); };
            Grid.SetColumn(close, buttonColumn);
            bar.Children.Add(close);
            bar.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
            {
                // Presses on or inside a button are left to that button. DragMove captures the
                // mouse, so starting a drag here would swallow the button's click.
                if (FindButton(e.OriginalSource as DependencyObject) != null) return;
                owner.DragMove();
            };
            return bar;
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")] private static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")] private static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll")] private static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint color, byte alpha, uint flags);
        /// <summary>
        /// Carries the fade value for windows that cannot animate Opacity. It defaults to 1, and
        /// each change is pushed to the native window.
        /// </summary>
        private static readonly DependencyProperty SurfaceOpacity = DependencyProperty.RegisterAttached(
            "SurfaceOpacity", typeof(double), typeof(WindowParts), new PropertyMetadata(1.0, OnSurfaceOpacity));

        private static void OnSurfaceOpacity(DependencyObject target, DependencyPropertyChangedEventArgs change)
        {
            var window = (Window)target;
            var handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero) return;
            const int WS_EX_LAYERED = 0x00080000;
            const int LWA_ALPHA = 2;
            // Index -20 reads the extended style. The layered bit must be set for the alpha call
            // to take effect.
            int style = GetWindowLong(handle, -20);
            // Scales 0..1 to a byte alpha: 0.5 gives Math.Round(127.5) = 128, and 1 gives 255.
            var alpha = (byte)Math.Round(255 * (double)change.NewValue);
            if ((style & WS_EX_LAYERED) == 0) SetWindowLong(handle, -20, style | WS_EX_LAYERED);
            SetLayeredWindowAttributes(handle, 0, alpha, LWA_ALPHA);
            // At full opacity, a window that did not ask for transparency gets the style read
            // above back, without the layered bit.
            if (alpha == 255 && !window.AllowsTransparency) SetWindowLong(handle, -20, style & ~WS_EX_LAYERED);
        }

        private static void Fade(Window window, double from, double to, int milliseconds, Action done)
        {
            // With client-area animation turned off, no fade runs and done is called before Fade
            // returns.
            if (!SystemParameters.ClientAreaAnimation) { if (done != null) done(); return; }
            var duration = TimeSpan.FromMilliseconds(milliseconds);
            var animation = new DoubleAnimation(from, to, duration)
            {
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
            };
            if (done != null) animation.Completed += delegate { done(); };
            if (window.AllowsTransparency) window.BeginAnimation(Window.OpacityProperty, animation);
            else window.BeginAnimation(SurfaceOpacity, animation);
        }

        /// <summary>
        /// The Closing handler is added inside Loaded, so a window closed before it has loaded
        /// closes without a fade.
        /// </summary>
        internal static void AnimateWindow(Window window, bool animateClose = true)
        {
            bool approved = false, leaving = false;
            window.Loaded += delegate
            {
                Fade(window, 0, 1, 220, null);
                window.Closing += delegate(object sender, System.ComponentModel.CancelEventArgs e)
                {
                    if (!animateClose || approved || e.Cancel || !SystemParameters.ClientAreaAnimation) return;
                    // The first close is cancelled. The leaving flag keeps repeated close requests
                    // from starting a second fade, and approved lets the close issued after the
                    // fade pass through.
                    e.Cancel = true;
                    if (leaving) return;
                    leaving = true;
                    // The fade starts from the opacity currently shown, so a close during the
                    // fade-in does not jump back to full opacity.
                    Fade(window, window.AllowsTransparency ? window.Opacity : (double)window.GetValue(SurfaceOpacity), 0, 200, delegate { approved = true; window.Close(); });
                };
            };
        }

        private static Button FindButton(DependencyObject source)
        {
            while (source != null)
            {
                Button button = source as Button;
                if (button != null) return button;
                source = VisualTreeHelper.GetParent(source);
            }
            return null;
        }
        /// <summary>
        /// A caption height of 0 leaves no system drag area, since TitleBar's handler provides
        /// dragging. The resize border is 6px only when resize is true.
        /// </summary>
        internal static void ApplyChrome(Window window, double radius, bool resize)
        {
            window.WindowStyle = WindowStyle.SingleBorderWindow;
            WindowChrome.SetWindowChrome(window, new WindowChrome
            {
                CaptionHeight = 0, ResizeBorderThickness = resize ? new Thickness(6) : new Thickness(0),
                GlassFrameThickness = new Thickness(0), CornerRadius = new CornerRadius(radius), UseAeroCaptionButtons = false
            });
        }

        private static void Minimize(Window window) { SystemCommands.MinimizeWindow(window); }
    }
}
