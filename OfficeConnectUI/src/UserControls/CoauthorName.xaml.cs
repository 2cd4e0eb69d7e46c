using System.Windows;
using System.Windows.Controls;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for CoauthorName.xaml
    /// </summary>
    public partial class CoauthorName : UserControl
    {
        public CoauthorName()
        {
            InitializeComponent();
        }
    }
}
