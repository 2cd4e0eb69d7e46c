/*
 * Extends the WPF DocumentViewer so that an external Slider follows the zoom level after wheel
 * scrolling and after the zoom-in and zoom-out commands, which step by 50 between 50 and 1600.
 * PreviewSlider must be set before any of these run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeConnectUI.UserControls
{
    public class DocumentViewerExtension : DocumentViewer
    {
        public Slider PreviewSlider { get; set; }
       
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            PreviewSlider.Value =  base.Zoom;
        }

        protected override void OnIncreaseZoomCommand()
        {
            // The bound is checked before stepping, so from 1580 one press gives 1630 and the next
            // press sets 1600.
            if (base.Zoom >= 1600)
            {
                base.Zoom = 1600;
                PreviewSlider.Value = 1600;
            }
            else
            {
                base.Zoom += 50;
                 PreviewSlider.Value = base.Zoom;
            }
        }

        protected override void OnDecreaseZoomCommand()
        {
            if (base.Zoom <= 50)
            {
                base.Zoom = 50;
                PreviewSlider.Value = 50;
            }
            else
            {
                base.Zoom -= 50;
                PreviewSlider.Value = base.Zoom;
            }
        }
    }
}
