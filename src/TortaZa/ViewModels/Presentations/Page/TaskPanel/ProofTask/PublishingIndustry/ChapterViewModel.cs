using TortaZa.Model.Corrections;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// The chapter (heading) mistakes of the format check.
    /// </summary>
    public class ChapterViewModel : ProofTaskListViewModel
    {
        public ChapterViewModel() : base("章节", new ChapterView(), typeof(WordChapterCorrectionMistake))
        {
        }
    }
}
