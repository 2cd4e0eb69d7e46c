/*
 * Two overlapping rectangles share one grid, and the code only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelleRen
{
    public partial class UC_ProgressBar : UserControl
    {
        public UC_ProgressBar()
        {
            InitializeComponent();
        }
    }
}
