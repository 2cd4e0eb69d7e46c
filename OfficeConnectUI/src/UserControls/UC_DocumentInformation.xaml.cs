/*
 * Shows document details with a link. Clicking the link text opens its address, and the copy
 * button puts the link on the clipboard, then confirms this in a modal info window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_DocumentInformation.xaml
    /// </summary>
    public partial class UC_DocumentInformation : UserControl
    {
        public UC_DocumentInformation()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void txtLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The target comes from the tooltip, not the visible text, and is passed to
            // Process.Start after trimming.
            System.Diagnostics.Process.Start(txtLink.ToolTip.ToString().Trim());
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copies the trimmed visible text, then blocks on the modal confirmation until it is
            // dismissed.
            Clipboard.SetText(txtLink.Text.Trim());
            ErrorMessageWindow objEMW = new ErrorMessageWindow();
            objEMW.Title = "Copy Link";
            objEMW.ShowInTaskbar = false;
            objEMW.ErrorMessage = "Copied to clipboard!";
            objEMW.SetImageProperty("INFO");
            objEMW.ShowDialog();
        }

    }
}
