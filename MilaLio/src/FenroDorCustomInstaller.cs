/*
 * Installer that adds nothing of its own at install time. On uninstall or rollback it deletes the
 * whole application data folder after the base step has run. Deletion errors, such as a missing
 * folder, are ignored so they cannot fail the operation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MilaLio
{
    [RunInstaller(true)]
    public class FenroDorCustomInstaller : Installer
    {
        private Container components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Constructor </summary>
        public FenroDorCustomInstaller()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Installer class method  </summary>
        /// <param name="stateSaver"> </param>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }
        /// <summary>
        /// Installer class method  </summary>
        /// <param name="savedState"> </param>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            // Runs after base.Uninstall, so the folder is removed only if that step returned
            // without throwing.
            DeleteApplicationData();
        }
        /// <summary>
        /// Installer class method  </summary>
        /// <param name="savedState"> </param>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            // Rollback clears the folder in the same way as uninstall.
            DeleteApplicationData();
        }
        private void DeleteApplicationData()
        {
            try
            {
                string lstrFolderPath = Utility.Helper.GetBelveTecApplicationDataPath();
                // A recursive delete removes every file and subfolder, including any startup
                // properties files left behind.
                Directory.Delete(lstrFolderPath, true);
            }
            catch (Exception)
            {

            }
        }
    }
}
