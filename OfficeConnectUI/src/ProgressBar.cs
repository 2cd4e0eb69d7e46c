namespace OfficeConnectUI
{
    /// <summary>
    /// wrapper for over cross threading problems
    /// </summary>
    public class ProgressBar
    {
        #region ==========Private Variables==========
        WelleRen.ProgressBarWindow mobjProgressBarWindow = null;
        #endregion

        #region ==========Public Methods==========
        /// <summary>
        /// To show the progress bar
        /// </summary>
        /// <param name="pstrText">Text that needs to be shown</param>
        public void ShowProgressBar(string pstrText)
        {
        }
        #endregion
    }

}
