using Quadalor_Common.Models.Corrections;
using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// The correction-type tree to check, as App keeps it; closing goes back to the start page.
    /// </summary>
    public class ChooseCorrectionTypesViewModel : PageViewModel<ChooseCorrectionTypesView>
    {
        public CorrectionTypeModel CorrectionType => App.CorrectionType;

        protected override void DoClose()
        {
            Host.ViewModel.AddContent(new StartCorrectView(Host));
        }
    }
}
