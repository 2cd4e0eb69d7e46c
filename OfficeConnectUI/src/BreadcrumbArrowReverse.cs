/*
 * Declares an empty internal class with no fields, methods or behaviour.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows;
using Microsoft.Win32;
namespace OfficeConnectUI
{
    class BreadcrumbArrowReverse
    {

    }
}
