/*
 * One comment in the comments tab (UC_Comments.lstUserComments): the author's photo and name,
 * the text, and when it was written. For the user's own comments UC_Comments shows the remove
 * link, which deletes the comment on the server (Connector.DeleteDocumentComment) and has
 * UC_Comments read the comments again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelleRen;
using Utility;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_UserCommentTemplate.xaml
    /// </summary>
    public partial class UC_UserCommentTemplate : UserControl
    {
        public UC_UserCommentTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The document whose site and cookie the delete request uses.
        /// </summary>
        public OfficeDocument OfficeDoc { get; set; }

        /// <summary>
        /// The comments tab that lists this comment.
        /// </summary>
        public UC_Comments UC_Comments { get; set; }

        private void txtRemoveComments_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Connector lobjConnector = null;
            try
            {
                this.Cursor = Cursors.Wait;
                lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                lobjConnector.DeleteDocumentComment(Convert.ToString(txtRemoveComments.DataContext), OfficeDoc.mobjProperties.objSite.Cookies);
                UC_Comments.CallFillCommentData();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_UserCommentTemplate.xaml.cs -  txtRemoveComments_MouseLeftButtonUp " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }
    }
}
