/*
 * Code-behind for a XAML user control that does nothing beyond building its markup-defined
 * content.
 */
using System.Windows.Controls;
namespace OfficeConnectUI.UserControls
{

    public partial class UC_BreadCrumbArrow : UserControl
    {
        public UC_BreadCrumbArrow()
        {
            InitializeComponent();
        }
    }
}
