/*
 * Code-behind of a task-panel user control; its constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.TaskPanel
{
    /// <summary>
    /// ProofTaskPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ProofTaskPanel : UserControl
    {
        public ProofTaskPanel()
        {
            InitializeComponent();
        }
    }
}
