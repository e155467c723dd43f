using Quadalor_Common.Models.Corrections;

namespace Quadalor_Common.Models.Events
{
    public enum CorrectionMistakeModifiedEvents
    {
        FixMistake,
        UnfixMistake,
        SelectedReplaceSuggestion,
        SelectedIgnoreToNext,
        IgnoreMistake
    }

    public delegate void CorrectionMistakeModifiedEventHandler(CorrectionMistake mistake, CorrectionMistakeModifiedEvents modifiedEvent);

    /// <summary>
    /// Raises the modified events of a mistake. Clones share their source's publisher, so a row
    /// that heads a group hears its first occurrence too.
    /// </summary>
    public class CorrectionMistakeModifiedEventPublisher
    {
        public event CorrectionMistakeModifiedEventHandler CorrectionMistakeModified;

        public void Publish(CorrectionMistake mistake, CorrectionMistakeModifiedEvents modifiedEvent)
        {
            CorrectionMistakeModified?.Invoke(mistake, modifiedEvent);
        }
    }
}
