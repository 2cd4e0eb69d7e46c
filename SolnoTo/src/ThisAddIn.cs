/*
 * The PowerPoint add-in's entry class, on the Word add-in's model: at startup it creates the PowerPoint office
 * application for this PowerPoint, gives every new or opened presentation a hidden side pane before the office
 * application registers it (the pane of the window present at startup serves the first presentation), reads
 * back the online/offline mode that btnOnLineOffLine_Click saved and the buffer size, and half a second
 * later opens the server presentation that another Office program handed over in PowerPoint_StartupProps.xml.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using Utility;
using WelleRen;

using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;
using DocumentProperties = OfficeConnectUI.DocumentProperties;

namespace SolnoTo
{
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn
    {
        public OfficeApplication mobjOfficeApplication;
        public Office.IRibbonUI mobjCurrentRibbon;
        Office.IRibbonExtensibility mobjRibbon;
        System.Windows.Forms.Timer mobjTimer;

        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            mobjRibbon = new PPTRibbon(this);
            return mobjRibbon;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("PPTThisAddin- ThisAddIn_Startup : Start", LoggingLevel.Debug);
                // Subscribed before the office application subscribes its own handlers, so the pane
                // exists when it registers the presentation.
                ((PowerPoint.EApplication_Event)this.Application).AfterNewPresentation += new PowerPoint.EApplication_AfterNewPresentationEventHandler(AddTaskPane);
                ((PowerPoint.EApplication_Event)this.Application).PresentationOpen += new PowerPoint.EApplication_PresentationOpenEventHandler(AddTaskPane);
                mobjOfficeApplication = new PowerPointApplication(this.Application);
                mobjOfficeApplication.CurrentRibbon = mobjCurrentRibbon;
                AddTaskPane(null);
                mobjTimer = new System.Windows.Forms.Timer();
                mobjTimer.Interval = 500;
                mobjTimer.Tick += new EventHandler(mobjTimer_Tick);
                mobjTimer.Start();
                SettingsConfig lobjSettingsConfig = new Serializer().ReadSettingsConfig(Helper.GetSettingsConfigFile());
                // The packet sizes start at 0; as in the Word add-in, a buffer size of 0 means 10240.
                int lintBufferSize = Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize);
                Constants.DOWNLOAD_PACKET_SIZE = lintBufferSize != 0 ? lintBufferSize : 10240;
                Constants.UPLOAD_PACKET_SIZE = Constants.DOWNLOAD_PACKET_SIZE;
                OfficeApplication.mblnIsOnlineMode = lobjSettingsConfig.MOCSettings.PowerPointOnlineOffLine;
                MangoRequestWrapper.mblnIsOnlineMode = OfficeApplication.mblnIsOnlineMode;
            }
            catch (Exception loEx)
            {
                Helper.WriteToLogFile("PPTThisAddin- ThisAddIn_Startup " + loEx.Message + ": :" + loEx.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// A hidden pane for the active window, which the office application hands to the next
        /// presentation it registers.
        /// </summary>
        private void AddTaskPane(PowerPoint.Presentation pobjPresentation)
        {
            try
            {
                OfficeTaskPane loOfficeCT = new OfficeTaskPane();
                Microsoft.Office.Tools.CustomTaskPane loCustomTaskPane = this.CustomTaskPanes.Add(loOfficeCT, " ");
                loCustomTaskPane.Visible = false;
                mobjOfficeApplication.mobjOfficeTaskPane = loOfficeCT;
                mobjOfficeApplication.mobjCustomTaskPane = loCustomTaskPane;
            }
            catch (Exception loEx)
            {
                Helper.WriteToLogFile("PPTThisAddin- AddTaskPane " + loEx.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens, once, the presentation whose properties UC_OtherFilesInFolder wrote for PowerPoint; the file
        /// is deleted once read.
        /// </summary>
        void mobjTimer_Tick(object sender, EventArgs e)
        {
            mobjTimer.Stop();
            string lstrFileName = Helper.GetBelveTecApplicationDataPath() + "\\" + mobjOfficeApplication.mobjApplicationType + "_StartupProps.xml";
            try
            {
                if (File.Exists(lstrFileName))
                {
                    DocumentProperties loDocumentProperties;
                    using (FileStream fs = new FileStream(lstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                    {
                        loDocumentProperties = (DocumentProperties)new XmlSerializer(typeof(DocumentProperties)).Deserialize(reader);
                    }
                    File.Delete(lstrFileName);
                    mobjOfficeApplication.Open(loDocumentProperties.LocalFileURL, loDocumentProperties);
                    if (mobjOfficeApplication.CurrentDocument != null)
                    {
                        mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
                    }
                }
            }
            catch (Exception loEx)
            {
                Helper.WriteToLogFile("PPTThisAddin- mobjTimer_Tick " + loEx.Message + ": :" + loEx.StackTrace, LoggingLevel.Error);
            }
        }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
        }
    }
}
