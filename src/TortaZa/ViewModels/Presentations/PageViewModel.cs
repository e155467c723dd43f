using Quadalor_Common.Common;
using Quadalor_Common.Core;
using Quadalor_Styles.Views.Presentations.Windows;

namespace TortaZa.ViewModels.Presentations
{
    /// <summary>
    /// The view model of a page shown in a window: the page, its window, and closing it.
    /// </summary>
    public class PageViewModel<TView> : NotifyBase
    {
        public PageViewModel()
        {
            CloseCommand = new CommandBase { CommandAction = DoClose };
        }

        public TView Control { get; set; }

        public BaseWindow Host { get; set; }

        public CommandBase CloseCommand { get; }

        protected virtual void DoClose()
        {
            Host?.ViewModel.DoWindowClosing();
        }
    }
}
