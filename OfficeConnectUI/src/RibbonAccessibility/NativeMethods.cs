/*
 * Declares P/Invoke signatures for Active Accessibility functions in oleacc.dll. They obtain an
 * IAccessible object for a window, enumerate its children and turn role and state values into
 * readable text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace RibbonAccessibility
{
    class NativeMethods
    {
        /// <summary>
        /// Fills rgvarChildren with up to cChildren children, starting at iChildStart, and reports
        /// how many were retrieved in pcObtained. SizeParamIndex 4 points the marshaller at that
        /// count. The int is the raw HRESULT and must be checked by the caller.
        /// </summary>
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int AccessibleChildren(
                                            IAccessible paccContainer,
                                            int iChildStart,
                                            int cChildren,
                                            [Out(), MarshalAs(UnmanagedType.LPArray,
                                                SizeParamIndex = 4)]
                                          object[] rgvarChildren,
                                            ref int pcObtained);

        /// <summary>
        /// PreserveSig false turns a failing HRESULT into a thrown exception and returns the
        /// interface named by iid for object id on hwnd.
        /// </summary>
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true,
                                PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object AccessibleObjectFromWindow(
                                    [In]IntPtr hwnd,
                                    [In] uint id,
                                    [In, Out] ref Guid iid);

        /// <summary>
        /// Writes the localized name of a role into the buffer, up to cchRoleMax characters, and
        /// returns the length written.
        /// </summary>
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetRoleText(
                                    uint dwRole,
                                    [Out] StringBuilder lpszRole,
                                    uint cchRoleMax);

        /// <summary>
        /// Takes a single state bit rather than a combined state mask, and returns text the same
        /// way as GetRoleText.
        /// </summary>
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetStateText(MSAAStateConstants dwStateBit,
                                    [Out] StringBuilder lpszStateBit,
                                    uint cchStateBitMax);
    }
}
