using System.Windows;
using Quadalor_Common.Common;
using Quadalor_Common.Core;

namespace Quadalor_Styles.Views.Presentations.Windows
{
    /// <summary>
    /// The window that hosts the pages. Closing it runs WindowClosingCommand, whose action a page
    /// may replace to cancel its work; DoWindowClosing closes the window.
    /// </summary>
    public class BaseWindow : Window
    {
        public BaseWindow()
        {
            ViewModel = new BaseWindowViewModel(this);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Closing += (sender, e) => ViewModel.OnClosing();
        }

        public BaseWindowViewModel ViewModel { get; }
    }

    public class BaseWindowViewModel : NotifyBase
    {
        private readonly Window host;
        private bool closing;

        public BaseWindowViewModel(Window host)
        {
            this.host = host;
            WindowClosingCommand = new CommandBase { CommandAction = DoWindowClosing };
        }

        public CommandBase WindowClosingCommand { get; }

        /// <summary>
        /// Shows the page in the window, in place of the page shown before.
        /// </summary>
        public void AddContent(UIElement content)
        {
            host.Content = content;
        }

        /// <summary>
        /// Gets the window ready to be shown: the title of the product, the page's own size.
        /// </summary>
        public void Initialize()
        {
            closing = false;
            if (string.IsNullOrEmpty(host.Title))
            {
                host.Title = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty;
            }
        }

        public void DoWindowClosing()
        {
            if (!closing)
            {
                closing = true;
                host.Close();
            }
        }

        internal void OnClosing()
        {
            if (!closing)
            {
                closing = true;
                WindowClosingCommand.Execute(null);
            }
        }
    }

    public class MainWindowV00 : BaseWindow
    {
        public MainWindowV00()
        {
            Width = 600;
            Height = 420;
            ResizeMode = ResizeMode.NoResize;
        }
    }
}
