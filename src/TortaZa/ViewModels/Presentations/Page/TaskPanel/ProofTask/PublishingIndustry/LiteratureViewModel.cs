using TortaZa.Model.Corrections;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// The reference mistakes of the format check.
    /// </summary>
    public class LiteratureViewModel : ProofTaskListViewModel
    {
        public LiteratureViewModel() : base("文献", new LiteratureView(), typeof(WordLiteratureCorrectionMistake))
        {
        }
    }
}
