using System.Collections.Generic;
using Quadalor_Common.Models.Corrections;
using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// The end of a check: how many mistakes it found; they are in the pane.
    /// </summary>
    public class CorrectionSuccessViewModel : PageViewModel<CorrectionSuccessView>
    {
        public CorrectionSuccessViewModel(List<CorrectionMistake> mistakes)
        {
            Mistakes = mistakes;
        }

        public List<CorrectionMistake> Mistakes { get; }

        public string Message => Mistakes.Count == 0 ? "暂无错误" : $"共发现 {Mistakes.Count} 处错误";
    }
}
