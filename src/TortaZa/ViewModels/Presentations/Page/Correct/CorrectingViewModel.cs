using System.Collections.Generic;
using Quadalor_Common.Definitions;
using Quadalor_Common.Interfaces.Visualizations;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Util;
using TortaZa.Model.HostApplications;
using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// A running check of the active document: its progress, and at its end the page of its
    /// result.
    /// </summary>
    public class CorrectingViewModel : PageViewModel<CorrectingView>, IProgressVisualization
    {
        private double progressValue;
        private int charsCount;
        private string correctMessage;
        private TaskPanelStatusEum correctStatus = TaskPanelStatusEum.Undone;

        public CorrectTypes CorrectTypes { get; set; }

        public Chronograph Chronograph { get; private set; } = new Chronograph();

        public List<CorrectionMistake> MistakeList { get; set; }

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
        /// The characters still waiting to be checked.
        /// </summary>
        public int CharsCount
        {
            get => charsCount;
            set
            {
                charsCount = value;
                NotifyPropertyChanged(nameof(CharsCount));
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
        /// Once the check has found its mistakes (or none) or has failed, the window shows the
        /// page of that result.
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
            DocumentAssembly document = Globals.ThisAddIn.GetActiveDocumentAssembly();
            CharsCount = document.GetRangeChars().Length;
            Chronograph = new Chronograph();
            document.CorrectNew(this, CorrectTypes);
        }

        private void ShowResult()
        {
            switch (CorrectStatus)
            {
                case TaskPanelStatusEum.FoundMistakes:
                case TaskPanelStatusEum.NoMistakes:
                    Host.ViewModel.AddContent(new CorrectionSuccessView(Host, MistakeList ?? new List<CorrectionMistake>()));
                    break;
                case TaskPanelStatusEum.Error:
                    Host.ViewModel.AddContent(new CorrectionFailedView(Host, CorrectMessage));
                    break;
            }
        }
    }
}
