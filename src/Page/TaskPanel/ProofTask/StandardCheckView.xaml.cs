/*
 * Code-behind for a list view that keeps the selected item in sight and pages in more items when
 * the user scrolls to either end. The scroll handler calls RenderMore(false) at the top or
 * RenderMore(true) at the bottom on the StandardCheckViewModel in DataContext. Unless the call
 * returns -2, it then scrolls to an index computed from the returned value and the visible item
 * count.
 */
using System;
using System.Windows.Controls;
using Quadalor_Common;
using Quadalor_Common.Definitions;
using Quadalor_Common.Util;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.Views.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// StandardCheckView.xaml 的交互逻辑
    /// </summary>
    public partial class StandardCheckView : UserControl
    {
        public StandardCheckView()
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
            ListBox listBox = sender as ListBox;
            listBox.ScrollIntoView(listBox.SelectedItem);
        }

        /// <summary>
        /// 列表框滚动时涉及加载更多项的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            // Events where the extent or viewport height changed are skipped, so the relayout
            // after RenderMore adds items does not start another load.
            StandardCheckViewModel viewModel = DataContext as StandardCheckViewModel;

            //内容高度和视窗高度均未变化的scrollviewer滚动事件，才需要加载下一页
            if (listBox != null
                && e.ExtentHeightChange == 0 && e.ViewportHeightChange == 0)
            {
              
                //列表框内显示的列表项数量
                int itemscount = scrollViewer.ViewportHeight > 100 ? (int)(scrollViewer.ViewportHeight / 88) : (int)(scrollViewer.ViewportHeight);

                //上滚
                if (scrollViewer.VerticalOffset == 0)
                {
                    // The visible count is ViewportHeight/88 when the viewport is over 100 (440
                    // gives 5); otherwise the raw height is used as the count.
                    int topmore = viewModel.RenderMore(false);
                    if (topmore != -2)
                    {
                        //计算第一项应该在的索引
                        int index = topmore + itemscount + 1;
                        // For example, topmore 10 with itemscount 5 gives index 16, and that item
                        // is scrolled into view.
                        listBox.ScrollIntoView(listBox.Items[index]);
                    }
                }
                //下滚
                if (Object.Equals(scrollViewer.VerticalOffset, scrollViewer.ExtentHeight - scrollViewer.ViewportHeight))
                {
                    // The bottom test uses exact double equality between VerticalOffset and
                    // ExtentHeight minus ViewportHeight, so it fires only when the view sits
                    // exactly at its end.
                    int bottommore = viewModel.RenderMore(true);
                    if (bottommore != -2)
                    {
                        //计算第一项应该在的索引
                        int index = bottommore - itemscount + 1;
                        // For example, bottommore 20 with itemscount 5 gives 16, while 3 - 5 + 1 =
                        // -1 is clamped to 0 so the indexer never gets a negative index.
                        index = index < 0 ? 0 : index;
                        listBox.ScrollIntoView(listBox.Items[index]);

                    }
                }
            }
        }
    }
}
