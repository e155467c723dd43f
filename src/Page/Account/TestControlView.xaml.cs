/*
 * Code-behind for a user control whose constructor only loads its XAML layout and sets nothing
 * else.
 */
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// TestControlView.xaml 的交互逻辑
    /// </summary>
    public partial class TestControlView : UserControl
    {
        public TestControlView()
        {
            this.InitializeComponent();
        }
    }
}
