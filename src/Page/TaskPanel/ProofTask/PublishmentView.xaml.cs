/*
 * Code-behind for a user control whose constructor only loads its XAML content; this code assigns
 * no view model.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Common;
using Quadalor_Common.Definitions;
using Quadalor_Common.Util;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.Views.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// PublishmentView.xaml 的交互逻辑
    /// </summary>
    public partial class PublishmentView : UserControl
    {
        public PublishmentView()
        {
            InitializeComponent();
        }
    }
}
