/*
 * Code-behind for a user control whose constructor only loads the XAML-defined content; this code
 * assigns no view model or DataContext.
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
    /// FormulaView.xaml 的交互逻辑
    /// </summary>
    public partial class FormulaView : UserControl
    {
        public FormulaView()
        {
            InitializeComponent();
        }
    }
}
