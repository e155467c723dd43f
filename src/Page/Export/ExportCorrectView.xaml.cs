/*
 * Code-behind that only loads the page's XAML layout and sets no view model.
 */
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Export
{
    /// <summary>
    /// ExportCorrectView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportCorrectView : UserControl
    {
        public ExportCorrectView()
        {
            InitializeComponent();
        }
    }
}
