/*
 * Wraps the Active Accessibility calls of NativeMethods for OfficeApplication.InitializeRibbonTab:
 * the foreground window's IAccessible, its children, a depth-first search by name and role text,
 * and the readable text of a state mask.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace RibbonAccessibility
{
    internal static class MSAAHelper
    {
        /// <summary>
        /// OBJID_WINDOW: the window itself, not its client area.
        /// </summary>
        private const uint OBJID_WINDOW = 0x00000000;

        /// <summary>
        /// CHILDID_SELF: asks an IAccessible about itself rather than one of its simple children.
        /// </summary>
        private const int CHILDID_SELF = 0;

        /// <summary>
        /// IID of IAccessible.
        /// </summary>
        private static Guid mobjIIDIAccessible = new Guid("618736E0-3C3D-11CF-810C-00AA00389B71");

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// IAccessible of the window with the given handle.
        /// </summary>
        public static IAccessible GetAccessibleObjectFromHandle(IntPtr pintWindowHandle)
        {
            if (pintWindowHandle == IntPtr.Zero)
            {
                return null;
            }
            return NativeMethods.AccessibleObjectFromWindow(pintWindowHandle, OBJID_WINDOW, ref mobjIIDIAccessible) as IAccessible;
        }

        /// <summary>
        /// The children of an element that are elements themselves (simple children, which come
        /// back as child ids, are left out).
        /// </summary>
        public static IAccessible[] GetAccessibleChildren(IAccessible pobjParent)
        {
            List<IAccessible> llstChildren = new List<IAccessible>();
            if (pobjParent == null)
            {
                return llstChildren.ToArray();
            }
            int lintChildCount = pobjParent.accChildCount;
            if (lintChildCount > 0)
            {
                object[] laobjChildren = new object[lintChildCount];
                int lintObtained = 0;
                NativeMethods.AccessibleChildren(pobjParent, 0, lintChildCount, laobjChildren, ref lintObtained);
                for (int lintIndex = 0; lintIndex < lintObtained; lintIndex++)
                {
                    IAccessible lobjChild = laobjChildren[lintIndex] as IAccessible;
                    if (lobjChild != null)
                    {
                        llstChildren.Add(lobjChild);
                    }
                }
            }
            return llstChildren.ToArray();
        }

        /// <summary>
        /// Depth-first search below pobjParent for the first element whose name matches the
        /// expression and whose role text equals pstrRole; with pblnIgnoreInvisible, invisible
        /// elements and everything below them are skipped. Null when none is found.
        /// </summary>
        public static IAccessible GetAccessibleObjectByNameAndRole(IAccessible pobjParent, Regex pobjName, string pstrRole, bool pblnIgnoreInvisible)
        {
            foreach (IAccessible lobjChild in GetAccessibleChildren(pobjParent))
            {
                try
                {
                    if (pblnIgnoreInvisible && GetStateText((MSAAStateConstants)lobjChild.get_accState(CHILDID_SELF)).Contains("invisible"))
                    {
                        continue;
                    }
                    string lstrName = lobjChild.get_accName(CHILDID_SELF);
                    if (lstrName != null && pobjName.IsMatch(lstrName) && GetRoleText(Convert.ToUInt32(lobjChild.get_accRole(CHILDID_SELF))) == pstrRole)
                    {
                        return lobjChild;
                    }
                    IAccessible lobjFound = GetAccessibleObjectByNameAndRole(lobjChild, pobjName, pstrRole, pblnIgnoreInvisible);
                    if (lobjFound != null)
                    {
                        return lobjFound;
                    }
                }
                catch (Exception ex)
                {
                    Utility.Helper.WriteToLogFile("MSAAHelper.cs - GetAccessibleObjectByNameAndRole " + ex.Message, Utility.LoggingLevel.Debug);
                }
            }
            return null;
        }

        /// <summary>
        /// Text of every state bit set in the mask, comma separated (e.g. "focusable,invisible");
        /// the text of STATE_SYSTEM_NORMAL when no bit is set.
        /// </summary>
        public static string GetStateText(MSAAStateConstants pobjState)
        {
            StringBuilder lobjStates = new StringBuilder();
            if (pobjState == MSAAStateConstants.STATE_SYSTEM_NORMAL)
            {
                return GetSingleStateText(MSAAStateConstants.STATE_SYSTEM_NORMAL);
            }
            for (int lintBit = 0; lintBit < 32; lintBit++)
            {
                MSAAStateConstants lobjBit = (MSAAStateConstants)(1 << lintBit);
                if ((pobjState & lobjBit) != 0)
                {
                    if (lobjStates.Length > 0)
                    {
                        lobjStates.Append(",");
                    }
                    lobjStates.Append(GetSingleStateText(lobjBit));
                }
            }
            return lobjStates.ToString();
        }

        /// <summary>
        /// The child id with which an element is asked about itself.
        /// </summary>
        public static int GetCurrentChildID(IAccessible pobjAccessible)
        {
            return CHILDID_SELF;
        }

        private static string GetSingleStateText(MSAAStateConstants pobjStateBit)
        {
            StringBuilder lobjText = new StringBuilder(256);
            NativeMethods.GetStateText(pobjStateBit, lobjText, (uint)lobjText.Capacity);
            return lobjText.ToString();
        }

        private static string GetRoleText(uint pintRole)
        {
            StringBuilder lobjText = new StringBuilder(256);
            NativeMethods.GetRoleText(pintRole, lobjText, (uint)lobjText.Capacity);
            return lobjText.ToString();
        }
    }
}
