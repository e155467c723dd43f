/*
 * Code-behind for a user control that loads its XAML layout and keeps two plain properties for
 * callers or bindings: a list position and a flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Components.Customize
{
    /// <summary>
    /// CentralGovernmentLeader.xaml 的交互逻辑
    /// </summary>
    public partial class CentralGovernmentLeader : UserControl
    {
        private int listIndex;
        bool isCanAddOrganization;
        public int ListIndex
        {
            get
            {
                return listIndex;
            }

            set
            {
                // Stores the given value plus one, so setting 0 reads back as 1, and reading then
                // writing the same value shifts it up by one each time.
                this.listIndex = value + 1;
            }
        }

        public bool IsCanAddOrganization
        {
            get
            {
                return isCanAddOrganization;
            }

            set
            {
                this.isCanAddOrganization = value;
            }
        }

        public CentralGovernmentLeader()
        {
            this.InitializeComponent();
        }
    }
}
