using TortaZa.Model.Corrections;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// The footnote and endnote mistakes of the format check.
    /// </summary>
    public class NoteViewModel : ProofTaskListViewModel
    {
        public NoteViewModel() : base("注释", new NoteView(), typeof(WordNoteCorrectionMistake))
        {
        }
    }
}
