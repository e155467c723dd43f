/*
 * Code-behind for a user control that only loads the content declared in its XAML and sets no
 * DataContext or view model here.
 */
using Quadalor_Common;
using Quadalor_Common.Util;
using Quadalor_Styles.Resources.Styles.Components;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry
{
    /// <summary>
    /// PictureView.xaml 的交互逻辑
    /// </summary>
    public partial class PictureView : UserControl
    {
        public PictureView()
        {
            InitializeComponent();
        }
    }
}
