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
        public List<Site> mstrSites = new List<Site>();
        public void FillCombo(ComboBox lobjComboBox)
        {
            lobjComboBox.Items.Clear();
            FenroDorSites objFenroDorSites = new FenroDorSites();
            ComboBoxItem objComboBoxItem = null;
            AddNewContentItem objSiteItemCopy = new AddNewContentItem();

            try
            {
                mstrSites = objFenroDorSites.FillSiteCombo();

                mstrSites = mstrSites.OrderBy(site => site.Rank).ToList();

                for (int index = 0; index < mstrSites.Count; index++)
                {
                    objComboBoxItem = new ComboBoxItem();
                    objSiteItemCopy = new AddNewContentItem();
                    objSiteItemCopy.lblContentSiteName.Text = Convert.ToString(mstrSites[index].Name);
                    if (!(WelleRen.Connector.mSiteDictionary).ContainsKey(mstrSites[index].Name))
                    {
                        (WelleRen.Connector.mSiteDictionary).Add(Convert.ToString(mstrSites[index].Name), new Dictionary<string, string>());
                    }

                    objComboBoxItem.Content = objSiteItemCopy;
                    lobjComboBox.Items.Add(objComboBoxItem);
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
