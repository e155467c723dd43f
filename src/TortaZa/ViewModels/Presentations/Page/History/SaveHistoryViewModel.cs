using TortaZa.Views.Presentations.Page.History;

namespace TortaZa.ViewModels.Presentations.Page.History
{
    /// <summary>
    /// The page of the saved check history.
    /// </summary>
    public class SaveHistoryViewModel : PageViewModel<SaveHistoryView>
    {
    }
}
