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
        BackgroundWorker backroundWorker;
        FenroDorSites mobjFenroDorSites;
        Connector mobjConnector = null;
        public BackgroundManager()
        {
            backgroundQueue = new Queue<UpdateList>();
            backroundWorker = new BackgroundWorker();
            backroundWorker.DoWork += new DoWorkEventHandler(backroundWorker_DoWork);
            backroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backroundWorker_RunWorkerCompleted);
            // The worker starts right away; while the queue is empty, DoWork finds nothing and
            // returns at once.
            backroundWorker.RunWorkerAsync();
        }
        public void AddListRequest(string pstrFolderID, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh)
        {
            int blnFOLDER = 0;
            UpdateList mobjUpdateList = new UpdateList();
            mobjFenroDorSites = new FenroDorSites();
            // If no site name matches, SiteUrl stays null and is still queued that way.
            foreach (Site s in mobjFenroDorSites.Sites)
            {    
                if(s.Name.Trim().ToUpper()==pstrSiteName.Trim().ToUpper())
                { 
                    mobjUpdateList.SiteUrl = s.URL.Trim();
                    break;
                }
            }
            mobjUpdateList.FolderID = pstrFolderID;
            mobjUpdateList.Cookies = pstrCookie;
            mobjUpdateList.FilType = pstrFileType;
            mobjUpdateList.SiteName = pstrSiteName;
            mobjUpdateList.IsRefresh = pblnIsRefresh;

            // The duplicate check only sees requests still waiting. A folder already dequeued and
            // being fetched can be queued again.
            lock (this)
            {
                if (backgroundQueue != null && backgroundQueue.Count > 0)
                {
                    foreach (UpdateList item in backgroundQueue)
                    {
                        if (item.FolderID.Trim() == mobjUpdateList.FolderID.Trim())
                            blnFOLDER++;

                    }
                }
                if(blnFOLDER==0)
                {
                    backgroundQueue.Enqueue(mobjUpdateList);
                    // Enqueue and this IsBusy check share one lock, and the worker takes the same
                    // lock to dequeue. IsBusy stays true until the worker's completion runs, which
                    // then starts it again for a request queued meanwhile.
                    if (!backroundWorker.IsBusy)
                    {
                        backroundWorker.RunWorkerAsync();
                    }
                }
            }
        }

        public void RunBackgroundWorker()
        {
            if (!backroundWorker.IsBusy)
            {
                backroundWorker.RunWorkerAsync();
            }
        }

        private void backroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool morethanOne = true;
            // The loop ends the first time it finds the queue empty; on that pass mobjUpdateList
            // is null and the fetch is skipped.
            while (morethanOne)
            {
                UpdateList mobjUpdateList = null;
                lock (this)
                {
                    if (backgroundQueue.Count > 0)
                    {
                        mobjUpdateList = backgroundQueue.Dequeue();
                    }
                    else
                    {
                        morethanOne = false;
                    }
                }

                try
                {
                    if (mobjUpdateList != null)
                    {
                        string pstrFolderID = string.Empty;
                        DataTable dtList = null;

                        // A new Connector is built for every request, since each one can target a
                        // different site URL.
                        mobjConnector = new Connector(mobjUpdateList.SiteUrl);

                        dtList = mobjConnector.GetList(mobjUpdateList.FolderID, mobjUpdateList.Cookies, mobjUpdateList.FilType, mobjUpdateList.SiteName, mobjUpdateList.IsRefresh);
                        pstrFolderID = mobjUpdateList.FolderID;
                        // This runs on the worker thread, so subscribers that update Windows Forms
                        // controls must marshal to the UI thread.
                        if (RefreshEvent != null)
                        {
                            RefreshEvent(this, pstrFolderID, dtList);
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

        private void backroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (this)
            {
                if (backgroundQueue.Count > 0 && !backroundWorker.IsBusy)
                {
                    backroundWorker.RunWorkerAsync();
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
        public string FilType;
        public string SiteName;
        public string SiteUrl;
        public bool IsRefresh;
    }
}
