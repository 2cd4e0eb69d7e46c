/*
 * Shows the co-authors of a document in a list view. When the window loads, SetCoAuthorDetails
 * asks a Connector for the co-author DataSet, using the OfficeDoc site URL, document ID and
 * cookies. It then reads the "users" table and downloads each user's photo through a MangoRequest.
 * Each row becomes a CoAuthorItem holding the photo, a CoauthorName control with name and role,
 * and the numeric id. OfficeDoc must be set before the window loads, or nothing is fetched.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WelleRen;
using Utility;
using OfficeConnectUI.UserControls;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for CoAuthorListWindow.xaml
    /// </summary>
    public partial class CoAuthorListWindow : Window
    {
        #region Variables
        /// <summary>
        /// Backing field for OfficeDoc; its mobjProperties supply the site URL, the cookies sent
        /// with every request and the document ID.
        /// </summary>
        private OfficeDocument mobjOfficeDoc;
        /// <summary>
        /// Public and bound to lstView, but SetCoAuthorDetails replaces it with a new collection on
        /// each call, so references taken earlier keep pointing at the old list.
        /// </summary>
        public ObservableCollection<CoAuthorItem> dataList = new ObservableCollection<CoAuthorItem>();
        #endregion

        #region CoAuthorItem
        /// <summary>
        /// Row object for the list view; it holds ready-made WPF controls (an Image and a
        /// CoauthorName) rather than plain data, so each item can be used only once in the visual
        /// tree.
        /// </summary>
        public class  CoAuthorItem
	        {
                /// <summary>
                /// Stores the four values as given, without checks; a null photo or name control is
                /// accepted.
                /// </summary>
                public CoAuthorItem(Image pobjPhoto, CoauthorName pobjCoauthorNameControl, string pstrRole, int pintId)
                { 

                    this.photo = pobjPhoto;
                    this.CoauthorNameControl = pobjCoauthorNameControl;
                    this.role = pstrRole;
                    this.ID = pintId;
                }
		        public Image photo { get; set; }
                public CoauthorName CoauthorNameControl { get; set; }
                public string role { get; set; }
                public int ID { get; set; }
   	        }
        #endregion

        #region Constructor
        public CoAuthorListWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Property OfficeDoc
        /// </summary>
        public OfficeDocument OfficeDoc
        {
            get
            {
                return this.mobjOfficeDoc;
            }
            set
            {
                this.mobjOfficeDoc = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the co-author list synchronously on the calling (UI) thread: one request for
        /// the list, then one photo request per row. The list view is bound only after every row
        /// has been built, so a failure in any row leaves it without the new list.
        /// </summary>
        public void SetCoAuthorDetails()
        {
            Connector objConnector = null;
            DateTime oldTime = new DateTime();
            DateTime newTime = new DateTime();
            System.Data.DataSet objDataSet = null;
            System.Data.DataTable objDataTable = null;
            FenroDorSites objMS = new FenroDorSites();

            try
            {
                if (this.OfficeDoc != null)
                {
                    // A null mobjProperties or objSite throws here, and the catch below only logs
                    // it.
                    objConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);

                    // The start time is kept so the elapsed TimeSpan of the list request can be
                    // logged, e.g. "00:00:01.2500000".
                    oldTime = DateTime.Now;
                    Utility.Helper.WriteToLogFile("Start Coauthor List  : " + oldTime.ToString(), Utility.LoggingLevel.Info);

                    objDataSet = objConnector.CoAuthorList(OfficeDoc.mobjProperties.objSite.URL, OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies);

                    // Get The CurrentTime.
                    newTime = DateTime.Now;
                    Utility.Helper.WriteToLogFile("After CoauthorList response Difference : " + (newTime - oldTime).ToString(), Utility.LoggingLevel.Info);
                    Utility.Helper.WriteToLogFile("=========== After response CoAuthorList ==========", Utility.LoggingLevel.Info);

                    // DataTableCollection returns null for a missing "users" table, so the Rows
                    // access below throws and ends in the catch.
                    objDataTable = objDataSet.Tables["users"];

                    dataList = new ObservableCollection<CoAuthorItem>();

                    // Receives the photo size from each GetResponseStream call; each download
                    // overwrites it and nothing reads it here.
                    long lcbDataSize = 0;
                    for (int intRowCount = 0; intRowCount < objDataTable.Rows.Count; intRowCount++)
                    {
                        string lstrPhotoURL = string.Empty;
                        Image lobjImage = new Image();
                        CoauthorName lobjCoauthorName = new CoauthorName();
                        lstrPhotoURL = objDataTable.Rows[intRowCount]["photo"].ToString();

                        BitmapImage lImage = new BitmapImage();
                        // Between BeginInit and EndInit the StreamSource is attached. If the
                        // returned stream is null or not an image, EndInit throws, and the whole
                        // list is abandoned.
                        lImage.BeginInit();

                        // Built from the site URL and the row's "photo" value, and sent with the
                        // site's cookies as a GET.
                        MangoRequest lobjMangoRequest = new MangoRequest(OfficeDoc.mobjProperties.objSite.URL, lstrPhotoURL);
                        int lintResCode;
                        string lstrmsg = string.Empty;
                        lImage.StreamSource = lobjMangoRequest.GetResponseStream("GET", "", OfficeDoc.mobjProperties.objSite.Cookies, out lintResCode, ref lstrmsg, out lcbDataSize);
                        lImage.EndInit();
                        lobjImage.Source = lImage;

                        // Name and role are shown through the CoauthorName labels; the item's own
                        // role property is given string.Empty below.
                        lobjCoauthorName.lblName.Content = objDataTable.Rows[intRowCount]["name"].ToString();
                        lobjCoauthorName.lblType.Content = objDataTable.Rows[intRowCount]["role"].ToString();
                        
                        // A DBNull or non-numeric id throws here and stops the loop.
                        int lintId = Convert.ToInt32(objDataTable.Rows[intRowCount]["id"]);

                        dataList.Add(new CoAuthorItem(lobjImage,lobjCoauthorName, string.Empty, lintId));
                    }
                    lstView.ItemsSource = dataList;
                }
            }
            catch (Exception error)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  SetCoAuthorDetails " + error.Message, Utility.LoggingLevel.Error);
                // Restores the normal pointer after a failure.
                this.Cursor = Cursors.Arrow;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Window Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The fetch runs inside Loaded, so the window stays unresponsive until all network
            // calls return.
            this.SetCoAuthorDetails();
        }
        #endregion
    }
}
