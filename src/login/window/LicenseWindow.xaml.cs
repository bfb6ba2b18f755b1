/*
 * Reads the agreement text from the application resource into the text block when the window is
 * created; Escape or the close button closes it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ValriRa.login.window
{
    /// <summary>
    /// Shows the user agreement shipped with the program (login/window/License.txt, a WPF resource).
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            var info = Application.GetResourceStream(new Uri("/login/window/License.txt", UriKind.Relative));
            // Without a stream, the text block keeps whatever the XAML gives it.
            if (info != null)
            {
                using (var reader = new StreamReader(info.Stream))
                {
                    LicenseTextBlock.Text = reader.ReadToEnd();
                }
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
