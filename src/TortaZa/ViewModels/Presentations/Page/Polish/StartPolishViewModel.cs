/*
 * Its start command opens a polishing view inside this page's host window and starts that view's
 * work. Host must be set before the command runs, because DoStart uses it without a check.
 */
using Quadalor_Common.Common;
using TortaZa.Views.Presentations.Page.Polish;

namespace TortaZa.ViewModels.Presentations.Page.Polish
{
    /// <summary>
    /// The start of a polish.
    /// </summary>
    public class StartPolishViewModel : PageViewModel<StartPolishView>
    {
        public StartPolishViewModel()
        {
            StartCommand = new CommandBase { CommandAction = DoStart };
        }

        public CommandBase StartCommand { get; }

        private void DoStart()
        {
            PolishingView view = new PolishingView(Host);
            Host.ViewModel.AddContent(view);
            view.ViewModel.Start();
        }
    }
}
