/*
 * A WPF user control that lets a user attach one file or picture, keeps its bytes in memory, and
 * lets the user view, save or clear them. IsDocument chooses between a document grid, which shows
 * a file-type icon and the name, and an image grid, which shows a decoded preview; IsBody moves
 * that grid out of the popup into the main layout. Bytes come in through the browse dialogs, the
 * Notepad-based new-note button or the BytDocSource and ByteSource properties. They go out through
 * save dialogs, through a temp file opened with Process.Start, or through the onDoubleClick event.
 * The name in txtDocName drives the icon through the private FileName setter, and each change to
 * it raises onDocumentChanged.
 */
using System;
using System.IO;
using System.Windows;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.ServiceModel;
using System.Drawing.Imaging;
using Focus.Common.DataStructs;
using FocusWpfControls;
using WelneTor;

namespace FControls
{    
    public partial class FDocumentControl : UserControl
    {
        /// <summary>
        /// Limit in kilobytes, checked when a file is browsed or a new note is saved. Zero or less
        /// skips the check in both browse handlers, and btnNewDoc_Click replaces zero with 40.
        /// </summary>
        public int MaxFileSize
        {
            get { return m_MaxFileSize; }
            set { m_MaxFileSize = value; }
        }
        #region Events

        /// <summary>
        /// Raised from txtDocName_TextChanged with the new text, which covers changes made through
        /// DocName, clearing and browsing as well as typing.
        /// </summary>
        public event DocumentChanged onDocumentChanged;
        /// <summary>
        /// Raised with the current bytes, which may be null or empty, when the left mouse button
        /// goes down on imgPreviewMain.
        /// </summary>
        public event onMaximize onDoubleClick;

        #endregion

        #region Constructor

        /// <summary>
        /// Long-date strings in the current culture's format, taken from the last file picked in
        /// btnBrowse_PreviewMouseDoubleClick; they stay empty until then.
        /// </summary>
        string m_FileCreationTime = string.Empty;
        string m_FileWriteTime = string.Empty;
        /// <summary>
        /// Full path of the last picture picked in Image_PreviewMouseLeftButtonDown.
        /// </summary>
        string strFie = "";

        /// <summary>
        /// Shows the current DocName and wires the preview click. Localized tooltips load only when
        /// a WPF Application object exists; otherwise they stay unset. btnDocBrowse is assigned
        /// twice, and the later lblViewFile text is the one that remains.
        /// </summary>
        public FDocumentControl()
        {
           
            InitializeComponent();
            txtDocName.Text = DocName;

            imgPreviewMain.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ImgCtrlDoc_PreviewMouseLeftButtonUp);
            if (System.Windows.Application.Current != null)
            {
                this.btnNewDoc.ToolTip = GlobalPref.GetResourceValueResx("lblCreateNewFile");
                this.btnOpenPopUp.ToolTip = GlobalPref.GetResourceValueResx("lblAttach");
                this.btnImageimg.ToolTip = GlobalPref.GetResourceValueResx("lblViewImage");
                this.btnBrowseImg.ToolTip = this.btnDocBrowse.ToolTip = GlobalPref.GetResourceValueResx("lblBrowsethefile");
                this.btnSaveImg.ToolTip = this.btnDocSave.ToolTip = GlobalPref.GetResourceValueResx("lblSaveImage");
                this.btnDelete.ToolTip = this.btnDeleteImage.ToolTip = GlobalPref.GetResourceValueResx("lblDeleteFile");
                this.btnDocImage.ToolTip = this.btnDocBrowse.ToolTip = GlobalPref.GetResourceValueResx("lblViewFile");
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Handler for imgPreviewMain's PreviewMouseLeftButtonDown. It passes bytByteSource as it
        /// is, so subscribers get null or an empty array when nothing is attached.
        /// </summary>
        private void ImgCtrlDoc_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (onDoubleClick != null)
            {
                onDoubleClick(this.bytByteSource);
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// DocumentName defaults to an empty string, and its callback updates strDocName and
        /// FileName but not txtDocName, unlike the DocName property. IsDocument defaults to true,
        /// so a new control starts in document mode.
        /// </summary>
        public static readonly DependencyProperty DocNameProperty = DependencyProperty.Register("DocumentName", typeof(string), typeof(FDocumentControl), new PropertyMetadata(string.Empty, FDocumentNameChanged));
        public static readonly DependencyProperty IsDocumentProperty = DependencyProperty.Register("IsDocument", typeof(bool), typeof(FDocumentControl), new PropertyMetadata(true, FDocumentIsDocumentPropertyChanged));

        /// <summary>
        /// Source Property
        /// </summary>
        public static readonly DependencyProperty BytDocSourceProperty = DependencyProperty.Register("BytDocSource", typeof(object), typeof(FDocumentControl),
    new PropertyMetadata(null, BytDocSourcePropertyChanged));

        public bool IsDocument
        {
            get { return (bool)GetValue(IsDocumentProperty); }
            set { SetValue(IsDocumentProperty, value); }
        }

        /// <summary>
        /// Bindable byte input. Its callback refreshes only the two image controls and never writes
        /// bytByteSource, so ByteSource and the save and open handlers keep the earlier bytes.
        /// </summary>
        public object BytDocSource
        {
            get
            {
                return GetValue(BytDocSourceProperty);
            }
            set
            {
                SetValue(BytDocSourceProperty, value);
            }
        }

        public string DocumentName
        {
            get { return (string)GetValue(DocNameProperty); }
            set { SetValue(DocNameProperty, value); }
        }

        /// <summary>
        /// Only a non-empty array is decoded; null or an empty array leaves the previous images in
        /// place. The array is cast to byte[] and decoded twice, so each image control gets its own
        /// BitmapImage.
        /// </summary>
        private static void BytDocSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imgCtrl = d as FDocumentControl;
            if (e.NewValue != null && e.NewValue is Array && (e.NewValue as Array).Length > 0)
            {
                imgCtrl.imgCtrlImg.Source = imgCtrl.byteArrayToImage((byte[])e.NewValue);
                imgCtrl.imgPreviewMain.Source = imgCtrl.byteArrayToImage((byte[])e.NewValue);
            }
        }

        private static void FDocumentNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cmbo = d as FDocumentControl;
            if (e.NewValue != null)
            {
                // The bound value feeds both the stored name and the icon key; a null new value
                // leaves both unchanged.
                cmbo.FileName = cmbo.strDocName = e.NewValue.ToString();
            }
        }

        /// <summary>
        /// True shows grdDocCtrl and hides grdImageCtrl and the preview border; false does the
        /// reverse.
        /// </summary>
        private static void FDocumentIsDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imgCtrl = d as FDocumentControl;
            imgCtrl.grdImageCtrl.Visibility = Convert.ToBoolean(e.NewValue) ? Visibility.Collapsed : Visibility.Visible;
            imgCtrl.grdDocCtrl.Visibility = Convert.ToBoolean(e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            if (Convert.ToBoolean(e.NewValue))
                imgCtrl.brdimgPreviewMain.Visibility = Visibility.Collapsed;
            else
                imgCtrl.brdimgPreviewMain.Visibility = Visibility.Visible;
        }

        private static void FDocumentIsBodyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imgCtrl = d as FDocumentControl;
            if (Convert.ToBoolean(e.NewValue))
            {
                imgCtrl.txtDocName.Visibility = Visibility.Collapsed;
                imgCtrl.btnOpenPopUp.Visibility = Visibility.Collapsed;
                if (imgCtrl.IsDocument)
                {
                    imgCtrl.grdPopUp.Children.Remove(imgCtrl.grdDocCtrl);
                    imgCtrl.grdMain.Children.Add(imgCtrl.grdDocCtrl);
                    Grid.SetRow(imgCtrl.grdDocCtrl, 1);
                }
                else
                {
                    imgCtrl.grdPopUp.Children.Remove(imgCtrl.grdImageCtrl);
                    imgCtrl.grdMain.Children.Add(imgCtrl.grdImageCtrl);
                    Grid.SetRow(imgCtrl.grdImageCtrl, 1);
                }
            }
        }

        #endregion

        #region Attributes And Properties

        private bool m_bMandatory = false;
        /// <summary>
        /// Copies the flag onto txtDocName.IsMandatory; the getter reads only the local field.
        /// </summary>
        public bool IsMandatory
        {
            get { return m_bMandatory; }
            set { m_bMandatory = value; txtDocName.IsMandatory = value; }
        }

        /// <summary>
        /// Setting the name stores it, rebuilds the icon through FileName and writes txtDocName,
        /// which in turn raises onDocumentChanged. An empty string clears the icon.
        /// </summary>
        public string DocName
        {
            get { return strDocName; }
            set { strDocName = value; FileName = strDocName; txtDocName.Text = strDocName; }
        }

        private bool m_IsBody = false;
        /// <summary>
        /// Moves either the document grid or the image grid from grdPopUp into grdMain at row 1,
        /// column 1, and hides the popup button. Which grid moves depends on IsDocument at the
        /// moment of setting, so IsDocument has to be set first. Setting IsBody back to false moves
        /// nothing back, and btnDelete_Click reads the flag to skip its confirmation.
        /// </summary>
        public bool IsBody
        {
            get { return m_IsBody; }
            set
            {
                m_IsBody = value;
                if (m_IsBody == true)
                {
                    this.btnOpenPopUp.Visibility = Visibility.Collapsed;
                    if (IsDocument == true)
                    {
                        grdPopUp.Children.Remove(grdDocCtrl);
                        grdMain.Children.Add(grdDocCtrl);
                        grdDocCtrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        Grid.SetRow(grdDocCtrl, 1);
                        Grid.SetColumn(grdDocCtrl, 1);
                    }
                    else
                    {
                        grdPopUp.Children.Remove(grdImageCtrl);
                        grdMain.Children.Add(grdImageCtrl);
                        Grid.SetRow(grdImageCtrl, 1);
                        Grid.SetColumn(grdImageCtrl, 1);
                    }

                }
            }
        }

        string strFileName = string.Empty;
        string strDocName = string.Empty;
        /// <summary>
        /// Keeps only the text from the first dot onward and uses it to look up a jumbo icon for
        /// imgCtrlDoc. For example, "report.v2.pdf" has its first dot at index 6, so strFileName
        /// becomes ".v2.pdf". A name without a dot is used whole. The GDI bitmap is disposed after
        /// loadBitmap has produced the BitmapSource.
        /// </summary>
        private string FileName
        {
            get { return strFileName; }
            set
            {
                strFileName = value;
                if (strFileName != string.Empty)
                {
                    int iDot = strFileName.IndexOf('.', 0);
                    if (iDot >= 0)
                        strFileName = strFileName.Substring(iDot);
                    FileToIconConverter.IconSize iconSize = FileToIconConverter.IconSize.jumbo;
                    System.Drawing.Bitmap bitmap = FileToIconConverter.GetFileIcon(FileName, iconSize).ToBitmap();
                    System.Windows.Media.Imaging.BitmapSource bitmapSource = FileToIconConverter.loadBitmap(bitmap);
                    bitmap.Dispose();
                    imgCtrlDoc.Source = bitmapSource;
                }
                else
                {
                    // An empty name removes the icon; a redraw is requested in both cases.
                    imgCtrlDoc.Source = null;
                }
                this.InvalidateVisual();
            }
        }

        bool bDocTYpe;
        /// <summary>
        /// Stored only; nothing in this control reads it.
        /// </summary>
        public bool DocTYpe
        {
            get { return bDocTYpe; }
            set
            {
                bDocTYpe = value;
            }
        }

        /// <summary>
        /// bytByteSource holds the attached bytes in both modes. textTemp is assigned the same
        /// array read by the document browse. m_FileSize is the last measured size in kilobytes.
        /// </summary>
        private int m_MaxFileSize;
        ImageSource imgSource;
        byte[] bytByteSource;
        byte[] textTemp;
        private decimal m_FileSize;
        #endregion
        
        #region Events
        /// <summary>
        /// Document browse: the user picks any file, its path is stored in the user favorites, and
        /// it is rejected when over MaxFileSize; otherwise its dates, name, bytes and icon are
        /// recorded. Read errors are logged to FControlError.txt; errors around the dialog are also
        /// traced.
        /// </summary>
        private void btnBrowse_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            string file = "";
            try
            {
                Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
                popMessege.IsOpen = false;
                popTemp.IsOpen = false;
                op.Title = "Select File";
                UserFavorites favorites = FConvert.ReadFavorites();
                if (favorites != null)
                {
                    // DocViewerPath holds the last picked file's full path and becomes the next
                    // dialog's starting point; without it the dialog opens at C:\.
                    op.InitialDirectory = (favorites.DocViewerPath == null) ? "C:\\" : favorites.DocViewerPath;
                }
                else
                {
                    op.InitialDirectory = "C:\\";
                }
                op.Filter = "All Files (*.*)|*.*|text Files (*.txt)|*.txt";
                op.FilterIndex = 1;
                if (op.ShowDialog() == true)
                {
                    string FilePath = op.FileName;
                    // A new favorites object gets an empty DefaultView array before it is written
                    // back.
                    if (favorites == null)
                    {
                        favorites = new UserFavorites();
                        favorites.DefaultView = new DefualtVoucherView[0];
                    }
                    favorites.DocViewerPath = FilePath;
                    FConvert.WriteFavorites(favorites);
                    Uri fileUri = new System.Uri(FilePath, UriKind.RelativeOrAbsolute);
                    try
                    {
                        file = FilePath;
                        System.IO.FileInfo fi = new System.IO.FileInfo(file);
                        // Size in kilobytes, rounded to two places. 2560 bytes gives 2.50, so with
                        // MaxFileSize 2 the file is rejected, the name box is cleared and nothing
                        // else changes.
                        decimal DSize = (Convert.ToDecimal(fi.Length) / 1024);

                        m_FileSize = Decimal.Round(DSize, 2, MidpointRounding.AwayFromZero);

                        if (m_MaxFileSize > 0 && m_FileSize > m_MaxFileSize)
                        {
                            FMessageBox.Show("File Size is [" + Convert.ToInt32(m_FileSize) + " kb] ,It Should not Exceed Max size " + m_MaxFileSize + "", "Picture", MessageBoxButton.OK, MessageBoxImage.Error);
                            this.txtDocName.Text = "";
                            return;
                        }

                        m_FileCreationTime = fi.CreationTime.ToLongDateString();
                        m_FileWriteTime = fi.LastWriteTime.ToLongDateString();

                        // The name is the text after the last backslash, so C:\Docs\a.txt gives
                        // a.txt; with no backslash the index is 0 and the whole string is kept.
                        int i = file.LastIndexOf('\\') + 1;
                        DocName = file.Substring(i, file.Length - i);
                        // DocName is set before the bytes, and FileName is then set again from the
                        // full path, so the icon is rebuilt from the path's first dot onward.
                        ByteSource = StreamReadFile(FilePath);
                        textTemp = ByteSource;
                        FileName = FilePath;
                        txtDocName.Text = DocName;
                    }
                    catch (System.Exception ex)
                    {
                        FConvert.LogFile("FControlError.txt", ex.Message);
                        if (ex.InnerException != null)
                            FConvert.LogFile("FControlError.txt", ex.InnerException.ToString());
                      }
                }
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile("FControlError.txt", ex.Message);
                if (ex.InnerException != null)
                    FConvert.LogFile("FControlError.txt", ex.InnerException.ToString());
                General.TraceError(ex.Message);
            }

        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the attached bytes to a path the user picks, defaulting to DocName, and does
        /// nothing when no bytes are attached. An existing file is deleted first because
        /// StreamWriteFile opens with CreateNew. bOpen false keeps the saved file from being
        /// opened, and errors appear in a message box.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ByteSource == null || ByteSource.Length == 0)
                    return;
                popMessege.IsOpen = false;
                popTemp.IsOpen = false;
                Microsoft.Win32.SaveFileDialog diag = new Microsoft.Win32.SaveFileDialog();
                diag.FileName = DocName;
                diag.Filter = "All Files (*.*)|*.*";
                Nullable<bool> result = diag.ShowDialog();
                string filter = diag.FileName;
                if (result == true)
                {
                    string path = filter;
                    if (System.IO.File.Exists(path))
                        System.IO.File.Delete(path);
                    StreamWriteFile(ByteSource, path, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// In body mode the attachment is cleared at once, with an empty array as the new bytes.
        /// Otherwise the click only toggles the popMessege confirmation, and btnOk_Click does the
        /// clearing.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (m_IsBody)
            {
                this.imgCtrlDoc.Source = null;
                this.ByteSource = new byte[] { };
                this.DocName = "";
            }
            else
            {
                if (popMessege.IsOpen == true)
                    popMessege.IsOpen = false;
                else
                    popMessege.IsOpen = true;
            }
        }

        /// <summary>
        /// Writes the bytes to the temp folder under DocName and opens that file with
        /// Process.Start. An older temp copy is deleted first because StreamWriteFile creates the
        /// file with CreateNew.
        /// </summary>
        private void btnImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popMessege.IsOpen = false;
                popTemp.IsOpen = false;

                // This joins the temp folder path and DocName.
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DocName.ToString());

                if (!System.IO.File.Exists(path))
                    StreamWriteFile(ByteSource, path, true);
                else
                {
                    System.IO.File.Delete(path);
                    StreamWriteFile(ByteSource, path, true);
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole file in a single Read call sized from the stream length. Open and read
        /// errors reach the caller's catch block.
        /// </summary>
        private byte[] StreamReadFile(string filename)
        {
            System.IO.FileStream fStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] bytes = new byte[fStream.Length];
            fStream.Read(bytes, 0, Convert.ToInt32(fStream.Length));
            fStream.Close();
            return bytes;
        }

        /// <summary>
        /// CreateNew makes the write fail if strPath already exists, so callers delete any existing
        /// file first. Failures, including from opening the file, are traced and not rethrown, so
        /// callers cannot tell whether the file was written.
        /// </summary>
        private void StreamWriteFile(byte[] byt, string strPath, bool bOpen)
        {
            try
            {
                System.IO.FileStream fStream = new System.IO.FileStream(strPath, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
                fStream.Write(byt, 0, Convert.ToInt32(byt.Length));
                fStream.Close();
                if (bOpen == true)
                    System.Diagnostics.Process.Start(strPath);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Image browse: the user picks a picture and its size is checked. DocName is then set, the
        /// picture is loaded into both image controls and ImageSource, and its bytes are stored.
        /// Any failure while loading restores the previous DocName and shows the error.
        /// </summary>
        private void Image_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
                popMessege.IsOpen = false;
                popTemp.IsOpen = false;
                op.Filter = "Jpeg Files (*.jpg)|*.jpg|GIF Files (*.gif)|*.gif|BMP Files (*.bmp)|*.bmp|PNG Files (*.png)|*.png|Icon Files (*.ico)|*.*";
                op.Title = "Type File";

                UserFavorites favorites = FConvert.ReadFavorites();
                if (favorites != null)
                {
                    op.InitialDirectory = (favorites.DocViewerPath == null) ? "C:\\" : favorites.DocViewerPath;
                }
                else
                {
                    op.InitialDirectory = "C:\\";
                }


                if (op.ShowDialog() == true)
                {
                    string FilePath = op.FileName;
                    if (favorites == null)
                    {
                        favorites = new UserFavorites();
                        favorites.DefaultView = new DefualtVoucherView[0];
                    }
                    favorites.DocViewerPath = FilePath;
                    FConvert.WriteFavorites(favorites);
                    Uri fileUri = new System.Uri(FilePath, UriKind.RelativeOrAbsolute);

                    string prevDocName = DocName;
                    try
                    {
                        strFie = FilePath;
                        System.IO.FileInfo fi = new System.IO.FileInfo(strFie);
                        // Integer kilobytes truncate, so 2560 bytes gives 2, which passes a
                        // MaxFileSize of 2. The document browse rounds the same file to 2.50 and
                        // rejects it.
                        long FilesSize = fi.Length / 1024;

                        if (MaxFileSize > 0 && FilesSize > MaxFileSize)
                        {
                            FMessageBox.Show("File should not exceed " + MaxFileSize + " kb", "File Size Restriction", MessageBoxButton.OK, MessageBoxImage.Warning);
                            popMessege.IsOpen = false;
                            popTemp.IsOpen = false;
                            return;
                        }
                        int i = strFie.LastIndexOf('\\') + 1;
                        DocName = strFie.Substring(i, strFie.Length - i);

                        // Each control first gets its own BitmapImage from the file URI. When
                        // IsDocument is false, the ByteSource assignment below replaces them with
                        // images decoded from the bytes, and a null result from GetImage clears
                        // them.
                        imgPreviewMain.Source = new BitmapImage(fileUri);
                        imgCtrlImg.Source = new BitmapImage(fileUri);
                        ImageSource = imgSource = new BitmapImage(fileUri);

                        ByteSource = GetImage(strFie);
                    }
                    catch (Exception ex)
                    {
                        DocName = prevDocName;
                        General.TraceError(ex.Message);
                        FMessageBox.Show(ex.Message, "Picture", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    popMessege.IsOpen = false;
                    popTemp.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private void imgCtrl_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Sets both image controls to the same source. It does not touch ByteSource, so saving or
        /// opening still uses the previous bytes.
        /// </summary>
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return imgSource; }
            set
            {
                imgSource = value;
                imgCtrlImg.Source = imgSource;
                imgPreviewMain.Source = imgSource;
            }

        }

        /// <summary>
        /// In image mode the bytes are decoded into both image controls, and null or an empty array
        /// clears them. In document mode only the array is kept, and the icon is left to FileName.
        /// </summary>
        public byte[] ByteSource
        {
            get { return bytByteSource; }
            set
            {
                if (IsDocument == false)
                {
                    bytByteSource = value;
                    imgCtrlImg.Source = byteArrayToImage(bytByteSource);
                    imgPreviewMain.Source = imgCtrlImg.Source;
                }
                else
                {
                    bytByteSource = value;

                }
            }

        }

        /// <summary>
        /// Kilobytes rounded to two places, from the last document browse or new note; the image
        /// browse does not update it.
        /// </summary>
        public decimal FileSize
        {
            get
            {
                return m_FileSize;
            }
        }

        public string FileCreationTime
        {
            get { return m_FileCreationTime; }
        }

        public string FileWriteTime
        {
            get { return m_FileWriteTime; }
        }


        /// <summary>
        /// Returns null for null or empty input, so assigning the result clears an Image. The
        /// MemoryStream is set as the BitmapImage's StreamSource between BeginInit and EndInit.
        /// </summary>
        public ImageSource byteArrayToImage(byte[] byteArrayIn)
        {
            BitmapImage img = null;
            if (byteArrayIn != null && byteArrayIn.Length != 0)
            {
                var mStream = new System.IO.MemoryStream(byteArrayIn);
                img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = mStream;
                img.EndInit();
            }
            return img;
        }

        /// <summary>
        /// Reads exactly the file's length through a BinaryReader; any exception yields null
        /// instead of being thrown.
        /// </summary>
        private byte[] GetImage(string strFile)
        {
            try
            {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(strFile);
                long numBytes = fInfo.Length;
                using (System.IO.FileStream fStream = new System.IO.FileStream(strFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (System.IO.BinaryReader br = new System.IO.BinaryReader(fStream))
                {
                    byte[] imgBytes = br.ReadBytes((int)numBytes);
                    return imgBytes;
                }
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Save As jpg

        /// <summary>
        /// Saves what imgCtrlImg currently renders, not the stored bytes, and picks the encoder by
        /// the 1-based FilterIndex the user leaves selected. Nothing is saved when the control has
        /// no source.
        /// </summary>
        private void btnSaveImg_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (imgCtrlImg.Source == null)
                    return;
                Microsoft.Win32.SaveFileDialog SaveAs = new Microsoft.Win32.SaveFileDialog();
                popMessege.IsOpen = false;
                popTemp.IsOpen = false;
                SaveAs.DefaultExt = ".text";
                SaveAs.Filter = "Jpeg Files (*.jpg)|*.jpg|GIF Files (*.gif)|*.gif|BMP Files (*.bmp)|*.bmp|PNG Files (*.png)|*.*";
                SaveAs.FileName = DocName;
                Nullable<bool> result = SaveAs.ShowDialog();
                string file;
                if (result == true)
                {
                    file = SaveAs.FileName;
                    if (SaveAs.FilterIndex == 4)
                        SaveToPng(imgCtrlImg, file);
                    else if (SaveAs.FilterIndex == 3)
                        SaveToGif(imgCtrlImg, file);
                    else if (SaveAs.FilterIndex == 2)
                        SaveToBmp(imgCtrlImg, file);
                    else if (SaveAs.FilterIndex == 1)
                        SaveToJpeg(imgCtrlImg, file);
                }
            }
            catch (System.Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private void SaveToBmp(FrameworkElement visual, string fileName)
        {
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            SaveUsingEncoder(visual, fileName, encoder);
        }

        private void SaveToGif(FrameworkElement visual, string fileName)
        {
            GifBitmapEncoder encoder = new GifBitmapEncoder();
            SaveUsingEncoder(visual, fileName, encoder);
        }

        private void SaveToJpeg(FrameworkElement visual, string fileName)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            SaveUsingEncoder(visual, fileName, encoder);
        }

        private void SaveToPng(FrameworkElement visual, string fileName)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            SaveUsingEncoder(visual, fileName, encoder);
        }

        private void SaveToIco(FrameworkElement visual, string fileName)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            SaveUsingEncoder(visual, fileName, encoder);
        }

        /// <summary>
        /// Returns without writing only when both width and height truncate to zero. The control is
        /// rendered at 96 DPI in Pbgra32 at its actual size, so a 320 by 240 layout gives a 320 by
        /// 240 bitmap, which becomes the encoder's single frame. An existing file is deleted before
        /// File.Create.
        /// </summary>
        private void SaveUsingEncoder(FrameworkElement visual, string strFileName, BitmapEncoder encoder)
        {
            if ((int)visual.ActualWidth == 0 && (int)visual.ActualHeight == 0)
                return;

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)visual.ActualWidth, (int)visual.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            BitmapFrame frame = BitmapFrame.Create(bitmap);
            encoder.Frames.Add(frame);
            if (System.IO.File.Exists(strFileName))
                System.IO.File.Delete(strFileName);
            using (var stream = System.IO.File.Create(strFileName))
            {
                encoder.Save(stream);
            }
        }

        #endregion

        private void btnDeleteImg_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DeleteMessege();
        }

        /// <summary>
        /// Asks for confirmation only when imgCtrlImg has a source. Clearing runs when
        /// SelectedOption is 0, and the first option added is OK; it empties both images, the bytes
        /// and the name.
        /// </summary>
        private void DeleteMessege()
        {
            FDtlsMessgebox msgbox = new FDtlsMessgebox();
            msgbox.AddOption("OK", "It will delete  the image");
            msgbox.AddOption("Cancel", "It will retrun");
            if (imgCtrlImg.Source == null)
                return;
            msgbox.Show("Focus", "Are you sure to delete image", "it will delte the image", true, true);

            if (msgbox.SelectedOption == 0)
            {
                imgCtrlImg.Source = null;
                imgPreviewMain.Source = null;
                ByteSource = null;
                DocName = string.Empty;
                return;
            }
        }

        /// <summary>
        /// Renders imgCtrlImg into a file named after the control, in the parent of the current
        /// directory, and opens it. Errors appear in a message box.
        /// </summary>
        private void btnImage_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int iType = 1;
            try
            {
                popMessege.IsOpen = false;
                popTemp.IsOpen = false;
                // Keeps everything up to and including the last backslash, so C:\App\bin gives
                // C:\App\.
                string appPath = System.Environment.CurrentDirectory.Substring(0, System.Environment.CurrentDirectory.LastIndexOf('\\') + 1);
                string strFile = imgCtrlImg.Name;
                if ((int)imgCtrlImg.ActualWidth == 0 && (int)imgCtrlImg.ActualHeight == 0)
                    return;
                strFile = appPath + strFile;
                if (iType == 4)
                {
                    strFile += ".png";
                    SaveToPng(imgCtrlImg, strFile);
                }
                else if (iType == 3)
                {
                    strFile += ".gif";
                    SaveToGif(imgCtrlImg, strFile);
                }
                else if (iType == 2)
                {
                    strFile += ".bmp";
                    SaveToBmp(imgCtrlImg, strFile);
                }
                else if (iType == 1)
                {
                    strFile += ".jpg";
                    SaveToJpeg(imgCtrlImg, strFile);
                } 
                else if (iType == 5)
                {
                    strFile += ".ico";
                    SaveToGif(imgCtrlImg, strFile);
                }

                System.Diagnostics.Process.Start(strFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error! Oppening File", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private byte[] StreamFile(string filename)
        {
            System.IO.FileStream fStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] bytes = new byte[fStream.Length];
            fStream.Read(bytes, 0, Convert.ToInt32(fStream.Length));
            fStream.Close();
            return bytes;
        }

        /// <summary>
        /// Closes both popups.
        /// </summary>
        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            popTemp.IsOpen = false;
            popMessege.IsOpen = false;

        }

        /// <summary>
        /// Toggles the attach popup.
        /// </summary>
        private void btnOpenPopUp_Click(object sender, RoutedEventArgs e)
        {
            if (!popTemp.IsOpen)
                popTemp.IsOpen = true;
            else
                popTemp.IsOpen = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            popTemp.IsOpen = false;
            popMessege.IsOpen = false;
        }

        /// <summary>
        /// Confirmation accepted: clears the icon, bytes and name, then closes both popups. A null
        /// ByteSource also clears the images in image mode.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.imgCtrlDoc.Source = null;
            this.ByteSource = null;
            this.DocName = "";
            popMessege.IsOpen = false;
            popTemp.IsOpen = false;
        }

        private void popTemp_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            try
            {
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Clears the icon, bytes and name without asking for confirmation.
        /// </summary>
        private void btnDelete_Click_1(object sender, RoutedEventArgs e)
        {

            this.imgCtrlDoc.Source = null;
            this.ByteSource = null;
            this.DocName = "";

        }

        private void txtDocName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (onDocumentChanged != null)
            {
                onDocumentChanged(txtDocName.Text);
            }
        }

        /// <summary>
        /// Creates an empty FNoteFile.txt in the current directory if it is missing, opens it in
        /// Notepad and blocks until Notepad exits, then attaches the text as the document. A zero
        /// MaxFileSize becomes 40 kilobytes here and stays that way for later browses.
        /// </summary>
        private void btnNewDoc_Click(object sender, RoutedEventArgs e)
        {

            if (m_MaxFileSize == 0)
            {
                m_MaxFileSize = 40;
            }
            string strFile = "FNoteFile.txt";
            string strPath = System.Environment.CurrentDirectory + "\\" + strFile;
            if (!System.IO.File.Exists(strPath))
                System.IO.File.Create(strPath).Close();

            using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start("notepad.exe", strPath))
            {
                proc.WaitForExit();
            }
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(strPath);

                decimal DSize = (Convert.ToDecimal(fi.Length) / 1024);

                // An empty note attaches nothing. 41984 bytes gives 41.00, which is over a limit
                // of 40, so the message shows and the method returns early.
                if (DSize > 0)
                {
                    m_FileSize = Decimal.Round(DSize, 2, MidpointRounding.AwayFromZero);
                    if (m_FileSize > m_MaxFileSize)
                    {
                        FMessageBox.Show("File Size is [" + Convert.ToInt32(m_FileSize) + " kb] ,It Should not Exceed Max size " + m_MaxFileSize + "", "Picture", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    ByteSource = StreamReadFile(strPath);
                    DocName = strFile;
                    FileName = strFile;
                    txtDocName.Text = strFile;
                }

                // The note file is removed after a successful attach or an empty note, and also in
                // the catch block when reading fails.
                if (System.IO.File.Exists(strPath))
                {
                    System.IO.File.Delete(strPath);
                }
            }
            catch (System.Exception)
            {
                if (System.IO.File.Exists(strPath))
                {
                    System.IO.File.Delete(strPath);
                }
            }
        }

        

        /// <summary>
        /// Shows the current document name as the control's tooltip while the mouse is over the
        /// popup button.
        /// </summary>
        private void btnOpenPopUp_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.ToolTip = txtDocName.Text;
        }

    }
}
