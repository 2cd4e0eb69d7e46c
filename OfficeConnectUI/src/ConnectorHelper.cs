/*
 * Shows a modal message window and stores its mstrMsgResult as text in the static mstrResult,
 * which callers read after ShowMessage returns; any exception leaves mstrResult empty. With a
 * parent window, the message window is owned by that window; without one,
 * Utility.Helper.CreateModalDialog prepares it instead.
 */
using System;
using System.Windows;

namespace OfficeConnectUI
{
    public class ConnectorHelper
    {
        public static string mstrResult = string.Empty;
        public static void ShowMessage(string pstrMessage, string pstrWindowTitle, string pstrButtonCaption, string pstrImagePath, Window pobjParentWindow = null)
        {
            try
            {
                MessageWindow loMessage = new MessageWindow();
                loMessage.ShowInTaskbar = false;

                if (pobjParentWindow != null)
                {
                    loMessage.Owner = pobjParentWindow;
                }
                else
                {
                    Utility.Helper.CreateModalDialog(loMessage);
                }
                loMessage.Show(pstrMessage, pstrWindowTitle, pstrButtonCaption, pstrImagePath);
                loMessage.ShowDialog();
                // The field is shared by all callers, so each call overwrites the previous result.
                mstrResult = loMessage.mstrMsgResult.ToString();
                
            }
            catch (Exception ex)
            {
                mstrResult = string.Empty;
            }
        }
    }
}
