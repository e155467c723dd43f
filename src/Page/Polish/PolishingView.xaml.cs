/*
 * Code-behind for a user control that creates a PolishingViewModel and uses it as its binding
 * source.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Polish;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.Views.Presentations.Page.Polish
{
    /// <summary>
    /// PolishingView.xaml 的交互逻辑
    /// </summary>
    public partial class PolishingView : UserControl
    {
        public PolishingViewModel ViewModel;

        public PolishingView(BaseWindow window)
        {
            InitializeComponent();
            // The object initializer sets Control and Host before the model becomes the
            // DataContext, so both are in place when binding starts.
            ViewModel = new PolishingViewModel() { Control = this, Host = window };
            this.DataContext = ViewModel;
        }
    }
}
