using System.Windows;
using System.Windows.Controls;

namespace MelvaVio
{
    /// <summary>
    /// Splash shown while the settings load. The loader ends it with DialogResult = true; a user
    /// who closes it first gets false, and no settings window opens. The settings are not known
    /// yet, so the caller picks its language.
    /// </summary>
    internal sealed class InitializingWindow : Window
    {
        internal InitializingWindow(bool spanish)
        {
            Title = "MimeRa - YT Music x Streamerbot v0.1.0"; Width = 400; SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = Ui.B(Ui.C("#101216")); Foreground = Ui.B(Ui.Foreground); FontFamily = Ui.BodyFont();
            WindowParts.ApplyChrome(this, 8, false);
            // Fade in only: a close fade would cancel the close that DialogResult = true makes.
            WindowParts.AnimateWindow(this, false);
            var root = new StackPanel();
            root.Children.Add(WindowParts.TitleBar(this, Title, false));
            var body = new StackPanel { Margin = new Thickness(20, 18, 20, 22) };
            body.Children.Add(Ui.Text(spanish ? "Cargando la configuración…" : "Loading settings…", 16, Ui.Foreground, FontWeights.SemiBold));
            body.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 4, Margin = new Thickness(0, 14, 0, 0), BorderThickness = new Thickness(0),
                Foreground = Ui.B(Ui.C("#FFB319")), Background = Ui.B(Ui.Raised2) });
            root.Children.Add(body);
            Content = new Border { Child = root, BorderBrush = Ui.B(Ui.C("#414349")), BorderThickness = new Thickness(1) };
        }
    }
}
