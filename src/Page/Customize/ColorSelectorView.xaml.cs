using TortaZa.ViewModels.Forms.Menus;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Customize
{
    /// <summary>
    /// ColorSelectorView.xaml 的交互逻辑
    /// </summary>
    public partial class ColorSelectorView : UserControl
    {

        private ThemeColorSelectorViewModel viewModel;
        /// <summary>
        /// The constructor that takes a host creates the view model. Whoever builds the page with
        /// the parameterless constructor must assign it before Initialize runs.
        /// </summary>
        public ThemeColorSelectorViewModel ViewModel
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

        public ColorSelectorView(BaseWindow host)
        {
            InitializeComponent();
            ViewModel = new ThemeColorSelectorViewModel();
            Initialize(host);
        }

        /// <summary>
        /// This is public so a page built with the parameterless constructor can be attached to a
        /// host later. ViewModel must already be set, because it is dereferenced here.
        /// </summary>
        public void Initialize(BaseWindow host)
        {
            this.DataContext = ViewModel;
            ViewModel.Control = this;
            ViewModel.Host = host;
        }
        public ColorSelectorView()
        {
            InitializeComponent();
        }
    }
}
