/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Common;
using Quadalor_Styles.Views.Presentations.Windows;

namespace TortaZa.Views.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// SpeechesView.xaml 的交互逻辑
    /// </summary>
    public partial class SpeechesView : UserControl
    {
        public SpeechesView()
        {
            InitializeComponent();
        }
    }
}
