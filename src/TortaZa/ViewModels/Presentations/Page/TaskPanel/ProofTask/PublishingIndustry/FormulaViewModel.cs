using TortaZa.Model.Corrections;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// The formula mistakes of the formula check.
    /// </summary>
    public class FormulaViewModel : ProofTaskListViewModel
    {
        public FormulaViewModel() : base("公式", new FormulaView(), typeof(WordFormulaCorrectionMistake))
        {
        }
    }
}
