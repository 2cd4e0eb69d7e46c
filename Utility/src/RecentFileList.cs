using System;

namespace Utility
{
    /// <summary>
    /// RecentFileList is a wrapper class to handle the RecentListConfig class
    /// </summary>
    public class RecentFileList
    {
        //private fields
        private RecentListConfig mobjRecentListConfig;
        string mstrFileType = string.Empty;

        /// <summary>
        /// This is one argument constructor.
        /// Read in the values of calling Serializer ReadRecentListConfig method.
        /// </summary>
        /// <param name="pstrFileType"></param>
        public RecentFileList(string pstrFileType)
        {
            mstrFileType = pstrFileType.Trim();

            //Initialize the data members
            Serializer objSerializer = new Serializer();
            mobjRecentListConfig = objSerializer.ReadRecentListConfig(Helper.GetRecentListConfigFile(pstrFileType.Trim()));
        }


        /// <summary>
        /// Read only list of recent files
        /// </summary>
        public RecentFiles RecentFiles
        {
            get { return mobjRecentListConfig.RecentFiles; }
        }

        /// <summary>
        /// This method is to add a New FIle into RecentFileList
        /// RecentListConfig is saved afterwards.
        /// </summary>
        /// <param name="pstrID"></param>
        /// <param name="pstrFileName"></param>
        /// <param name="pstrLocalFileURL"></param>
        /// <param name="pstrShortURL"></param>
        /// <param name="pstrVersionNo"></param>
        /// <param name="pstrLastFolderID"></param>
        /// <param name="pstrSiteName"></param>
        /// <param name="pstrLastFolderPath"></param>
        /// <param name="pstrLastModifiedBy"></param>
        /// <param name="pstrLastModifiedOn"></param>
        /// <param name="pstrDescription"></param>
        /// <param name="pstrFileHeader"></param>
        /// <param name="pstrUpdatedAt"></param>
        /// <returns></returns>
        public bool AddRecentFiles(
            string pstrID,
            string pstrFileName,
            string pstrLocalFileURL,
            string pstrShortURL,
            string pstrVersionNo,
            string pstrLastFolderID,
            string pstrSiteName,
            string pstrLastFolderPath,
            string pstrLastModifiedBy,
            string pstrLastModifiedOn,
            string pstrDescription,
            string pstrFileHeader,
            string pstrUpdatedAt)
        {
            try
            {
                //Check if file was already added to the list.
                //If the same file was previously added add to the list at the top of the list and 
                //delete the old link from the list.
                //Local Variables
                int intFileIndex;
                bool blnFileExists;

                blnFileExists = IsExists(pstrLocalFileURL, out intFileIndex);

                if (blnFileExists)
                {
                    //Remove existing Item
                    RemoveExistingFile(intFileIndex);
                }

                //Get the count of the file into a local variable.
                if (mobjRecentListConfig.RecentFiles.Count == 10)
                {
                    //Remove last Item
                    RemoveLastFile();
                }

                //Finally call the method in mobjRecentListConfig to add the FileInfo,
                //in the list in mobjRecentListConfig
                RecentFile objRecentFile = new RecentFile(
                            pstrID,
                            pstrFileName,
                            pstrLocalFileURL,
                            pstrShortURL,
                            pstrVersionNo,
                            pstrLastFolderID,
                            pstrSiteName,
                            pstrLastFolderPath,
                            pstrLastModifiedBy,
                            pstrLastModifiedOn,
                            pstrDescription,
                            pstrFileHeader,
                            pstrUpdatedAt);

                //Add Recent File
                mobjRecentListConfig.RecentFiles.Add(objRecentFile);

                //Write the RecentFileList back to a file on the disk
                Serializer objSerializer = new Serializer();
                return objSerializer.SaveRecentListConfig(mobjRecentListConfig, Helper.GetRecentListConfigFile(mstrFileType));
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// This method is to check whether the file specified is existing in the RecentFiles or not..
        /// </summary>
        /// <param name="pstrLocalFileURL"></param>
        /// <returns></returns>
        public bool IsExists(string pstrLocalFileURL, out int pintFileIndex)
        {
            if (mobjRecentListConfig != null && mobjRecentListConfig.RecentFiles != null)
            {
                for (int i = 0; i < mobjRecentListConfig.RecentFiles.Count; i++)
                {
                    if (mobjRecentListConfig.RecentFiles[i].LocalFileURL.Trim().ToUpper() == pstrLocalFileURL.Trim().ToUpper())
                    {
                        pintFileIndex = i;
                        return true;
                    }
                }
            }


            pintFileIndex = -1;
            return false;
        }

        /// <summary>
        /// This method is to remove the last file from the RecentFiles list.
        /// </summary>
        /// <returns></returns>
        public bool RemoveLastFile()
        {
            try
            {
                //Remove the last file
                mobjRecentListConfig.RecentFiles.Remove();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Remove an existing file from the recently opened list.
        /// </summary>
        /// <param name="pintIndex"></param>
        /// <returns></returns>
        public bool RemoveExistingFile(int pintIndex)
        {
            try
            {
                //Remove the file
                mobjRecentListConfig.RecentFiles.Remove(pintIndex);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// GetFileInfo returns the RecentFile object in the RecentFileList 
        /// in mobjRecentListConfig having the specified File Name as its _LocalFileURL value
        /// </summary>
        /// <param name="pstrLocalFileURL"></param>
        /// <returns></returns>
        public RecentFile GetRecentFile(string pstrLocalFileURL)
        {
            foreach (RecentFile objRecentFile in mobjRecentListConfig.RecentFiles)
            {
                if (objRecentFile.LocalFileURL.Trim().ToUpper() == pstrLocalFileURL.Trim().ToUpper())
                {
                    return objRecentFile;
                }
            }

            return null;
        }
    }
}
