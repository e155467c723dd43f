using TortaZa.Model.Corrections;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// The important notes of a check.
    /// </summary>
    public class SpeechesViewModel : ProofTaskListViewModel
    {
        public SpeechesViewModel() : base("重要提示", new SpeechesView(), typeof(WordSpeechCorrectionMistake))
        {
        }
    }
}
