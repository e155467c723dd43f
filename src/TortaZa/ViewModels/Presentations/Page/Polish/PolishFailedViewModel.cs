using TortaZa.Views.Presentations.Page.Polish;

namespace TortaZa.ViewModels.Presentations.Page.Polish
{
    /// <summary>
    /// The end of a polish that failed, with the reason.
    /// </summary>
    public class PolishFailedViewModel : PageViewModel<PolishFailedView>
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
