using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// The end of a check that failed, with the reason.
    /// </summary>
    public class CorrectionFailedViewModel : PageViewModel<CorrectionFailedView>
    {
        private string errorMessage;

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                NotifyPropertyChanged(nameof(ErrorMessage));
            }
        }
    }
}
