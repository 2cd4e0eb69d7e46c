/*
 * Drives the co-author search box. Every text change queries the site's user directory through the
 * connector, using the site URL and cookies. The results fill the suggestion list and popup on the
 * owning UC_Expander. An empty box hides that popup, and the Down arrow moves focus into the list.
 * The prompt text that fills the box when focus leaves it is no search and leaves the popup as it is.
 * UC_ExpanderControl must be assigned before typing starts, because every handler reaches through
 * it. An optional 500 ms DispatcherTimer repeats the same search into the mdtUserList field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Collections.Generic;

using System.Windows.Threading;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for CoAuthorAutoCompleteTextBox.xaml
    /// </summary>
    public partial class CoAuthorAutoCompleteTextBox : UserControl
    {
        /// <summary>
        /// Supplies the suggestion ListBox, the popup and the OfficeDoc whose site gives URL and
        /// cookies; if null, the handlers throw and their catch blocks log it.
        /// </summary>
        public UC_Expander UC_ExpanderControl
        { get; set; }

        List<string> nameList = new List<string>();
        /// <summary>
        /// Latest timer search result; GetUserList can return null, so the tick checks before
        /// clearing it.
        /// </summary>
        System.Data.DataTable mdtUserList = new System.Data.DataTable();
        /// <summary>
        /// Replaced by each StartTimerJob call, so it references only the most recently created
        /// timer.
        /// </summary>
        private DispatcherTimer mobjSearchListTimer;
        /// <summary>
        /// Shown in the box when focus leaves it; it is no search text.
        /// </summary>
        private const string mstrPromptText = "Enter name or email address";


        public bool mblnCheckStatus = false;
        /// <summary>
        /// Constructor of CoAuthorAutoCompleteTextBox user control
        /// </summary>
        public CoAuthorAutoCompleteTextBox()
        {
            InitializeComponent();

            
        }

       
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Waits for the directory search on the UI thread on every text change but the prompt text.
        /// </summary>
        private void txtAuto_TextChanged(object sender, TextChangedEventArgs e)
        {
            WelleRen.Connector lobjConnector = null;
            System.Data.DataSet ldsUserList = new System.Data.DataSet();
            System.Data.DataTable ldtOnlyUserList = new System.Data.DataTable();
            List<string> nameList = new List<string>();
            Dictionary<string, int> userList = new Dictionary<string, int>();
            var lstrSearchText = txtAuto.Text;
            try
            {
                // The prompt text set on leaving the box searches nothing and keeps the popup as it is.
                if (txtAuto.Text.Equals(mstrPromptText))
                {
                    return;
                }
                if (!txtAuto.Text.Equals(""))
                {
                    lobjConnector = new WelleRen.Connector(UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.URL);
                    ldsUserList = lobjConnector.SearchUsers(txtAuto.Text, UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.Cookies);
                    // Null when the result has no Users table, in which case the previous
                    // suggestions stay as they are.
                    ldtOnlyUserList = ldsUserList.Tables["Users"];

                    if (ldtOnlyUserList != null)
                    {
                        // An empty Users table still clears the list, but the loop then adds
                        // nothing and the popup keeps its previous state.
                        UC_ExpanderControl.lbSuggestion.Items.Clear();
                        ListBoxItem lbi = null;
                        for (int i = 0; i < ldtOnlyUserList.Rows.Count; i++)
                        {
                            lbi = new ListBoxItem();
                            lbi.Content = ldtOnlyUserList.Rows[i]["name"];
                            // The user id goes in DataContext as an int; Convert.ToInt32 throws on
                            // DBNull or non-numeric text, stopping the fill with earlier rows
                            // kept.
                            lbi.DataContext = Convert.ToInt32(ldtOnlyUserList.Rows[i]["id"]);
                            lbi.Style = (Style)this.FindResource("ListBoxItemStyleAllItemsAutoFilltextBox");
                            UC_ExpanderControl.lbSuggestion.Items.Add(lbi);

                            // Set inside the loop, so the popup opens only when at least one row
                            // was added.
                            UC_ExpanderControl.UserListPopup.IsOpen = true;
                            UC_ExpanderControl.lbSuggestion.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Empty text, including the clearing done on focus, closes the popup.
                    SetPopUpAndListBox();
                }


            }
            catch (Exception exc)
            {
                Utility.Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  txtAuto_TextChanged "+exc.Message, Utility.LoggingLevel.Error);
            }
        }

        public void SetPopUpAndListBox()
        {
            UC_ExpanderControl.UserListPopup.IsOpen = false;
            UC_ExpanderControl.lbSuggestion.Visibility = Visibility.Collapsed;
            UC_ExpanderControl.lbSuggestion.ItemsSource = null;
        }
        /// <summary>
        /// Returns the Users table for the current text, a new empty table when the text is empty
        /// or the prompt text, or null when the search throws or no Users table exists.
        /// </summary>
        public System.Data.DataTable GetUserList()
        {
            
            WelleRen.Connector lobjConnector = null;
            System.Data.DataTable ldtOnlyUserList = new System.Data.DataTable();
            System.Data.DataSet ldsUserList = new System.Data.DataSet();
            try
            {
                if (txtAuto.Text != string.Empty && txtAuto.Text != mstrPromptText)
                {
                    lobjConnector = new WelleRen.Connector(UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.URL);
                    ldsUserList = lobjConnector.SearchUsers(txtAuto.Text, UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.Cookies);
                    ldtOnlyUserList.Clear();
                    ldtOnlyUserList = ldsUserList.Tables["Users"];
                    return ldtOnlyUserList;
                }
            }
            catch (Exception exc)
            {
                ldtOnlyUserList = null;
            }
            return ldtOnlyUserList;
        }
        #region Public Methods And Functions
        public void StartTimerJob()
        {
            try
            {

                mobjSearchListTimer = new DispatcherTimer();
                mobjSearchListTimer.Tick += new EventHandler(mobjSearchListTimer_Tick);
                mobjSearchListTimer.Interval = TimeSpan.FromMilliseconds(500);
                // Ticks every 500 ms on the dispatcher thread, so the tick handler can read
                // txtAuto directly.
                mobjSearchListTimer.Start();
            }
            catch (Exception exc)
            {
                Utility.Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  StartTimerJob "+exc.Message, Utility.LoggingLevel.Error);
            }
        }
        public void mobjSearchListTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Skipped while the box is empty, keeping the previous result.
                if (txtAuto.Text != string.Empty)
                {
                    if (mdtUserList != null)
                        mdtUserList.Clear();
                    mdtUserList = GetUserList();
                }
                // Reset Timer
                mobjSearchListTimer.Start();
            }
            catch (Exception exc)
            {
                Utility.Helper.WriteToLogFile("UCCoAutoCompleteTextBox.cs -  mobjTimer_Tick " + exc.Message, Utility.LoggingLevel.Error);
            }
        }
        #endregion

        #region Control Events
        private void txtAuto_GotFocus(object sender, RoutedEventArgs e)
        {
                // Clearing the text raises TextChanged with an empty string, which closes the
                // popup.
                txtAuto.Text = string.Empty;
        }

        private void txtAuto_LostFocus(object sender, RoutedEventArgs e)
        {
                // Replaces whatever was typed with the prompt text whenever focus leaves.
                txtAuto.Text = mstrPromptText;
        }
        private void txtAuto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void txtAuto_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the live keyboard state rather than e.Key; the event is not marked handled, so
            // the key still reaches the text box.
            if (Keyboard.IsKeyDown(Key.Down))
            {
                if (UC_ExpanderControl.lbSuggestion.Items.Count > 0)
                {
                    UC_ExpanderControl.UserListPopup.IsOpen = true;
                    // Moves focus into the list so further arrow keys choose a suggestion.
                    UC_ExpanderControl.lbSuggestion.Focus();
                }
            }
        }
        #endregion

       
        
    }
}
