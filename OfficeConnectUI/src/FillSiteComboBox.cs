/*
 * Loads the site list, sorts it by Rank, and fills a WPF ComboBox with one AddNewContentItem per
 * site that shows the site name. Each site name not yet present also gets an empty inner
 * dictionary in WelleRen.Connector.mSiteDictionary. Failures are logged, not thrown, so the combo
 * can be left partly filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;
using OfficeConnectUI.UserControls;
using System.Windows.Controls;

namespace OfficeConnectUI
{
    public class FillSiteComboBox
    {
        /// <summary>
        /// After a successful FillCombo, this holds the sites in the same order as the combo items,
        /// so an item index maps back to its Site.
        /// </summary>
        public List<Site> mlstSites = new List<Site>();
        public void FillCombo(ComboBox pobjComboBox)
        {
            // Clearing first makes repeat calls replace the items instead of appending duplicates.
            pobjComboBox.Items.Clear();
            FenroDorSites objFenroDorSites = new FenroDorSites();
            ComboBoxItem objComboBoxItem = null;
            AddNewContentItem objSiteItemCopy = new AddNewContentItem();

            try
            {
                mlstSites = objFenroDorSites.FillSiteCombo();

                // Ranks 3, 1, 2 become items in order 1, 2, 3; OrderBy is stable, so equal ranks
                // keep their load order.
                mlstSites = mlstSites.OrderBy(site => site.Rank).ToList();

                for (int index = 0; index < mlstSites.Count; index++)
                {
                    objComboBoxItem = new ComboBoxItem();
                    objSiteItemCopy = new AddNewContentItem();
                    objSiteItemCopy.lblContentSiteName.Text = Convert.ToString(mlstSites[index].Name);
                    // Existing entries are kept, so a refresh does not wipe data already stored
                    // for a site.
                    if (!(WelleRen.Connector.mSiteDictionary).ContainsKey(mlstSites[index].Name))
                    {
                        (WelleRen.Connector.mSiteDictionary).Add(Convert.ToString(mlstSites[index].Name), new Dictionary<string, string>());
                    }

                    objComboBoxItem.Content = objSiteItemCopy;
                    pobjComboBox.Items.Add(objComboBoxItem);
                    objSiteItemCopy = null;
                }
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile(("FillSiteComboBox.cs -  FillCombo " + objException.Message), LoggingLevel.Exception);
            }
        }
    }
}
