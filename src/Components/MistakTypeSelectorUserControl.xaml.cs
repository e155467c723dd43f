/*
 * Code-behind for a user control whose constructor only loads its XAML layout; no data context is
 * set here, so bindings use an inherited one unless the markup sets it.
 */
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Helpers;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Components
{
    /// <summary>
    /// MistakTypeSelectorUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MistakTypeSelectorUserControl : UserControl
    {
        public MistakTypeSelectorUserControl()
        {
            this.InitializeComponent();
        }
    }
}
