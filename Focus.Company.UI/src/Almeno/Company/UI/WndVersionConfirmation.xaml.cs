/*
 * Shows a confirmation popup that, when accepted, downloads a file from the company service in
 * chunks and writes it to disk while a progress control shows percentages. The Yes button picks
 * the path: with a destination folder and file name from the second constructor it fetches that
 * named file, otherwise it fetches a patch into a Patch folder under the current directory. Each
 * path builds a progress control, attaches work, update and completion handlers, then starts it.
 * The work handler loops on service requests, each keyed by the offset the previous response
 * returned, and leaves its outcome in bFlag and m_strErrorMsg for the completion handler to read.
 */
namespace Focus.Company.UI
{
    #region Namespaces.
    using Focus.Company.DataStructs;
    using Focus.Common.DataStructs;
    using Focus.Common;
    using Focus.Conn;
    using GlobalPref = Focus.Conn.GlobalPref;
    using FControls;
    using System;
    using System.IO;
    #endregion

    public partial class wndVersionConfirmation : FPopupWindow
    {
        #region Variables
        /// <summary>
        /// Target folder and file name; both must be non-empty for the Yes button to take the
        /// named-file path instead of the patch path.
        /// </summary>
        private string n_strFileDestination = string.Empty;
        private string n_FileName = string.Empty;
        /// <summary>
        /// Last error text, set by the start methods' catch blocks and by the work loops from the
        /// service's Message, and read by the completion handlers to decide on an error box.
        /// </summary>
        private string m_strErrorMsg = string.Empty;
        private ucProgressControl objucPatchDownload;
        private ucProgressControl objucFilehDownload;
        /// <summary>
        /// Set true only when a work loop sees the returned offset reach a positive file size; it
        /// becomes the dialog result.
        /// </summary>
        private bool bFlag;
        /// <summary>
        /// File size in whole millions of bytes, the denominator of the progress percentage.
        /// </summary>
        private int tol = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves destination and file name empty, so Yes takes the patch path.
        /// </summary>
        public wndVersionConfirmation(string sErrorMessage)
        {
            InitializeComponent();
            this.ErrorMessage.Text = sErrorMessage;
        }
        public wndVersionConfirmation(string strMessage, string strFileDestination, string FileName)
        {
            InitializeComponent();
            this.ErrorMessage.Text = strMessage;
            n_strFileDestination = strFileDestination;
            n_FileName = FileName;
            this.Title = "File Downloading.....";
        }
        #endregion
        #region Methods

        #region PatchFileDownLoad
        /// <summary>
        /// Builds a determinate progress control over this window's grid; the handlers are attached
        /// before StartProgress so the control can raise them. A setup exception is kept in
        /// m_strErrorMsg rather than shown here.
        /// </summary>
        private void PatchFileDownLoad()
        {
            try
            {
                objucPatchDownload = new ucProgressControl();
                objucPatchDownload.Type = ProgressType.Determinate;
                objucPatchDownload.DialogType = false;
                objucPatchDownload.Title = "Downloading";
                objucPatchDownload.PlacementTarget = this.Content as System.Windows.Controls.Grid;
                objucPatchDownload.OnProgressWork += new FProgress(objucPatchDownload_OnProgressWork);
                objucPatchDownload.OnProgressComplated += new FProgress(objucPatchDownload_OnProgressComplated);
                objucPatchDownload.OnUpdateProgress += new FUpdateProgress(objucPatchDownload_OnUpdateProgress);
                objucPatchDownload.StartProgress();
                this.lblDownloadprogress.Text = GlobalPref.GetResourceValueResx("AGK_Patchdownloadstarted");
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
            }
        }
        void objucPatchDownload_OnUpdateProgress(int ProgressPercent)
        {
            this.lblDownloadprogress.Text = GlobalPref.GetResourceValueResx("AGK_Downloaded") + ProgressPercent + " %";
        }
        void objucPatchDownload_OnProgressComplated(object sender, EventArgs e)
        {
            this.lblDownloadprogress.Text = GlobalPref.GetResourceValueResx("AGK_Patchdownloadcompleted");
            if (m_strErrorMsg.Length > 0)
            {
                FMessageBox.Show(m_strErrorMsg, this.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            else
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_patchdownloadcompletedCli"), this.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            // Closes the dialog with bFlag; an error stop leaves it false unless an earlier run
            // set it.
            this.DialogResult = bFlag;
        }
        void objucPatchDownload_OnProgressWork(object sender, EventArgs e)
        {
            CompanyTemplateExport objResult = new CompanyTemplateExport();
            CompanyTemplateExport objInput = new CompanyTemplateExport();
            // The patch is always written to a fixed file name in a Patch folder beneath the
            // process's current directory.
            string strLoc = Environment.CurrentDirectory + "\\" + "Patch";
            string fName = strLoc + "\\" + "Almeno9 Update.exe";
            while (true)
            {
                // The fileSize > 0 check keeps the fresh instance, where size and offset are both
                // 0, from ending the loop before the first request.
                if ((objResult.fileSize == objResult.OffSet) && (objResult.fileSize > 0))
                {
                    bFlag = true;
                    break;
                }
                else
                {
                    // Asks for the chunk starting at objInput.OffSet, with "Patch" telling the
                    // service what to send.
                    Output objOutput = Connection.CallServeRequest(ServiceType.Company,
                        new object[] {
                            CompanyMethods.GetFileDownload,
                            objInput,
                            "Patch"});
                    m_strErrorMsg = objOutput.Message;
                    // Any non-empty service message counts as failure: it is logged and the loop
                    // stops without touching bFlag.
                    if (m_strErrorMsg.Length > 0)
                    {
                        FConvert.LogFile("Almeno8VersionUpdate.txt", m_strErrorMsg);
                        break;
                    }
                    // Computed before objResult is replaced, so it uses the size from the previous
                    // response; on the first pass it comes from the empty instance and is 0.
                    tol = Convert.ToInt32(objResult.fileSize / 1000000);
                    if (objOutput.ReturnData != null)
                    {
                        objResult = objOutput.ReturnData as CompanyTemplateExport;
                    }
                    // A response without a buffer stops the loop and marks the download as not
                    // finished.
                    if (objResult.Buffer == null)
                    {
                        bFlag = false;
                        break;
                    }
                    // On the first chunk the folder is made if needed and the file is created
                    // empty, replacing any earlier copy, because the FileStream below opens with
                    // FileMode.Open and needs the file to exist.
                    if (objInput.OffSet == 0)
                    {
                        if (!Directory.Exists(strLoc))
                        {
                            Directory.CreateDirectory(strLoc);
                        }
                        File.Create(fName).Close();
                    }
                    FileStream fs = null;
                    try
                    {
                        using (fs = new FileStream(fName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                        {
                            // Writes the chunk at the offset that was requested, so each chunk
                            // lands at its own place in the file.
                            fs.Seek(objInput.OffSet, System.IO.SeekOrigin.Begin);
                            fs.Write(objResult.Buffer, 0, objResult.Buffer.Length);
                        }
                    }
                    catch (IOException)
                    {
                        // An IO error skips the offset update; the next pass re-checks the end
                        // test and otherwise asks for the same offset again.
                        continue;
                    }
                    finally
                    {
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                    // The returned offset becomes the start of the next request.
                    objInput.OffSet = objResult.OffSet;
                    // Progress is reported only when the offset, in whole millions, is a positive
                    // multiple of 5. Example: offset 10,000,000 and tol 40 give Current 10, 10 % 5
                    // == 0, and 10 / 40 * 100 = 25 %; at offset 12,000,000 nothing is reported.
                    int Current = Convert.ToInt32(objInput.OffSet / 1000000);
                    if (Current > 0)
                    {
                        if (Current % 5 == 0)
                        {
                            // tol is 0 for files under 1,000,000 bytes and on the first pass, and
                            // this check keeps it out of the division.
                            if (tol > 0)
                            {
                                decimal Percet = (Convert.ToDecimal(Current) / Convert.ToDecimal(tol)) * 100;
                                objucPatchDownload.UpdateProgress(Convert.ToInt32(Percet));
                            }
                        }
                    }
                }
            }
        }
        private void btnYes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both fields are set only by the second constructor, so that constructor decides
            // which download runs.
            if (n_strFileDestination.Length > 0 && n_FileName.Length > 0)
            {
                PatchFileDownLoad(n_strFileDestination, n_FileName);
            }
            else
            {
                PatchFileDownLoad();
            }
        }
        private void btnNo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Declines without downloading.
            this.DialogResult = false;
        }
        private void FPopupWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        #endregion
        #region PatchFileDownLoad - Company
        /// <summary>
        /// Same setup as the patch path but for the named file; the arguments are stored in the
        /// fields because the work handler reads them from there.
        /// </summary>
        private void PatchFileDownLoad(string strFileDestination, string FileName)
        {
            try
            {
                n_strFileDestination = strFileDestination;
                n_FileName = FileName;
                objucFilehDownload = new ucProgressControl();
                objucFilehDownload.Type = ProgressType.Determinate;
                objucFilehDownload.DialogType = false;
                objucFilehDownload.Title = "Downloading";
                objucFilehDownload.PlacementTarget = this.Content as System.Windows.Controls.Grid;
                objucFilehDownload.OnProgressWork += new FProgress(objucFilehDownload_OnProgressWork);
                objucFilehDownload.OnProgressComplated += new FProgress(objucFilehDownload_OnProgressComplated);
                objucFilehDownload.OnUpdateProgress += new FUpdateProgress(objucFilehDownload_OnUpdateProgress);
                objucFilehDownload.StartProgress();
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
            }
        }
        void objucFilehDownload_OnUpdateProgress(int ProgressPercent)
        {
            this.lblDownloadprogress.Text = GlobalPref.GetResourceValueResx("AGK_Downloaded") + ProgressPercent + " %";
        }
        void objucFilehDownload_OnProgressComplated(object sender, EventArgs e)
        {
            // The completion box is shown before any error box, whatever the outcome.
            this.lblDownloadprogress.Text = "Download completed";
            FMessageBox.Show("Download completed", this.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            if (m_strErrorMsg.Length > 0)
            {
                FMessageBox.Show(m_strErrorMsg, this.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            this.DialogResult = bFlag;
        }

        void objucFilehDownload_OnProgressWork(object sender, EventArgs e)
        {
            CompanyTemplateExport objResult = new CompanyTemplateExport();
            CompanyTemplateExport objInput = new CompanyTemplateExport();
            // Joins folder and name with a backslash; this path creates only the file, so the
            // folder must already exist.
            string fName = n_strFileDestination + "\\" + n_FileName;
            while (true)
            {
                if ((objResult.fileSize == objResult.OffSet) && (objResult.fileSize > 0))
                {
                    bFlag = true;
                    break;
                }
                else
                {
                    // Same chunk loop as the patch path, but with a different service method and
                    // the file name telling the service which file to send.
                    Output objOutput = Connection.CallServeRequest(ServiceType.Company,
                        new object[] {
                            CompanyMethods.GetFileDownloadCompany,
                            objInput,
                            n_FileName});
                    // A non-empty message is logged to its own file and ends the loop with bFlag
                    // unchanged.
                    m_strErrorMsg = objOutput.Message;
                    if (m_strErrorMsg.Length > 0)
                    {
                        FConvert.LogFile("FileDownloading.txt", m_strErrorMsg);
                        break;
                    }
                    tol = Convert.ToInt32(objResult.fileSize / 1000000);
                    if (objOutput.ReturnData != null)
                    {
                        objResult = objOutput.ReturnData as CompanyTemplateExport;
                    }
                    if (objResult.Buffer == null)
                    {
                        bFlag = false;
                        break;
                    }
                    // Creates or empties the target on the first chunk so that the FileMode.Open
                    // below finds it.
                    if (objInput.OffSet == 0)
                        File.Create(fName).Close();
                    FileStream fs = null;
                    try
                    {
                        using (fs = new FileStream(fName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                        {

                            fs.Seek(objInput.OffSet, System.IO.SeekOrigin.Begin);
                            fs.Write(objResult.Buffer, 0, objResult.Buffer.Length);
                        }
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    finally
                    {
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                    // The returned offset becomes the next request's start, and progress follows
                    // the same every-five-million rule as the patch loop.
                    objInput.OffSet = objResult.OffSet;
                    int Current = Convert.ToInt32(objInput.OffSet / 1000000);
                    if (Current > 0)
                    {
                        if (Current % 5 == 0)
                        {
                            if (tol > 0)
                            {
                                decimal Percet = (Convert.ToDecimal(Current) / Convert.ToDecimal(tol)) * 100;
                                objucFilehDownload.UpdateProgress(Convert.ToInt32(Percet));
                            }
                        }
                    }
                }
            }
        }
        #endregion PatchFileDownLoad - Company
        #endregion
    }
}
