/*
 * Builds the app's themed WPF pieces in code: a fixed dark palette, fonts copied out of embedded
 * resources, and factories for styled text, cards, buttons, text boxes, switch-style check boxes
 * and images. Colors are parsed once into static fields. B turns a color into a frozen brush, so
 * the brushes the factories hand out can be shared but cannot be animated in place. Each font is
 * copied to a per-user folder on first use and its family is cached in a static field, with a
 * system family used when anything fails. Every control factory builds its own ControlTemplate in
 * code, so callers need no XAML resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Ellipse = System.Windows.Shapes.Ellipse;

namespace MelvaVio
{
    internal static class Ui
    {
        internal static readonly Color Bg = C("#151515");
        internal static readonly Color Surface = C("#1D1D1D");
        internal static readonly Color Raised = C("#222222");
        internal static readonly Color Raised2 = C("#292929");
        internal static readonly Color Outline = C("#373737");
        internal static readonly Color Foreground = C("#FFFFFF");
        internal static readonly Color Secondary = C("#D0D0D0");
        internal static readonly Color Muted = C("#999999");
        internal static readonly Color Cyan = C("#83D5C0");
        internal static readonly Color Blue = C("#55A9D1");
        internal static readonly Color Purple = C("#8B6BDB");
        internal static readonly Color Green = C("#58E0A7");
        internal static readonly Color Yellow = C("#E8B85B");
        internal static readonly Color Red = C("#EB7777");

        internal static Color C(string hex) { return (Color)ColorConverter.ConvertFromString(hex); }
        /// <summary>
        /// Freezing makes the brush read-only and usable from any thread. A frozen brush cannot be
        /// animated, which is why Toggle clones the track brush before animating its color.
        /// </summary>
        internal static SolidColorBrush B(Color c) { var b = new SolidColorBrush(c); b.Freeze(); return b; }
        /// <summary>
        /// Each field stays null until its first lookup. After that the same FontFamily is
        /// returned, whether it is the embedded font or the fallback, and the disk is not touched
        /// again.
        /// </summary>
        private static FontFamily displayFont;
        private static FontFamily bodyFont;
        private static FontFamily semiBoldFont;

        internal static FontFamily DisplayFont()
        {
            if (displayFont != null) return displayFont;
            try
            {
                // Isolated user-profile cache; avoids writing anything beside the executable.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelvaVio", "fonts");
                string file = Path.Combine(folder, "Poppins-ExtraBold.ttf");
                Directory.CreateDirectory(folder);
                // The copy is redone when the file is missing or its length differs from the
                // expected byte count, so a truncated file is rewritten. A matching length skips
                // the copy.
                if (!File.Exists(file) || new FileInfo(file).Length != 154836)
                    using (Stream source = Assembly.GetExecutingAssembly().GetManifestResourceStream("MelvaVio.Fonts.PoppinsExtraBold.ttf"))
                    using (FileStream target = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        // Throwing inside the try sends a missing resource to the catch, which
                        // yields the fallback family. The empty file already made by
                        // FileMode.Create stays behind, and its length will not match on the next
                        // run, so the copy is tried again then.
                        if (source == null) throw new InvalidOperationException("The embedded display font was not found.");
                        source.CopyTo(target);
                    }
                // The folder URI must end with a separator so it names the directory itself.
                // "./#Family" then looks in that folder for a font whose family name matches.
                displayFont = new FontFamily(new Uri(folder + Path.DirectorySeparatorChar, UriKind.Absolute), "./#Poppins ExtraBold");
            }
            catch { displayFont = new FontFamily("Arial Black"); }
            return displayFont;
        }
        internal static FontFamily BodyFont() { return bodyFont ?? (bodyFont = EmbeddedFont("MelvaVio.Fonts.PoppinsRegular.ttf", "Poppins-Regular.ttf", 160316, "Poppins", "Segoe UI Variable Text")); }
        internal static FontFamily SemiBoldFont() { return semiBoldFont ?? (semiBoldFont = EmbeddedFont("MelvaVio.Fonts.PoppinsSemiBold.ttf", "Poppins-SemiBold.ttf", 157312, "Poppins SemiBold", "Segoe UI Semibold")); }
        /// <summary>
        /// Shared by the body and semi-bold fonts: the same size check, copy and folder-based
        /// family as DisplayFont, with the resource name, file name, byte count, family and
        /// fallback passed in.
        /// </summary>
        private static FontFamily EmbeddedFont(string resource, string fileName, long expectedLength, string family, string fallback)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelvaVio", "fonts");
                string file = Path.Combine(folder, fileName);
                Directory.CreateDirectory(folder);
                if (!File.Exists(file) || new FileInfo(file).Length != expectedLength)
                    using (Stream source = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                    using (FileStream target = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        if (source == null) throw new InvalidOperationException("An embedded UI font was not found.");
                        source.CopyTo(target);
                    }
                return new FontFamily(new Uri(folder + Path.DirectorySeparatorChar, UriKind.Absolute), "./#" + family);
            }
            catch { return new FontFamily(fallback); }
        }
        // default(FontWeight) is FontWeights.Normal, so callers may leave the weight out.
        internal static TextBlock Text(string text, double size, Color color, FontWeight weight = default(FontWeight))
        {
            // The weight only picks the font file: 600 or more selects the semi-bold family, and
            // anything lower selects the regular one. FontWeight itself stays Normal, so WPF does
            // not synthesize bolding on top of the heavier face. For example, FontWeights.Medium
            // (500) renders with the regular family.
            return new TextBlock
            {
                Text = text,
                FontFamily = weight.ToOpenTypeWeight() >= 600 ? SemiBoldFont() : BodyFont(),
                FontSize = size,
                FontWeight = FontWeights.Normal,
                Foreground = B(color),
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        internal static Border Card(UIElement child)
        {
            return new Border
            {
                Background = B(Surface), BorderBrush = B(Outline), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(22), Margin = new Thickness(0, 0, 0, 14), Child = child
            };
        }

        /// <summary>
        /// A filled button paints the accent behind text drawn in the background color. An outlined
        /// button draws accent text and border over a raised gray. Compact changes that gray to the
        /// surface color and cuts the corner radius from 7 to 4.
        /// </summary>
        internal static Button Button(string text, Color accent, bool fill, bool compact = false)
        {
            var button = new Button { Content = text, Height = 40, MinWidth = 94, Margin = new Thickness(6, 0, 0, 0),
                Padding = new Thickness(16, 0, 16, 0), FontFamily = SemiBoldFont(), FontSize = 13, FontWeight = FontWeights.Normal, Cursor = Cursors.Hand,
                Foreground = fill ? B(Bg) : B(accent) };
            var template = new ControlTemplate(typeof(Button));
            var border = new FrameworkElementFactory(typeof(Border));
            border.Name = "border";
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(compact ? 4 : 7));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.BorderBrushProperty, B(accent));
            border.SetValue(Border.BackgroundProperty, fill ? B(accent) : B(compact ? Surface : Raised2));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(presenter);
            template.VisualTree = border;
            var hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            // Hover swaps in the same fixed gray for filled and outlined buttons alike; the accent
            // border stays.
            hover.Setters.Add(new Setter(Border.BackgroundProperty, B(C("#333333")), "border"));
            template.Triggers.Add(hover);
            var press = new Trigger { Property = ButtonBase.IsPressedProperty, Value = true };
            // Pressing scales the border to 97%. The origin setter makes it shrink around its
            // center instead of toward the top-left corner.
            press.Setters.Add(new Setter(UIElement.RenderTransformProperty, new ScaleTransform(0.97, 0.97), "border"));
            press.Setters.Add(new Setter(UIElement.RenderTransformOriginProperty, new Point(0.5, 0.5), "border"));
            template.Triggers.Add(press);
            button.Template = template;
            return button;
        }

        /// <summary>
        /// The template draws the box's own Background, BorderBrush and BorderThickness through
        /// TemplatedParent bindings, so changes made later on the box still show. A null value
        /// becomes empty. Multiline boxes accept Enter, wrap, and scroll vertically from an 82px
        /// minimum height.
        /// </summary>
        internal static TextBox TextBox(string value, bool multiline, bool highlightFocus = true, double radius = 6)
        {
            var box = new TextBox { Text = value ?? String.Empty, MinHeight = multiline ? 82 : 42,
                AcceptsReturn = multiline, TextWrapping = multiline ? TextWrapping.Wrap : TextWrapping.NoWrap,
                VerticalScrollBarVisibility = multiline ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, Background = B(Surface), Foreground = B(Foreground),
                BorderBrush = B(Cyan), BorderThickness = new Thickness(1), CaretBrush = B(Cyan),
                Padding = new Thickness(12, 9, 12, 8), FontFamily = BodyFont(), FontSize = 14 };
            var template = new ControlTemplate(typeof(TextBox));
            var border = new FrameworkElementFactory(typeof(Border));
            border.Name = "border";
            border.SetValue(Border.BackgroundProperty, new Binding("Background") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.SetValue(Border.BorderBrushProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.SetValue(Border.BorderThicknessProperty, new Binding("BorderThickness") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(radius));
            var host = new FrameworkElementFactory(typeof(ScrollViewer));
            // TextBox hosts its editable text in the part with exactly this name. Binding the
            // margin to Padding turns the box's padding into space inside the border.
            host.Name = "PART_ContentHost";
            host.SetValue(FrameworkElement.MarginProperty, new Binding("Padding") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            border.AppendChild(host);
            template.VisualTree = border;
            // While keyboard focus is inside, the border turns green and 1.5px thick, and it
            // reverts when focus leaves. With highlightFocus false the trigger is never added.
            var focus = new Trigger { Property = UIElement.IsKeyboardFocusWithinProperty, Value = true };
            focus.Setters.Add(new Setter(Border.BorderBrushProperty, B(Green), "border"));
            focus.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1.5), "border"));
            if (highlightFocus) template.Triggers.Add(focus);
            box.Template = template;
            return box;
        }

        /// <summary>
        /// Returns a check box drawn as a switch with a 42x22 track and a 16px knob. A null accent
        /// makes the checked track Green.
        /// </summary>
        internal static CheckBox Toggle(string text, bool value, Color? accent = default(Color?))
        {
            var box = new CheckBox { Content = text, IsChecked = value, FontFamily = SemiBoldFont(), FontSize = 16,
                Foreground = B(Foreground), Cursor = Cursors.Hand };
            box.Template = (ControlTemplate)XamlReader.Parse("<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='{x:Type CheckBox}'>\r\n              <StackPanel Orientation='Horizontal' Background='Transparent'>\r\n                <Border Name='track' Width='42' Height='22' CornerRadius='11' Background='#505050'>\r\n                  <Ellipse Name='knob' Width='16' Height='16' Fill='White' HorizontalAlignment='Left' Margin='3,0,0,0'/>\r\n                </Border>\r\n                <ContentPresenter VerticalAlignment='Center' Margin='12,0,0,0'/>\r\n              </StackPanel></ControlTemplate>");
            Action<bool> paint = animate =>
            {
                // A collapsed page is not measured, so the template may not be applied on Loaded;
                // applying it first makes the parts exist. A template without them is skipped.
                box.ApplyTemplate();
                var track = box.Template.FindName("track", box) as Border;
                var knob = box.Template.FindName("knob", box) as Ellipse;
                if (track == null || knob == null) return;
                var shift = knob.RenderTransform as TranslateTransform;
                if (shift == null || shift.IsFrozen) knob.RenderTransform = shift = new TranslateTransform();
                var backdrop = track.Background as SolidColorBrush;
                // The track brush is cloned when it is frozen so that its Color can be animated;
                // the clone replaces the track background.
                if (backdrop.IsFrozen) track.Background = backdrop = backdrop.CloneCurrentValue();
                var time = TimeSpan.FromMilliseconds(animate ? 150 : 0);
                // When checked, the knob slides 20px. It starts 3px in, so the 16px knob ends at
                // 39 of the track's 42px, leaving the same 3px gap on the right.
                shift.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(box.IsChecked == true ? 20 : 0, time));
                backdrop.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation(box.IsChecked == true ? accent ?? Green : C("#505050"), time));
            };
            // The load paint uses a 0ms duration, so a box created already checked shows its knob
            // on the right at once. Later state changes animate over 150ms.
            box.Loaded += delegate { paint(false); };
            box.Checked += delegate { paint(true); };
            box.Unchecked += delegate { paint(true); };
            return box;
        }

        /// <summary>
        /// Returns null when the assembly has no such resource. OnLoad decodes the whole stream
        /// during EndInit, which is needed because the using block disposes the stream before the
        /// image is drawn.
        /// </summary>
        internal static BitmapImage ResourceImage(string resource)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                if (stream == null) return null;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
        /// <summary>
        /// The animation holds opacity at 1 after it finishes, so a later plain assignment to
        /// Opacity has no visible effect while the animation stays attached.
        /// </summary>
        internal static void FadeIn(UIElement e)
        {
            e.Opacity = 0;
            e.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(170)) { EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut } });
        }
    }
}
