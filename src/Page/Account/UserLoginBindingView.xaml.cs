/*
 * Code-behind for a user control whose constructor only loads its XAML layout and sets nothing
 * else.
 */
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// UserLoginBindingView.xaml 的交互逻辑
    /// </summary>
    public partial class UserLoginBindingView : UserControl
    {
        public UserLoginBindingView()
        {
            this.InitializeComponent();
        }
    }
}
