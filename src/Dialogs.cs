/*
 * Shows an OK message box with an error or information icon; a null message becomes empty and a
 * null title becomes "MimeRa".
 */
using System.Windows;

namespace MelvaVio {
    public static class Dialogs {
        public static void ShowResult(string title, string message, bool error) {
            MessageBox.Show(
                message ?? string.Empty,
                title ?? "MimeRa",
                MessageBoxButton.OK,
                error ? MessageBoxImage.Error : MessageBoxImage.Information);
        }
    }
}
