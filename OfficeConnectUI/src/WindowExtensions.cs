/*
 * Window extension used by Setting: hides the minimize and maximize buttons, as
 * MessageWindowHideMinimizeAndMaximizeButtons (MessageWindow.xaml.cs) does for the message window.
 */
using System.Windows;

namespace OfficeConnectUI
{
    internal static class WindowExtensions
    {
        internal static void AddHideMinimizeAndMaximizeButtons(this Window pobjWindow)
        {
            pobjWindow.MessageWindowHideMinimizeAndMaximizeButtons();
        }
    }
}
