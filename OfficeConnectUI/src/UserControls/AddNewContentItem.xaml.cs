/*
 * Code-behind that only loads its XAML, including the lblContentSiteName element used for each
 * site.
 */
using System.Windows.Controls;
using System.Windows;


namespace OfficeConnectUI.UserControls
{
    public partial class AddNewContentItem : UserControl
    {
        public AddNewContentItem()
        {
            InitializeComponent();
        }

    }
}
