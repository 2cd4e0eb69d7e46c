/*
 * Defines a task pane user control whose content comes entirely from its XAML, with no logic
 * beyond initialization.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_TaskPane.xaml
    /// </summary>
    public partial class UC_TaskPane : UserControl
    {
        public UC_TaskPane()
        {
            InitializeComponent();
        }
    }
}
