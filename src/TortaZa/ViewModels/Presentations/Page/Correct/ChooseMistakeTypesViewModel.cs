using System.Collections.Generic;
using Quadalor_Common.Models.Corrections;
using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// The mistake types to check, as App keeps them; closing goes back to the start page.
    /// </summary>
    public class ChooseMistakeTypesViewModel : PageViewModel<ChooseMistakeTypesView>
    {
        public List<MistakeTypeModel> MistakeTypes => App.SelectedMistakeTypes;

        protected override void DoClose()
        {
            Host.ViewModel.AddContent(new StartCorrectView(Host));
        }
    }
}
