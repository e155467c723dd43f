/*
 * Code-behind for a user control whose constructor only loads its XAML layout, with no further
 * setup in this code.
 */
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Components.Customize
{
    /// <summary>
    /// LocalGovernmentLeader.xaml 的交互逻辑
    /// </summary>
    public partial class LocalGovernmentLeader : UserControl
    {
        public LocalGovernmentLeader()
        {
            this.InitializeComponent();
        }
    }
}
