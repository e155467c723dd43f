/*
 * Code-behind for a user control that wires an UpdateAssemblyViewModel to the host window and to
 * this control, then binds to it.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Sys;

namespace TortaZa.Views.Presentations.Page.Sys
{
    /// <summary>
    /// UpdateAssemblyView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateAssemblyView : UserControl
    {
        private UpdateAssemblyViewModel viewModel;

        /// <summary>
        /// The setter only replaces the backing field, so assigning a new model here leaves
        /// DataContext pointing at the old one.
        /// </summary>
        public UpdateAssemblyViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        public UpdateAssemblyView(BaseWindow host)
        {
            InitializeComponent();
            ViewModel = new UpdateAssemblyViewModel();
            ViewModel.Host = host;
            ViewModel.Control = this;
            this.DataContext = ViewModel;
        }
    }
}
