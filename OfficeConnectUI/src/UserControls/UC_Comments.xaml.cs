/*
 * Shows a document's comments as a list of comment templates and lets the user post new ones.
 * Fetching is split across threads: CallFillCommentData, the refresh click and a successful post
 * each run FillCommentsData on a thread-pool thread through asynchronous delegate invocation.
 * FillCommentsData then queues FillCommentsListBox on the dispatcher together with the data set it
 * fetched. FillCommentsListBox either builds the list, rebuilds it after a refresh, or merges it
 * with the server's rows by comment id. The mblnIsRefreshClick flag, set by the refresh grid and
 * by posting, selects the rebuild path.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using WelleRen;
using System.Windows.Threading;
using OfficeConnectUI.MSOffice;
using Utility;

namespace OfficeConnectUI.UserControls
{
    public partial class UC_Comments : UserControl
    {
        /// <summary>
        /// Recreated on each fetch or post against the current site URL.
        /// </summary>
        Connector mobjConnector =null;
        private DataSet dsAddDocumentComment = null;
        /// <summary>
        /// Cleared in FillCommentsListBox's finally block, so a fill never reuses an earlier
        /// response.
        /// </summary>
        DataSet mdsDocumentComments = null;
        private bool mblnIsFirstTime = true;
        /// <summary>
        /// When true, the next fill clears and rebuilds the list and selects the last comment; that
        /// fill resets the flag to false.
        /// </summary>
        private bool mblnIsRefreshClick = false;
        /// <summary>
        /// Users and comment details are paired by row index: row i of mdtUsers is the author of
        /// row i of mdtCommentsDetails, and every loop here relies on that.
        /// </summary>
        DataTable mdtUsers = null;
        DataTable mdtCommentsDetails = null;
        private OfficeDocument mobjOfficeDoc = null;
        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set
            {
                // Handed another document, the tab drops the old comments and, when shown, reads the new ones.
                if (mobjOfficeDoc != value)
                {
                    mobjOfficeDoc = value;
                    RemoveOldCommentsFromList();
                    if (lstUserComments.IsVisible)
                    {
                        CallFillCommentData();
                    }
                }
            }
        }

        public UC_Comments()
        {
            InitializeComponent();
        }

        public UC_Comments CommentsTab
        {
            get
            {
                return this;
            }
        }
        public void FillCommentsData()
        {
           
            // CallFillCommentData, the refresh click and the post handler all start this method
            // via BeginInvoke, so this server call runs off the UI thread.
            mobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
            // Handed over on the UI thread just before its own fill, so overlapping fetches never share it.
            DataSet ldsDocumentComments = mobjConnector.GetDocumentComments(OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies);

            // Controls may only be touched on the UI thread, so the list update is queued on the
            // dispatcher.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new FillCommentsListBoxDelegate(() => { mdsDocumentComments = ldsDocumentComments; FillCommentsListBox(); }));
        }

        private delegate void FillCommentsDataDelegate();
        private delegate void FillCommentsListBoxDelegate();

        public void FillCommentsListBox()
        {
            try
            {
                // Uses the WinForms cursor; the finally block resets it to the arrow, even on
                // failure.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // For a document that is not on the server, the list is left as it is.
                if (OfficeDoc != null && OfficeDoc.mblnIsServerDocument)
                {
                    if (mdsDocumentComments != null)
                    {
                        // "User" and "coauthers" are the table names read from the response; if
                        // either is missing or empty, the list is cleared.
                        mdtUsers = mdsDocumentComments.Tables["User"];
                        mdtCommentsDetails = mdsDocumentComments.Tables["coauthers"];
                        if (mdtUsers != null && mdtUsers.Rows.Count > 0 && mdtCommentsDetails != null && mdtCommentsDetails.Rows.Count > 0)
                        {
                            // First fill: every row is added in server order.
                            if (lstUserComments.Items.Count == 0)
                            {
                                for (int i = 0; i < mdtUsers.Rows.Count; i++)
                                {
                                    AddComments(i);
                                }
                                
                            }
                            else if (mblnIsRefreshClick)
                            {
                                // Refresh path: the list is rebuilt from scratch and scrolled to
                                // the last comment.
                                lstUserComments.Items.Clear();
                                mblnIsRefreshClick = false;
                                for (int i = 0; i < mdtUsers.Rows.Count; i++)
                                {
                                    AddComments(i);
                                }
                                if (lstUserComments.Items.Count > 0)
                                {
                                    lstUserComments.SelectedIndex = lstUserComments.Items.Count - 1;
                                    lstUserComments.ScrollIntoView(lstUserComments.Items[lstUserComments.Items.Count - 1]);
                                }
                            }
                            else
                            {
                                // Merge path: existing templates are kept, rows whose id is not
                                // yet listed are added, and then templates whose id the server no
                                // longer returns are dropped. Ids are compared upper-cased, as
                                // AddComments stores them in txtComment.DataContext. Example:
                                // listed A,B,C against server A,C,D first becomes A,B,C,D, then
                                // A,C,D.
                                UC_UserCommentTemplate lobjItem = null;
                                for (int i = 0; i < mdtUsers.Rows.Count; i++)
                                {
                                    string lstrCommentID = mdtCommentsDetails.Rows[i]["id"].ToString().ToUpper();
                                    string lstrCommentIDGrid = string.Empty;
                                    bool lblnIsFound = false;
                                    for (int j = 0; j < lstUserComments.Items.Count; j++)
                                    {
                                        lobjItem = (UC_UserCommentTemplate)lstUserComments.Items[j];
                                        lstrCommentIDGrid = lobjItem.txtComment.DataContext.ToString().ToUpper();
                                        if (lstrCommentID == lstrCommentIDGrid)
                                        {
                                            lblnIsFound = true;
                                            break;
                                        }
                                    }

                                    if (!lblnIsFound)
                                    {
                                        AddComments(i);
                                    }
                                }

                                // The header has no increment: i advances only when an item is
                                // kept, because RemoveAt shifts the next item into slot i.
                                for (int i = 0; i < lstUserComments.Items.Count; )
                                {
                                    string lstrCommentID = string.Empty;

                                    lobjItem = (UC_UserCommentTemplate)lstUserComments.Items[i];
                                    lstrCommentID = lobjItem.txtComment.DataContext.ToString().ToUpper();
                                    bool lblnIsFound = false;
                                    for (int j = 0; j < mdtCommentsDetails.Rows.Count; j++)
                                    {
                                        string lstrCommentIDGrid = mdtCommentsDetails.Rows[j]["id"].ToString().ToUpper();
                                        if (lstrCommentID == lstrCommentIDGrid)
                                        {
                                            i += 1;
                                            lblnIsFound = true;
                                            break;
                                        }

                                    }

                                    if (!lblnIsFound)
                                    {
                                        

                                        RemoveComments(i);

                                    }
                                }
                            }
                        }

                        else if (lstUserComments.Items.Count > 0)
                        {
                            // The server returned no comments, so anything still listed is
                            // cleared.
                            RemoveOldCommentsFromList();
                        }
                    }
                    else
                    {
                        // A null response also empties the list.
                        RemoveOldCommentsFromList();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Comments.cs -  FillCommentsListBox " + ex.Message, LoggingLevel.Critical);
            }
            finally
            {
                // Because the response is cleared here, a fill run without a freshly fetched data
                // set takes the null path and empties the list.
                mdsDocumentComments = null;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        public void RemoveOldCommentsFromList()
        {
            try
            {
               
                if (lstUserComments.Items.Count > 0)
                {
                    // Removes index 0 until none remain; i never advances because each removal
                    // shifts the rest down.
                    for (int i = 0; i < lstUserComments.Items.Count; )
                    {
                        lstUserComments.Items.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Comments -  RemoveOldCommentsFromList " + ex.Message, LoggingLevel.Critical);
            }

        }


        private void AddComments(int pintIndex)
        {
            UC_UserCommentTemplate lobjItem = null;
            String lstrPhotoPath = string.Empty;
            String lstrCommentID = string.Empty;
            try
            {
                lobjItem = new UC_UserCommentTemplate();

                lstrPhotoPath = mdtUsers.Rows[pintIndex]["photo"].ToString();
                // A photo on the document's site, or one given as a relative path, gets the site's
                // cookie string appended as a query. It is joined with & when the path already has
                // a query and with ? otherwise.
                if (IsSitePhotoPath(lstrPhotoPath))
                {
                    if (lstrPhotoPath.Contains('?'))
                        lstrPhotoPath = lstrPhotoPath + "&" + OfficeDoc.mobjProperties.objSite.Cookies;
                    else
                        lstrPhotoPath = lstrPhotoPath + "?" + OfficeDoc.mobjProperties.objSite.Cookies;
                }
                // RelativeOrAbsolute lets a relative photo path still form a Uri. A path that
                // fails throws, the error is logged, and that comment is not added.
                lobjItem.imgUser.Source = new BitmapImage(new Uri(lstrPhotoPath, UriKind.RelativeOrAbsolute));
                lobjItem.imgUser.DataContext = mdtUsers.Rows[pintIndex]["id"].ToString();
                lobjItem.txtUserName.Text = mdtUsers.Rows[pintIndex]["name"].ToString();
                lobjItem.txtComment.Text = "  " + mdtCommentsDetails.Rows[pintIndex]["body"].ToString();
                // This upper-cased comment id is the key that the merge in FillCommentsListBox
                // matches on.
                lobjItem.txtComment.DataContext = mdtCommentsDetails.Rows[pintIndex]["id"].ToString().ToUpper();

                // The delete link appears, and the template gets the document and this control,
                // only when the site's user id equals the author's email, ignoring case.
                if (OfficeDoc.mobjProperties.objSite.UserID.ToUpper() == mdtUsers.Rows[pintIndex]["email"].ToString().ToUpper())
                {
                    lobjItem.txtRemoveComments.Visibility = Visibility.Visible;
                    lobjItem.OfficeDoc = OfficeDoc;
                    lobjItem.UC_Comments = this;
                    lobjItem.txtRemoveComments.DataContext = mdtCommentsDetails.Rows[pintIndex]["id"].ToString().ToUpper();
                }
                // Convert.ToInt64 needs a numeric created_at; any other value throws, and the
                // comment is logged and skipped.
                DateTime createdTime = Helper.GetDateTime(Convert.ToInt64(mdtCommentsDetails.Rows[pintIndex]["created_at"]));

                // Today's comments show a relative time; older ones show a clock time plus a date.
                if (createdTime.Date == System.DateTime.Now.Date)
                {
                    TimeSpan span = System.DateTime.Now.Subtract(createdTime);
                    // Because the date is today, the span is under a day, so Hours counts whole
                    // hours. For example, 2 h 35 min ago shows "2 hours ago", 1 min 40 s shows "1
                    // min ago", and 30 s shows "a moment ago".
                    if (span.Hours > 0)
                        lobjItem.lblTime.Content = span.Hours + " hours ago";
                    else if (span.Minutes == 1)
                        lobjItem.lblTime.Content = span.Minutes + " min ago";
                    else if (span.Minutes > 1)
                        lobjItem.lblTime.Content = span.Minutes + " mins ago";
                    else
                        lobjItem.lblTime.Content = "a moment ago";
                }
                else
                {
                    // hh is a 12-hour clock and tt the AM/PM marker, giving for example 03:07 PM.
                    lobjItem.lblTime.Content = createdTime.ToString("hh:mm tt");
                    lobjItem.lblDate.Content = createdTime.ToString("MMM dd, yyyy");
                }
               lstUserComments.Items.Add(lobjItem);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Comments.cs -  AddComments " + ex.Message, LoggingLevel.Critical);
            }
        }

        /// <summary>
        /// Returns true for a relative path, or for an absolute one whose scheme, host and port
        /// match the site URL, ignoring case. An unparseable photo or site URL returns false, and
        /// an http photo on the site's host is rejected when the site uses https.
        /// </summary>
        private bool IsSitePhotoPath(string pstrPhotoPath)
        {
            Uri lobjPhotoUri;
            if (!Uri.TryCreate(pstrPhotoPath, UriKind.RelativeOrAbsolute, out lobjPhotoUri))
                return false;
            if (!lobjPhotoUri.IsAbsoluteUri)
                return true;
            Uri lobjSiteUri;
            if (!Uri.TryCreate(OfficeDoc.mobjProperties.objSite.URL.ToString(), UriKind.Absolute, out lobjSiteUri))
                return false;
            return Uri.Compare(lobjPhotoUri, lobjSiteUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private void RemoveComments(int pintIndex)
        {
            lstUserComments.Items.RemoveAt(pintIndex);

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lblTextLimit.Focus();
            // Fetches only when the list is empty and visible, so a later load keeps the comments
            // already shown.
            if (lstUserComments.Items.Count == 0 && lstUserComments.IsVisible)
            {
                CallFillCommentData();
            }
        }

        public void CallFillCommentData()
        {
            try
            {
                // Only server documents have comments to fetch. BeginInvoke returns at once and
                // runs FillCommentsData on a thread-pool thread.
                if (OfficeDoc != null && OfficeDoc.mblnIsServerDocument)
                {
                    FillCommentsDataDelegate lobjDel = new FillCommentsDataDelegate(FillCommentsData);
                    lobjDel.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Comments.cs -  UserControl_Loaded " + ex.Message, LoggingLevel.Critical);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Set before the fetch starts, so the resulting fill takes the rebuild path.
            mblnIsRefreshClick = true;
            FillCommentsDataDelegate lobjDel = new FillCommentsDataDelegate(FillCommentsData);
            lobjDel.BeginInvoke(null, null);
        }

        private void btnAddComment_Click(object sender, RoutedEventArgs e)
        {
           
            // Whitespace-only text posts nothing.
            if (txtUserComment.Text.Trim() != string.Empty)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                try
                {
                    string lstrComment=string.Empty;

                    // Double quotes become the HTML character reference &#34; before posting; the
                    // rest of the trimmed text is sent as typed.
                    if (txtUserComment.Text.Contains('\"'))
                    {
                       lstrComment = txtUserComment.Text.Trim().Replace("\"", "&#34;");
                    }
                    else
                    {
                        lstrComment = txtUserComment.Text.Trim();
                    }

                    mobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    // The post itself runs synchronously on the UI thread, under the wait cursor.
                    dsAddDocumentComment = mobjConnector.AddDocumentComment(OfficeDoc.mobjProperties.ID, lstrComment, OfficeDoc.mobjProperties.objSite.Cookies);

                    if (dsAddDocumentComment != null)
                    {
                        // Only a non-null response triggers a reload of the list.
                        FillCommentsDataDelegate lobjDel = new FillCommentsDataDelegate(FillCommentsData);
                        lobjDel.BeginInvoke(null, null);
                    }
                    txtUserComment.Text = string.Empty;
                    // The fill is queued on this same UI thread, so it cannot run before this
                    // handler returns and will see the flag. The flag is set even when the post
                    // returned null.
                    mblnIsRefreshClick = true;

                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_Comments.cs -  btnAddComment_Click " + ex.Message, LoggingLevel.Critical);
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                }
            }
        }

        private void txtUserComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The button is enabled only for 1 to 999 characters after trimming; empty text or
                // 1000 and over disables it.
                if (txtUserComment.Text.Trim() == string.Empty)
                {
                    btnAddComment.IsEnabled = false;

                }
                else if (txtUserComment.Text.Trim().Length >= 1000)
                {
                    btnAddComment.IsEnabled = false;
                }
                else if (btnAddComment != null)
                {
                    btnAddComment.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Comments.cs -  txtUserComment_TextChanged " + ex.Message, LoggingLevel.Critical);
            }
        }

        private void txtUserComment_GotFocus(object sender, RoutedEventArgs e)
        {
            
            // lblTypeCommentText acts as placeholder text: it is hidden while the box has focus
            // and shown again only when focus leaves an empty box.
            txtUserComment.Background = Brushes.White;
            lblTypeCommentText.Visibility = Visibility.Hidden;
        }

        private void txtUserComment_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtUserComment.Text.Trim() == string.Empty)
            {
                txtUserComment.Background = Brushes.Transparent;
                lblTypeCommentText.Visibility = Visibility.Visible;
            }
        }

        private void lblTypeCommentText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the placeholder hides it and whitens the box, just as gaining focus does.
            if (lblTypeCommentText.Visibility == Visibility.Visible)
            {
                txtUserComment.Background = Brushes.White;
                lblTypeCommentText.Visibility = Visibility.Hidden;
 
            }
        }
    }
}
