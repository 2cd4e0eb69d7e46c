using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DocServer;
using Utility;
using WelleRen;

namespace Tests
{
    /// <summary>
    /// Starts the document server replacement with its shipped data on a free loopback port and
    /// sets the connector up as the add-ins' start does (network and online flags, packet sizes).
    /// </summary>
    public class ConnectorFixture : IDisposable
    {
        public const string ANN = "ann@example.test";
        public const string ANN_PASSWORD = "ann-pass-1";
        public const string BOB = "bob@example.test";
        public const string BOB_PASSWORD = "bob-pass-2";

        public DocumentServer Server { get; private set; }
        public string URL { get; private set; }
        public string SiteName { get; private set; }

        public ConnectorFixture()
        {
            TcpListener lobjProbe = new TcpListener(IPAddress.Loopback, 0);
            lobjProbe.Start();
            int lintPort = ((IPEndPoint)lobjProbe.LocalEndpoint).Port;
            lobjProbe.Stop();
            Server = new DocumentServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "docserver-data.json"), lintPort);
            Server.Start();
            URL = "http://127.0.0.1:" + lintPort;
            SiteName = "DocServer " + lintPort;

            // OfficeApplication's constructor and the online switch set these.
            Connector.mblnIsNetWorkConnected = true;
            MangoRequestWrapper.mblnIsNetWorkConnected = true;
            MangoRequestWrapper.mblnIsOnlineMode = true;
            SetDownloadUploadBufferSize();
            // FillSiteComboBox gives every site its (empty) listing cache.
            Connector.mSiteDictionary[SiteName] = new System.Collections.Generic.Dictionary<string, string>();
        }

        /// <summary>As ThisAddIn.SetDownloadUploadBufferSize: the settings' buffer size, 10240 bytes when none is set.</summary>
        private static void SetDownloadUploadBufferSize()
        {
            SettingsConfig lobjSettingsConfig = new Serializer().ReadSettingsConfig(Helper.GetSettingsConfigFile());
            if (Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize) != 0)
            {
                Constants.DOWNLOAD_PACKET_SIZE = Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize);
                Constants.UPLOAD_PACKET_SIZE = Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize);
            }
            else
            {
                Constants.DOWNLOAD_PACKET_SIZE = 10240;
                Constants.UPLOAD_PACKET_SIZE = 10240;
            }
        }

        /// <summary>A site as the accounts store holds it, logged in as the ribbon's GetNewCookies does.</summary>
        public Site LogIn(string pstrUser, string pstrPassword)
        {
            Site lobjSite = new Site { Name = SiteName, URL = URL, UserID = pstrUser, Password = pstrPassword };
            string lstrCookie;
            new Connector(lobjSite.URL.Trim()).Authenticate(lobjSite.URL.Trim() + "/api/login.json", lobjSite.UserID, lobjSite.Password, out lstrCookie);
            lobjSite.Cookies = lstrCookie;
            return lobjSite;
        }

        /// <summary>Runs a transfer inside a BackgroundWorker set up as OpenFileHelper's is.</summary>
        public static T InWorker<T>(Func<BackgroundWorker, T> pobjWork)
        {
            BackgroundWorker lobjWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            TaskCompletionSource<T> lobjResult = new TaskCompletionSource<T>();
            lobjWorker.DoWork += (s, e) => e.Result = pobjWork(lobjWorker);
            lobjWorker.RunWorkerCompleted += (s, e) => { if (e.Error != null) lobjResult.SetException(e.Error); else lobjResult.SetResult((T)e.Result); };
            lobjWorker.RunWorkerAsync();
            if (!lobjResult.Task.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("transfer did not finish");
            return lobjResult.Task.Result;
        }

        public void Dispose()
        {
            Connector.mSiteDictionary.Remove(SiteName);
            Server.Stop();
        }
    }
}
