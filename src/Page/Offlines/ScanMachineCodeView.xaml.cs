/*
 * Code-behind for a page that shows a machine code: the code goes to the view model's constructor,
 * and the view model is then bound and given the window and this control.
 */
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;
using TortaZa.ViewModels.Presentations.Page.Offlines;

namespace TortaZa.Views.Presentations.Page.Offlines
{
    /// <summary>
    /// ScanMachineCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class ScanMachineCodeView : UserControl
    {
        private ScanMachineCodeViewModel ViewModel { get; set; }

        public ScanMachineCodeView(BaseWindow window, string machineCode)
        {
            InitializeComponent();
            // machineCode is passed to the constructor as it is, with no check for null or empty
            // text.
            ViewModel = new ScanMachineCodeViewModel(machineCode);
            this.DataContext = ViewModel;
            ViewModel.Window = window;
            ViewModel.Control = this;
        }
    }
}
