/*
 * Code-behind for a user control that does nothing beyond loading its XAML content; any
 * DataContext must come from outside this class.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Common;
using Quadalor_Common.Util;
using Quadalor_Styles.Resources.Styles.Components;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;

namespace TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// LiteratureView.xaml 的交互逻辑
    /// </summary>
    public partial class LiteratureView : UserControl
    {
        public LiteratureView()
        {
            InitializeComponent();
        }
    }
}
