/*
 * Code-behind for a user control that does nothing beyond loading its XAML markup in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for CoauthorNameWithPermissionList.xaml
    /// </summary>
    public partial class CoauthorNameWithPermissionList : UserControl
    {
        public CoauthorNameWithPermissionList()
        {
            InitializeComponent();
        }
    }
}
