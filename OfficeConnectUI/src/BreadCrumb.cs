/*
 * Rebuilds a breadcrumb trail inside a DockPanel from a folder path made of segments joined by
 * "<_/_>". Each segment holds a display name and a second value separated by "<_~_>".
 * CreateBreadCrumb removes every panel child after the first. It then adds a clickable link and an
 * arrow for each ancestor segment, routed to the side panel's click handler, and a plain label for
 * the last segment. Ancestors below a caller-given count are not drawn but are recorded, deepest
 * first, in a static history list. The method also stores the last folder path on OpenFileHelper
 * and returns an updated child counter.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;


using System.Xml.XPath;

using Microsoft.Office.Core;


namespace OfficeConnectUI
{
    public class BreadCrumb
    {
        #region Member variables


        /// <summary>
        /// Number of split elements the loop visits: the split length minus one, so the final
        /// element is always skipped and a path ending in "&lt;_/_&gt;" yields no empty crumb.
        /// </summary>
        public int mintSegmentCount = 0;
        /// <summary>
        /// Side panel whose BreadcrumbTextBlock_MouseLeftButtonDown handler is attached to every
        /// clickable crumb.
        /// </summary>
        OfficeConnectUI.UserControls.UC_SidePanel mobjSidePanelControl;
        /// <summary>
        /// Static, so shared by all BreadCrumb instances; holds the hidden ancestor crumbs of the
        /// latest call, each as path "&lt;_~~_&gt;" display name "&lt;_~~_&gt;" second value.
        /// </summary>
        public static ArrayList mArrNavigationHistoryFolderPath = new ArrayList();
        /// <summary>
        /// Built up over the loop from the raw ancestor segments and then the last display name;
        /// feeds link DataContext values and the last folder path.
        /// </summary>
        string mstrFolderName = string.Empty;
        string mstrDataContext = string.Empty;
        string mstrLastFolderPath = string.Empty;
        #endregion
        #region Constructor
        public BreadCrumb(OfficeConnectUI.UserControls.UC_SidePanel pobjSidePanelControl)
        {
            mobjSidePanelControl = pobjSidePanelControl;
        }
        #endregion


        #region public methods

        /// <summary>
        /// Returns pintChildItemCount raised by two for each ancestor segment, drawn or hidden, and
        /// by one for the last segment. Example: "A&lt;_~_&gt;1&lt;_/_&gt;B&lt;_~_&gt;2&lt;_/_&gt;"
        /// splits into three parts, two are visited, so 0 comes back as 3. On an exception the
        /// count reached so far is returned after logging.
        /// </summary>
        public int CreateBreadCrumb(UserControl poMainFrame, DockPanel poDockPanel, string pstrSiteURL, string pstrFolderURL, int pintItemsCount, int pintChildItemCount)
        {

            string lstrFolderURL = pstrFolderURL;
            string lstrSiteURL = pstrSiteURL;

            string lstrLastFolderDisplayName = string.Empty;
            UserControls.UC_BreadcrumbActiveLink UCLbl;
            UserControls.UC_BreadcrumbInActiveLink UCLblInActive;
            string lstrLinkPath = string.Empty;
            string lstrSelectedLink = string.Empty;
            UserControls.UC_BreadCrumbArrow lobjBreadCrumbArrow = null;
            string[] larrFolderNameParts = null;
            try
            {

                // Cleared first so the history only describes the path being drawn now.
                mArrNavigationHistoryFolderPath.Clear();

                



                string lstrBreadCrumbPath = lstrFolderURL;
                
                // The pattern has no regex metacharacters, so this splits on the literal "<_/_>".
                string[] splitParts = Regex.Split(lstrBreadCrumbPath, "<_/_>");

                string[] splitParts1 = Regex.Split(lstrSiteURL, "<_/_>");
                int i = 0;




                //Remove Breadcrump from DockPanel
                poDockPanel.Children.RemoveRange(1, 100);
                mintSegmentCount = (splitParts.Length - 1);
                lstrLinkPath = lstrSiteURL;
                int lintFolderPosition = 0;
                // With no "<_/_>" in the input the split has one element, the loop runs zero
                // times, and only the panel clearing and history reset take effect.
                for (int j = i; j < mintSegmentCount; j++)
                {
                    lintFolderPosition = lintFolderPosition + 1;
                    Label lbl = new Label();
                    if (j != i)
                    {
                        // Starts from the site URL and gains each segment after the first plus a
                        // trailing separator; it only feeds mstrDataContext.
                        lstrLinkPath = lstrLinkPath + (splitParts[j]).ToString()+ "<_/_>";
                    }
                    //// Setting last breadcrump
                    if (j == (mintSegmentCount - 1))
                    {
                        // The last segment becomes a label with no click handler, and it is always
                        // drawn even when pintItemsCount hides ancestors.
                        UCLblInActive = new UserControls.UC_BreadcrumbInActiveLink();

                        if (j == i)
                        {
                            // Element 0 is the display text and element 1 the second value; a
                            // segment without "<_~_>" makes index 1 throw, which ends the loop
                            // through the catch below.
                            larrFolderNameParts = Regex.Split(splitParts[j], "<_~_>");
                            UCLblInActive.txtBreadcrumbInactiveLink.Text = larrFolderNameParts[0];

                        }
                        else
                        {
                            larrFolderNameParts = Regex.Split(splitParts[j], "<_~_>");
                            UCLblInActive.txtBreadcrumbInactiveLink.Text = larrFolderNameParts[0];

                        }

                        mstrFolderName = mstrFolderName + UCLblInActive.txtBreadcrumbInactiveLink.Text.ToString().Trim();


                        UCLblInActive.Margin = new Thickness(0, 10, 0, 5);

                        lstrLastFolderDisplayName = UCLblInActive.txtBreadcrumbInactiveLink.Text;


                        // The accumulated path ending in the last display name, then "<_~_>", the
                        // last segment's second value and a closing "<_/_>".
                        mstrLastFolderPath = mstrFolderName + "<_~_>" + larrFolderNameParts[1] + "<_/_>";
                        OpenFileHelper.mstrBreadCrumbLastFolderPath = mstrLastFolderPath;
                        
                        

                        poDockPanel.Children.Add(UCLblInActive);


                    }
                    else
                    {
                        UCLbl = new UserControls.UC_BreadcrumbActiveLink();

                        if (j == i)
                        {
                            larrFolderNameParts = Regex.Split(splitParts[j], "<_~_>");
                            UCLbl.txtBreadcrumbactiveLink.Text = larrFolderNameParts[0];

                        }
                        else
                        {
                            larrFolderNameParts = Regex.Split(splitParts[j], "<_~_>");
                            UCLbl.txtBreadcrumbactiveLink.Text = larrFolderNameParts[0];

                        }
                        UCLbl.Margin = new Thickness(0, 10, 0, 5);
                        lobjBreadCrumbArrow = new UserControls.UC_BreadCrumbArrow();
                        lobjBreadCrumbArrow.Margin = new Thickness(3, 5, 3, 5);

                        // Ancestors add their whole raw segment, including the "<_~_>" part,
                        // whereas the last crumb adds only its display name.
                        mstrFolderName = mstrFolderName + (splitParts[j]).ToString() + "<_/_>";

                        // The click handler gets the path up to and including this segment, then
                        // "<_~~_>" and the segment's second value.
                        UCLbl.DataContext = mstrFolderName+"<_~~_>"+larrFolderNameParts[1];
                        mstrDataContext = mstrDataContext + lstrLinkPath + "<_~_>";
                        
                        UCLbl.MouseLeftButtonDown += new MouseButtonEventHandler(mobjSidePanelControl.BreadcrumbTextBlock_MouseLeftButtonDown);


                        lstrLastFolderDisplayName = UCLbl.txtBreadcrumbactiveLink.Text;


                        lstrSelectedLink = mstrFolderName + "<_~~_>" + larrFolderNameParts[0] + "<_~~_>" + larrFolderNameParts[1];
                        mstrLastFolderPath =mstrLastFolderPath+ lstrSelectedLink;
                        // A positive pintItemsCount hides that many leading ancestors and records
                        // them instead. Example: five segments and a count of 2 draw segments 2
                        // and 3 as links and segment 4 as the label. History ends up as segment 1,
                        // then segment 0.
                        if (pintItemsCount > 0)
                        {
                            if (j < pintItemsCount)
                            {
                                mArrNavigationHistoryFolderPath.Add(lstrSelectedLink);
                            }
                            else if (j >= pintItemsCount)
                            {
                                poDockPanel.Children.Add(UCLbl);
                                poDockPanel.Children.Add(lobjBreadCrumbArrow);

                            }
                        }
                        else
                        {
                            poDockPanel.Children.Add(UCLbl);
                            poDockPanel.Children.Add(lobjBreadCrumbArrow);
                        }



                        pintChildItemCount++;

                    }
                    // Runs for every visited segment, so with the increment above each ancestor
                    // adds two and the last segment one.
                    pintChildItemCount++;
                }
                // Reversed so the nearest hidden ancestor comes first.
                mArrNavigationHistoryFolderPath.Reverse();
            }
            catch (Exception exc)
            {
                Utility.Helper.WriteToLogFile("BreadCrumb.Create_" + exc.Message.ToString(), Utility.LoggingLevel.Error);
            }


            return pintChildItemCount;

        }
        #endregion
    }
}
