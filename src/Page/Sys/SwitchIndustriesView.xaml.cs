/*
 * Code-behind for a user control that creates a SwitchIndustriesViewModel referencing this control
 * and the host window, then makes that model its DataContext.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Sys;

namespace TortaZa.Views.Presentations.Page.Sys
{
    /// <summary>
    /// SwitchIndustriesView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchIndustriesView : UserControl
    {
        public SwitchIndustriesViewModel ViewModel;

        public SwitchIndustriesView(BaseWindow window)
        {
            InitializeComponent();

            ViewModel = new SwitchIndustriesViewModel() { Control = this, Host = window };
            this.DataContext = ViewModel;
        }
    }
}
