namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// The changes that polishing proposes, listed, filtered and fixed as the text check's are.
    /// </summary>
    public class AIPolishViewModel : StandardCheckViewModel
    {
        public AIPolishViewModel()
        {
            Title = "AI润色";
        }
    }
}
