/*
 * Code-behind for a user control whose constructor only loads its XAML; no view model or
 * DataContext is assigned in this code.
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
    /// NoteView.xaml 的交互逻辑
    /// </summary>
    public partial class NoteView : UserControl
    {
        public NoteView()
        {
            InitializeComponent();
        }
    }
}
