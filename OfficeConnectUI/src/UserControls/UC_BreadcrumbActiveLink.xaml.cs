/*
 * Defines a breadcrumb link user control whose layout comes from its XAML; its mouse enter and
 * leave handlers do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace OfficeConnectUI.UserControls
{
    public partial class UC_BreadcrumbActiveLink : UserControl
    {
        public UC_BreadcrumbActiveLink()
        {
            InitializeComponent();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {

        }



    }
}
