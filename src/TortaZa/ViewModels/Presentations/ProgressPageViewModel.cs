using System.Windows.Threading;
using Quadalor_Common.Definitions;
using Quadalor_Common.Interfaces.Visualizations;
using Quadalor_Common.Util;

namespace TortaZa.ViewModels.Presentations
{
    /// <summary>
    /// A page that shows a running task of the document: its progress, its timing, and at its end
    /// the page of its result.
    /// </summary>
    public abstract class ProgressPageViewModel<TView> : PageViewModel<TView>, IProgressVisualization where TView : DispatcherObject
    {
        private double progressValue;
        private string correctMessage;
        private TaskPanelStatusEum correctStatus = TaskPanelStatusEum.Undone;

        public Chronograph Chronograph { get; } = new Chronograph();

        public double ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                NotifyPropertyChanged(nameof(ProgressValue));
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
        /// Once the task has found its results (or none) or has failed, the window shows the page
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

        protected abstract void ShowResult();
    }
}
