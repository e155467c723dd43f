// Stand-in for the VSTO runtime (Microsoft.Office.Tools), which is not served: the add-in and
// ribbon bases and the custom task panes, with the members that the add-in and its host call.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// The base of an add-in: the host raises Startup when it loads the add-in and Shutdown when
    /// it unloads it.
    /// </summary>
    public abstract class AddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A pane docked beside a document window that shows a WinForms control.
    /// </summary>
    public class CustomTaskPane
    {
        private bool visible;

        public event EventHandler VisibleChanged;

        public int Width { get; set; }

        public MsoCTPDockPosition DockPosition { get; set; }

        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible != value)
                {
                    visible = value;
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public class CustomTaskPaneCollection
    {
        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            return new CustomTaskPane();
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonControlEventArgs : EventArgs
    {
    }

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonButton
    {
        public event RibbonControlEventHandler Click;

        public string Name { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// What the host does when the user presses the button.
        /// </summary>
        public void PerformClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    /// <summary>
    /// The base of a ribbon tab: the host raises Load when it shows the tab, shows its buttons and
    /// raises their clicks.
    /// </summary>
    public abstract class RibbonBase
    {
        public event RibbonUIEventHandler Load;

        public List<RibbonButton> Buttons { get; } = new List<RibbonButton>();

        public void OnLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }
}
