/*
 * Loads the page's XAML layout and sets no DataContext in code, so any bindings use a DataContext
 * inherited from a parent element.
 */
using TortaZa.ViewModels.Presentations.Page.Export;
using Quadalor_Styles.Resources.Styles.Components;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Export
{
    /// <summary>
    ///  ExportFailedView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportFailedView : UserControl
    {
        public ExportFailedView()
        {
            InitializeComponent();
        }
    }
}
