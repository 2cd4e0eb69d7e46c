/*
 * The Windows Forms control that the add-ins hand to CustomTaskPanes.Add: it fills the side pane
 * with an ElementHost whose child is the WPF TaskPaneWindow (dashboard and comments tabs).
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Utility;

namespace OfficeConnectUI.MSOffice
{
    public class OfficeTaskPane : UserControl
    {
        private ElementHost mobjElementHost;
        private TaskPaneWindow mobjTaskPaneWindow;

        public OfficeTaskPane()
        {
            try
            {
                mobjTaskPaneWindow = new TaskPaneWindow();
                mobjElementHost = new ElementHost();
                mobjElementHost.Dock = DockStyle.Fill;
                mobjElementHost.Child = mobjTaskPaneWindow;
                this.Controls.Add(mobjElementHost);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeTaskPane.cs - OfficeTaskPane " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The hosted TaskPaneWindow.
        /// </summary>
        public TaskPaneWindow TaskPaneWindowControl
        {
            get
            {
                return mobjTaskPaneWindow;
            }
        }
    }
}
