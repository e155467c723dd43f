/*
 * Code-behind for a save-history page that creates its view model, gives it this control and the
 * host window, and binds it as the DataContext.
 */
using TortaZa.ViewModels.Presentations.Page.History;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.History
{
    /// <summary>
    /// SaveHistoryView.xaml 的交互逻辑
    /// </summary>
    public partial class SaveHistoryView : UserControl
    {
        public SaveHistoryViewModel ViewModel;

        public SaveHistoryView(BaseWindow window)
        {
            InitializeComponent();
            // Control and Host are set through the initializer, before bindings can see the view
            // model.
            ViewModel = new SaveHistoryViewModel
            {
                Control = this,
                Host = window
            };
            DataContext = ViewModel;
        }
    }
}
