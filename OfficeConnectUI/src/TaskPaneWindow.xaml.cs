/*
 * Hosts the side panel's two tabs: a dashboard tab holding UC_Expander and a comments tab holding
 * UC_Comments. It exposes them and the current Office document to COM-visible callers through
 * TaskPaneInterface. On load it picks a font family from the operating system name and selects the
 * first tab. It also swaps each tab's header icon between selected and unselected images. Every
 * later selection change repeats that icon swap.
 */
using System.Runtime.InteropServices;
using System;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using OfficeConnectUI;

using System.Windows.Controls;


namespace OfficeConnectUI
{
    /// <summary>
    /// Task Pane Window user Control
    /// </summary>
    [ComVisible(true)]
    public partial class TaskPaneWindow : UserControl, TaskPaneInterface
    {
        /// <summary>
        /// Set from outside through OfficeDoc; nothing in this class reads it.
        /// </summary>
        private OfficeConnectUI.MSOffice.OfficeDocument mobjOfficeDoc;

        public event EventHandler InsertTextClicked;

        /// <summary>
        ///  Constructor of Task Pane Window user Control.
        /// </summary>
        public TaskPaneWindow()
        {
            InitializeComponent();
        }



        /// <summary>
        ///  Tab control SelectionChanged event handler.
        /// </summary>
        /// <param name="sender">Tab controll SelectionChanged event.</param>
        /// <param name="e">Selection change event.</param>
        private void tbcSocialDashBoard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors inside the tabs also reach this handler; it
            // only re-applies icons for the tab control's current index.
            SelectionChange();
        }

        public TabControl SocialDashboard
        {
            get
            {
                // Returns the element declared in the XAML itself, as do the two control
                // properties below.
                return tbcSocialDashBoard;
            }
        }

        public OfficeConnectUI.MSOffice.OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }

            set
            {
                 mobjOfficeDoc = value;
            }
        }

        public OfficeConnectUI.UserControls.UC_Comments UserCommentsControl
        {
            get
            {
                return UcCommentsByUser;
            }
        }

        public OfficeConnectUI.UserControls.UC_Expander UC_ExpanderControl
        {
            get
            {
                return UC_Expander;
            }
        }

        /// <summary>
        ///  When SelectionChanged function event is fired.
        /// </summary>
        public void SelectionChange()
        {

            try
            {
                // Index 0 is the dashboard; any other index, including -1 when nothing is
                // selected, shows the comments icons as selected.
                if (tbcSocialDashBoard.SelectedIndex == 0)
                {
                    // Relative pack URIs into the OfficeConnectUI assembly's resources.
                    imgDashBoard.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/dashboard_selected.png", UriKind.Relative));
                    imgComments.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/comments_unselected.png", UriKind.Relative));
                }
                else
                {
                    imgDashBoard.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/dashboard_unselected.png", UriKind.Relative));
                    imgComments.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/comments_selected.png", UriKind.Relative));
                }
            }
            catch (Exception exc)
            {
               
                Utility.Helper.WriteToLogFile("TaskPaneWindow.cs  -  SelectionChange " + exc.Message, Utility.LoggingLevel.Error);
               
            }
        }
        /// <summary>
        ///  On Task Plane window user loaded.
        /// </summary>
        /// <param name="sender">Task Plane window loaded event(Called only once). </param>
        /// <param name="e">Task Plane window  loaded event.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetActualResource has no try of its own, so if it throws, the tab selection and
                // icon setup below are skipped and only the log entry remains.
                GetActualResource();
                // setting default tabcontol index = 0;
                tbcSocialDashBoard.SelectedIndex = 0;
                // Called explicitly because assigning SelectedIndex a value it already has raises
                // no SelectionChanged, which would leave the icons unset.
                SelectionChange();
            }
            catch (Exception exc)
            {
                Utility.Helper.WriteToLogFile("TaskPaneWindow.cs  -  UserControl_Loaded " + exc.Message, Utility.LoggingLevel.Error);
            }
        }

        /// <summary>
        ///  This method is used to set the relevante resource of CLR type System.Windows.FontFamily. 
        /// </summary>
        private void GetActualResource()
        {
          
                string lstrOsName = string.Empty;
            // An empty or whitespace name skips the switch and leaves the inherited font
            // unchanged.
            lstrOsName = Utility.Helper.GetOperatingSystemName();
            if (lstrOsName.Trim() != string.Empty)
            {
                // Compared uppercased and trimmed, so " windows 7" matches; any other non-empty
                // name gets Microsoft Sans Serif.
                switch (lstrOsName.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        // FontFamily set on this control is inherited by its child elements.
                        this.FontFamily = new FontFamily("Microsoft Tai Le");
                        break;
                    default:
                        this.FontFamily = new FontFamily("Microsoft Sans Serif");
                        break;
                }
            }
        

        }

        private void tbcSocialDashBoard_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        ///  When Tab Index showing on mouse left button up event.
        /// </summary>
        /// <param name="sender">Trigger when mouse left button up event. </param>
        /// <param name="e">Mouse left button up evet .</param>
        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
                
        }
    }
}
