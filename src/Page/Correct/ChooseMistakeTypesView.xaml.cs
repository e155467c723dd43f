/*
 * Code-behind for a mistake-type selection page that builds a private view model, links it to this
 * control and the host window, and sets it as the DataContext.
 */
using TortaZa.ViewModels.Presentations.Page.Correct;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TortaZa.Views.Presentations.Page.Correct
{
    /// <summary>
    /// ChooseMistakeTypesView.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseMistakeTypesView : UserControl
    {
        private ChooseMistakeTypesViewModel ViewModel { get; set; }

        public ChooseMistakeTypesView(BaseWindow window)
        {
            InitializeComponent();
            // The view model gets Control and Host through the object initializer, so both are set
            // before the DataContext assignment below exposes it to bindings.
            ViewModel = new ChooseMistakeTypesViewModel()
            {
                Control = this,
                Host = window
            };
            DataContext = ViewModel;
        }

        private void ContainerScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
    }
}
