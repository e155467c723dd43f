/*
 * Runs a polish of the active document and can stop it. Start hands this view model to the
 * document's Polish, which reports progress through it. DoStop disables the stop button, sets
 * PolishStoped and asks the document to stop the task with PolishTaskId. ShowResult picks the next
 * page in the same host from CorrectStatus: changes found, nothing to change, or failure.
 */
using System.Windows;
using Quadalor_Common.Common;
using Quadalor_Common.Definitions;
using TortaZa.Views.Presentations.Page.Polish;

namespace TortaZa.ViewModels.Presentations.Page.Polish
{
    /// <summary>
    /// A running polish of the active document: its progress, the button that stops it, and at
    /// its end the page of its result.
    /// </summary>
    public class PolishingViewModel : ProgressPageViewModel<PolishingView>
    {
        private bool wordProcessing;
        /// <summary>
        /// The stop button starts hidden and, since a bool defaults to false, disabled.
        /// </summary>
        private Visibility btnVisibility = Visibility.Hidden;
        private bool btnEnabled;

        public PolishingViewModel()
        {
            StopCommand = new CommandBase { CommandAction = DoStop };
        }

        public CommandBase StopCommand { get; }

        public string PolishTaskId { get; set; }

        public bool PolishStoped { get; set; }

        /// <summary>
        /// True while the document is read before it is sent.
        /// </summary>
        public bool WordProcessing
        {
            get => wordProcessing;
            set
            {
                wordProcessing = value;
                NotifyPropertyChanged(nameof(WordProcessing));
            }
        }

        public Visibility BtnVisibility
        {
            get => btnVisibility;
            set
            {
                btnVisibility = value;
                NotifyPropertyChanged(nameof(BtnVisibility));
            }
        }

        public bool BtnEnabled
        {
            get => btnEnabled;
            set
            {
                btnEnabled = value;
                NotifyPropertyChanged(nameof(BtnEnabled));
            }
        }

        public void Start()
        {
            // Needs an active document; there is no null check here.
            Globals.ThisAddIn.GetActiveDocumentAssembly().Polish(this);
        }

        private void DoStop()
        {
            // Disabled first, so a second click cannot send another stop.
            BtnEnabled = false;
            PolishStoped = true;
            // Passes the id held in PolishTaskId; if no id has been set yet, null is passed.
            Globals.ThisAddIn.GetActiveDocumentAssembly().PolishStop(PolishTaskId);
        }

        protected override void ShowResult()
        {
            switch (CorrectStatus)
            {
                case TaskPanelStatusEum.FoundMistakes:
                    Host.ViewModel.AddContent(new PolishSuccessView(Host));
                    break;
                // Unlike a check, a polish with nothing to change gets its own page instead of the
                // success page.
                case TaskPanelStatusEum.NoMistakes:
                    Host.ViewModel.AddContent(new PolishEmptyView(Host));
                    break;
                case TaskPanelStatusEum.Error:
                    Host.ViewModel.AddContent(new PolishFailedView(Host, CorrectMessage));
                    break;
            }
        }
    }
}
