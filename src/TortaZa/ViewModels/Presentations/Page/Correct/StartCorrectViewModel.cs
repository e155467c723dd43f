/*
 * Offers two commands in its host window. Start replaces the page with a running check, and
 * choose-types opens the type page that App.UseCorrectionType selects.
 */
using System.Windows;
using Quadalor_Common.Common;
using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// The start of a check: choose the types, then start.
    /// </summary>
    public class StartCorrectViewModel : PageViewModel<StartCorrectView>
    {
        public StartCorrectViewModel()
        {
            StartCommand = new CommandBase { CommandAction = DoStart };
            ChooseTypesCommand = new CommandBase { CommandAction = DoChooseTypes };
        }

        public CommandBase StartCommand { get; }

        public CommandBase ChooseTypesCommand { get; }

        private void DoStart()
        {
            // The view is added before Start, so its progress shows in the window while the check
            // runs.
            CorrectingView view = new CorrectingView(Host);
            Host.ViewModel.AddContent(view);
            view.ViewModel.Start();
        }

        private void DoChooseTypes()
        {
            // The cast gives the conditional a common type for its two different view types.
            Host.ViewModel.AddContent(App.UseCorrectionType ? (UIElement)new ChooseCorrectionTypesView(Host) : new ChooseMistakeTypesView(Host));
        }
    }
}
