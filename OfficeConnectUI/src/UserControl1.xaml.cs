/*
 * Empty WPF user control: the constructor only loads its XAML, which declares no child elements,
 * and the class adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Interaction logic for UserControl1.xaml
        /// </summary>

        public UserControl1()
        {
            this.InitializeComponent();
        }
    }
}
