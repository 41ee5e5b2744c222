/*
 * Builds a ribbon of button groups at run time and keeps its layout in step with a per-user XML
 * file or a server-side RibbonStructure. AddGroup places a Border with an inner Grid in grdMain,
 * and that Grid's Tag holds a MyGroupStruct. The Add* methods put buttons in that grid, widen
 * columns to fit measured text and fold overflow into the last button's dropdown. Clicks reach
 * ButtonClick, which tallies them in arrLstBtns for UpdateClickValuesForForm and SortButtons
 * before raising OnClick. After Loaded, grp_SizeChanged folds or unfolds a group's last column,
 * and customized groups add or remove buttons through a shared context menu and a checkbox popup.
 */
namespace FControls
{
    using Focus.Common.DataStructs;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;

    /// <summary>
    /// Interaction logic for ucFRibbon.xaml
    /// </summary>
    public partial class ucFRibbon : UserControl, IComponentConnector
    {
        /// <summary>
        /// Event data for OnClick: holds the Name of the element that was pressed, as passed by
        /// btnCmd_Click, btnCmd_PreviewMouseLeftButtonDown and btn_PreviewMouseLeftButtonDown.
        /// </summary>
        public class OnClickEventArgs : EventArgs
        {
            private string strBName = "";
            public OnClickEventArgs(string strButtonName)
            {
                strBName = strButtonName;
            }
            public string ButtonName
            {
                get { return strBName; }
            }
        }
        /// <summary>
        /// Event data for OnMenuItemClick, built by _menu_click. It carries the clicked menu
        /// header, the contents of every FButton in the right-clicked group (split-button dropdown
        /// items included) and that group's ID.
        /// </summary>
        public class OnMenuItemClickEventArgs : EventArgs
        {
            private string[] arrButtons;
            private int iGroupID;
            private string strMName = "";
            public OnMenuItemClickEventArgs(string strMenuName, string[] strButtons, int GroupID)
            {
                strMName = strMenuName;
                // The array reference is stored as passed, so the handler sees the same array
                // _menu_click filled.
                arrButtons = strButtons;
                iGroupID = GroupID;
            }
            public string MenuName
            {
                get { return strMName; }
            }
            public int GroupID
            {
                get { return iGroupID; }
            }
            public string[] Buttons
            {
                get { return arrButtons; }
            }
        }
        public delegate void OnClickEventHandler(object Sndr, OnClickEventArgs e);
        public delegate void OnMenuItemClickEventHandler(object Sndr, OnMenuItemClickEventArgs e);
        /// <summary>
        /// Outer grid that holds the groups. Each group is a Border at an even column (0, 2, 4, …),
        /// and the odd columns between them hold GridSplitters.
        /// </summary>
        private Grid grdMain;
        /// <summary>
        /// brd is the Border last right-clicked, set in grp_PreviewMouseDown and read by
        /// _menu_click; grp is the Border that AddGroup created last.
        /// </summary>
        private Border brd, grp;
        /// <summary>
        /// iSetRow counts the groups added, and AddGroup creates grdMain's single row only while it
        /// is 0. iSetCol is the next outer column for a group and rises by 2 each time.
        /// </summary>
        public int iSetRow, iSetCol;
        /// <summary>
        /// Running total of the groups' initial widths, compared with MainGrid's width to decide
        /// when scrolling is needed.
        /// </summary>
        public double dGrpWidth;
        /// <summary>
        /// Next group ID; it is also the value put in each group Border's Tag.
        /// </summary>
        private int iGroup;
        /// <summary>
        /// Number of scroll steps currently taken to the right; it stays between 0 and
        /// iExtraGroupsAdded.
        /// </summary>
        private int iRCount;
        private double dResizeColWidth;
        /// <summary>
        /// Number of groups added after the running width passed MainGrid's width; this is the
        /// right-scroll limit.
        /// </summary>
        private int iExtraGroupsAdded;
        private double MainGridActualWidth;
        /// <summary>
        /// Height of the control captured in the constructor, which Maximize and btnToggle_Click
        /// restore.
        /// </summary>
        public readonly double dUserControlHeight;
        /// <summary>
        /// Stays false until Loaded, which keeps grp_SizeChanged from reflowing groups during the
        /// initial build.
        /// </summary>
        private bool bLoad;
        /// <summary>
        /// ButtonClickStruct tallies, one per button name, kept by ButtonClick and written by
        /// UpdateClickValuesForForm.
        /// </summary>
        public ArrayList arrLstBtns;
        /// <summary>
        /// Path of the per-user XML layout file; it must be set before any method that reads or
        /// writes XML runs.
        /// </summary>
        private string strFilename;
        private XmlDocument xmlDoc;
        /// <summary>
        /// Name of this form's element under Root in the XML file.
        /// </summary>
        private string strFormName;
        private string strFolder = string.Empty;
        /// <summary>
        /// Reused by every SaveRibbon call; each save overwrites its FormName and RibbonGroup.
        /// </summary>
        RibbonStructure objRibbonStructure = new RibbonStructure();
        /// <summary>
        /// Cursor for SortButtonsInGroup: the next grid row and column, and how many buttons have
        /// been placed in the current column.
        /// </summary>
        private int iNewRow, iNewCol, iCall;
        private ContextMenu cntMenu;
        private bool bCustomizedMode;
        /// <summary>
        /// Snapshot of the right-clicked group's children, taken in grp_PreviewMouseDown.
        /// </summary>
        private UIElement[] arrExists;
        /// <summary>
        /// Upper-cased contents of the elements that were present when the popup was filled;
        /// btnOk_Click compares the checkboxes against it.
        /// </summary>
        private ArrayList arrAddedButtons;
        /// <summary>
        /// ID of the group whose Border last saw a mouse press of any button.
        /// </summary>
        private int GroupID;
        /// <summary>
        /// Checkbox choices for each group, registered through SetCustomizationData.
        /// </summary>
        List<RibbonGroupData> objRibbonGroupData = new List<RibbonGroupData>();
        /// <summary>
        /// Names added as disabled through AddImageandTextButton; EnableButton refuses to enable
        /// them.
        /// </summary>
        private List<string> lstDisabled;

        /// <summary>
        /// Raised before OnClick on every ribbon or toolbar click, with the pressed element and the
        /// event args (null when it comes from btnCmd_Click).
        /// </summary>
        public event OnButtonClick OnBtnClick;

        /// <summary>
        /// Matches names case-insensitively by lowering both, sets IsEnabled on every FButton with
        /// that Name in any group, then does the same for the toolbar copies made by
        /// ConvertToToolBar. The return value reports only ribbon matches, so a toolbar-only hit
        /// still returns false. Each Border child of grdMain is read as wrapping a Grid, as
        /// AddGroup builds them.
        /// </summary>
        private bool EnableDisableButton(string strButton, bool bEnable)
        {
            strButton = strButton.ToLower();
            bool Found = false;
            foreach (FrameworkElement c in grdMain.Children)
            {
                if (c is Border)
                {
                    Grid g = (((c as Border).Child) as Grid);
                    if (g.Children.Count > 0)
                    {
                        foreach (FButton b in g.Children.OfType<FButton>())
                        {
                            if (b.Name.ToLower() == strButton)
                            {
                                Found = true;
                                b.IsEnabled = bEnable;
                            }
                        }
                    }
                }
            }

            if (tbRibbon != null && tbRibbon.Items != null)
            {
                // Each toolbar item is read as Menu, then its first MenuItem, then an FButton
                // header, which is the shape ConvertToToolBar creates; an item of any other shape
                // makes this cast chain throw.
                for (int i = 0; i < tbRibbon.Items.Count; i++)
                {
                    if (((((tbRibbon.Items[i] as Menu).Items[0] as MenuItem).Header as FButton).Name.ToLower() == strButton))
                    {
                        (((tbRibbon.Items[i] as Menu).Items[0] as MenuItem).Header as FButton).IsEnabled = bEnable;
                    }
                }
            }
            return Found;
        }

        /// <summary>
        /// A name that AddImageandTextButton added with bAddDisabled stays disabled: the method
        /// returns false without touching the button. The lstDisabled check is an exact,
        /// case-sensitive Contains, while the search in EnableDisableButton ignores case.
        /// </summary>
        public bool EnableButton(string strButton)
        {
            if (lstDisabled.Contains(strButton))
            {
                return false;
            }
            return EnableDisableButton(strButton, true);
        }

        /// <summary>
        /// Replaces Content on every ribbon FButton whose Name matches case-insensitively and
        /// reports whether any matched. The toolbar copies made by ConvertToToolBar keep their old
        /// text.
        /// </summary>
        public bool SetButtonText(string strButton, string strText)
        {
            strButton = strButton.ToLower();
            bool Found = false;
            foreach (FrameworkElement c in grdMain.Children)
            {
                if (c is Border)
                {
                    Grid g = (((c as Border).Child) as Grid);
                    if (g.Children.Count > 0)
                    {
                        foreach (FButton b in g.Children.OfType<FButton>())
                        {
                            if (b.Name.ToLower() == strButton)
                            {
                                Found = true;
                                b.Content = strText;
                            }
                        }
                    }
                }
            }
            return Found;
        }

        /// <summary>
        /// Disabling needs no list check; a button disabled here can be enabled again later unless
        /// its name is in lstDisabled.
        /// </summary>
        public bool DisableButton(string strButton)
        {
            return EnableDisableButton(strButton, false);
        }

        /// <summary>
        /// Returns the IsEnabled of the first ribbon FButton whose Name matches, ignoring case.
        /// bFound tells a disabled button (found, false) apart from a missing one (not found,
        /// false). Toolbar copies are not searched.
        /// </summary>
        public bool IsButtonEnabled(string strButton, ref bool bFound)
        {
            bFound = false;
            strButton = strButton.ToLower();
            foreach (FrameworkElement c in grdMain.Children)
            {
                if (c is Border)
                {
                    Grid g = (((c as Border).Child) as Grid);
                    if (g.Children.Count > 0)
                    {
                        foreach (FButton b in g.Children.OfType<FButton>())
                        {
                            if (b.Name.ToLower() == strButton)
                            {
                                bFound = true;
                                return b.IsEnabled;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets up the shared context menu and the starting counters for group and cell placement;
        /// no group exists until AddGroup is called.
        /// </summary>
        public ucFRibbon()
        {
            // This must run first because it creates the XAML-named elements, such as MainGrid,
            // tbRibbon and popListItems, that the rest of the class uses.
            InitializeComponent();
            bCustomizedMode = false;
            cntMenu = new ContextMenu();
            cntMenu.Opened += new RoutedEventHandler(cntMenu_Opened);
            // cntMenu is one instance shared by every customizable group, so its single
            // _menu_click handler is added here. The handler listens for the routed MenuItem
            // click, so it also runs alongside mi_Click.
            cntMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(_menu_click));
            // This plain string item lasts only until the menu first opens; cntMenu_Opened
            // replaces it with a MenuItem wired to mi_Click.
            cntMenu.Items.Add("Add/Remove Items");
            arrLstBtns = new ArrayList();
            // Height is read after InitializeComponent, so it is the height the XAML gave the
            // control; Maximize and btnToggle_Click restore it after a minimize. If no height is
            // set, WPF reports NaN here.
            dUserControlHeight = this.Height;
            grdMain = new Grid();
            // iSetRow and iSetCol start at 0, so the first group lands in outer column 0 and
            // creates grdMain's only row. iNewRow and iNewCol start at 1, the first content cell
            // of a group grid.
            iSetRow = 0;
            iNewCol = 1;
            iNewRow = 1;
            iSetCol = 0;
            dGrpWidth = 0;
            iCall = 0;
            iGroup = 0;
            iRCount = 0;
            dResizeColWidth = 0;
            iExtraGroupsAdded = 0;
            MainGridActualWidth = 0;
            bLoad = false;
            // lstDisabled must exist before AddImageandTextButton or EnableButton run.
            lstDisabled = new List<string>();
            // Clipping keeps groups that btnScrollRight_Click pushes past the left edge with a
            // negative margin from drawing outside the control.
            this.ClipToBounds = true;
        }

        /// <summary>
        /// The menu is rebuilt on every open, so one "Add/Remove Items" MenuItem exists at a time
        /// and it has a single mi_Click subscription. Clicking it runs mi_Click directly and
        /// _menu_click through the routed handler added in the constructor.
        /// </summary>
        void cntMenu_Opened(object sender, RoutedEventArgs e)
        {
            cntMenu.Items.Clear();
            MenuItem mi = new MenuItem();
            mi.Header = "Add/Remove Items";
            mi.Click += new RoutedEventHandler(mi_Click);
            cntMenu.Items.Add(mi);
        }

        /// <summary>
        /// GroupID is the group whose Border saw the last mouse press in grp_PreviewMouseDown,
        /// which is the right-click that opened the menu.
        /// </summary>
        private void mi_Click(object sender, RoutedEventArgs e)
        {
            AddCustomizedDataAndShowPopUp(GroupID);
        }

        /// <summary>
        /// Makes sure the folder exists and the XML file holds an element for strFormName. A
        /// missing file makes Load throw FileNotFoundException; the handler then writes a file with
        /// an empty Root and records the buttons. strFolder, strFilename and strFormName must be
        /// set first, and exceptions other than FileNotFoundException are not caught here.
        /// </summary>
        private void CheckForXMLFile()
        {
            xmlDoc = new XmlDocument();
            try
            {
                if (!System.IO.Directory.Exists(strFolder)) System.IO.Directory.CreateDirectory(strFolder);
                xmlDoc.Load(strFilename);

                XmlTextReader reader = new System.Xml.XmlTextReader(strFilename);
                reader.DtdProcessing = DtdProcessing.Ignore;
                bool blFound = false;

                // The reader visits elements at every depth, so a button or group element whose
                // name equals strFormName also counts as found.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (strFormName == reader.Name)
                            {
                                blFound = true;
                            }
                            break;
                    }
                    if (blFound == true) break;
                }

                reader.Close();

                // AddInitialButtonValues loads the file into xmlDoc again, so the document loaded
                // above is replaced.
                if (blFound == false)
                {
                    AddInitialButtonValues();
                }
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // XmlTextWriter.Close ends the open Root element, so the new file is the XML
                // declaration followed by an empty Root element.
                XmlTextWriter textWriter = new XmlTextWriter(strFilename, System.Text.Encoding.UTF8);
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                textWriter.WriteStartElement("Root");
                textWriter.Close();
                AddInitialButtonValues();
            }
        }

        /// <summary>
        /// Builds a RibbonStructure from the live layout and sends it through
        /// GlobalPref.CallServeRequest with SetRibbonStructure and GlobalPref.LoginId. It returns
        /// true once the request call returns and false if anything throws. That includes the
        /// First() lookup failing when no ContolInfo entry has a Header equal to a button's
        /// Content.
        /// </summary>
        public bool SaveRibbon(int iUserID, string WindowName)
        {
            try
            {
                // objRibbonStructure is a field, so the same object is reused and overwritten on
                // each save.
                objRibbonStructure.FormName = WindowName;
                List<Focus.Common.DataStructs.RibbonGroup> lstRibbonGroup = new List<Focus.Common.DataStructs.RibbonGroup>();

                foreach (FrameworkElement c in grdMain.Children)
                {
                    // A group is added to the list even when its grid is empty; it then carries
                    // only the defaults of a new RibbonGroup, with no ID, sizes or buttons filled
                    // in.
                    if (c is Border)
                    {
                        Focus.Common.DataStructs.RibbonGroup objRibbonGroup = new Focus.Common.DataStructs.RibbonGroup();
                        Grid g = ((c as Border).Child) as Grid;
                        if (g.Children.Count > 0)
                        {
                            objRibbonGroup.GroupID = Convert.ToInt32(c.Tag);
                            objRibbonGroup.NoOfRow = (g.Tag as MyGroupStruct).iMaxRow;
                            objRibbonGroup.NoOfColumn = (g.Tag as MyGroupStruct).iMaxCol;
                            objRibbonGroup.Customizabale = (g.Tag as MyGroupStruct).bCustomize;

                            List<RibbonFormButtons> lstRibbonFormButtons = new List<RibbonFormButtons>();
                            MyGroupStruct myGroupStruct = (g.Tag as MyGroupStruct);
                            MyControlStruct myControlStruct = null;
                            foreach (Control ct in g.Children)
                            {
                                RibbonFormButtons objRibbonFormButtons = new RibbonFormButtons();
                                if (ct is FButton)
                                {
                                    // Header and Content are compared ignoring case.
                                    myControlStruct = myGroupStruct.ContolInfo.Where(p => String.Compare(p.Header, (ct as FButton).Content.ToString(), true) == 0).First();
                                    objRibbonFormButtons.Clicks = 0;
                                    // GroupID comes from the Border's Tag, which is the ID
                                    // AddGroup returned for this group.
                                    objRibbonFormButtons.GroupID = Convert.ToInt32((((ct as FButton).Parent as Grid).Parent as Border).Tag);
                                    string strName = (ct as FButton).Name.ToString();
                                    objRibbonFormButtons.ButtonName = strName.ToString();
                                    objRibbonFormButtons.Content = (ct as FButton).Content.ToString();
                                    objRibbonFormButtons.Row = Grid.GetRow(ct as FButton);
                                    objRibbonFormButtons.Column = Grid.GetColumn(ct as FButton);
                                    objRibbonFormButtons.RowSpan = Grid.GetRowSpan(ct as FButton);
                                    objRibbonFormButtons.ColumnSpan = Grid.GetColumnSpan(ct as FButton);

                                    // ImageHeight is saved only when the button shows some image;
                                    // a text-only button stores 0.
                                    if ((ct as FButton).BackGroundImageSource == null && (ct as FButton).ImageSource == null)
                                    {
                                        objRibbonFormButtons.ImageHeight = 0;
                                    }
                                    else
                                    {
                                        objRibbonFormButtons.ImageHeight = Convert.ToInt32((ct as FButton).ImageHeight);
                                    }

                                    objRibbonFormButtons.TextImageRelation = (int)(ct as FButton).TextImageRelation;

                                    if ((ct as FButton).BackGroundImageSource != null)
                                    {
                                        objRibbonFormButtons.BGImageSource = (ct as FButton).BackGroundImageSource.ToString();
                                    }
                                    else
                                    {
                                        objRibbonFormButtons.BGImageSource = "";
                                    }
                                    if ((ct as FButton).ImageSource != null)
                                    {
                                        objRibbonFormButtons.ImageSource = (ct as FButton).ImageSource.ToString();
                                    }
                                    else
                                    {
                                        objRibbonFormButtons.ImageSource = "";
                                    }
                                    lstRibbonFormButtons.Add(objRibbonFormButtons);

                                    // The items in a split button's dropdown are saved as separate
                                    // entries right after the split button, so they can be
                                    // recreated as buttons. Their positions step two grid rows at
                                    // a time from the split button's cell and wrap to row 1 of the
                                    // column two to the right once past row 5. From (5, 1), the
                                    // first item goes to (1, 3) and the next to (3, 3).
                                    if ((ct as FButton).Mode == SplitButtonMode.Split)
                                    {
                                        int iRRow = objRibbonFormButtons.Row;
                                        int iRCol = objRibbonFormButtons.Column;
                                        (ct as FButton).Mode = SplitButtonMode.Split;


                                        for (int i = 0; i < (ct as FButton).Items.Count; i++)
                                        {
                                            iRRow = iRRow + 2;
                                            if (iRRow > 5)
                                            {
                                                iRRow = 1;
                                                iRCol = iRCol + 2;
                                            }

                                            RibbonFormButtons objRibbonFormButtonsDD = new RibbonFormButtons();
                                            // Here the header match is exact and case-sensitive,
                                            // unlike the lookup for the button itself; a missing
                                            // match throws and SaveRibbon returns false.
                                            myControlStruct = myGroupStruct.ContolInfo.Where(p => p.Header == ((ct as FButton).Items[i] as MenuItem).Header.ToString()).First();
                                            objRibbonFormButtonsDD.Clicks = 0;
                                            objRibbonFormButtonsDD.GroupID = Convert.ToInt32((((ct as FButton).Parent as Grid).Parent as Border).Tag);
                                            // The name is "btn_" plus the trimmed header with
                                            // spaces removed, so "Print All" gives "btn_PrintAll".
                                            string strNameDD = "btn_" + myControlStruct.Header.ToString().Trim().Replace(" ", "").Trim();
                                            objRibbonFormButtonsDD.ButtonName = strNameDD;
                                            objRibbonFormButtonsDD.Content = myControlStruct.Header.ToString();
                                            objRibbonFormButtonsDD.Row = iRRow;
                                            objRibbonFormButtonsDD.Column = iRCol;
                                            objRibbonFormButtonsDD.RowSpan = myControlStruct.iRowSpan;
                                            objRibbonFormButtonsDD.ColumnSpan = myControlStruct.iColSpan;

                                            // The span, image height and text/image relation come
                                            // from the stored MyControlStruct, not from the
                                            // dropdown MenuItem.
                                            objRibbonFormButtonsDD.ImageHeight = Convert.ToInt32(myControlStruct.ImageHeight);
                                            objRibbonFormButtonsDD.TextImageRelation = Convert.ToInt32(myControlStruct.RelationType);

                                            // Both image fields get the item's Icon source. The
                                            // Icon must be an Image with a Source; otherwise this
                                            // line throws and SaveRibbon returns false.
                                            if (((((ct as FButton).Items[i] as MenuItem).Icon as Image).Source.ToString() != ""))
                                            {
                                                objRibbonFormButtonsDD.BGImageSource = (((ct as FButton).Items[i] as MenuItem).Icon as Image).Source.ToString();
                                            }
                                            else
                                            {
                                                objRibbonFormButtonsDD.BGImageSource = "";
                                            }
                                            if (((((ct as FButton).Items[i] as MenuItem).Icon as Image).Source.ToString() != ""))
                                            {
                                                objRibbonFormButtonsDD.ImageSource = (((ct as FButton).Items[i] as MenuItem).Icon as Image).Source.ToString();
                                            }
                                            else
                                            {
                                                objRibbonFormButtonsDD.ImageSource = "";
                                            }
                                            // Tag = true marks entries that came from a dropdown
                                            // item.
                                            objRibbonFormButtonsDD.Tag = true;
                                            lstRibbonFormButtons.Add(objRibbonFormButtonsDD);
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other child, such as the host Button made by
                                    // AddCustomControl, is saved by position only, with no name,
                                    // content or image.
                                    objRibbonFormButtons.Clicks = 0;
                                    objRibbonFormButtons.GroupID = Convert.ToInt32(((((ct as Button).Parent as Grid).Parent as Border).Tag));
                                    objRibbonFormButtons.Content = "";
                                    objRibbonFormButtons.Row = Grid.GetRow(ct as Button);
                                    objRibbonFormButtons.Column = Grid.GetColumn(ct as Button);
                                    objRibbonFormButtons.RowSpan = Grid.GetRowSpan(ct as Button);
                                    objRibbonFormButtons.ColumnSpan = Grid.GetColumnSpan(ct as Button);
                                    objRibbonFormButtons.ImageHeight = 0;
                                    objRibbonFormButtons.TextImageRelation = 0;
                                    objRibbonFormButtons.BGImageSource = "";
                                    objRibbonFormButtons.ImageSource = "";
                                    lstRibbonFormButtons.Add(objRibbonFormButtons);
                                }
                            }
                            objRibbonGroup.RibbonFormButtons = lstRibbonFormButtons.ToArray();
                        }                        
                        lstRibbonGroup.Add(objRibbonGroup);
                    }
                }
                objRibbonStructure.RibbonGroup = lstRibbonGroup.ToArray();
                GlobalPref.CallServeRequest(global::Focus.Common.DataStructs.CommonMethods.SetRibbonStructure, objRibbonStructure, GlobalPref.LoginId);
                return true;
            }
            catch(Exception ex)
            {
                General.TraceError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Requests the stored structure for strFormName and iUserId and rebuilds it: one AddGroup
        /// per stored group, then one add call per stored button with CalledFromXML true, so saved
        /// grid indexes are used unchanged. It returns true whenever the server returned a
        /// structure, even one whose FormName differs and so adds nothing. It returns false on null
        /// or on any exception.
        /// </summary>
        public bool GetRibbonStructure(string strFormName, int iUserId, int iCompanyId)
        {
            try
            {
                // This local hides the objRibbonStructure field, which keeps what SaveRibbon last
                // sent.
                RibbonStructure objRibbonStructure = (RibbonStructure)GlobalPref.CallServeRequest(global::Focus.Common.DataStructs.CommonMethods.GetRibbonStructure, strFormName,
                    iUserId);                
                if (objRibbonStructure != null)
                {
                    if (objRibbonStructure.FormName == strFormName)
                    {
                        //INITAILIZING BUTTONS
                        foreach (Focus.Common.DataStructs.RibbonGroup objRibbonGroup in objRibbonStructure.RibbonGroup)
                        {
                            // Groups are created in stored order. The buttons use iGroupID, the ID
                            // that AddGroup returns on this instance, not the stored GroupID.
                            int iGroupID = AddGroup(objRibbonGroup.NoOfRow, objRibbonGroup.NoOfColumn, objRibbonGroup.Customizabale);
                            foreach (Focus.Common.DataStructs.RibbonFormButtons objRibbonFormButtons in objRibbonGroup.RibbonFormButtons)
                            {
                                int iRow = Convert.ToInt32(objRibbonFormButtons.Row);
                                int iColumn = Convert.ToInt32(objRibbonFormButtons.Column);
                                int iRowSpan = Convert.ToInt32(objRibbonFormButtons.RowSpan);
                                int iCSpan = Convert.ToInt32(objRibbonFormButtons.ColumnSpan);
                                int iImgHeight = Convert.ToInt32(objRibbonFormButtons.ImageHeight);
                                int iTIRelation = 0;
                                if (objRibbonFormButtons.TextImageRelation == 0)
                                {
                                    iTIRelation = 0;
                                }
                                else
                                {
                                    iTIRelation = objRibbonFormButtons.TextImageRelation;
                                }
                                string strContent = objRibbonFormButtons.Content;
                                // Spaces are stripped from the stored name before it becomes the
                                // FButton Name.
                                string strBtnName = objRibbonFormButtons.ButtonName.Replace(" ", "").Trim();
                                // The background image takes precedence over the foreground image
                                // when both are stored.
                                string strBGImgSrc = "";
                                if (objRibbonFormButtons.BGImageSource != "")
                                {
                                    strBGImgSrc = objRibbonFormButtons.BGImageSource;
                                }
                                else if (objRibbonFormButtons.ImageSource != "")
                                {
                                    strBGImgSrc = objRibbonFormButtons.ImageSource;
                                }
                                // Image and text go to AddImageandTextButton, never disabled;
                                // image only goes to AddImageButton; no image goes to AddButton
                                // with centred text. AddImageandTextButton keeps text from XML
                                // that already ends in two spaces, so "Save  " from a previous
                                // session comes back as "Save  ", not "Save    ".
                                if (strBGImgSrc != "" && objRibbonFormButtons.Content != "")
                                {
                                    AddImageandTextButton(strContent, strBtnName, iGroupID, strBGImgSrc, iRow, iColumn, iRowSpan, iCSpan, iImgHeight,
                                        (enumTextImageRelation)Convert.ToInt32(iTIRelation), true, false);
                                }
                                else if (strBGImgSrc != "" && objRibbonFormButtons.Content == "")
                                {
                                    AddImageButton(iGroupID, strBtnName, strBGImgSrc, iImgHeight, iRow, iColumn, iRowSpan, iCSpan, true);
                                }
                                else
                                {
                                    AddButton(strContent, strBtnName, iGroupID, iRow, iColumn, iRowSpan, iCSpan, HorizontalAlignment.Center, true);
                                }
                            }
                        }
                    }
                    return true;
                }
                return false;
            }
            catch(Exception ex)
            {
                General.TraceError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Points strFilename at "Data\Ribbon_&lt;Username&gt;.xml" beside the current file and
        /// looks for an element named WindowName. A missing file is created with an empty Root, and
        /// the method returns false with the ribbon left unbuilt. An existing file returns whether
        /// the element exists, and the ribbon is loaded from it when it does.
        /// </summary>
        public bool CreateFromXML(string Username, string WindowName)
        {
            // Everything up to and including the last backslash of the current strFilename is
            // kept, so strFilename must already hold a path. "C:\App\cfg.xml" with user "u1"
            // becomes "C:\App\Data\Ribbon_u1.xml"; with no backslash, the result is the relative
            // "Data\Ribbon_u1.xml".
            strFilename = strFilename.Substring(0, strFilename.LastIndexOf('\\') + 1) + "Data\\Ribbon_" + Username + ".xml";
            strFormName = WindowName;
            if (!System.IO.Directory.Exists(strFolder)) System.IO.Directory.CreateDirectory(strFolder);
            if (!System.IO.File.Exists(strFilename))
            {
                CreateXMLFile();
                return false;
            }
            else
            {

                bool blFound = false;

                XmlTextReader reader = new System.Xml.XmlTextReader(strFilename);
                reader.DtdProcessing = DtdProcessing.Ignore;

                // As in CheckForXMLFile, an element at any depth whose name equals WindowName
                // counts, and the first such element triggers the load.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (strFormName == reader.Name)
                            {
                                LoadFromXMLFile();
                                blFound = true;
                            }
                            break;
                    }
                    if (blFound == true) break;
                }

                reader.Close();

                return blFound;
            }
        }

        /// <summary>
        /// Rebuilds the ribbon from the per-user XML file in the same way as LoadFromXMLFile,
        /// reading the strFilename and strFormName fields that CreateFromXML sets.
        /// </summary>
        public void CreateFromDataTable(string Username, string WindowName)
        {
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(strFilename);

                // Only direct children of Root are compared with strFormName, and only the first
                // match is read because of the break below.
                foreach (XmlNode Grp in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (Grp.Name == strFormName)
                    {
                        foreach (XmlNode GrNode in Grp.ChildNodes)
                        {
                            // Group attributes are read by position, in the order
                            // UpdateCustomizedData and Close write them: 0 GroupID, 1 Row, 2
                            // Column, 3 IsCustomizable. Changing the order of the SetAttribute
                            // calls in those writers breaks this reader.
                            int iGroupID = AddGroup(Convert.ToInt32(GrNode.Attributes[1].Value), Convert.ToInt32(GrNode.Attributes[2].Value), Convert.ToBoolean(GrNode.Attributes[3].Value));
                            foreach (XmlNode btnNode in GrNode.ChildNodes)
                            {
                                // Button attributes are read by position: 0 Clicks, 1 GroupID, 2
                                // Content, 3 Row, 4 Column, 5 RowSpan, 6 ColumnSpan, 7
                                // ImageHeight, 8 TextImageRelation, 9 BackGroundImageSource, 10
                                // ImageSource. An element with fewer attributes, such as those
                                // AddInitialButtonValues writes, throws and ends the rebuild
                                // through the catch.
                                int Row = Convert.ToInt32(btnNode.Attributes[3].Value);
                                int Col = Convert.ToInt32(btnNode.Attributes[4].Value);
                                int RowSpan = Convert.ToInt32(btnNode.Attributes[5].Value);
                                int ColSpan = Convert.ToInt32(btnNode.Attributes[6].Value);
                                int ImageHeight = Convert.ToInt32(btnNode.Attributes[7].Value);
                                int txtImgRelation;
                                // An empty TextImageRelation, which is written for non-FButton
                                // children, becomes 0.
                                if (btnNode.Attributes[8].Value == "")
                                {
                                    txtImgRelation = 0;
                                }
                                else
                                {
                                    txtImgRelation = Convert.ToInt32(btnNode.Attributes[8].Value);
                                }
                                string Content = btnNode.Attributes[2].Value.ToString();
                                // The element name is the button's Name, because the writers
                                // create each button element from it.
                                string ButtonName = btnNode.Name;
                                string imgSource = "";
                                // The background image is checked first and then the foreground
                                // image, the same order GetRibbonStructure uses.
                                if (btnNode.Attributes[9].Value != "")
                                {
                                    imgSource = btnNode.Attributes[9].Value;
                                }
                                else if (btnNode.Attributes[10].Value != "")
                                {
                                    imgSource = btnNode.Attributes[10].Value;
                                }

                                if (imgSource != "" && btnNode.Attributes[2].Value != null)
                                {
                                    AddImageandTextButton(Content, ButtonName, iGroupID, imgSource, Row, Col,
                                        RowSpan, ColSpan, ImageHeight, (enumTextImageRelation)Convert.ToInt32(txtImgRelation), true, false);
                                }
                                else if (imgSource != "" && btnNode.Attributes[2].Value == null)
                                {
                                    AddImageButton(iGroupID, ButtonName, imgSource, ImageHeight, Row, Col,
                                        RowSpan, ColSpan, true);
                                }
                                else
                                {
                                    AddButton(Content, ButtonName, iGroupID, Row, Col, RowSpan, ColSpan, HorizontalAlignment.Center, true);
                                }
                            }
                        }

                        break;
                    }
                }
                // The document is saved back with no changes.
                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Reads the form element the same way CreateFromDataTable does; CreateFromXML calls it
        /// once it has seen the form element. An error is traced and stops the rebuild at the
        /// failing element, leaving what was already added.
        /// </summary>
        private void LoadFromXMLFile()
        {
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(strFilename);

                foreach (XmlNode Grp in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (Grp.Name == strFormName)
                    {
                        foreach (XmlNode GrNode in Grp.ChildNodes)
                        {
                            int iGroupID = AddGroup(Convert.ToInt32(GrNode.Attributes[1].Value), Convert.ToInt32(GrNode.Attributes[2].Value), Convert.ToBoolean(GrNode.Attributes[3].Value));
                            foreach (XmlNode btnNode in GrNode.ChildNodes)
                            {
                                int Row = Convert.ToInt32(btnNode.Attributes[3].Value);
                                int Col = Convert.ToInt32(btnNode.Attributes[4].Value);
                                int RowSpan = Convert.ToInt32(btnNode.Attributes[5].Value);
                                int ColSpan = Convert.ToInt32(btnNode.Attributes[6].Value);
                                int ImageHeight = Convert.ToInt32(btnNode.Attributes[7].Value);
                                int txtImgRelation;
                                if (btnNode.Attributes[8].Value == "")
                                {
                                    txtImgRelation = 0;
                                }
                                else
                                {
                                    txtImgRelation = Convert.ToInt32(btnNode.Attributes[8].Value);
                                }
                                string Content = btnNode.Attributes[2].Value.ToString();
                                string ButtonName = btnNode.Name;
                                string imgSource = "";
                                if (btnNode.Attributes[9].Value != "")
                                {
                                    imgSource = btnNode.Attributes[9].Value;
                                }
                                else if (btnNode.Attributes[10].Value != "")
                                {
                                    imgSource = btnNode.Attributes[10].Value;
                                }

                                if (imgSource != "" && btnNode.Attributes[2].Value != null)
                                {
                                    AddImageandTextButton(Content, ButtonName, iGroupID, imgSource, Row, Col,
                                        RowSpan, ColSpan, ImageHeight, (enumTextImageRelation)Convert.ToInt32(txtImgRelation), true, false);
                                }
                                else if (imgSource != "" && btnNode.Attributes[2].Value == null)
                                {
                                    AddImageButton(iGroupID, ButtonName, imgSource, ImageHeight, Row, Col,
                                        RowSpan, ColSpan, true);
                                }
                                else
                                {
                                    AddButton(Content, ButtonName, iGroupID, Row, Col, RowSpan, ColSpan, HorizontalAlignment.Center, true);
                                }
                            }
                        }
                        break;
                    }
                }
                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Writes a file at strFilename holding only an empty Root. The new xmlDoc assigned here
        /// stays empty, so later readers load the file themselves.
        /// </summary>
        private void CreateXMLFile()
        {
            xmlDoc = new XmlDocument();
            XmlTextWriter textWriter = new XmlTextWriter(strFilename, System.Text.Encoding.UTF8);
            textWriter.Formatting = Formatting.Indented;
            textWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            textWriter.WriteStartElement("Root");
            textWriter.Close();
        }
        /// <summary>
        /// Appends an element for strFormName with one child per group child, holding only Clicks =
        /// 0 and the group ID. Unlike UpdateCustomizedData and Close, it writes no Group-n elements
        /// and no layout attributes. xmlDoc must be non-null, which CheckForXMLFile ensures.
        /// CreateElement rejects an empty or invalid XML name, which ends the method before Save.
        /// </summary>
        private void AddInitialButtonValues()
        {
            try
            {
                xmlDoc.Load(strFilename);
                XmlElement root = xmlDoc.DocumentElement;
                XmlElement frmNode = xmlDoc.CreateElement(strFormName);
                root.AppendChild(frmNode);
                foreach (FrameworkElement c in grdMain.Children)
                {
                    if (c is Border)
                    {
                        Grid g = (((c as Border).Child) as Grid);
                        if (g.Children.Count > 0)
                        {
                            foreach (Control ct in g.Children)
                            {
                                if (ct is FButton)
                                {
                                    // The element name is the button's Name, so the Name must be a
                                    // valid XML name.
                                    XmlElement frmGrp = xmlDoc.CreateElement((ct as FButton).Name.ToString());
                                    frmGrp.SetAttribute("Clicks", "0");
                                    frmGrp.SetAttribute("GroupID", (((ct as FButton).Parent as Grid).Parent as Border).Tag.ToString());
                                    frmNode.AppendChild(frmGrp);

                                }
                                else
                                {
                                    XmlElement frmGrp = xmlDoc.CreateElement((ct as Button).Name.ToString());
                                    frmGrp.SetAttribute("Clicks", "0");
                                    frmGrp.SetAttribute("GroupID", (((ct as Button).Parent as Grid).Parent as Border).Tag.ToString());
                                    frmNode.AppendChild(frmGrp);
                                }
                            }
                        }
                    }
                }
                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        ~ucFRibbon()
        {
        }
        /// <summary>
        /// Replaces this form's element in the file with the layout of the given ribbon, which may
        /// be a different instance: its grdMain is walked, while strFilename and strFormName come
        /// from this instance. If the form element is missing, RemoveChild(null) throws and nothing
        /// is written.
        /// </summary>
        public void UpdateCustomizedData(ucFRibbon Ribbon)
        {
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(strFilename);
                XmlElement root = xmlDoc.DocumentElement;
                XmlNode xnEle = root.SelectSingleNode(strFormName);
                root.RemoveChild(xnEle);
                // This Save writes the file without the form element; if building the new element
                // fails below, the file is left that way.
                xmlDoc.Save(strFilename);

                XmlElement frmNode = xmlDoc.CreateElement(strFormName);
                root.AppendChild(frmNode);

                foreach (FrameworkElement c in Ribbon.grdMain.Children)
                {
                    if (c is Border)
                    {
                        Border br = (c as Border);
                        Grid g = (br.Child as Grid);
                        if (g.Children.Count > 0)
                        {
                            // Group elements are named "Group-" plus the Border's Tag, for example
                            // "Group-0". Readers match groups by position, not by this name.
                            XmlElement grpNode = xmlDoc.CreateElement("Group-" + br.Tag);
                            grpNode.SetAttribute("GroupID", c.Tag.ToString());
                            // iMaxRow and iMaxCol are counts, as passed to AddGroup or changed by
                            // grp_SizeChanged, not grid indexes.
                            grpNode.SetAttribute("Row", (g.Tag as MyGroupStruct).iMaxRow.ToString());
                            grpNode.SetAttribute("Column", (g.Tag as MyGroupStruct).iMaxCol.ToString());
                            grpNode.SetAttribute("IsCustomizable", (g.Tag as MyGroupStruct).bCustomize.ToString());
                            frmNode.AppendChild(grpNode);
                            MyGroupStruct myGroupStruct = (g.Tag as MyGroupStruct);

                            foreach (Control ct in g.Children)
                            {
                                if (ct is FButton)
                                {
                                    XmlElement btnNode = xmlDoc.CreateElement((ct as FButton).Name.ToString());
                                    // Clicks restart at "0" on every rewrite; counts already in
                                    // the file are not carried over.
                                    btnNode.SetAttribute("Clicks", "0");
                                    btnNode.SetAttribute("GroupID", (((ct as FButton).Parent as Grid).Parent as Border).Tag.ToString());
                                    btnNode.SetAttribute("Content", (ct as FButton).Content.ToString());
                                    btnNode.SetAttribute("Row", Grid.GetRow(ct as FButton).ToString());
                                    btnNode.SetAttribute("Column", Grid.GetColumn(ct as FButton).ToString());
                                    btnNode.SetAttribute("RowSpan", Grid.GetRowSpan(ct as FButton).ToString());
                                    btnNode.SetAttribute("ColumnSpan", Grid.GetColumnSpan(ct as FButton).ToString());

                                    if ((ct as FButton).BackGroundImageSource == null && (ct as FButton).ImageSource == null)
                                    {
                                        btnNode.SetAttribute("ImageHeight", "0");
                                    }
                                    else
                                    {
                                        btnNode.SetAttribute("ImageHeight", (ct as FButton).ImageHeight.ToString());
                                    }

                                    // TextImageRelation is written as its integer value so readers
                                    // can convert it back with Convert.ToInt32.
                                    btnNode.SetAttribute("TextImageRelation", ((int)(ct as FButton).TextImageRelation).ToString());

                                    if ((ct as FButton).BackGroundImageSource != null)
                                    {
                                        btnNode.SetAttribute("BackGroundImageSource", (ct as FButton).BackGroundImageSource.ToString());
                                    }
                                    else
                                    {
                                        btnNode.SetAttribute("BackGroundImageSource", "");
                                    }
                                    if ((ct as FButton).ImageSource != null)
                                    {
                                        btnNode.SetAttribute("ImageSource", (ct as FButton).ImageSource.ToString());
                                    }
                                    else
                                    {
                                        btnNode.SetAttribute("ImageSource", "");
                                    }

                                    grpNode.AppendChild((XmlNode)btnNode);

                                    // Each item in a split button's dropdown gets its own element
                                    // so it can be recreated as a button. The element name is the
                                    // header with / . * & - _ ( ) and spaces removed, so
                                    // "Save/Print (All)" becomes "SavePrintAll". Image data is
                                    // copied from the parent split button, not from the item.
                                    if ((ct as FButton).Mode == SplitButtonMode.Split)
                                    {
                                        for (int i = 0; i < (ct as FButton).Items.Count; i++)
                                        {
                                            string strHeader = ((ct as FButton).Items[i] as MenuItem).Header.ToString().Replace("/", "");
                                            strHeader = strHeader.Replace(".", "");
                                            strHeader = strHeader.Replace("*", "");
                                            strHeader = strHeader.Replace("&", "");
                                            strHeader = strHeader.Replace("-", "");
                                            strHeader = strHeader.Replace("_", "");
                                            strHeader = strHeader.Replace(")", "");
                                            strHeader = strHeader.Replace("(", "");
                                            strHeader = strHeader.Replace(" ", "");

                                            string strName = "btn_" + strHeader;
                                            XmlElement btnNodeDD = xmlDoc.CreateElement((strHeader));
                                            btnNodeDD.SetAttribute("Clicks", "0");
                                            btnNodeDD.SetAttribute("GroupID", (((ct as FButton).Parent as Grid).Parent as Border).Tag.ToString());
                                            btnNodeDD.SetAttribute("Content", ((ct as FButton).Items[i] as MenuItem).Header.ToString());

                                            // A temporary FButton holding the item's header is
                                            // made only to look up the item's MyControlStruct
                                            // through GetInfo.
                                            FButton fbtn = new FButton();
                                            fbtn.Content = ((ct as FButton).Items[i] as MenuItem).Header.ToString();
                                            MyControlStruct mcs = myGroupStruct.GetInfo(fbtn);

                                            // Row and column come from the item's stored layout
                                            // info, not from a live element.
                                            btnNodeDD.SetAttribute("Row", mcs.irow.ToString());

                                            btnNodeDD.SetAttribute("Column", mcs.icol.ToString());

                                            btnNodeDD.SetAttribute("RowSpan", mcs.iRowSpan.ToString());

                                            btnNodeDD.SetAttribute("ColumnSpan", (mcs.iColSpan).ToString());

                                            if ((ct as FButton).BackGroundImageSource == null && (ct as FButton).ImageSource == null)
                                            {
                                                btnNodeDD.SetAttribute("ImageHeight", "0");
                                            }
                                            else
                                            {
                                                btnNodeDD.SetAttribute("ImageHeight", (ct as FButton).ImageHeight.ToString());
                                            }

                                            btnNodeDD.SetAttribute("TextImageRelation", ((int)(ct as FButton).TextImageRelation).ToString());

                                            if ((ct as FButton).BackGroundImageSource != null)
                                            {
                                                btnNodeDD.SetAttribute("BackGroundImageSource", (ct as FButton).BackGroundImageSource.ToString());
                                            }
                                            else
                                            {
                                                btnNodeDD.SetAttribute("BackGroundImageSource", "");
                                            }
                                            if ((ct as FButton).ImageSource != null)
                                            {
                                                btnNodeDD.SetAttribute("ImageSource", (ct as FButton).ImageSource.ToString());
                                            }
                                            else
                                            {
                                                btnNodeDD.SetAttribute("ImageSource", "");
                                            }
                                            grpNode.AppendChild((XmlNode)btnNodeDD);
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-FButton children, such as custom-control host Buttons,
                                    // are written by position only. Their TextImageRelation is
                                    // left empty, which readers turn into 0.
                                    XmlElement btnNodeEmpty = xmlDoc.CreateElement((ct as Button).Name.ToString());
                                    btnNodeEmpty.SetAttribute("Clicks", "0");
                                    btnNodeEmpty.SetAttribute("GroupID", (((ct as Button).Parent as Grid).Parent as Border).Tag.ToString());
                                    btnNodeEmpty.SetAttribute("Content", "");
                                    btnNodeEmpty.SetAttribute("Row", Grid.GetRow(ct as Button).ToString());
                                    btnNodeEmpty.SetAttribute("Column", Grid.GetColumn(ct as Button).ToString());
                                    btnNodeEmpty.SetAttribute("RowSpan", Grid.GetRowSpan(ct as Button).ToString());
                                    btnNodeEmpty.SetAttribute("ColumnSpan", Grid.GetColumnSpan(ct as Button).ToString());
                                    btnNodeEmpty.SetAttribute("ImageHeight", "0");
                                    btnNodeEmpty.SetAttribute("TextImageRelation", "");
                                    btnNodeEmpty.SetAttribute("BackGroundImageSource", "");
                                    btnNodeEmpty.SetAttribute("ImageSource", "");
                                    grpNode.AppendChild((XmlNode)btnNodeEmpty);
                                }
                            }
                        }
                    }
                }

                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Adds the tallies in arrLstBtns to the Clicks attributes in the file for this form. A
        /// null xmlDoc means no file has been loaded yet, and the method returns at once. The
        /// tallies are added, not assigned, and arrLstBtns is left unchanged.
        /// </summary>
        public void UpdateClickValuesForForm() //For Writing Click Counts.
        {
            if (xmlDoc == null) return;
            try
            {
                xmlDoc.Load(strFilename);
                foreach (XmlNode Grp in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (Grp.Name == strFormName)
                    {
                        // For each group element, the inner loop checks whether any tally belongs
                        // to it. On the first hit it adds every tally of that group, then breaks
                        // so the group is updated only once.
                        foreach (XmlNode GrNode in Grp.ChildNodes)
                        {
                            for (int i = 0; i < arrLstBtns.Count; i++)
                            {
                                ButtonClickStruct btn = (ButtonClickStruct)arrLstBtns[i];
                                // Attributes[0] of a group element is GroupID in the layout
                                // written by UpdateCustomizedData and Close.
                                if (Convert.ToInt32(GrNode.Attributes[0].Value) == btn.iGroupID)
                                {
                                    foreach (ButtonClickStruct bscs in arrLstBtns)
                                    {
                                        if (bscs.iGroupID == Convert.ToInt32(GrNode.Attributes[0].Value))
                                        {
                                            int iCount = 0;
                                            // The button element is looked up as a child named
                                            // after the tally's button name. A missing child gives
                                            // null, the next line throws, and nothing is saved.
                                            XmlNode btnName = GrNode.SelectSingleNode(bscs.strButtonName);
                                            // A stored Clicks of 4 and a tally of 3 become 7.
                                            iCount = Convert.ToInt32(btnName.Attributes[0].Value) + bscs.iClickCount;
                                            btnName.Attributes[0].Value = iCount.ToString();

                                        }
                                    }
                                    break;
                                }
                            }

                        }
                        break;
                    }
                }

                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Reorders one group by its stored click counts. It reads every button element of that
        /// group from the file and sorts them using ButtonClickStruct's own comparison. It then
        /// reverses the order and places the buttons one by one through SortButtonsInGroup,
        /// starting from the first content cell.
        /// </summary>
        public void SortButtons(int iGroupID)
        {
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(strFilename);
                XmlNode grp = xmlDoc.SelectSingleNode("Root").SelectSingleNode(strFormName);
                ArrayList arr = new ArrayList();
                foreach (XmlNode fref in grp.ChildNodes)
                {
                    foreach (XmlNode fref2 in fref.ChildNodes)
                    {
                        ButtonClickStruct bcs= new ButtonClickStruct();
                        // Attributes[1] of a button element is GroupID, compared as text with the
                        // requested ID.
                        if (fref2.Attributes[1].Value == iGroupID.ToString())
                        {
                            bcs.strButtonName = fref2.Name;
                            bcs.iGroupID = Convert.ToInt32(fref2.Attributes[1].Value);
                            bcs.iClickCount = Convert.ToInt32(fref2.Attributes[0].Value);
                            arr.Add(bcs);
                        }
                    }
                }
                // ArrayList.Sort uses the elements' IComparable implementation; Reverse then flips
                // that order, so what that comparison puts last is placed first.
                arr.Sort();
                arr.Reverse();
                iNewRow = 1;
                iNewCol = 1;
                iCall = 0;
                // Only the first placement clears the group's ContolInfo; later calls add to it
                // again through FillInfo.
                bool bClear = true;
                for (int i = 0; i < arr.Count; i++)
                {
                    SortButtonsInGroup((ButtonClickStruct)arr[i], iGroupID, bClear);
                    bClear = false;
                }

            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Registers the checkbox choices for one group's Add/Remove popup. Entries are appended,
        /// so calling this twice for the same group shows both sets of choices.
        /// </summary>
        public void SetCustomizationData(int iGroupID, Focus.Common.DataStructs.RibbonData[] rData)
        {
            try
            {
                RibbonGroupData ribGrp = new RibbonGroupData();
                ribGrp.iGroupID = iGroupID;
                ribGrp.objData = rData;
                objRibbonGroupData.Add(ribGrp);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Moves the FButton whose Name exactly matches the item's button name to the next cell of
        /// the sort cursor. It records the button in the group's ContolInfo and widens columns when
        /// the text needs it. A name not found in the group leaves the cursor where it was.
        /// </summary>
        void SortButtonsInGroup(ButtonClickStruct arrItems, int iGroupID, bool bClear)
        {
            try
            {
                MyGroupStruct myGrp = null;
                foreach (FrameworkElement c in grdMain.Children)
                {
                    if (c is Border)
                    {
                        if (Convert.ToInt32(c.Tag) == iGroupID)
                        {
                            Grid g = (((c as Border).Child) as Grid);
                            myGrp = (MyGroupStruct)g.Tag;
                            // This clear happens once per sort, before the first button is
                            // recorded again.
                            if (bClear) myGrp.ContolInfo.Clear();
                            // iMaxRows is how many buttons are stacked in a column before the
                            // cursor moves to the next content column.
                            int iMaxRows = (g.Tag as MyGroupStruct).iMaxRow;
                            if (g.Children.Count > 0)
                            {
                                foreach (Control ct in g.Children)
                                {
                                    if (ct is FButton)
                                    {
                                        if (ct.Name == arrItems.strButtonName)
                                        {
                                            FButton btn = ct as FButton;
                                            btn.TextImageRelation = enumTextImageRelation.ImageBeforeText;

                                            // Placement walks down the content rows, then on to
                                            // the next content column; with 3 rows: (1, 1), (3,
                                            // 1), (5, 1), (1, 3) … iNewRow, iNewCol and iCall are
                                            // fields that SortButtons resets, so each sort starts
                                            // at the first content cell.
                                            Grid.SetRow(btn, iNewRow);
                                            Grid.SetColumn(btn, iNewCol);
                                            iCall = iCall + 1;
                                            FormattedText fntTxt = new FormattedText(btn.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                                              new Typeface(btn.FontFamily, btn.FontStyle, btn.FontWeight, btn.FontStretch), btn.FontSize, Brushes.Black)
                                              {
                                                  Trimming = TextTrimming.None,
                                              };
                                            // The text is measured with the button's own font so
                                            // the column can be widened to fit it.
                                            double dWidth = fntTxt.WidthIncludingTrailingWhitespace;
                                            btn.Tag = new MyControlStruct(iNewRow, iNewCol + 1, 1, 1,btn.Mode); ;
                                            myGrp.FillInfo(btn);

                                            // Removing and re-adding moves the button to the end
                                            // of Children. The method returns right after, before
                                            // the foreach advances, so changing Children inside
                                            // the loop does not reach the enumerator.
                                            g.Children.Remove(ct);
                                            g.Children.Add(ct);

                                            int iResizeCol = Grid.GetColumn(btn);
                                            double dWidthCol = g.ColumnDefinitions[iResizeCol].Width.Value;
                                            // With a 60-px column and 72-px text, the column
                                            // becomes 82 px. The group's outer column grows by the
                                            // same 22 px and is capped there with MaxWidth.
                                            if ((dWidth + 10) > dWidthCol)
                                            {
                                                g.ColumnDefinitions[iResizeCol].Width = new GridLength(dWidth + 10, GridUnitType.Pixel);
                                                g.ColumnDefinitions[iResizeCol].MaxWidth = dWidth + 10;

                                                int iGrpCol = Grid.GetColumn(g.Parent as Border);
                                                (((g.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol]).Width = new GridLength((((g.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol]).Width.Value + (g.ColumnDefinitions[iResizeCol].Width.Value - dWidthCol), GridUnitType.Pixel);
                                                (((g.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol]).MaxWidth = (((g.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol]).Width.Value;
                                            }

                                            

                                            if (iCall == iMaxRows)
                                            {
                                                
                                                iNewCol = iNewCol + 2;
                                                iNewRow = 1;
                                                iCall = 0;
                                            }
                                            else
                                            {
                                                iNewRow = iNewRow + 2;
                                            }

                                            return;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Appends a new element for strFormName with one child per recorded tally, each holding
        /// only a Clicks attribute. Any existing element for the form stays in place alongside it.
        /// </summary>
        private void AddFormAsElementandUpdateValues()
        {
            try
            {
                xmlDoc.Load(strFilename);
                XmlElement root = xmlDoc.DocumentElement;
                XmlElement frmNode = xmlDoc.CreateElement(strFormName);
                root.AppendChild(frmNode);

                foreach (ButtonClickStruct btn in arrLstBtns)
                {
                    XmlElement btnNode = xmlDoc.CreateElement(btn.strButtonName);
                    btnNode.SetAttribute("Clicks", btn.iClickCount.ToString());
                    frmNode.AppendChild(btnNode);
                }
                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Add a Group to the ribbon.
        /// </summary>
        /// <param name="Rows">Number of Rows of Buttons.</param>
        /// <param name="Columns">Number of Columns Of Buttons.</param>
        /// <returns></returns>
        public int AddGroup(int Rows, int Columns, bool bIsCustomizable)
        {
            try
            {
                ColumnDefinition cGrp = new ColumnDefinition();
                ColumnDefinition cGrpSplitter = new ColumnDefinition();
                // A group starts at 62 px per column of buttons, so 3 columns give 186 px. The
                // inner grid uses 61 px per column (a 1-px spacer and a 60-px content column), so
                // 3 columns take 183 px of it.
                int iColWidth = Columns * 62;
                // Only the first group creates grdMain's single row; every group sits in row 0.
                if (iSetRow == 0)
                {
                    RowDefinition rGridMain = new RowDefinition();
                    grdMain.RowDefinitions.Add(rGridMain);
                }

                cGrp = new ColumnDefinition();
                cGrp.Width = new GridLength((double)iColWidth, GridUnitType.Pixel);
                cGrpSplitter = new ColumnDefinition();
                cGrpSplitter.Width = new GridLength(2, GridUnitType.Pixel);
                // Each group takes two outer columns: its own, then a 2-px column that holds the
                // GridSplitter added by the next group.
                grdMain.ColumnDefinitions.Add(cGrp);
                grdMain.ColumnDefinitions.Add(cGrpSplitter);
                dGrpWidth += cGrp.Width.Value;
                grp = new Border();
                grp.Background = Brushes.Transparent;
                grp.SizeChanged += new SizeChangedEventHandler(grp_SizeChanged);
                // The Tag is the group ID that callers use; IDs start at 0 and rise by one per
                // group on this instance.
                grp.Tag = iGroup;
                iGroup = iGroup + 1;

                // Once the running width passes MainGrid's current ActualWidth, each further group
                // counts as extra and allows more right scrolling. Before the first layout pass
                // ActualWidth is 0, so every group added then counts.
                if (dGrpWidth > MainGrid.ActualWidth)
                {
                    ScrollGrid.Visibility = Visibility.Visible;
                    iExtraGroupsAdded = iExtraGroupsAdded + 1;
                }
                
                Grid gr;

                // CustomizedMode must be set before AddGroup. A group added without it gets a
                // plain Grid and no context menu, and AddButton(text, groupID) and RemoveButton,
                // which expect a CRibbonCustomizationGrid, cannot work on it.
                if (CustomizedMode && bIsCustomizable)
                {
                    gr = new CRibbonCustomizationGrid();
                }
                else
                {
                    gr = new Grid();
                }
                
                // MyGroupStruct receives Columns before Rows.
                gr.Tag = new MyGroupStruct(Columns, Rows, bIsCustomizable); //Storing number of rows in a group (Tag Property)
                // Rows and columns alternate a 1-px spacer with a content track, so grid index
                // 2k+1 is content track k (counting from 0). Rows = 3 gives six row definitions
                // with content at 1, 3 and 5, and the Add* methods convert their arguments to
                // these odd indexes.
                for (int i = 0; i < Rows; i++)
                {
                    RowDefinition rGrpSplitter = new RowDefinition();
                    rGrpSplitter.Height = new GridLength(1, GridUnitType.Pixel);
                    rGrpSplitter.MaxHeight = 1;
                    gr.RowDefinitions.Add(rGrpSplitter);

                    RowDefinition rGrp = new RowDefinition();
                    rGrp.Height = new GridLength(1, GridUnitType.Star);
                    gr.RowDefinitions.Add(rGrp);
                }

                for (int i = 0; i < Columns; i++)
                {
                    ColumnDefinition cGrid = new ColumnDefinition();
                    cGrid.Width = new GridLength(1, GridUnitType.Pixel);
                    gr.ColumnDefinitions.Add(cGrid);

                    ColumnDefinition cGrd = new ColumnDefinition();
                    cGrd.Width = new GridLength(60, GridUnitType.Pixel);
                    gr.ColumnDefinitions.Add(cGrd);
                }

                grp.Child = gr;

                Grid.SetColumn(grp, iSetCol);
                Grid.SetRow(grp, 0);
                // Every group listens for presses so that GroupID always names the group last
                // pressed; ButtonClick and the customization handlers read it.
                grp.PreviewMouseDown += new MouseButtonEventHandler(grp_PreviewMouseDown);
                if (CustomizedMode && bIsCustomizable)
                {
                    // Every customizable group shares cntMenu and its single _menu_click handler.
                    grp.ContextMenu = cntMenu;
                }

                grdMain.Children.Add(grp);

                // grdMain is attached to MainGrid only once, when the first group is added.
                if (!MainGrid.Children.Contains(grdMain))
                {
                    Grid.SetColumn(grdMain, 0);
                    Grid.SetRow(grdMain, 0);
                    MainGrid.Children.Add(grdMain);
                }

                // From the second group on, a GridSplitter in the 2-px column to the left lets the
                // user resize the two groups beside it.
                if (iSetCol > 0)
                {
                    GridSplitter gs = new GridSplitter();
                    gs.ResizeBehavior = GridResizeBehavior.PreviousAndNext;
                    gs.Background = Brushes.DarkGray;
                    gs.Width = 3;
                    Grid.SetColumn(gs, iSetCol - 1);
                    grdMain.Children.Add(gs);
                }
                iSetCol = iSetCol + 2;
                iSetRow = iSetRow + 1;

                // This only enables the right-scroll button; the left button's state is not
                // changed here.
                if (iExtraGroupsAdded > 0)
                {
                    btnScrollRight.IsEnabled = true;
                }
                // On an exception the method returns -1, and the Add* methods then find no Border
                // with that tag and add nothing.
                return Convert.ToInt32(grp.Tag);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// On a right press, stores the Border and a snapshot of its inner grid's children for the
        /// popup and _menu_click. Every press, with any mouse button, updates GroupID.
        /// </summary>
        private void grp_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                brd = new Border();
                brd = (Border)((Border)sender);
                arrExists = ((((brd.Child) as Grid).Children).OfType<UIElement>()).ToArray();
            }
            GroupID = Convert.ToInt32(((Border)sender).Tag);
        }
        /// <summary>
        /// Fills the popup with one checkbox per choice registered for the group and opens it only
        /// when choices exist. It ticks each box whose caption matches the content of an element in
        /// the right-clicked group, ignoring case and surrounding spaces. arrAddedButtons receives
        /// the upper-cased content of every element, matched or not, for btnOk_Click to compare
        /// against.
        /// </summary>
        private void AddCustomizedDataAndShowPopUp(int iGroupID)
        {
            try
            {
                arrAddedButtons = new ArrayList();
                stkItems.Children.Clear();
                foreach (RibbonGroupData objRibbonGroupDataTmp in objRibbonGroupData)
                {
                    if (objRibbonGroupDataTmp.iGroupID == iGroupID)
                    {
                        for (int i = 0; i < objRibbonGroupDataTmp.objData.Length; i++)
                        {
                            CheckBox cbx = new CheckBox();
                            cbx.IsChecked = false;
                            cbx.Content = objRibbonGroupDataTmp.objData[i].Caption;
                            // ResourceName is stored in Tag; only Content is compared later.
                            cbx.Tag = objRibbonGroupDataTmp.objData[i].ResourceName;
                            stkItems.Children.Add(cbx);
                        }
                        popListItems.Visibility = Visibility.Visible;
                        popListItems.IsOpen = true;
                    }
                }

                if (arrExists != null && arrExists.Length != 0)
                {
                    for (int i = 0; i < arrExists.Length; i++)
                    {
                        arrAddedButtons.Add(((arrExists[i] as ContentControl).Content.ToString()).ToUpper());
                        for (int j = 0; j < stkItems.Children.Count; j++)
                        {
                            if (((arrExists[i] as ContentControl).Content.ToString()).ToUpper().Trim() == ((stkItems.Children[j] as CheckBox).Content.ToString()).ToUpper().Trim())
                            {
                                (stkItems.Children[j] as CheckBox).IsChecked = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Runs for any MenuItem click inside cntMenu. It collects the Content of every FButton in
        /// the right-clicked group, followed by each dropdown header of a split button. Then it
        /// executes Command when CommandParameter is set and raises OnMenuItemClick with the
        /// header, that list and GroupID. brd holds a CRibbonCustomizationGrid because cntMenu is
        /// attached only to groups built in customized mode.
        /// </summary>
        private void _menu_click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iCnt = 0;
                ArrayList arrBtns = new ArrayList();
                foreach (Control c in ((CRibbonCustomizationGrid)brd.Child).Children)
                {
                    if (c is FButton)
                    {
                        if ((c as FButton).Mode != SplitButtonMode.Split)
                        {
                            arrBtns.Add((c as FButton).Content.ToString());
                            iCnt = iCnt + 1;
                        }
                        if ((c as FButton).Mode == SplitButtonMode.Split)
                        {
                            arrBtns.Add((c as FButton).Content.ToString());
                            iCnt = iCnt + 1;
                            for (int i = 0; i < (c as FButton).Items.Count; i++)
                            {
                                arrBtns.Add(((c as FButton).Items[i] as MenuItem).Header.ToString());
                                iCnt = iCnt + 1;
                            }
                        }

                    }
                }

                // iCnt equals the number of entries added to arrBtns, so this loop only turns the
                // list into an array.
                string[] arrGrpComprisedOf = new string[iCnt];
                for (int j = 0; j < iCnt; j++)
                {
                    arrGrpComprisedOf[j] = arrBtns[j].ToString();
                }

                // Sender is set before Command runs so command code can read which MenuItem was
                // clicked.
                Sender = e.Source;
                if (CommandParameter != null)
                {
                    Command.Execute(CommandParameter);
                }
                MenuItemClick(new OnMenuItemClickEventArgs(((MenuItem)e.Source).Header.ToString(), arrGrpComprisedOf, GroupID));
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Moves the group strip one step back by increasing the left margin, undoing a
        /// btnScrollRight_Click step. It does nothing when no step has been taken or the margin is
        /// already 0.
        /// </summary>
        private void btnScrollLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (iRCount > 0)
                {
                    if (grdMain.Margin.Left != 0.0)
                    {
                        // The step is the width of the inner grid of Children[Count - 2] plus 15.
                        // With two or more groups that child is the last group's Border, because
                        // each later Border is followed by its GridSplitter.
                        grdMain.Margin = new Thickness(grdMain.Margin.Left + (((grdMain.Children[grdMain.Children.Count - 2] as Border).Child as Grid).ActualWidth + 15), grdMain.Margin.Top, grdMain.Margin.Right, grdMain.Margin.Bottom);
                        iRCount--;
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Shifts the strip left by one step, at most iExtraGroupsAdded times, and iRCount counts
        /// the steps so btnScrollLeft_Click can undo them. A last group 180 px wide moves the
        /// margin from 0 to -195.
        /// </summary>
        private void btnScrollRight_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (iRCount < iExtraGroupsAdded)
                {
                    grdMain.Margin = new Thickness(grdMain.Margin.Left - (((grdMain.Children[grdMain.Children.Count - 2] as Border).Child as Grid).ActualWidth + 15), grdMain.Margin.Top, grdMain.Margin.Right, grdMain.Margin.Bottom);
                    iRCount++;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Add a Group to the ribbon. Include Group Name.
        /// </summary>
        /// <param name="GroupName">Group Name to be given to the group.</param>
        /// <param name="Rows">Number of Rows of Buttons.</param>
        /// <param name="Columns">Number of Columns Of Buttons.</param>
        /// <returns></returns>
        public int AddGroup(string GroupName, int Rows, int Columns, bool bIsCustomizable)
        {
            // grp is the Border that AddGroup just created, so the name goes on the group's
            // Border; AddButton(text, name, GroupName, ...) finds groups by this name.
            int iGrpID = AddGroup(Rows, Columns, bIsCustomizable);
            grp.Name = GroupName;
            return iGrpID;
        }

        /// <summary>
        /// Adds Remaining items in the grouppanel. 
        /// </summary>
        /// <param name="menu"> The Split Button Which May/ May Not have Children.</param>
        /// <param name="row">Current Row Index.</param>
        /// <param name="col">Current Col Index.</param>
        /// <param name="grd">Grid Parent To The Split Button.</param>
        /// <param name="iMaxCol1">Highest column index used in the group.</param>
        private void AddItems(object menu, int row, int col, Grid grd, int iMaxCol1, object tag)
        {
            // Called by grp_SizeChanged when a group widens. The first dropdown item of the split
            // FButton becomes a button at the cell stored for it, and later items fill cells below
            // while rows remain. Any remaining items go into the last new button's own dropdown.
            // The original split button then loses its items and goes back to plain Button mode.
            // Exceptions are caught here and not traced.
            MyGroupStruct myGrpStruct = (MyGroupStruct)tag;
            try
            {
                if (menu is FButton && (menu as FButton).Mode == SplitButtonMode.Split)
                {
                    foreach (MenuItem mi in (menu as FButton).Items)
                    {
                        // The name is "btn_" plus the header stripped of / . * & - _ ( ) and
                        // spaces, the same rule UpdateCustomizedData and AddButton(text, groupID)
                        // use, so the generated names agree.
                        string strHeader = mi.Header.ToString().Replace("/", "");
                        strHeader = strHeader.Replace(".", "");
                        strHeader = strHeader.Replace("*", "");
                        strHeader = strHeader.Replace("&", "");
                        strHeader = strHeader.Replace("-", "");
                        strHeader = strHeader.Replace("_", "");
                        strHeader = strHeader.Replace(")", "");
                        strHeader = strHeader.Replace("(", "");
                        strHeader = strHeader.Replace(" ", "");
                        string strName = "btn_" + strHeader;

                        FButton fb = new FButton();
                        fb.ApplyStyle = ApplyStyle.Ribbon;
                        fb.Content = mi.Header.ToString();
                        // The cell comes from the group's stored layout info for this MenuItem,
                        // not from a computed position.
                        MyControlStruct mcs = myGrpStruct.GetInfo(mi);
                        Image img = mi.Icon as Image;

                        // A non-empty icon source makes an image-and-text button; without one, the
                        // text comes first and no image is set.
                        if (img != null && img.Source != null && (!string.IsNullOrEmpty(img.Source.ToString().Trim())))
                        {
                            Uri uriSource = new Uri(img.Source.ToString(), System.UriKind.RelativeOrAbsolute);
                            fb.ImageSource = new BitmapImage(uriSource);
                            fb.TextImageRelation = enumTextImageRelation.ImageBeforeText;
                        }
                        else
                        {
                            fb.TextImageRelation = enumTextImageRelation.TextBeforeImage;
                        }

                        fb.Mode = SplitButtonMode.Button;
                        fb.Name = strName;
                        Grid.SetColumn(fb, mcs.icol);
                        Grid.SetColumnSpan(fb, mcs.iColSpan);
                        FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                          new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                        // The measured text width plus 4 px.
                        dResizeColWidth = fntTxt.WidthIncludingTrailingWhitespace + 4;

                        Grid.SetRow(fb, mcs.irow);
                        Grid.SetRowSpan(fb, mcs.iRowSpan);
                        grd.Children.Add(fb);

                        int iResizeCol = Grid.GetColumn(fb);
                        double dWidthCol = grd.ColumnDefinitions[iResizeCol].Width.Value;

                        // When the text needs more room than the column has, the column becomes
                        // the text width plus 30 px, since both relations set above are
                        // side-by-side. The group's outer MaxWidth becomes the total of the inner
                        // column widths plus 10.
                        if ((dResizeColWidth + 10) > dWidthCol)
                        {
                            int iGrpCol = Grid.GetColumn(grd.Parent as Border);
                            grd.ColumnDefinitions[iResizeCol].Width = new GridLength(dResizeColWidth + (fb.TextImageRelation == enumTextImageRelation.ImageBeforeText || fb.TextImageRelation == enumTextImageRelation.TextBeforeImage ? 30 : 0), GridUnitType.Pixel);
                            double grdWidth = 0;
                            foreach (ColumnDefinition cd in grd.ColumnDefinitions)
                            {
                                grdWidth = grdWidth + cd.Width.Value;
                            }
                            (((grd.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol]).MaxWidth = grdWidth + 10;
                        }

                        // iMaxCol*2-1 is the last content column index, for example 5 for 3
                        // columns. The item must fall inside the group's columns for unfolding to
                        // continue.
                        if (mcs.icol <= myGrpStruct.iMaxCol * 2 - 1)
                        {
                            int irow1 = mcs.irow,
                                icnt = 1;
                            // With a single item there is nothing more to place; the original
                            // button is cleared below.
                            if ((menu as FButton).Items.Count > 1)
                            {
                                // An item that spans every content row (span iMaxRow*2-1, for
                                // example 5 for 3 rows) leaves no room below it, so no more items
                                // are stacked.
                                if (mcs.iRowSpan != myGrpStruct.iMaxRow * 2 - 1)
                                {
                                    // irow1 starts at the first item's grid row and rises by 1, so
                                    // at most iMaxRow - irow1 more items are placed. With 3 rows
                                    // and a first item at row 1, that is up to two.
                                    while (irow1 < myGrpStruct.iMaxRow)
                                    {
                                        // icnt indexes the next dropdown item still to place; when
                                        // it reaches Items.Count, every item has been placed.
                                        if ((menu as FButton).Items.Count == icnt) break;
                                        fb = new FButton();
                                        fb.ApplyStyle = ApplyStyle.Ribbon;
                                        MyControlStruct mcsItems = myGrpStruct.GetInfo((menu as FButton).Items[icnt]);
                                        fb.ImageSource = (((menu as FButton).Items[icnt] as MenuItem).Icon as Image).Source;
                                        fb.Content = mcsItems.Header;
                                        Grid.SetRow(fb, mcsItems.irow);
                                        Grid.SetRowSpan(fb, mcsItems.iRowSpan);
                                        Grid.SetColumn(fb, mcsItems.icol);
                                        fb.TextImageRelation = enumTextImageRelation.TextBeforeImage;
                                        Grid.SetColumnSpan(fb, mcsItems.iColSpan);
                                        fb.Mode = SplitButtonMode.Button;
                                        fb.ImageHeight = mcsItems.ImageHeight;
                                        grd.Children.Add(fb);

                                        int iResizeCol2 = Grid.GetColumn(fb);
                                        double dWidthCol2 = grd.ColumnDefinitions[iResizeCol].Width.Value;

                                        fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                                           new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                                        dResizeColWidth = fntTxt.WidthIncludingTrailingWhitespace + 4;
                                        if ((dResizeColWidth + 10) > dWidthCol2)
                                        {
                                            int iGrpCol2 = Grid.GetColumn(grd.Parent as Border);
                                            // Here the column gets the text width plus 40, and the
                                            // outer column grows by the change.
                                            grd.ColumnDefinitions[iResizeCol2].Width = new GridLength(dResizeColWidth + 40, GridUnitType.Pixel);
                                            (((grd.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol2]).Width = new GridLength((((grd.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol2]).Width.Value + (grd.ColumnDefinitions[iResizeCol].Width.Value - dWidthCol), GridUnitType.Pixel);
                                        }

                                        irow1 = irow1 + 1;
                                        icnt = icnt + 1;
                                    }
                                }
                                // Items left over after the stacking loop become the dropdown of
                                // the last button created, added at index i - 1 with a last
                                // argument of 23.
                                if ((menu as FButton).Items.Count > icnt)
                                {
                                    fb.Mode = SplitButtonMode.Split;
                                    for (int i = icnt; i < (menu as FButton).Items.Count; i++)
                                    {
                                        if (((menu as FButton).Items[i] as MenuItem).Icon != null)
                                        {
                                            if ((((menu as FButton).Items[i] as MenuItem).Icon as Image).Source != null)
                                            {
                                                fb.AddItem((((menu as FButton).Items[i]) as MenuItem).Header.ToString(),
                                                i - 1, ((((menu as FButton).Items[i]) as MenuItem).Icon as Image).Source.ToString(), 23);
                                            }
                                            else
                                            {
                                                fb.AddItem((((menu as FButton).Items[i]) as MenuItem).Header.ToString(),
                                                i - 1, "", 23);
                                            }
                                        }
                                        else
                                        {
                                            fb.AddItem((((menu as FButton).Items[i]) as MenuItem).Header.ToString(),
                                                i - 1, "", 23);
                                        }
                                    }
                                    // The outer MaxWidth becomes the total of the inner column
                                    // widths plus 70.
                                    int iGrpCol1 = Grid.GetColumn(grd.Parent as Border);
                                    double grdWidth1 = 0;
                                    foreach (ColumnDefinition cd in grd.ColumnDefinitions)
                                    {
                                        grdWidth1 = grdWidth1 + cd.Width.Value;
                                    }
                                    (((grd.Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1]).MaxWidth = grdWidth1 + 70;
                                }
                            }

                            (menu as FButton).Items.Clear();

                            (menu as FButton).Mode = SplitButtonMode.Button;
                            return;
                        }

                        // When the item falls outside the group's columns, the group's irow moves
                        // down one content row before the call below.
                        myGrpStruct.irow = myGrpStruct.irow + 2;
                        AddItems(mi, row, col, grd, iMaxCol1, tag);
                    }
                    (menu as FButton).Items.Clear();
                }
            }
            catch (Exception ex)
            {
                string strMsg = ex.Message;
                return;
            }
        }

        /// <summary>
        /// Reflows a group when its Border is resized after Loaded. If the Border is at least 68 px
        /// wider than its inner columns, a column is added and the first split button's dropdown is
        /// unfolded into it through AddItems. If it is narrower than the columns by dGrpWidth or
        /// more, the buttons in the last content column are folded into the dropdown of the lowest
        /// button in the column before, and that column is removed.
        /// </summary>
        private void grp_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes during the initial build come before Loaded and are ignored, so adding
            // groups and buttons does not start a reflow.
            if (!bLoad) return;

            Border brd = (sender as Border);
            Grid grd = ((brd.Child) as Grid);

            // This local hides the dGrpWidth field and sets the shrink threshold. It is 68 px, or
            // 60 × (ColumnSpan - 1) for the first child found in the rightmost column when that
            // span is above 1; a span of 3 gives 120.
            double dGrpWidth = 68;
            MyGroupStruct myGrp = grd.Tag as MyGroupStruct;

            int iMaxCol = 0, iMaxRow = 0;

            foreach (Control ct in grd.Children)
            {
                if (iMaxCol < Grid.GetColumn(ct))
                {
                    iMaxCol = Grid.GetColumn(ct);
                }
            }

            foreach (Control ct in grd.Children)
            {
                if (iMaxRow < Grid.GetRow(ct))
                {
                    iMaxRow = Grid.GetRow(ct);
                }
            }

            foreach (Control ct in grd.Children)
            {
                try
                {
                    if (Grid.GetColumn(ct) == iMaxCol)
                    {
                        if (Grid.GetColumnSpan(ct) > 1)
                        {
                            dGrpWidth = 60 * (Grid.GetColumnSpan(ct) - 1);
                        }
                        break;
                    }
                }
                catch { }
            }

            // iCnt counts slots. A plain button covers (ColumnSpan/2 + 1) × (RowSpan/2 + 1)
            // content cells, so grid spans 1 and 3 count as 1 and 2. A split button counts 1 plus
            // one per dropdown item.
            double iCnt = 0;
            try
            {
                foreach (Control ct in grd.Children)
                {
                    if (ct is FButton)
                    {
                        if ((ct as FButton).Mode == SplitButtonMode.Button)
                        {
                            int iSpan = Grid.GetColumnSpan(ct as FButton) / 2 + 1;
                            int iSpanRow = Grid.GetRowSpan(ct as FButton) / 2 + 1;
                            iCnt = iCnt + (iSpan) * (iSpanRow);
                        }
                        else
                        {
                            iCnt = iCnt + 1;
                            for (int i = 0; i < (ct as FButton).Items.Count; i++)
                            {
                                iCnt = iCnt + 1;
                            }
                        }
                    }
                }

                int iMaxRow1 = 0,
                    icnt = 0;
                iMaxRow1 = myGrp.iMaxRow;

                double dResult = Convert.ToDouble(iCnt / iMaxRow1);
                icnt = Convert.ToInt32(iCnt / iMaxRow1);

                if ((dResult - icnt) > 0)
                {
                    icnt++;
                }

                double dFwd = 0,
                      dApc = 0;

                // dFwd is the laid-out width of all inner columns, and dApc is the width the
                // Border actually has.
                for (int i = 0; i < grd.ColumnDefinitions.Count; i++)
                {
                    dFwd = dFwd + grd.ColumnDefinitions[i].ActualWidth;
                }
                dApc = brd.ActualWidth;

                if (dApc >= (dFwd + 68))//Add // 68 is width of the spacer column 62 + 2(Width of Splitter)+
                {
                    // The new pair follows AddGroup's pattern: a 1-px spacer, then a 60-px content
                    // column.
                    ColumnDefinition cSplitter = new ColumnDefinition();
                    cSplitter.Width = new GridLength(1, GridUnitType.Pixel);
                    grd.ColumnDefinitions.Add(cSplitter);
                    ColumnDefinition cButtons = new ColumnDefinition();
                    cButtons.Width = new GridLength(60, GridUnitType.Pixel);
                    grd.ColumnDefinitions.Add(cButtons);

                    int iColCount = 0;
                    int iButtonCounter = 0;
                    // iButtonCounter ends as the index of the first split FButton among the
                    // children, or as Children.Count when there is none.
                    foreach (Control ct in grd.Children)
                    {

                        if (ct is FButton)
                        {
                            if ((ct as FButton).Mode == SplitButtonMode.Split)
                            {

                                iColCount = (ct as FButton).Items.Count;
                                break;
                            }
                        }
                        iButtonCounter++;
                    }

                    if (iButtonCounter < 0)
                        return;


                    // irow is reset and iMaxCol raised before AddItems, so the widened column
                    // range is the one AddItems checks each item against.
                    myGrp.irow = 0;


                    myGrp.iMaxCol = myGrp.iMaxCol + 1;
                    AddItems(grd.Children[iButtonCounter], myGrp.irow + 1, iMaxCol + 2, grd, iMaxCol,
                                              myGrp);
                    // The child count is compared with the slot total computed above; either way
                    // the method ends after this branch.
                    if (grd.Children.Count >= iCnt)
                    {
                        return;
                    }
                }
                else if (dApc <= (dFwd - dGrpWidth))//Remove
                {
                    FButton fbmain = null;
                    List<object> arrSrc = new List<object>();
                    // For shrinking, the rightmost column is searched again, this time only among
                    // FButtons with non-empty Content.
                    iMaxCol = 0;

                    foreach (Control ct in grd.Children)
                    {
                        if (ct is FButton && !(string.IsNullOrEmpty((ct as FButton).Content.ToString())))
                        {
                            if (iMaxCol < Grid.GetColumn(ct))
                            {
                                iMaxCol = Grid.GetColumn(ct);
                            }
                        }
                    }

                    foreach (Control ct in grd.Children)
                    {
                        try
                        {
                            MyControlStruct mcs = (MyControlStruct)ct.Tag;

                            // Children in the rightmost column are the ones to fold. Among the
                            // FButtons two columns to the left, the one with the highest row
                            // becomes fbmain, the split button that receives them.
                            if (Grid.GetColumn(ct) == iMaxCol)
                            {
                                arrSrc.Add(ct);
                            }
                            if (Grid.GetColumn(ct) == (iMaxCol - 2))
                            {
                                if (ct as FButton != null)
                                {
                                    if (fbmain == null)
                                    {
                                        fbmain = ct as FButton;
                                    }
                                    else
                                    {
                                        if (Grid.GetRow((fbmain as FButton)) < Grid.GetRow(ct))
                                        {
                                            fbmain = ct as FButton;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    object[] obj = arrSrc.ToArray();
                    // PowerIndexComparer orders the candidates when there are more than two.
                    if (obj.Length > 2)
                    {
                        Array.Sort(obj, new PowerIndexComparer());
                    }

                    arrSrc.Clear();
                    int iDif = 1;

                    // Keeps only candidates whose rows follow 1, 3, 5 in order. Each match raises
                    // the wanted row by 2 and sets icnt2 to 0, so the next pass of the loop
                    // resumes scanning at index 1.
                    for (int icnt2 = 0; icnt2 < obj.Length; icnt2++)
                    {

                        if (Grid.GetRow(obj[icnt2] as Control) == iDif)
                        {
                            arrSrc.Add(obj[icnt2]);
                            icnt2 = 0;
                            iDif = iDif + 2;
                        }
                    }

                    obj = arrSrc.ToArray();

                    arrSrc.Clear();
                    int iRowCount = 1;
                    if (obj.Length > 0)
                    {
                        // fbmain switches to Split before it receives items.
                        fbmain.Mode = SplitButtonMode.Split;
                    }
                    for (int icnt1 = 0; icnt1 < obj.Length; icnt1++)
                    {
                        FButton fb = (obj[icnt1] as FButton) as FButton;
                        fb.ApplyStyle = ApplyStyle.Ribbon;
                        // A folded split button adds its own entry and then one entry per dropdown
                        // item, numbered in sequence; a plain button adds one entry. The
                        // background image takes precedence over the foreground image. Entries use
                        // a last argument of 24, or 25 for nested items.
                        if (fb.Mode == SplitButtonMode.Split)
                        {
                            if (fb.BackGroundImageSource != null)
                            {
                                if (fb.Content != null)
                                {
                                    fbmain.AddItem(fb.Content.ToString(), iRowCount++, fb.BackGroundImageSource.ToString(), 24);
                                }
                                else
                                {
                                    fbmain.AddItem("", iRowCount++, fb.BackGroundImageSource.ToString(), 24);
                                }
                            }
                            else if (fb.ImageSource != null)
                            {
                                if (fb.Content != null)
                                {
                                    fbmain.AddItem(fb.Content.ToString(), iRowCount++, fb.ImageSource.ToString(), 24);
                                }
                                else
                                {
                                    fbmain.AddItem("", iRowCount++, fb.ImageSource.ToString(), 24);
                                }
                            }
                            else if (fb.Content != null)
                            {
                                fbmain.AddItem(fb.Content.ToString(), iRowCount++, "", 24);
                            }
                            else
                            {
                                fbmain.AddItem("", iRowCount++, "", 24);
                            }
                            foreach (Object fbsd in fb.Items)
                            {
                                if ((fbsd as MenuItem).Header.ToString() != null)
                                {
                                    if ((((fbsd as MenuItem).Icon as Image).Source) != null)
                                    {
                                        fbmain.AddItem((fbsd as MenuItem).Header.ToString(), iRowCount++, ((fbsd as MenuItem).Icon as Image).Source.ToString(), 25);
                                    }
                                    else
                                    {
                                        fbmain.AddItem((fbsd as MenuItem).Header.ToString(), iRowCount++);
                                    }
                                }
                                else
                                {
                                    fbmain.AddItem("", iRowCount++);
                                }
                            }
                        }
                        else
                        {
                            if (fb.BackGroundImageSource != null)
                            {
                                if (fb.Content != null)
                                {
                                    fbmain.AddItem(fb.Content.ToString(), iRowCount++, fb.BackGroundImageSource.ToString(), 24);
                                }
                                else
                                {
                                    fbmain.AddItem("", iRowCount++, fb.BackGroundImageSource.ToString(), 24);
                                }
                            }
                            else if (fb.ImageSource != null)
                            {
                                if (fb.Content != null)
                                {
                                    fbmain.AddItem(fb.Content.ToString(), iRowCount++, fb.ImageSource.ToString(), 24);
                                }
                                else
                                {
                                    fbmain.AddItem("", iRowCount++, fb.ImageSource.ToString(), 24);
                                }
                            }
                            else if (fb.Content != null)
                            {
                                fbmain.AddItem(fb.Content.ToString(), iRowCount++, "", 24);
                            }
                            else
                            {
                                fbmain.AddItem("", iRowCount++, "", 24);
                            }
                        }
                        // obj is a separate array, so removing from grd.Children does not affect
                        // this loop.
                        grd.Children.Remove(fb);
                    }
                    // After folding, the group loses one column: iMaxCol drops by one and the last
                    // spacer and content column definitions are removed.
                    if (obj.Length > 0)
                    {
                        myGrp.iMaxCol--;
                        grd.ColumnDefinitions.RemoveAt(grd.ColumnDefinitions.Count - 1);
                        grd.ColumnDefinitions.RemoveAt(grd.ColumnDefinitions.Count - 1);
                    }
                }

            }

            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }

        }

        /// <summary>
        /// Add a Normal Button to the Proposed Group.
        /// </summary>
        /// <param name="ButtonText"> Text of the Button</param>
        /// <param name="GroupID"> ID Generated of earlier group added.</param>
        ///
        public void AddButton(string ButtonText, string ButtonName, int GroupID, int Row, int Column, int RowSpan, int ColumnSpan, HorizontalAlignment Center, bool CalledFromXML)
        {
            // Finds the group whose Border Tag equals GroupID. If the group already has iMaxRow ×
            // iMaxCol children, the text goes into the last child's dropdown, that child must be
            // an FButton, and only the outer column's MaxWidth grows. Otherwise a new FButton is
            // placed, recorded with FillInfo, and its column is widened to fit the text.
            Border grd = null;
            MyGroupStruct myGrpStruct = null;
            try
            {
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        if (Convert.ToInt32(grd.Tag) == GroupID)
                        {
                            Grid tbl = (grd.Child) as Grid;
                            myGrpStruct = (MyGroupStruct)tbl.Tag;

                            // Capacity counts every child of the inner grid; with 3 rows and 2
                            // columns, the seventh add is folded into the dropdown.
                            if (tbl.Children.Count >= (myGrpStruct.iMaxRow * myGrpStruct.iMaxCol))
                            {
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Placement = PlacementMode.Bottom;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Mode = SplitButtonMode.Split;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).AddItem(ButtonText, 1, "", 24);
                                // Positions from XML are stored grid indexes and are used as they
                                // are; others are converted as for a new button.
                                if (CalledFromXML)
                                {
                                    myGrpStruct.FillInfo(ButtonText, Row, Column, RowSpan, ColumnSpan);
                                }
                                else
                                {
                                    // Caller coordinates become grid indexes: a value above 0 maps
                                    // to value*2+1, anything else to 1, and a span n becomes 2n-1.
                                    // Row 0 gives 1, Row 1 gives 3, Row 2 gives 5, and RowSpan 2
                                    // gives 3, covering the spacer in between.
                                    myGrpStruct.FillInfo(ButtonText, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1), (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1), (RowSpan * 2) - 1, (ColumnSpan * 2) - 1);
                                }
                                // This FButton only measures the text with default font settings
                                // and is never shown.
                                FButton fb = new FButton();
                                fb.Content = ButtonText;
                                FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                                       new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                                double dWidth = fntTxt.WidthIncludingTrailingWhitespace;

                                // MaxWidth grows by the text width plus 10; Width is not changed.
                                int iGrpCol = Grid.GetColumn(((tbl.Children[tbl.Children.Count - 1] as FButton).Parent as Grid).Parent as Border);
                                ((grd.Parent as Grid).ColumnDefinitions[iGrpCol]).MaxWidth = ((grd.Parent as Grid).ColumnDefinitions[iGrpCol]).MaxWidth + dWidth + 10;
                                break;
                            }
                            FButton fbut = new FButton();
                            fbut.ApplyStyle = ApplyStyle.Ribbon;
                            fbut.Name = ButtonName;
                            // Clicks go through btnCmd_Click to ButtonClick and OnClick.
                            fbut.Click += new RoutedEventHandler(btnCmd_Click);
                            fbut.Content = ButtonText;
                            fbut.Mode = SplitButtonMode.Button;
                            fbut.TextHorizontalAlignment = Center;
                            fbut.TextVerticalAlignment = System.Windows.VerticalAlignment.Center;
                            fbut.TextImageRelation = enumTextImageRelation.ImageBeforeText;
                            if (CalledFromXML)
                            {
                                Grid.SetColumn(fbut, Column);
                                Grid.SetRow(fbut, Row);
                                Grid.SetRowSpan(fbut, RowSpan);
                                Grid.SetColumnSpan(fbut, ColumnSpan);
                            }
                            else
                            {
                                // The same conversion as in the folded case: Column 0 gives grid
                                // column 1 and Column 1 gives 3.
                                Grid.SetColumn(fbut, (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1));
                                Grid.SetRow(fbut, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1));
                                Grid.SetRowSpan(fbut, (RowSpan * 2) - 1);
                                Grid.SetColumnSpan(fbut, (ColumnSpan * 2) - 1);
                            }
                            myGrpStruct.FillInfo(fbut);
                            FormattedText fntTxtBtn = new FormattedText(fbut.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                            new Typeface(fbut.FontFamily, fbut.FontStyle, fbut.FontWeight, fbut.FontStretch), fbut.FontSize, Brushes.Black);
                            double iCont = fntTxtBtn.WidthIncludingTrailingWhitespace;
                            // The Tag holds the layout in grid indexes; for non-negative Row and
                            // Column it matches the cell set above.
                            fbut.Tag = new MyControlStruct(Row * 2 + 1, Column * 2 + 1, RowSpan * 2 - 1, ColumnSpan * 2 - 1, fbut.Mode);
                            (grd.Child as Grid).Children.Add(fbut);

                            int iResizeCol1 = Grid.GetColumn(fbut);
                            double dWidthCol1 = (grd.Child as Grid).ColumnDefinitions[iResizeCol1].Width.Value;
                            // Text 75 px wide in a 60-px column makes the column 85 px. The outer
                            // group column grows by 25 px and its MaxWidth is pinned to the new
                            // width.
                            if ((iCont + 10) > dWidthCol1)
                            {
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol1].Width = new GridLength(iCont + 10, GridUnitType.Pixel);
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol1].MaxWidth = iCont + 10;

                                int iGrpCol1 = Grid.GetColumn((((grd.Child as Grid).Parent as Border)));
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].Width = new GridLength((((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].Width.Value + ((grd.Child as Grid).ColumnDefinitions[iResizeCol1].Width.Value - dWidthCol1), GridUnitType.Pixel);
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].MaxWidth = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].Width.Value;

                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);                
            }
        }

        /// <summary>
        /// Adds A Button with only the image included in it.
        /// </summary>
        /// <param name="GroupID">Group Int ID Returning by the Add Group Method.</param>
        /// <param name="ImagePath"> Absolute Path having the Image, can be a server path/ local system path here such as http:// || c:\\</param>
        /// <param name="ImageHeight"> Height of the Image that is to be included in the Button.</param>
        public void AddImageButton(int GroupID, string ButtonName, string ImagePath, int ImageHeight, int Row, int Column, int RowSpan, int ColumnSpan, bool CalledFromXML)
        {
            // Follows the same flow as AddButton, but the image goes into BackGroundImageSource
            // and Content stays empty. ImagePath is parsed as a relative or absolute Uri. When the
            // group is full, an item with empty text and this image is added to the last child's
            // dropdown.
            Border grd = null;
            MyGroupStruct myGrpStruct = null;
            try
            {
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        if (Convert.ToInt32(grd.Tag) == GroupID)
                        {
                            Grid tbl = (grd.Child) as Grid;
                            myGrpStruct = (MyGroupStruct)tbl.Tag;

                            if (tbl.Children.Count >= (myGrpStruct.iMaxRow * myGrpStruct.iMaxCol))
                            {
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Placement = PlacementMode.Bottom;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Mode = SplitButtonMode.Split;
                                Image img = new Image();
                                // An ImagePath that does not parse as a Uri throws here, and the
                                // catch traces it.
                                Uri uriSource = new Uri(ImagePath, System.UriKind.RelativeOrAbsolute);
                                img.Source = new BitmapImage(uriSource);
                                (tbl.Children[tbl.Children.Count - 1] as FButton).AddItem("", 1, ImagePath, 24);
                                if (CalledFromXML)
                                {
                                    myGrpStruct.FillInfo(img, Row, Column, RowSpan, ColumnSpan, enumImageAlign.MiddleCenter, ImageHeight);
                                    break;
                                }
                                else
                                {
                                    myGrpStruct.FillInfo(img, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1), (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1), (RowSpan * 2) - 1, (ColumnSpan * 2) - 1, enumImageAlign.MiddleCenter, ImageHeight);
                                }
                                break;
                            }
                            FButton fb = new FButton();
                            fb.ApplyStyle = ApplyStyle.Ribbon;
                            fb.Name = ButtonName;
                            fb.Click += new RoutedEventHandler(btnCmd_Click);
                            Image img1 = new Image();
                            Uri uriSource1 = new Uri(ImagePath, System.UriKind.RelativeOrAbsolute);
                            fb.TextImageRelation = enumTextImageRelation.ImageBeforeText;
                            fb.Mode = SplitButtonMode.Button;
                            fb.Content = "";
                            fb.ImageHeight = ImageHeight;
                            fb.BackGroundImageSource = new BitmapImage(uriSource1);
                            if (CalledFromXML)
                            {
                                Grid.SetColumn(fb, Column);
                                Grid.SetRow(fb, Row);
                                Grid.SetRowSpan(fb, RowSpan);
                                Grid.SetColumnSpan(fb, ColumnSpan);
                            }
                            else
                            {
                                Grid.SetColumn(fb, (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1));
                                Grid.SetRow(fb, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1));
                                Grid.SetRowSpan(fb, (RowSpan * 2) - 1);
                                Grid.SetColumnSpan(fb, (ColumnSpan * 2) - 1);
                            }
                            myGrpStruct.FillInfo(fb);
                            // The 60 is replaced at once: Content was just set to "", which is not
                            // null, so dWidth becomes the measured width of empty text.
                            double dWidth = 60; //Width of the Grid.
                            if (fb.Content != null)
                            {
                                FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                               new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                                dWidth = fntTxt.WidthIncludingTrailingWhitespace;
                            }
                            fb.Tag = new MyControlStruct(Row * 2 + 1, Column * 2 + 1, RowSpan * 2 - 1, ColumnSpan * 2 - 1, fb.Mode);
                            (grd.Child as Grid).Children.Add(fb);

                            int iResizeCol = Grid.GetColumn(fb);
                            double dWidthCol = (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width.Value;
                            if ((dWidth + 10) > dWidthCol)
                            {
                                int iGrpCol = Grid.GetColumn((((grd.Child as Grid).Parent as Border)));
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width = new GridLength(dWidth + 10, GridUnitType.Pixel);
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].MaxWidth = dWidth + 10;
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width = new GridLength((((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value + ((grd.Child as Grid).ColumnDefinitions[iResizeCol].Width.Value - dWidthCol), GridUnitType.Pixel);
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].MaxWidth = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value;
                            }

                            // irow moves down one content row, which is two grid rows, after each
                            // add.
                            myGrpStruct.irow = myGrpStruct.irow + 2;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);    
            }
        }

        /// <summary>
        /// Adds a normal Button with Text and Image as well, alignment of image and text can be determined.
        /// </summary>
        /// <param name="ButtonText">Text to be put in the button.</param>
        /// <param name="GroupID">Group Int ID Returning by the Add Group Method.</param>
        /// <param name="ImagePath">Absolute Path having the Image, can be a server path/ local system path here such as http:// || c:\\ </param>
        /// <param name="Row">Row of the button.</param>
        /// <param name="Column">Column of the button.</param>
        /// <param name="ImageHeight">Image Height to be specified.</param>
        /// <param name="TextImageRelation">This Enum Specifies the Relation between Text and Image,
        /// Image can be positioned Left/Right/Above/Bottom in comparison with Text.</param>
        /// 
        public void AddImageandTextButton(string ButtonText, string ButtonName, int GroupID, string ImagePath, int Row, int Column, int RowSpan, int ColumnSpan, int ImageHeight, enumTextImageRelation TextImageRelation, bool CalledFromXML, bool bAddDisabled)
        {
            // Works like AddImageButton, but with text and with the image as ImageSource, laid out
            // according to TextImageRelation. With bAddDisabled, the name goes into lstDisabled
            // even when no group matches. The button then starts disabled, and EnableButton will
            // not enable it.
            Border grd = null;
            MyGroupStruct myGrpStruct = null;

            if (bAddDisabled)
            {
                lstDisabled.Add(ButtonName);
            }

            try
            {
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        if (Convert.ToInt32(grd.Tag) == GroupID)
                        {
                            Grid tbl = (grd.Child) as Grid;
                            myGrpStruct = (MyGroupStruct)tbl.Tag;

                            if (tbl.Children.Count >= (myGrpStruct.iMaxRow * myGrpStruct.iMaxCol))
                            {
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Placement = PlacementMode.Bottom;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Mode = SplitButtonMode.Split;
                                Image img = new Image();
                                Uri uriSource = new Uri(ImagePath, System.UriKind.RelativeOrAbsolute);
                                img.Source = new BitmapImage(uriSource);
                                (tbl.Children[tbl.Children.Count - 1] as FButton).AddItem(ButtonText, 1, ImagePath, 24);
                                if (CalledFromXML)
                                {
                                    myGrpStruct.FillInfo(ButtonText, img, Row, Column, RowSpan, ColumnSpan, enumImageAlign.MiddleCenter, 24);
                                    break;
                                }
                                else
                                {
                                    myGrpStruct.FillInfo(ButtonText, img, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1), (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1), (RowSpan * 2) - 1, (ColumnSpan * 2) - 1, enumImageAlign.MiddleCenter, 24);
                                }
                                break;
                            }
                            FButton fb = new FButton();
                            fb.ApplyStyle = ApplyStyle.Ribbon;
                            fb.Name = ButtonName;
                            fb.Click += new RoutedEventHandler(btnCmd_Click);
                            Image img1 = new Image();
                            Uri uriSource1 = new Uri(ImagePath, System.UriKind.RelativeOrAbsolute);
                            fb.Mode = SplitButtonMode.Button;
                            // Two spaces are appended to the text unless it comes from XML and
                            // already ends in two spaces. Saved content includes those spaces, so
                            // it is not padded again on reload.
                            fb.Content = (CalledFromXML && ButtonText != null && ButtonText.EndsWith("  ")) ? ButtonText : ButtonText + "  ";
                            fb.ImageHeight = ImageHeight;
                            fb.TextImageRelation = TextImageRelation;
                            fb.ImageSource = new BitmapImage(uriSource1);

                            fb.IsEnabled = !bAddDisabled;
                            if (CalledFromXML)
                            {
                                Grid.SetColumn(fb, Column);
                                Grid.SetRow(fb, Row);
                                Grid.SetRowSpan(fb, RowSpan);
                                Grid.SetColumnSpan(fb, ColumnSpan);
                            }
                            else
                            {
                                Grid.SetColumn(fb, (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1));
                                Grid.SetRow(fb, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1));
                                Grid.SetRowSpan(fb, (RowSpan * 2) - 1);
                                Grid.SetColumnSpan(fb, (ColumnSpan * 2) - 1);
                            }

                            myGrpStruct.FillInfo(fb);
                            FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                                  new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                           double dWidth = fntTxt.WidthIncludingTrailingWhitespace; 
                            
                            
                            fb.Tag = new MyControlStruct(Row * 2 + 1, Column * 2 + 1, RowSpan * 2 - 1, ColumnSpan * 2 - 1, fb.Mode);
                            (grd.Child as Grid).Children.Add(fb);

                            int iResizeCol = Grid.GetColumn(fb);
                            double dWidthCol = (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width.Value;
                            // The width threshold is the text plus 22. The new column width is the
                            // text plus 30 for side-by-side relations and plus 4 otherwise, with
                            // MaxWidth set to the text plus 30. 70-px text beside its image in a
                            // 60-px column gives 100 px, and the outer group column grows by 40.
                            if ((dWidth + 22) > dWidthCol)
                            {
                                int iGrpCol = Grid.GetColumn((((grd.Child as Grid).Parent as Border)));
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width = new GridLength(dWidth + (TextImageRelation == enumTextImageRelation.ImageBeforeText || TextImageRelation == enumTextImageRelation.TextBeforeImage ? 30 : 4), GridUnitType.Pixel);
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].MaxWidth = dWidth + 30;
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width = new GridLength((((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value + ((grd.Child as Grid).ColumnDefinitions[iResizeCol].Width.Value - dWidthCol), GridUnitType.Pixel);
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].MaxWidth = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value;
                            }
                            myGrpStruct.irow = myGrpStruct.irow + 2;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Adds Normal Control to the Panel on the Ribbon.
        /// </summary>
        /// <param name="ButtonText"> Text of the Control.</param>
        /// <param name="ButtonName">Name stored in the Tag of the Control.</param>
        /// <param name="GroupName">Name of the group the Control is added to.</param>
        /// 
        public void AddButton(string ButtonText, string ButtonName, string GroupName, int Row, int Column, int RowSpan, int ColumnSpan, bool CalledFromXML)
        {
            // Finds the group by Border Name, which AddGroup(string, ...) sets, and adds a text
            // FButton without checking capacity. ButtonName goes into Tag, not Name, so
            // EnableButton, SetButtonText and IsButtonEnabled, which match on Name, cannot find
            // the button by it.
            Border grd = null;
            try
            {
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        // Groups made by the plain AddGroup have an empty Border Name, so they
                        // never match a non-empty GroupName.
                        if (grd.Name.ToString() == GroupName)
                        {
                            MyGroupStruct myGrpStruct = (MyGroupStruct)((grd.Child) as Grid).Tag;
                            FButton fb = new FButton();
                            fb.ApplyStyle = ApplyStyle.Ribbon;
                            fb.Content = ButtonText;
                            fb.Tag = ButtonName;
                            fb.Click += new RoutedEventHandler(btnCmd_Click);
                            fb.TextImageRelation = enumTextImageRelation.ImageBeforeText;
                            if (CalledFromXML)
                            {
                                Grid.SetColumn(fb, Column);
                                Grid.SetRow(fb, Row);
                                Grid.SetRowSpan(fb, RowSpan);
                                Grid.SetColumnSpan(fb, ColumnSpan);
                            }
                            else
                            {
                                Grid.SetColumn(fb, (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1));
                                Grid.SetRow(fb, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1));
                                Grid.SetRowSpan(fb, (RowSpan * 2) - 1);
                                Grid.SetColumnSpan(fb, (ColumnSpan * 2) - 1);
                            }
                            myGrpStruct.FillInfo(fb);
                            FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                            new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                            double iCont = fntTxt.WidthIncludingTrailingWhitespace;
                            (grd.Child as Grid).Children.Add(fb);

                            int iResizeCol = Grid.GetColumn(fb);
                            double dWidthCol = (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width.Value;
                            if ((iCont + 10) > dWidthCol)
                            {
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width = new GridLength(iCont + 10, GridUnitType.Pixel);
                                int iGrpCol = Grid.GetColumn((((grd.Child as Grid).Parent as Border)));
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].Width = new GridLength(iCont + 10, GridUnitType.Pixel);
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol].MaxWidth = iCont + 10;
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width = new GridLength((((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value + ((grd.Child as Grid).ColumnDefinitions[iResizeCol].Width.Value - dWidthCol), GridUnitType.Pixel);
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].MaxWidth = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value;
                            }

                            myGrpStruct.irow = myGrpStruct.irow + 2;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);    
            }
        }

        /// <summary>
        /// Preview handler used by AddCustomControl and AddButton(text, groupID). It raises
        /// OnBtnClick with the mouse event args, sets Sender, executes Command when
        /// CommandParameter is set, then calls ButtonClick. As a tunnelling preview event, it fires
        /// on the press, before the hosted control handles it.
        /// </summary>
        public void btnCmd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OnBtnClick != null)
            {
                OnBtnClick(sender, e);
            }
            Sender = sender;
            if (CommandParameter != null)
            {
                Command.Execute(CommandParameter);
            }

            ButtonClick(new OnClickEventArgs(((FrameworkElement)(sender)).Name));
        }
        /// <summary>
        /// Click path for FButtons made by the Add* methods. It follows the same order as the
        /// preview handler, but OnBtnClick gets null event args.
        /// </summary>
        private void btnCmd_Click(object sender, RoutedEventArgs e)
        {
            if (OnBtnClick != null)
            {
                OnBtnClick(sender, null);
            }
            Sender = sender;
            if (CommandParameter != null)
            {
                Command.Execute(CommandParameter);
            }
            ButtonClick(new OnClickEventArgs(((FrameworkElement)(sender)).Name));
        }
        /// <summary>
        /// Records the new width in MainGridActualWidth.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size sz = e.NewSize;
            MainGridActualWidth = sz.Width;
        }

        /// <summary>
        /// Copies every child of every group into tbRibbon as a Menu holding one MenuItem whose
        /// Header is a new FButton with the same Name, which lets EnableDisableButton find it. A
        /// child with an image becomes a 39-px image item with its text as tooltip. A text-only
        /// child gets a 67-px item, widened to text + 25 when the text is over 60 px. Each call
        /// adds a full new set, and a non-FButton child ends the copy through the catch.
        /// </summary>
        public void ConvertToToolBar()
        {
            try
            {
                foreach (FrameworkElement c in grdMain.Children)
                {
                    if (c is Border)
                    {
                        Grid g = (((c as Border).Child) as Grid);
                        if (g.Children.Count > 0)
                        {
                            foreach (Control ct in g.Children)
                            {
                                Menu tbrbtn = new Menu();
                                tbrbtn.Background = Brushes.Transparent;
                                MenuItem mi = new MenuItem();
                                mi.Background = Brushes.Transparent;
                                mi.Width = 67;
                                mi.Height = 30;
                                FButton fb = new FButton();
                                fb.ApplyStyle = ApplyStyle.Ribbon;
                                fb.TextImageRelation = enumTextImageRelation.ImageBeforeText;
                                // Toolbar items report clicks through
                                // btn_PreviewMouseLeftButtonDown, which does not set Sender or run
                                // Command.
                                fb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btn_PreviewMouseLeftButtonDown);
                                fb.Mode = SplitButtonMode.Button;
                                fb.TextVerticalAlignment = VerticalAlignment.Center;
                                fb.Name = (ct as FButton).Name;
                                fb.Background = Brushes.Transparent;

                                if ((ct as FButton).ImageSource != null)
                                {
                                    mi.Width = 39;
                                    fb.ImageHeight = 18;
                                    if ((ct as FButton).Content != null)
                                    {
                                        fb.ToolTip = (ct as FButton).Content;
                                    }
                                    Image img = new Image();
                                    img.Source = (ct as FButton).ImageSource;

                                    fb.ImageSource = img.Source;
                                }
                                if ((ct as FButton).Content != null && (ct as FButton).ImageSource == null)
                                {
                                    fb.Content = (ct as FButton).Content;


                                    FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                                      new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                                    dResizeColWidth = fntTxt.WidthIncludingTrailingWhitespace;

                                    if (dResizeColWidth > 60)
                                    {
                                        mi.Width = dResizeColWidth + 25;
                                    }


                                }
                                mi.Header = fb;
                                tbrbtn.Items.Add(mi);
                                tbRibbon.Items.Add(tbrbtn);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Raises only OnBtnClick and ButtonClick; Command and Sender are left alone for toolbar
        /// clicks.
        /// </summary>
        private void btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OnBtnClick != null)
            {
                OnBtnClick(sender, e);
            }
            ButtonClick(new OnClickEventArgs(((FButton)(sender)).Name));
        }

        public event OnClickEventHandler OnClick;
        /// <summary>
        /// Counts the click and raises OnClick, but only when OnClick has a subscriber; without
        /// one, nothing is tallied. The button's entry is removed and added again with count + 1
        /// and the current GroupID, the group last pressed. A first click gives 1, and a third
        /// turns 2 into 3. Exceptions from the handler are swallowed.
        /// </summary>
        public void ButtonClick(OnClickEventArgs e)
        {
            if (OnClick != null)
            {
                try
                {
                    int iCount = -1;
                    foreach (ButtonClickStruct bscs in arrLstBtns)
                    {
                        if (e.ButtonName == bscs.strButtonName)
                        {
                            iCount = bscs.iClickCount;
                            // break follows the Remove at once, so the enumerator is not advanced
                            // after the list changes.
                            arrLstBtns.Remove(bscs);
                            break;
                        }
                    }

                    ButtonClickStruct objBtnClick = new ButtonClickStruct();
                    objBtnClick.iGroupID = GroupID;
                    objBtnClick.strButtonName = e.ButtonName;
                    objBtnClick.iClickCount = ((iCount == -1) ? 1 : iCount + 1);
                    arrLstBtns.Add(objBtnClick);

                    OnClick(this, e);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shrinks the control to the toolbar's height, hides the groups and the scroll strip, and
        /// shows tbRibbon.
        /// </summary>
        public void Minimize()
        {
            this.Height = tbRibbon.Height;
            MainGrid.Visibility = Visibility.Collapsed;

            if (iExtraGroupsAdded > 0)
            {
                ScrollGrid.Visibility = Visibility.Collapsed;
            }
            tbRibbon.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Restores the height captured in the constructor; bShowScroll decides whether the scroll
        /// strip shows, and only when extra groups exist.
        /// </summary>
        public void Maximize(bool bShowScroll)
        {
            this.Height = dUserControlHeight;
            MainGrid.Visibility = Visibility.Visible;
            if (iExtraGroupsAdded > 0)
            {
                //To Force Show Scroll on UI
                ScrollGrid.Visibility = bShowScroll ? Visibility.Visible : Visibility.Collapsed;
            }
            tbRibbon.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Switches between the Minimize state and the Maximize(true) state.
        /// </summary>
        public void btnToggle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainGrid.Visibility == System.Windows.Visibility.Collapsed)
                {
                    this.Height = dUserControlHeight;
                    MainGrid.Visibility = Visibility.Visible;
                    if (iExtraGroupsAdded > 0)
                    {
                        ScrollGrid.Visibility = Visibility.Visible;
                    }
                    tbRibbon.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.Height = tbRibbon.Height;
                    MainGrid.Visibility = Visibility.Collapsed;
                    if (iExtraGroupsAdded > 0)
                    {
                        ScrollGrid.Visibility = Visibility.Collapsed;
                    }
                    tbRibbon.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);    
            }
        }
        private void FButtonInformation(object fbtn)
        {
            if (fbtn != null) { }
        }
        /// <summary>
        /// From here on grp_SizeChanged reacts to resizes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bLoad = true;
        }

        /// <summary>
        /// Adds Custom Controls In The Ribbon.
        /// </summary>
        /// <param name="ButtonText">Button/Control Text</param>
        /// <param name="ControlName">Name oF the Control It's the Name By which it is identified on teh form.</param>
        /// <param name="control">Control which is to be placed under a button.</param>
        /// <param name="GroupID">Is the ID of the Group that is been returned by add Group method.</param>
        /// <param name="ImagePath">Image Path.</param>
        /// <param name="Row">Row No.</param>
        /// <param name="Column">Column NO.</param>
        /// <param name="RowSpan">Row Let it Be 1.</param>
        /// <param name="ColumnSpan">Column Let it Be 1.</param>
        /// <param name="ImageHeight">Image Height Specify any image you want to play with.</param>
        /// <param name="TextImageRelation">Image and Text Relationship.</param>
        /// 
        public void AddCustomControl(string ButtonText, string ControlName, object control, int GroupID, string ImagePath,
        int Row, int Column, int RowSpan, int ColumnSpan, int ImageHeight, enumTextImageRelation TextImageRelation)
        {
            // Hosts any FrameworkElement inside a transparent, borderless Button in the group.
            // Bindings to the Button's ActualWidth and ActualHeight size the element to fill the
            // cell. Clicks arrive through btnCmd_PreviewMouseLeftButtonDown. When the group is
            // full, only ButtonText and ImagePath go into the last child's dropdown, and the
            // control itself is not placed.
            Border grd = null;
            MyGroupStruct myGrpStruct = null;
            try
            {
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        if (Convert.ToInt32(grd.Tag) == GroupID)
                        {
                            Grid tbl = (grd.Child) as Grid;
                            myGrpStruct = (MyGroupStruct)tbl.Tag;
                            if (tbl.Children.Count >= (myGrpStruct.iMaxRow * myGrpStruct.iMaxCol))
                            {
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Placement = PlacementMode.Bottom;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Mode = SplitButtonMode.Split;
                                Image img = new Image();
                                Uri uriSource = new Uri(ImagePath, System.UriKind.RelativeOrAbsolute);
                                img.Source = new BitmapImage(uriSource);
                                (tbl.Children[tbl.Children.Count - 1] as FButton).AddItem(ButtonText, 1, ImagePath, 24);
                                myGrpStruct.FillInfo(ButtonText, img, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1), (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1), (RowSpan * 2) - 1, (ColumnSpan * 2) - 1, enumImageAlign.MiddleCenter, 24);
                                break;
                            }
                            Button fb = new Button();
                            fb.Name = ControlName;
                            fb.Background = Brushes.Transparent;
                            fb.BorderThickness = new Thickness(0);
                            fb.BorderBrush = Brushes.Transparent;
                            fb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnCmd_PreviewMouseLeftButtonDown);
                            Grid.SetColumn(fb, (((Column > 0) ? Column : 1) * 2) + ((Column > 0) ? 1 : -1));
                            Grid.SetRow(fb, (((Row > 0) ? Row : 1) * 2) + ((Row > 0) ? 1 : -1));
                            Grid.SetRowSpan(fb, (RowSpan * 2) - 1);
                            Grid.SetColumnSpan(fb, (ColumnSpan * 2) - 1);
                            myGrpStruct.FillInfo(fb);
                            Grid g = new Grid();
                            // The margin of -2 on the left and top shifts the hosted control 2 px
                            // up and left inside the Button.
                            g.Margin = new Thickness(-2, -2, 0, 0);
                            FrameworkElement fw = new FrameworkElement();
                            // control must be a FrameworkElement; otherwise the cast throws and
                            // the catch traces it.
                            fw = (FrameworkElement)control;
                            g.Children.Add(fw);
                            fb.Content = g;
                            // Width and Height follow the host Button's laid-out size, so the
                            // control resizes with its cell.
                            Binding wdth = new Binding("ActualWidth");
                            wdth.Source = fb;
                            fw.SetBinding(FrameworkElement.WidthProperty, wdth);

                            Binding dth = new Binding("ActualHeight");
                            dth.Source = fb;
                            fw.SetBinding(FrameworkElement.HeightProperty, dth);
                            fb.Tag = new MyControlStruct(Row * 2 + 1, Column * 2 + 1, RowSpan * 2 - 1, ColumnSpan * 2 - 1, SplitButtonMode.Button);
                            (grd.Child as Grid).Children.Add(fb);
                            myGrpStruct.irow = myGrpStruct.irow + 2;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);    
            }
        }
        /// <summary>
        /// Appends a full layout element for strFormName, with Group-n elements and button elements
        /// in the attribute order the readers expect, and saves. Any earlier element for the form
        /// stays in place, and the readers use the first element with that name.
        /// </summary>
        public void Close()
        {
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(strFilename);
                XmlElement root = xmlDoc.DocumentElement;
                XmlElement frmNode = xmlDoc.CreateElement(strFormName);
                root.AppendChild(frmNode);

                foreach (FrameworkElement c in grdMain.Children)
                {
                    if (c is Border)
                    {
                        Border br = (c as Border);
                        Grid g = (br.Child as Grid);
                        if (g.Children.Count > 0)
                        {
                            XmlElement grpNode = xmlDoc.CreateElement("Group-" + br.Tag);
                            grpNode.SetAttribute("GroupID", c.Tag.ToString());
                            grpNode.SetAttribute("Row", (g.Tag as MyGroupStruct).iMaxRow.ToString());
                            grpNode.SetAttribute("Column", (g.Tag as MyGroupStruct).iMaxCol.ToString());
                            grpNode.SetAttribute("IsCustomizable", (g.Tag as MyGroupStruct).bCustomize.ToString());
                            frmNode.AppendChild(grpNode);

                            foreach (Control ct in g.Children)
                            {
                                if (ct is FButton)
                                {
                                    XmlElement btnNode = xmlDoc.CreateElement((ct as FButton).Name.ToString());
                                    btnNode.SetAttribute("Clicks", "0");
                                    btnNode.SetAttribute("GroupID", (((ct as FButton).Parent as Grid).Parent as Border).Tag.ToString());
                                    btnNode.SetAttribute("Content", (ct as FButton).Content.ToString());
                                    btnNode.SetAttribute("Row", Grid.GetRow(ct as FButton).ToString());
                                    btnNode.SetAttribute("Column", Grid.GetColumn(ct as FButton).ToString());
                                    btnNode.SetAttribute("RowSpan", Grid.GetRowSpan(ct as FButton).ToString());
                                    btnNode.SetAttribute("ColumnSpan", Grid.GetColumnSpan(ct as FButton).ToString());

                                    if ((ct as FButton).BackGroundImageSource == null && (ct as FButton).ImageSource == null)
                                    {
                                        btnNode.SetAttribute("ImageHeight", "0");
                                    }
                                    else
                                    {
                                        btnNode.SetAttribute("ImageHeight", (ct as FButton).ImageHeight.ToString());
                                    }

                                    btnNode.SetAttribute("TextImageRelation", ((int)(ct as FButton).TextImageRelation).ToString());

                                    if ((ct as FButton).BackGroundImageSource != null)
                                    {
                                        btnNode.SetAttribute("BackGroundImageSource", (ct as FButton).BackGroundImageSource.ToString());
                                    }
                                    else
                                    {
                                        btnNode.SetAttribute("BackGroundImageSource", "");
                                    }
                                    if ((ct as FButton).ImageSource != null)
                                    {
                                        btnNode.SetAttribute("ImageSource", (ct as FButton).ImageSource.ToString());
                                    }
                                    else
                                    {
                                        btnNode.SetAttribute("ImageSource", "");
                                    }
                                    grpNode.AppendChild((XmlNode)btnNode);
                                }
                                else
                                {
                                    XmlElement btnNode = xmlDoc.CreateElement((ct as Button).Name.ToString());
                                    btnNode.SetAttribute("Clicks", "0");
                                    btnNode.SetAttribute("GroupID", (((ct as Button).Parent as Grid).Parent as Border).Tag.ToString());
                                    btnNode.SetAttribute("Content", "");
                                    btnNode.SetAttribute("Row", Grid.GetRow((ct as Button)).ToString());
                                    btnNode.SetAttribute("Column", Grid.GetColumn((ct as Button)).ToString());
                                    btnNode.SetAttribute("RowSpan", Grid.GetRowSpan((ct as Button)).ToString());
                                    btnNode.SetAttribute("ColumnSpan", Grid.GetColumnSpan((ct as Button)).ToString());
                                    btnNode.SetAttribute("ImageHeight", "0");
                                    btnNode.SetAttribute("TextImageRelation", "");
                                    btnNode.SetAttribute("BackGroundImageSource", "");
                                    btnNode.SetAttribute("ImageSource", "");
                                    grpNode.AppendChild((XmlNode)btnNode);
                                }
                            }
                        }
                    }
                }

                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);    
            }
        }

        // Using a DependencyProperty as the backing store for Command.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ucFRibbon), new PropertyMetadata((ICommand)null,
                new PropertyChangedCallback(CommandChanged)));

        // Using a DependencyProperty as the backing store for CommandParameter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ucFRibbon), new PropertyMetadata(null));

        // Using a DependencyProperty as the backing store for CommandTarget.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ucFRibbon), new PropertyMetadata((IInputElement)null));

        /// <summary>
        /// Executed on clicks when CommandParameter is non-null. Setting it goes through
        /// CommandChanged, which moves the CanExecuteChanged subscription to the new command.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        /// <summary>
        /// Static callback for CommandProperty; it passes the old and new values on to the
        /// instance.
        /// </summary>
        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ucFRibbon)d).HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        /// <summary>
        /// Detaches from the old command first, then attaches to the new one.
        /// </summary>
        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                RemoveCommand(oldCommand, newCommand);
            }
            AddCommand(oldCommand, newCommand);
        }
        /// <summary>
        /// A new delegate for the same method on the same instance compares equal to the one added,
        /// so -= removes the earlier subscription.
        /// </summary>
        private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            EventHandler h = new EventHandler(CanExecuteChanged);
            oldCommand.CanExecuteChanged -= h;
        }
        /// <summary>
        /// canExecuteChangedHandler is reassigned even when newCommand is null.
        /// </summary>
        private void AddCommand(ICommand oldCommand, ICommand newCommand)
        {
            canExecuteChangedHandler = new EventHandler(CanExecuteChanged);
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += canExecuteChangedHandler;
            }
        }

        /// <summary>
        /// Static, so it holds only the handler of the instance that last set a command.
        /// RoutedCommand passes CanExecuteChanged subscriptions to CommandManager.RequerySuggested,
        /// which holds handlers weakly; this field keeps a strong reference to the latest one.
        /// </summary>
        private static EventHandler canExecuteChangedHandler;

        /// <summary>
        /// Enables or disables the whole ribbon based on the command's CanExecute. A RoutedCommand
        /// is asked with CommandTarget as its target; any other ICommand is asked with the
        /// parameter alone.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (Command != null)
            {
                RoutedCommand command = Command as RoutedCommand;

                // If a RoutedCommand.
                if (command != null)
                {
                    if (command.CanExecute(CommandParameter, CommandTarget))
                    {
                        this.IsEnabled = true;
                    }
                    else
                    {
                        this.IsEnabled = false;
                    }
                }
                // If a not RoutedCommand.
                else
                {
                    if (Command.CanExecute(CommandParameter))
                    {
                        this.IsEnabled = true;
                    }
                    else
                    {
                        this.IsEnabled = false;
                    }
                }
            }
        }
        // Using a DependencyProperty as the backing store for Sender.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SenderProperty =
            DependencyProperty.Register("Sender", typeof(Object), typeof(ucFRibbon), new PropertyMetadata(null));

        /// <summary>
        /// Set by the click handlers to the pressed element, or to the MenuItem, before Command
        /// runs.
        /// </summary>
        public object Sender
        {
            get { return GetValue(SenderProperty); }
            set { SetValue(SenderProperty, value); }
        }
        /// <summary>
        /// Must be set before AddGroup for customizable groups to get CRibbonCustomizationGrid and
        /// the context menu.
        /// </summary>
        public bool CustomizedMode
        {
            get { return bCustomizedMode; }
            set { bCustomizedMode = value; }
        }

        /// <summary>
        /// Exceptions from the handler are swallowed.
        /// </summary>
        public void MenuItemClick(OnMenuItemClickEventArgs e)
        {
            if (OnMenuItemClick != null)
            {
                try
                {
                    OnMenuItemClick(this, e);
                }
                catch { }
            }
        }

        public event OnMenuItemClickEventHandler OnMenuItemClick;

        /// <summary>
        /// Adds a button chosen in the customization popup, placing it after the last entry
        /// recorded in the group's ContolInfo. The group must be built as a
        /// CRibbonCustomizationGrid with at least one ContolInfo entry. The Name is "btn_" plus the
        /// text stripped of / . * &amp; - _ ( ) and spaces.
        /// </summary>
        public void AddButton(string ButtonText, int GroupID)
        {
            Border grd = null;
            MyGroupStruct myGrpStruct = null;
            string strHeader = ButtonText.Replace("/", "");
            strHeader = strHeader.Replace(".", "");
            strHeader = strHeader.Replace("*", "");
            strHeader = strHeader.Replace("&", "");
            strHeader = strHeader.Replace("-", "");
            strHeader = strHeader.Replace("_", "");
            strHeader = strHeader.Replace(")", "");
            strHeader = strHeader.Replace("(", "");
            strHeader = strHeader.Replace(" ", "");
            string strName = "btn_" + strHeader;
            try
            {
                int irow = 0;
                int iCol = 0;
                int irowspan = 1;
                int icolspan = 1;
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        if (Convert.ToInt32(grd.Tag) == GroupID)
                        {
                            CRibbonCustomizationGrid tbl = (grd.Child) as CRibbonCustomizationGrid;
                            myGrpStruct = (MyGroupStruct)tbl.Tag;
                            // Picks the next slot as a row and column counted from 0. If the last
                            // entry is on the last content row (iMaxRow*2-1, which is 5 for 3
                            // rows), it goes to row 0 of column (icol+1)/2. Otherwise it stays in
                            // column icol/2 and takes row irow/2+1. A last entry at grid (5,1)
                            // gives grid (1,3); one at (3,1) gives (5,1).
                            if (myGrpStruct.ContolInfo[myGrpStruct.ContolInfo.Count - 1].irow == myGrpStruct.iMaxRow * 2 - 1)
                            {
                                irow = 0;
                                iCol = (myGrpStruct.ContolInfo[myGrpStruct.ContolInfo.Count - 1].icol + 1) / 2;
                                if (iCol == 0) iCol++;
                            }
                            else
                            {
                                iCol = (myGrpStruct.ContolInfo[myGrpStruct.ContolInfo.Count - 1].icol) / 2;
                                irow = (myGrpStruct.ContolInfo[myGrpStruct.ContolInfo.Count - 1].irow) / 2 + 1;
                            }

                            // When the group is full, the text goes into the last child's
                            // dropdown, and the outer MaxWidth is raised to Width + text + 20 if
                            // it is lower.
                            if (tbl.Children.Count >= (myGrpStruct.iMaxRow * myGrpStruct.iMaxCol))
                            {
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Placement = PlacementMode.Bottom;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).Mode = SplitButtonMode.Split;
                                (tbl.Children[tbl.Children.Count - 1] as FButton).AddItem(ButtonText, 1, "", 24);
                                FButton fb = new FButton();
                                fb.Content = ButtonText;
                                FormattedText fntTxt = new FormattedText(fb.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                                       new Typeface(fb.FontFamily, fb.FontStyle, fb.FontWeight, fb.FontStretch), fb.FontSize, Brushes.Black);
                                double dWidth = fntTxt.WidthIncludingTrailingWhitespace;

                                int iGrpCol = Grid.GetColumn((((grd.Child as Grid).Parent as Border)));
                                double dMaxWidthGrp = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].MaxWidth;
                                if (dMaxWidthGrp < (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value + dWidth + 20)
                                {
                                    (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].MaxWidth = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol].Width.Value + dWidth + 20;
                                }

                                myGrpStruct.FillInfo(ButtonText, (((irow > 0) ? irow : 1) * 2) + ((irow > 0) ? 1 : -1), (((iCol > 0) ? iCol : 1) * 2) + ((iCol > 0) ? 1 : -1), (irowspan * 2) - 1, (icolspan * 2) - 1);
                                break;
                            }
                            FButton fbut = new FButton();
                            fbut.ApplyStyle = ApplyStyle.Ribbon;
                            fbut.Name = strName;
                            // This button uses the preview handler, not Click.
                            fbut.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnCmd_PreviewMouseLeftButtonDown);
                            fbut.Content = ButtonText;
                            fbut.Mode = SplitButtonMode.Button;
                            fbut.TextHorizontalAlignment = HorizontalAlignment.Center;
                            fbut.TextVerticalAlignment = VerticalAlignment.Center;
                            fbut.TextImageRelation = enumTextImageRelation.ImageBeforeText;

                            Grid.SetColumn(fbut, (((iCol > 0) ? iCol : 1) * 2) + ((iCol > 0) ? 1 : -1));
                            Grid.SetRow(fbut, (((irow > 0) ? irow : 1) * 2) + ((irow > 0) ? 1 : -1));
                            Grid.SetRowSpan(fbut, (irowspan * 2) - 1);
                            Grid.SetColumnSpan(fbut, (icolspan * 2) - 1);
                            myGrpStruct.FillInfo(fbut);
                            FormattedText fntTxtBtn = new FormattedText(fbut.Content.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                            new Typeface(fbut.FontFamily, fbut.FontStyle, fbut.FontWeight, fbut.FontStretch), fbut.FontSize, Brushes.Black);
                            double iCont = fntTxtBtn.WidthIncludingTrailingWhitespace;
                            fbut.Tag = new MyControlStruct(irow * 2 + 1, iCol * 2 + 1, irowspan * 2 - 1, icolspan * 2 - 1, fbut.Mode);
                            (grd.Child as Grid).Children.Add(fbut);

                            int iResizeCol1 = Grid.GetColumn(fbut);
                            int iGrpCol1 = Grid.GetColumn((((grd.Child as Grid).Parent as Border)));
                            double dWidthCol1 = (grd.Child as Grid).ColumnDefinitions[iResizeCol1].Width.Value;
                            // Widening here compares the text with the group's outer MaxWidth, not
                            // with the inner column's width.
                            if ((iCont + 10) > (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].MaxWidth)
                            {
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol1].Width = new GridLength(iCont + 10, GridUnitType.Pixel);
                                (grd.Child as Grid).ColumnDefinitions[iResizeCol1].MaxWidth = iCont + 10;
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].Width = new GridLength((((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].Width.Value + ((grd.Child as Grid).ColumnDefinitions[iResizeCol1].Width.Value - dWidthCol1), GridUnitType.Pixel);
                                (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].MaxWidth = (((grd.Child as Grid).Parent as Border).Parent as Grid).ColumnDefinitions[iGrpCol1].Width.Value;
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// For each text, removes the first FButton whose trimmed Content matches ignoring case,
        /// together with its ContolInfo entry. It then repacks the group: buttons take cells in
        /// ContolInfo order, down rows 1, 3, 5 … and then into the next content column. The group
        /// must be a CRibbonCustomizationGrid.
        /// </summary>
        public void RemoveButton(string[] ButtonTextToRemove, int iGroupID)
        {
            Border grd = null;
            MyGroupStruct myGrpStruct = null;
            try
            {
                foreach (object cont in grdMain.Children)
                {
                    if (cont is Border)
                    {
                        grd = cont as Border;
                        if (Convert.ToInt32(grd.Tag) == iGroupID)
                        {
                            CRibbonCustomizationGrid tbl = (grd.Child) as CRibbonCustomizationGrid;
                            myGrpStruct = (MyGroupStruct)tbl.Tag;

                            int iRow = 1,
                                icnt = 1,
                                jcnt = 0;
                            foreach (string sRef in ButtonTextToRemove)
                            {
                                foreach (FrameworkElement ct in tbl.Children)
                                {
                                    if (ct is FButton)
                                    {
                                        if (string.Compare((ct as FButton).Content.ToString().Trim().ToUpper(), sRef.Trim().ToUpper(), true) == 0)
                                        {
                                            myGrpStruct.ContolInfo.Remove(myGrpStruct.GetInfo(ct as FButton));
                                            // break follows right after Remove, so the foreach
                                            // over Children is not advanced after it changes.
                                            tbl.Children.Remove(ct);
                                            break;
                                        }
                                    }
                                }
                            }

                            // With 3 rows, the first three entries go to (1,1), (3,1) and (5,1),
                            // and the fourth to (1,3). Entries with no matching FButton take no
                            // cell, and two FButtons with the same content each take one.
                            for (jcnt = 0; jcnt < myGrpStruct.ContolInfo.Count; jcnt++)
                            {
                                foreach(FrameworkElement ct in tbl.Children)
                                {
                                    if (ct is FButton && string.Compare((ct as FButton).Content.ToString().Trim(), myGrpStruct.ContolInfo[jcnt].Header.Trim(), true) == 0)
                                    {
                                        if (iRow > ((myGrpStruct.iMaxRow * 2) - 1))
                                        {
                                            iRow = 1;
                                            icnt = icnt + 2;
                                        }
                                        Grid.SetRow((ct as FButton), iRow);
                                        Grid.SetColumn(ct as FButton, icnt);
                                        myGrpStruct.ContolInfo[jcnt].irow = iRow;
                                        myGrpStruct.ContolInfo[jcnt].icol = icnt;
                                        iRow = iRow + 2;
                                    }
                                }
                            }

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Moves the FButton whose Content matches mcs.Header, ignoring case, up one content row
        /// and updates mcs to match; it does not wrap at the top.
        /// </summary>
        private void SetButtonNewRowandColinGrid(ref MyControlStruct mcs, ref CRibbonCustomizationGrid grd)
        {
            foreach (Control c in grd.Children)
            {
                if (c is FButton && (c as FButton).Content.ToString().ToUpper() == mcs.Header.ToUpper())
                {
                    mcs.irow = mcs.irow - 2;
                    Grid.SetRow(c as FButton, mcs.irow);
                    Grid.SetColumn(c as FButton, mcs.icol);
                    return;
                }
            }
        }

        /// <summary>
        /// Like SetButtonNewRowandColinGrid, but from row 1 it wraps to the last grid row of the
        /// column two to the left. With 3 rows that is row index 5, from RowDefinitions.Count - 1.
        /// </summary>
        private void Set2ButtonNewRowandColinGrid(ref MyControlStruct mcs, ref CRibbonCustomizationGrid grd)
        {
            foreach (Control c in grd.Children)
            {
                if (c is FButton && (c as FButton).Content.ToString().ToUpper() == mcs.Header.ToUpper())
                {
                    if (mcs.irow == 1)
                    {
                        mcs.irow = grd.RowDefinitions.Count - 1;
                        mcs.icol = mcs.icol - 2;
                        Grid.SetRow(c as FButton, mcs.irow);
                        Grid.SetColumn(c as FButton, mcs.icol);
                        return;
                    }
                    else
                    {
                        mcs.irow = mcs.irow - 2;
                        Grid.SetRow(c as FButton, mcs.irow);
                        Grid.SetColumn(c as FButton, mcs.icol);
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Applies the popup. A box ticked now but not present before is added with AddButton(text,
        /// GroupID), and a box cleared that was present is removed with RemoveButton. Additions run
        /// before removals. The popup closes only when at least one change was found, and GroupID
        /// is the group last pressed.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            List<string> arrRemove = new List<string>();
            List<string> arrAdd = new List<string>();
            foreach (CheckBox cbx in stkItems.Children)
            {
                // arrAddedButtons holds upper-cased contents, so the box caption is upper-cased
                // before comparing.
                if (cbx.IsChecked == true && (arrAddedButtons.Contains(cbx.Content.ToString().ToUpper()) == false))
                {
                    popListItems.IsOpen = false;
                    arrAdd.Add(cbx.Content.ToString());
                }
                else if (cbx.IsChecked == false && (arrAddedButtons.Contains(cbx.Content.ToString().ToUpper()) == true))
                {
                    popListItems.IsOpen = false;
                    arrRemove.Add(cbx.Content.ToString());
                }
            }
            if (arrAdd.Count > 0)
            {
                foreach (string s in arrAdd)
                {
                    AddButton(s, GroupID);
                }
            }
            if (arrRemove.Count > 0)
            {
                RemoveButton(arrRemove.ToArray(), GroupID);
            }
        }

        /// <summary>
        /// Closes the popup without applying any changes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            popListItems.IsOpen = false;
        }
    }
}
