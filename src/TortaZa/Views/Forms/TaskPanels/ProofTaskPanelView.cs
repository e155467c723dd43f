using System.Windows.Forms;
using System.Windows.Forms.Integration;
using TortaZa.ViewModels.Presentations.Page.TaskPanel;
using TortaZa.Views.Presentations.Page.TaskPanel;

namespace TortaZa.Views.Forms.TaskPanels
{
    /// <summary>
    /// The control of the proof task pane: it hosts the WPF pane and its view model.
    /// </summary>
    public class ProofTaskPanelView : UserControl
    {
        public ProofTaskPanelView()
        {
            ViewModel = new ProofTaskPanelViewModel(this);
            Controls.Add(new ElementHost
            {
                Dock = DockStyle.Fill,
                Child = new ProofTaskPanel { DataContext = ViewModel }
            });
        }

        public ProofTaskPanelViewModel ViewModel { get; }
    }
}
