/*
 * Queues folder-listing requests and works through them one at a time on a single BackgroundWorker
 * thread. AddListRequest looks up the site URL by a trimmed, case-insensitive name match, skips
 * any folder already waiting in the queue, and starts the worker if it is idle (or, if the worker
 * is just finishing, its completion starts it again). The worker builds
 * a Connector for each request, fetches the list, and raises RefreshEvent with the folder ID and
 * the table. Callers and the worker share the queue, and every access to it happens under
 * lock(this).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Utility;


namespace WelleRen
{
    public class BackgroundManager
    {
       
        public delegate void NotifyRefreshEvent(object sender, string pstrFolderID, DataTable pdtList);
        public event NotifyRefreshEvent RefreshEvent;
        Queue<UpdateList> backgroundQueue;
        BackgroundWorker backgroundWorker;
        FenroDorSites mobjFenroDorSites;
        Connector mobjConnector = null;
        public BackgroundManager()
        {
            backgroundQueue = new Queue<UpdateList>();
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            // The worker starts right away; while the queue is empty, DoWork finds nothing and
            // returns at once.
            backgroundWorker.RunWorkerAsync();
        }
        public void AddListRequest(string pstrFolderID, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh)
        {
            int intFolderCount = 0;
            UpdateList lobjUpdateList = new UpdateList();
            mobjFenroDorSites = new FenroDorSites();
            // If no site name matches, SiteUrl stays null and is still queued that way.
            foreach (Site s in mobjFenroDorSites.Sites)
            {    
                if(s.Name.Trim().ToUpper()==pstrSiteName.Trim().ToUpper())
                { 
                    lobjUpdateList.SiteUrl = s.URL.Trim();
                    break;
                }
            }
            lobjUpdateList.FolderID = pstrFolderID;
            lobjUpdateList.Cookies = pstrCookie;
            lobjUpdateList.FileType = pstrFileType;
            lobjUpdateList.SiteName = pstrSiteName;
            lobjUpdateList.IsRefresh = pblnIsRefresh;

            // The duplicate check only sees requests still waiting. A folder already dequeued and
            // being fetched can be queued again.
            lock (this)
            {
                if (backgroundQueue != null && backgroundQueue.Count > 0)
                {
                    foreach (UpdateList item in backgroundQueue)
                    {
                        if (item.FolderID.Trim() == lobjUpdateList.FolderID.Trim())
                            intFolderCount++;

                    }
                }
                if(intFolderCount==0)
                {
                    backgroundQueue.Enqueue(lobjUpdateList);
                    // Enqueue and this IsBusy check share one lock, and the worker takes the same
                    // lock to dequeue. IsBusy stays true until the worker's completion runs, which
                    // then starts it again for a request queued meanwhile.
                    if (!backgroundWorker.IsBusy)
                    {
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
        }

        public void RunBackgroundWorker()
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool morethanOne = true;
            // The loop ends the first time it finds the queue empty; on that pass lobjUpdateList
            // is null and the fetch is skipped.
            while (morethanOne)
            {
                UpdateList lobjUpdateList = null;
                lock (this)
                {
                    if (backgroundQueue.Count > 0)
                    {
                        lobjUpdateList = backgroundQueue.Dequeue();
                    }
                    else
                    {
                        morethanOne = false;
                    }
                }

                try
                {
                    if (lobjUpdateList != null)
                    {
                        string lstrFolderID = string.Empty;
                        DataTable dtList = null;

                        // A new Connector is built for every request, since each one can target a
                        // different site URL.
                        mobjConnector = new Connector(lobjUpdateList.SiteUrl);

                        dtList = mobjConnector.GetList(lobjUpdateList.FolderID, lobjUpdateList.Cookies, lobjUpdateList.FileType, lobjUpdateList.SiteName, lobjUpdateList.IsRefresh);
                        lstrFolderID = lobjUpdateList.FolderID;
                        // This runs on the worker thread, so subscribers that update Windows Forms
                        // controls must marshal to the UI thread.
                        if (RefreshEvent != null)
                        {
                            RefreshEvent(this, lstrFolderID, dtList);
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the loop goes on to the next queued request.
                    Helper.WriteToLogFile("BackGroundManager.cs_backroundWorker_DoWork():- " + ex.Message.ToString(), LoggingLevel.Error);
                }
            }
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (this)
            {
                if (backgroundQueue.Count > 0 && !backgroundWorker.IsBusy)
                {
                    backgroundWorker.RunWorkerAsync();
                }
            }
        }
    }

    /// <summary>
    /// Holds one queued request; SiteUrl is filled from the site lookup, not by the caller.
    /// </summary>
    public class UpdateList
    {
        public string FolderID;
        public string Cookies;
        public string FileType;
        public string SiteName;
        public string SiteUrl;
        public bool IsRefresh;
    }
}
