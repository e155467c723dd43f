/*
 * Code-behind for a correction-success page whose view model receives the list of correction
 * mistakes when it is constructed and then becomes the DataContext.
 */
using TortaZa.ViewModels.Presentations.Page.Correct;
using System.Windows.Controls;
using Quadalor_Common.Models.Corrections;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Collections.Generic;

namespace TortaZa.Views.Presentations.Page.Correct
{
    /// <summary>
    /// CorrectionSuccessView.xaml 的交互逻辑
    /// </summary>
    public partial class CorrectionSuccessView : UserControl
    {
        public CorrectionSuccessViewModel ViewModel;

        public CorrectionSuccessView(BaseWindow window, List<CorrectionMistake> mistakes)
        {
            InitializeComponent();
            // The mistakes list goes to the view model's constructor, so it is available before
            // Control and Host are assigned.
            ViewModel = new CorrectionSuccessViewModel(mistakes);
            DataContext = ViewModel;
            ViewModel.Control = this;
            ViewModel.Host = window;
        }
    }
}
