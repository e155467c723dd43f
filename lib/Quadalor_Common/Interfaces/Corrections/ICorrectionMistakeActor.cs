using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;

namespace Quadalor_Common.Interfaces.Corrections
{
    /// <summary>
    /// A pane page that steps through its mistakes and follows a selection in the document.
    /// </summary>
    public interface ICorrectionMistakeActor
    {
        void NextMistake(SelectMistakeSource source = SelectMistakeSource.Direct);

        void PrevMistake(SelectMistakeSource source = SelectMistakeSource.Direct);

        bool SelectMistake(CorrectionMistake mistake, SelectMistakeSource source = SelectMistakeSource.Direct);
    }
}
