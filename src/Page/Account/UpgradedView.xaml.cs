/*
 * Code-behind for a control that acts as its own data context and exposes a close command; running
 * the command sets the host window's dialog result to true and closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Common.Common;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// UpgradedView.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradedView : UserControl
    {
        private CommandBase closeCommand;
        public BaseWindow Host;

        public UpgradedView(BaseWindow window)
        {
            this.InitializeComponent();
            this.CloseCommand = new CommandBase();
            Host = window;
            // The lambda reads the Host field when it runs, not when it is created, so a later
            // change to the public Host changes which window is closed.
            this.CloseCommand.CommandAction = () =>
            {
                this.Host.DialogResult = true;
                this.Host.Close();
            };
            this.DataContext = this;
        }

        public CommandBase CloseCommand { get => closeCommand; set => closeCommand = value; }
    }
}
