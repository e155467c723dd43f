using System.Windows;
using Quadalor_Common.Common;
using Quadalor_Common.Definitions;
using Quadalor_Common.Interfaces.Visualizations;
using Quadalor_Common.Util;
using TortaZa.Views.Presentations.Page.Polish;

namespace TortaZa.ViewModels.Presentations.Page.Polish
{
    /// <summary>
    /// A running polish of the active document: its progress, the button that stops it, and at
    /// its end the page of its result.
    /// </summary>
    public class PolishingViewModel : PageViewModel<PolishingView>, IProgressVisualization
    {
        private double progressValue;
        private bool wordProcessing;
        private Visibility btnVisibility = Visibility.Hidden;
        private bool btnEnabled;
        private string correctMessage;
        private TaskPanelStatusEum correctStatus = TaskPanelStatusEum.Undone;

        public PolishingViewModel()
        {
            StopCommand = new CommandBase { CommandAction = DoStop };
        }

        public CommandBase StopCommand { get; }

        public Chronograph Chronograph { get; private set; } = new Chronograph();

        public string PolishTaskId { get; set; }

        public bool PolishStoped { get; set; }

        public double ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                NotifyPropertyChanged(nameof(ProgressValue));
            }
        }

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

        public string CorrectMessage
        {
            get => correctMessage;
            set
            {
                correctMessage = value;
                NotifyPropertyChanged(nameof(CorrectMessage));
            }
        }

        /// <summary>
        /// Once the polish has found changes, found none or has failed, the window shows the page
        /// of that result.
        /// </summary>
        public TaskPanelStatusEum CorrectStatus
        {
            get => correctStatus;
            set
            {
                correctStatus = value;
                NotifyPropertyChanged(nameof(CorrectStatus));
                Control.Dispatcher.BeginInvoke(new System.Action(ShowResult));
            }
        }

        public void Start()
        {
            Chronograph = new Chronograph();
            Globals.ThisAddIn.GetActiveDocumentAssembly().Polish(this);
        }

        private void DoStop()
        {
            BtnEnabled = false;
            PolishStoped = true;
            Globals.ThisAddIn.GetActiveDocumentAssembly().PolishStop(PolishTaskId);
        }

        private void ShowResult()
        {
            switch (CorrectStatus)
            {
                case TaskPanelStatusEum.FoundMistakes:
                    Host.ViewModel.AddContent(new PolishSuccessView(Host));
                    break;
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
