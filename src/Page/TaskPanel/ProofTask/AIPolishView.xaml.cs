/*
 * Code-behind for a user control whose one piece of logic keeps the list's selected item in view.
 */
using System.Windows.Controls;
using Quadalor_Common;
using Quadalor_Common.Definitions;
using Quadalor_Common.Util;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.Views.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// AIPolishView.xaml 的交互逻辑
    /// </summary>
    public partial class AIPolishView : UserControl
    {
        public AIPolishView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列表框选中项发生变化后滚动至选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is the list box whose selection changed, so only that list scrolls. This
            // holds whether the change came from the user or from a binding.
            ListBox listBox = sender as ListBox;
            listBox.ScrollIntoView(listBox.SelectedItem);
        }
    }
}
