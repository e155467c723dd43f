/*
 * Code-behind for a DVD activation page that has two constructors: one builds and binds its own
 * view model, and the other leaves the view model for the caller to supply.
 */
using TortaZa.ViewModels.Presentations.Page.Offlines;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Offlines
{
    /// <summary>
    /// DvdActivationView.xaml 的交互逻辑
    /// </summary>
    public partial class DvdActivationView : UserControl
    {
        private DvdActivationViewModel viewModel;
        /// <summary>
        /// The setter only replaces the field and does not change the DataContext.
        /// </summary>
        public DvdActivationViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                viewModel = value;
            }
        }

        public DvdActivationView(BaseWindow window)
        {
            InitializeComponent();

            // The constructor argument is false on this path; the window goes to the view model's
            // Window property instead of a Host property.
            ViewModel = new DvdActivationViewModel(false);
            this.DataContext = ViewModel;
            ViewModel.Window = window;
            ViewModel.Control = this;
        }

        /// <summary>
        /// This constructor leaves ViewModel null and sets no DataContext.
        /// </summary>
        public DvdActivationView()
        {
            InitializeComponent();
        }
    }
}
