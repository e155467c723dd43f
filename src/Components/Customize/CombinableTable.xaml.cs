/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Components.Customize
{
    /// <summary>
    /// CombinableTable.xaml 的交互逻辑
    /// </summary>
    public partial class CombinableTable : UserControl
    {
        public CombinableTable()
        {
            this.InitializeComponent();
        }
    }
}
