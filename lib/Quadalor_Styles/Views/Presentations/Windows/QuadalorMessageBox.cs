/*
 * Builds a simple message window in code: a MainWindowV00 whose content is wrapped text and an
 * optional OK button, set through the window's view model and then shown modally or not.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quadalor_Styles.Views.Presentations.Windows
{
    public static class QuadalorMessageBox
    {
        /// <summary>
        /// Shows the message in a window of the given size on the UI thread, with an OK button
        /// when showConfirm; returns the window's result when it is modal.
        /// </summary>
        public static bool? ShowMessageBox(string message, bool showConfirm, bool isModal, string title, int width, int height)
        {
            // Without a running WPF Application, the current thread's dispatcher is used, so the
            // window is built on the calling thread.
            System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
            return dispatcher.Invoke(() =>
            {
                // These sizes override the 600x420 from the MainWindowV00 constructor, because
                // object initializers run after the constructor.
                MainWindowV00 window = new MainWindowV00 { Title = title, Width = width, Height = height };
                StackPanel panel = new StackPanel { Margin = new Thickness(20) };
                panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
                if (showConfirm)
                {
                    Button ok = new Button { Content = "确定", IsDefault = true, Width = 80, Margin = new Thickness(0, 20, 0, 0) };
                    ok.Click += (sender, e) =>
                    {
                        if (isModal)
                        {
                            // DialogResult can only be set on a window opened with ShowDialog, so
                            // a modeless window is only closed.
                            window.DialogResult = true;
                        }
                        window.Close();
                    };
                    panel.Children.Add(ok);
                }
                window.ViewModel.AddContent(panel);
                // Runs after the content is set, and fills an empty title with the entry
                // assembly's name.
                window.ViewModel.Initialize();
                if (isModal)
                {
                    return window.ShowDialog();
                }
                window.Show();
                return null;
            });
        }
    }
}
