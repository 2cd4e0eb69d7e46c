/*
 * A WPF window that previews an Office document as XPS. CreateUI builds the title from the file
 * path and has OfficeDocument.Preview write the temporary XPS file. It then opens that file
 * read-only and shows its pages. The page buttons, page box, zoom slider, context menu and scroll
 * events keep the page number, button states and zoom (50 to 1600) in step. Merge runs
 * DownloadAndMerge and starts the merge timer job, while Ignore just closes; for PowerPoint, both
 * clear Helper.mblnIsPreviewDocument first. On unload, the XPS document is closed before its
 * temporary file is deleted.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for XPSDocumentViewer.xaml
    /// </summary>
    public partial class XPSDocumentViewer : Window
    {
        private delegate void CreateXPSViewer();
        /// <summary>
        /// Kept open while the window shows so Window_Unloaded can close it before deleting the
        /// file.
        /// </summary>
        public System.Windows.Xps.Packaging.XpsDocument mobjXPSDoc = null;
        /// <summary>
        /// Typed as object; CreateUI uses its ToString() as the source path.
        /// </summary>
        public object mobjFileToOpen = string.Empty;
        public string mstrTempXPS = string.Empty;
          
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pobjFileToOpen"></param>
        /// <param name="pstrTempXPS"></param>
        public XPSDocumentViewer(object pobjFileToOpen, string pstrTempXPS)
        {
            this.InitializeComponent();
            mobjFileToOpen = pobjFileToOpen;
            mstrTempXPS = pstrTempXPS;
        }

        /// <summary>
        /// Must be set before CreateUI, Ignore or Merge run, since each one dereferences it.
        /// </summary>
        public MSOffice.OfficeDocument OfficeDocument { get; set; }

        /// <summary>
        /// Window_Loaded  
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                //hide the first two context menu items
                (this.documentViewerPreview.ContextMenu.Items[0] as MenuItem).Visibility = Visibility.Collapsed;
                (this.documentViewerPreview.ContextMenu.Items[1] as MenuItem).Visibility = Visibility.Collapsed;

                //Zoom In
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).Header = "Zoom In";
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).Click += new RoutedEventHandler(XPSDocumentViewerZoomIn_Click);

                //Zoom Out
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).Header = "Zoom Out";
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).Click += new RoutedEventHandler(XPSDocumentViewerZoomOut_Click);

                this.documentViewerPreview.PreviewSlider = this.sldPreview;

            }
            catch (Exception ex)
            { Utility.Helper.WriteToLogFile("XPSDocumentViewer.cs -  Window_Loaded " + ex.Message, Utility.LoggingLevel.Error); }
            finally
            {
                // Runs even when setting up the menu throws, so the wait cursor never stays on.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Example: "C:\temp\Report_123.docx" gives "Report_123.docx", then extension ".docx", then
        /// "Report" cut at the last '_', giving the title "Report.docx". A name lacking '.' or '_'
        /// makes Substring or Remove throw, and nothing catches it here.
        /// </summary>
        private void CreateUI()
        {
            string lstrFileName = string.Empty;
            string lstrExtension = string.Empty;
            
            lstrFileName = mobjFileToOpen.ToString().Trim().Substring(mobjFileToOpen.ToString().Trim().LastIndexOf('\\') + 1);
            lstrExtension = lstrFileName.Substring(lstrFileName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
            lstrFileName = lstrFileName.Remove(lstrFileName.LastIndexOf('_'));
            lstrFileName = lstrFileName + lstrExtension;
            this.Title = lstrFileName;
            // Preview must produce the temp XPS file before the next line opens it.
            this.OfficeDocument.Preview(mobjFileToOpen, mstrTempXPS);
            
            mobjXPSDoc = new System.Windows.Xps.Packaging.XpsDocument(mstrTempXPS, System.IO.FileAccess.Read);
            this.documentViewerPreview.Document = mobjXPSDoc.GetFixedDocumentSequence();
            this.lblPageOf.Content = "of " + documentViewerPreview.PageCount;
        }

        private void sldPreview_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values below 50 are applied and marked handled; values from 50 to 1600 are applied;
            // anything above 1600 is ignored.
            if (sldPreview.Value < 50)
            {
                documentViewerPreview.Zoom = this.sldPreview.Value;
                e.Handled = true;
            }
            if (sldPreview.Value <= 1600 && sldPreview.Value >= 50)
            { documentViewerPreview.Zoom = this.sldPreview.Value; }
        }

        private void txtPageNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            int lintPageNumber;
            // Any parsed integer goes to GoToPage; PreviewTextInput already keeps the box to
            // digits.
            if (Int32.TryParse(this.txtPageNumber.Text.Trim(), out lintPageNumber))
            {
                this.documentViewerPreview.GoToPage(lintPageNumber);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mobjXPSDoc != null)
            {
                // Closing comes first because the open package still holds the file that is
                // deleted next.
                mobjXPSDoc.Close();
            }
            if (File.Exists(mstrTempXPS))
            {
                File.Delete(mstrTempXPS);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            documentViewerPreview.NextPage();
            btnPrevious.IsEnabled = true;
            // Example: with PageCount 5, reaching page 5 disables Next.
            if (documentViewerPreview.PageCount <= documentViewerPreview.MasterPageNumber)
            {
                btnNext.IsEnabled = false;
            }
            // Setting the text fires txtPageNumber_TextChanged, which calls GoToPage on the page
            // already shown.
            txtPageNumber.Text = this.documentViewerPreview.MasterPageNumber.ToString();
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            documentViewerPreview.PreviousPage();
            btnNext.IsEnabled = true;
            if (documentViewerPreview.MasterPageNumber <= 1)
            {
                btnPrevious.IsEnabled = false;
            }
            txtPageNumber.Text = this.documentViewerPreview.MasterPageNumber.ToString();
        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            if (this.OfficeDocument.mobjApplication.mobjApplicationType == MSOffice.ApplicationType.PowerPoint)
            {
                Utility.Helper.mblnIsPreviewDocument = false;
            }
            this.Close();
        }

        private void documentViewerPreview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Button states are recomputed from the current page after any scroll, including
            // scrolls that come from GoToPage.
            if (documentViewerPreview.MasterPageNumber == documentViewerPreview.PageCount)
            {
                this.btnNext.IsEnabled = false;
                this.btnPrevious.IsEnabled = true;
            }
            else if (documentViewerPreview.MasterPageNumber == 1)
            {
                this.btnNext.IsEnabled = true;
                this.btnPrevious.IsEnabled = false;
            }
            else
            {
                this.btnNext.IsEnabled = true;
                this.btnPrevious.IsEnabled = true;
            }

            this.txtPageNumber.Text = this.documentViewerPreview.MasterPageNumber.ToString();

            // Zoom above 1600 is pulled back and the slider is moved with it; below 50 only the
            // zoom is reset.
            if (this.documentViewerPreview.Zoom >= 1600)
            {
                this.documentViewerPreview.Zoom = 1600;
                this.sldPreview.Value = 1600;
            }

            if (this.documentViewerPreview.Zoom <= 50)
            {
                this.documentViewerPreview.Zoom = 50;
            }
        }

        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If DownloadAndMerge throws, the error is logged and the window stays open with
                // the wait cursor, because the reset is skipped.
                this.Cursor = System.Windows.Input.Cursors.Wait;
                if (this.OfficeDocument.mobjApplication.mobjApplicationType == MSOffice.ApplicationType.PowerPoint)
                {
                    Utility.Helper.mblnIsPreviewDocument = false;
                }
                this.OfficeDocument.DownloadAndMerge(false, true);
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                this.OfficeDocument.StartMergeTimerJob();
                this.Close();
            }
            catch (Exception ex)
            { Utility.Helper.WriteToLogFile("XPSDocumentViewer -  btnMerge_Click " + ex.Message, Utility.LoggingLevel.Error); }
        }

        private void txtPageNumber_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }

        private void txtPageNumber_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Rejecting the event stops any non-digit characters from being typed into the page
            // box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // Matches one or more non-digit characters, so "12" and "" pass while "1a" fails.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }
        
        private void documentViewerPreview_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Zoom strictly between the limits enables both items; exactly 50 disables Zoom Out
            // and exactly 1600 disables Zoom In, and only the first branch enables them again.
            if (this.documentViewerPreview.Zoom > 50 && this.documentViewerPreview.Zoom < 1600)
            {
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).IsEnabled = true;
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).IsEnabled = true;
            }
            else if (this.documentViewerPreview.Zoom == 50)
            {
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).IsEnabled = false;
            }
            else if (this.documentViewerPreview.Zoom == 1600)
            {
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).IsEnabled = false;
            }
        }

        private void XPSDocumentViewerZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the viewer's current zoom into the slider; sldPreview_ValueChanged then
            // applies it back within its ranges.
            this.sldPreview.Value = this.documentViewerPreview.Zoom;
        }
       
        private void XPSDocumentViewerZoomOut_Click(object sender, RoutedEventArgs e)
        {
            this.sldPreview.Value = this.documentViewerPreview.Zoom;
        }

        private void sldPreview_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Keeps the slider in step with the viewer's zoom after a mouse-wheel turn over the
            // slider.
            this.sldPreview.Value = this.documentViewerPreview.Zoom;
        }
        
    }
}
