/*
 * Defines three distinct values for the Office host applications Word, Excel and PowerPoint.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using Debug = System.Diagnostics.Debug;

namespace OfficeConnectUI.MSOffice
{
    public enum ApplicationType
    {
        Word,
        Excel,
        PowerPoint,
    }
}
