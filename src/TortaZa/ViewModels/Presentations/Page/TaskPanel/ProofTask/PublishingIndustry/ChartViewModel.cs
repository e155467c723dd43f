using TortaZa.Model.Corrections;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// The numbering mistakes of the format check.
    /// </summary>
    public class ChartViewModel : ProofTaskListViewModel
    {
        public ChartViewModel() : base("序号", new ChartView(), typeof(WordChartCorrectionMistake))
        {
        }
    }
}
