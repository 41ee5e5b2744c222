/*
 * Builds the whole control tree of this grid in code: a selection strip of labels, combo boxes and
 * two buttons at the top, and seven return areas beneath it that all share one row.
 * InitializeComponent runs one Build method per area and only afterwards places the finished area
 * grids into the two root rows, so every area field is assigned before it is given a parent. Each
 * Build method creates the leaf controls first, attaches the class's event handlers to them, and
 * then nests them upward through small static factory helpers that name, stack and wrap elements.
 * The internal fields keep a direct reference to each created control, and that reference is how
 * the rest of the class reaches it. Every area repeats one pattern: a ribbon grid with an
 * FTabRibbon and a strip of three rectangles, followed by either expanders holding DataGrids or a
 * tab control holding summary and detail grids.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FAEXCEPTION = System.Windows.Forms;
using System.Web.Script.Serialization;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Windows.Controls.Primitives; 
# region Project Namespaces



using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Reflection.Emit;
using FControls;
using System.Windows.Shapes;
using Newtonsoft.Json.Serialization;
using System.Windows.Markup;
using System.Data.Common;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Transactions.UI;
using Focus.GSTN.API;
using DradeVel.DataStructs;
using Focus.Common;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Xml.Schema;
using System.Drawing;
using System.Windows.Threading;
using System.Linq.Expressions;
using DradeVel.BL;
#endregion
namespace DradeVel.UI
{
    #region Windows.Control
    /// <summary>
    /// Interaction logic for grdNewGSTReturns.xaml
    /// </summary>
    public partial class grdNewGSTReturns : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Assigned this in InitializeComponent, so the field and the instance are the same object;
        /// the Name set next to it carries the same text as the field name.
        /// </summary>
        internal grdNewGSTReturns StatuatoryReturns;
        /// <summary>
        /// Holds only the selection strip and sits alone in the root's Auto-height row 0, so its
        /// height follows the strip's content and the seven areas below get all the remaining
        /// height.
        /// </summary>
        internal System.Windows.Controls.Grid grdMain;
        internal System.Windows.Controls.Label lblMultyentity;
        /// <summary>
        /// Sits between lblMultyentity and lblYear in the strip; no event handler is attached to it
        /// in this layout code.
        /// </summary>
        internal FControls.FOptionControl foptMultyEntiyTag;
        internal System.Windows.Controls.Label lblYear;
        /// <summary>
        /// Of the six combo boxes in the selection strip, only cmbYear, cmbReportRange and
        /// cmbTypeofReturn get a SelectionChanged handler in BuildSelectionArea; cmbMQY, cmbOutput
        /// and cmbPMTtype are only created and placed.
        /// </summary>
        internal FControls.FComboBox cmbYear;
        internal System.Windows.Controls.Label lblReportRange;
        internal FControls.FComboBox cmbReportRange;
        internal System.Windows.Controls.Label lblMQY;
        internal FControls.FComboBox cmbMQY;
        internal System.Windows.Controls.Label lblTypeofReturn;
        internal FControls.FComboBox cmbTypeofReturn;
        internal System.Windows.Controls.Label lblOutput;
        internal FControls.FComboBox cmbOutput;
        internal System.Windows.Controls.Label lblPMTtype;
        internal FControls.FComboBox cmbPMTtype;
        /// <summary>
        /// btnOk and btnClose are the last two children passed to the strip, so they appear at its
        /// right end after every label and combo box; their Click handlers are attached when they
        /// are created.
        /// </summary>
        internal System.Windows.Controls.Button btnOk;
        internal System.Windows.Controls.Button btnClose;

        /// <summary>
        /// Root of the first return area: grdNormalRibbon in row 0 and a ScrollViewer wrapping
        /// NormalAllGrids in row 1, which is switched to star height so the tables scroll beneath a
        /// fixed ribbon.
        /// </summary>
        internal System.Windows.Controls.Grid grdNormal;
        internal System.Windows.Controls.Grid grdNormalRibbon;
        internal FControls.FTabRibbon RBTabNormal;
        /// <summary>
        /// Each area has its own trio of rectangles named editable, total and exempted, with a
        /// suffix per area; they sit side by side in a horizontal strip in the second row of that
        /// area's ribbon grid.
        /// </summary>
        internal System.Windows.Shapes.Rectangle rectEditable;
        internal System.Windows.Shapes.Rectangle rectTotal;
        internal System.Windows.Shapes.Rectangle rectExempted;
        /// <summary>
        /// Stacks six top-level expanders in six Auto rows; the first two hold nested expanders and
        /// the last four each hold a single DataGrid directly.
        /// </summary>
        internal System.Windows.Controls.Grid NormalAllGrids;
        /// <summary>
        /// Contains five child expanders in an unnamed grid of five Auto rows, so collapsing it
        /// hides the tables tbl_3ANF through tbl_Rtn3ENF together.
        /// </summary>
        internal System.Windows.Controls.Expander summary_Out_InWardsSupplies;
        internal System.Windows.Controls.Expander collapse_Div_Outward_supplies;
        internal System.Windows.Controls.DataGrid tbl_3ANF;
        internal System.Windows.Controls.Expander collapse_Div_Inwards_Supplies;
        internal System.Windows.Controls.DataGrid tbl_Rtn3BNF;
        internal System.Windows.Controls.Expander collapse_Div_CNDN_3C;
        internal System.Windows.Controls.DataGrid tbl_Rtn3CNF;
        internal System.Windows.Controls.Expander collapse_Div_CNDN_3D;
        internal System.Windows.Controls.DataGrid tbl_Rtn3DNF;
        internal System.Windows.Controls.Expander collapse_Div_TotalValues_3D;
        internal System.Windows.Controls.DataGrid tbl_Rtn3ENF;
        /// <summary>
        /// Parent expander of the five tables tbl_4ANF through tbl_Rtn4E, arranged the same way as
        /// summary_Out_InWardsSupplies; IsExpanded is never set here, so every expander starts in
        /// the Expander default collapsed state.
        /// </summary>
        internal System.Windows.Controls.Expander summary_InWardsSupplies;
        internal System.Windows.Controls.Expander collapse_Div_4A;
        internal System.Windows.Controls.DataGrid tbl_4ANF;
        internal System.Windows.Controls.Expander collapse_Div_4B;
        internal System.Windows.Controls.DataGrid tbl_Rtn4BNF;
        internal System.Windows.Controls.Expander collapse_Div_4C;
        internal System.Windows.Controls.DataGrid tbl_Rtn4C;
        internal System.Windows.Controls.Expander collapse_Div_4D;
        internal System.Windows.Controls.DataGrid tbl_Rtn4DNF;
        internal System.Windows.Controls.Expander collapse_Div_4E;
        internal System.Windows.Controls.DataGrid tbl_Rtn4E;
        internal System.Windows.Controls.Expander AMT_TDS_TCS;
        internal System.Windows.Controls.DataGrid tbl_5NF;
        internal System.Windows.Controls.Expander Dtls_Intrest_LateFee;
        internal System.Windows.Controls.DataGrid tbl_6NF;
        internal System.Windows.Controls.Expander Dtls_PaymentTax;
        internal System.Windows.Controls.DataGrid tbl_7NF;
        internal System.Windows.Controls.Expander Dtls_RefundClimed;
        internal System.Windows.Controls.DataGrid tbl_8NF;

        /// <summary>
        /// Root of the first annexure area: its ribbon grid in row 0 and tabMainAnn1 in row 1, both
        /// Auto height, so unlike grdNormal no ScrollViewer limits the tab control to the space
        /// left.
        /// </summary>
        internal System.Windows.Controls.Grid grdNormalAnnexure1;
        internal System.Windows.Controls.Grid grdNormalAnnexure1Ribbon;
        internal FControls.FTabRibbon RBTabNormalAnnexure1;
        internal System.Windows.Shapes.Rectangle rectEditableAnn1;
        internal System.Windows.Shapes.Rectangle rectTotalAnn1;
        internal System.Windows.Shapes.Rectangle rectExemptedAnn1;
        /// <summary>
        /// Holds three tabs in this order: a summary DataGrid, a table summary with its own nested
        /// supplier-wise and document-wise tabs, and an FGrid of exclusion data.
        /// </summary>
        internal System.Windows.Controls.TabControl tabMainAnn1;
        internal System.Windows.Controls.TabItem tabSummaryAnn1;
        internal System.Windows.Controls.DataGrid DGVNA1Main;
        internal System.Windows.Controls.TabItem tabTableSummaryAnn1;
        /// <summary>
        /// Row 0 is the strip with lblTableName and cmbTableName, row 1 is tabTSSWDWAnn1, so the
        /// table-name combo stays above both nested tabs.
        /// </summary>
        internal System.Windows.Controls.Grid grdTSSWDW;
        internal System.Windows.Controls.Label lblTableName;
        internal FControls.FComboBox cmbTableName;
        internal System.Windows.Controls.TabControl tabTSSWDWAnn1;
        internal System.Windows.Controls.TabItem tabTSSupplierWise;
        internal System.Windows.Controls.Button btnTSSWView;
        internal FControls.FGrid FGVTSSW;
        internal System.Windows.Controls.TabItem tabTSDocumentWise;
        internal System.Windows.Controls.Label lblTSSDocumentType;
        internal FControls.FComboBox cmbTSSDocumentType;
        internal System.Windows.Controls.Button btnTSDWView;
        internal FControls.FGrid FGVTSDW;
        internal System.Windows.Controls.TabItem tabExclusionData;
        internal FControls.FGrid FGVExclusionData;

        /// <summary>
        /// Root of the second annexure area, built like grdNormalAnnexure1 but with a
        /// matching-results expander above its summary DataGrid and update controls on its
        /// document-wise tab.
        /// </summary>
        internal System.Windows.Controls.Grid grdNormalAnnexure2;
        internal System.Windows.Controls.Grid grdNormalAnnexure2Ribbon;
        internal FControls.FTabRibbon RBTabNormalAnnexure2;
        internal System.Windows.Shapes.Rectangle rectEditableAnn2;
        internal System.Windows.Shapes.Rectangle rectTotalAnn2;
        internal System.Windows.Shapes.Rectangle rectExemptedAnn2;
        internal System.Windows.Controls.TabControl tabMainAnn2;
        internal System.Windows.Controls.TabItem tabSummaryAnn2;
        /// <summary>
        /// Wraps fgMR3a3b and fgMR3a3g in two Auto rows; it sits in row 0 of the summary tab with
        /// DGVNA2Main in row 1.
        /// </summary>
        internal System.Windows.Controls.Expander cpMatchingResults;
        internal FControls.FGrid fgMR3a3b;
        internal FControls.FGrid fgMR3a3g;
        internal System.Windows.Controls.DataGrid DGVNA2Main;
        internal System.Windows.Controls.TabItem tabTableSummaryAnn2;
        internal System.Windows.Controls.Grid grdTSSWDWAnn2;
        internal System.Windows.Controls.Label lblTableNameAnn2;
        internal FControls.FComboBox cmbTableNameAnn2;
        /// <summary>
        /// Holds the document-wise tab first and the supplier-wise tab second, the reverse of
        /// tabTSSWDWAnn1, so anything that selects a tab by index has to account for that order.
        /// </summary>
        internal System.Windows.Controls.TabControl tabTSSWDWAnn2;
        internal System.Windows.Controls.TabItem tabTSDocumentWiseAnn2;
        internal System.Windows.Controls.Label lblTSSMatchingresult;
        internal FControls.FComboBox cmbMatchingresult;
        internal System.Windows.Controls.Label lblTSSTakeAction;
        internal FControls.FComboBox cmbTakeAction;
        internal System.Windows.Controls.Button btnTSDWUpdate;
        internal System.Windows.Controls.Button btnTSDWViewAnn2;
        internal FControls.FGrid FGVTSDWAnn2;
        internal System.Windows.Controls.TabItem tabTSSupplierWiseAnn2;
        internal System.Windows.Controls.Button btnTSSWViewAnn2;
        /// <summary>
        /// A Border can hold only one Child, so FGVTSSWAnn2 is its single child and the Border, not
        /// the tab's grid, is the FGrid's parent.
        /// </summary>
        internal System.Windows.Controls.Border bdrFGVTSSWAnn2;
        internal FControls.FGrid FGVTSSWAnn2;
        internal System.Windows.Controls.TabItem tabExclusionDataANX2;
        internal FControls.FGrid FGVExclusionDataANX2;

        /// <summary>
        /// Root of the Sahaj-Sugam area, shaped like grdNormal: ribbon grid in row 0 and a
        /// star-height ScrollViewer around SahajSugamAllGrids in row 1.
        /// </summary>
        internal System.Windows.Controls.Grid grdSahajSugam;
        internal System.Windows.Controls.Grid grdSahajRibbon;
        internal FControls.FTabRibbon RBTabSahajSugam;
        internal System.Windows.Shapes.Rectangle rectSahajSugamEditable;
        internal System.Windows.Shapes.Rectangle rectSahajSugamTotal;
        internal System.Windows.Shapes.Rectangle rectSahajSugamExempted;
        internal System.Windows.Controls.Grid SahajSugamAllGrids;
        /// <summary>
        /// Parent of four child expanders for tables 3A to 3D; Expander_SahajSugam_4 groups 4A to
        /// 4E the same way, and sections 5 to 8 each wrap one table directly.
        /// </summary>
        internal System.Windows.Controls.Expander Expander_SahajSugam_3;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_3A;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_3A;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_3B;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_3B;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_3C;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_3C;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_3D;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_3D;
        internal System.Windows.Controls.Expander Expander_SahajSugam_4;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_4A;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_4A;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_4B;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_4B;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_4C;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_4C;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_4D;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_4D;
        internal System.Windows.Controls.Expander SahajSugam_Collapse_4E;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_4E;
        internal System.Windows.Controls.Expander Expander_SahajSugam_5;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_5;
        internal System.Windows.Controls.Expander Expander_SahajSugam_6;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_6;
        internal System.Windows.Controls.Expander Expander_SahajSugam_7;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_7;
        internal System.Windows.Controls.Expander Expander_SahajSugam_8;
        internal System.Windows.Controls.DataGrid tbl_SahajSugam_8;

        /// <summary>
        /// Root of the Sahaj-Sugam first annexure area, built with the same structure and tab order
        /// as grdNormalAnnexure1 and using its own set of handlers.
        /// </summary>
        internal System.Windows.Controls.Grid grdSahajSugamAnnexure1;
        internal System.Windows.Controls.Grid grdSahajSugamAnnexure1Ribbon;
        internal FControls.FTabRibbon RBTabSahajSugamAnnexure1;
        internal System.Windows.Shapes.Rectangle rectEditableSahajSugamAnn1;
        internal System.Windows.Shapes.Rectangle rectTotalSahajSugamAnn1;
        internal System.Windows.Shapes.Rectangle rectExemptedSahajSugamAnn1;
        internal System.Windows.Controls.TabControl tabSahajSugamMainAnn1;
        internal System.Windows.Controls.TabItem tabSahajSugamSummaryAnn1;
        internal System.Windows.Controls.DataGrid DGVSahajSugamANX1Main;
        internal System.Windows.Controls.TabItem tabSahajSugamTableSummaryAnn1;
        internal System.Windows.Controls.Grid grdSahajSugamTSSWDWANX1;
        internal System.Windows.Controls.Label lblSahajSugamTableName;
        internal FControls.FComboBox cmbSahajSugamTableNameANX1;
        internal System.Windows.Controls.TabControl tabSahajSugamTSSWDWAnn1;
        internal System.Windows.Controls.TabItem tabSahajSugamTSSupplierWiseANX1;
        internal System.Windows.Controls.Button btnSahajSugamTSSWViewANX1;
        internal FControls.FGrid FGVSahajSugamTSSWANX1;
        internal System.Windows.Controls.TabItem tabSahajSugamTSDocumentWiseANX1;
        internal System.Windows.Controls.Label lblSahajSugamTSSDocumentTypeANX1;
        internal FControls.FComboBox cmbSahajSugamTSSDocumentTypeANX1;
        internal System.Windows.Controls.Button btnSahajSugamTSDWViewANX1;
        internal FControls.FGrid FGVSahajSugamTSDWANX1;
        internal System.Windows.Controls.TabItem tabSahajSugamExclusionData;
        internal FControls.FGrid FGVSahajSugamExclusionData;

        /// <summary>
        /// Root of the Sahaj-Sugam second annexure area; its nested tab control puts the
        /// supplier-wise tab first, unlike tabTSSWDWAnn2, and its supplier-wise FGrid has no
        /// surrounding Border.
        /// </summary>
        internal System.Windows.Controls.Grid grdSahajSugamAnnexure2;
        internal System.Windows.Controls.Grid grdSahajSugamAnnexure2Ribbon;
        internal FControls.FTabRibbon RBTabSahajSugamAnnexure2;
        internal System.Windows.Shapes.Rectangle rectEditableSahajSugamAnn2;
        internal System.Windows.Shapes.Rectangle rectTotalSahajSugamAnn2;
        internal System.Windows.Shapes.Rectangle rectExemptedSahajSugamAnn2;
        internal System.Windows.Controls.TabControl tabSahajSugamMainAnn2;
        internal System.Windows.Controls.TabItem tabSahajSugamSummaryAnn2;
        internal System.Windows.Controls.Expander cpSahajSugamMatchingResults;
        internal FControls.FGrid fgMR3a3bSahajSugam;
        internal FControls.FGrid fgMR3a3gSahajSugam;
        internal System.Windows.Controls.DataGrid DGVSahajSugamANX2Main;
        internal System.Windows.Controls.TabItem tabSahajSugamTableSummaryAnn2;
        internal System.Windows.Controls.Grid grdSahajSugamTSSWDWANX2;
        internal System.Windows.Controls.Label lblSahajSugamTableNameANX2;
        internal FControls.FComboBox cmbSahajSugamTableNameANX2;
        internal System.Windows.Controls.TabControl tabSahajSugamTSSWDWAnn2;
        internal System.Windows.Controls.TabItem tabSahajSugamTSSupplierWiseANX2;
        internal System.Windows.Controls.Button btnSahajSugamTSSWViewANX2;
        internal FControls.FGrid FGVSahajSugamTSSWANX2;
        internal System.Windows.Controls.TabItem tabSahajSugamTSDocumentWiseANX2;
        internal System.Windows.Controls.Label lblSahajSugamTSSDocumentTypeANX2;
        internal FControls.FComboBox cmbSahajSugamTSSDocumentTypeANX2;
        internal System.Windows.Controls.Label lblTSSMatchingresultSahajSugam;
        internal FControls.FComboBox cmbMatchingresultSahajSugam;
        internal System.Windows.Controls.Label lblTSSTakeActionSahajSugam;
        internal FControls.FComboBox cmbTakeActionSahajSugam;
        internal System.Windows.Controls.Button btnTSDWUpdateSahajSugam;
        internal System.Windows.Controls.Button btnSahajSugamTSDWViewANX2;
        internal FControls.FGrid FGVSahajSugamTSDWANX2;
        internal System.Windows.Controls.TabItem tabSahajSugamExclusionDataANX2;
        internal FControls.FGrid FGVSahajSugamExclusionDataANX2;

        /// <summary>
        /// Root of the PMT area: ribbon grid in row 0 and PMTAllGrids in row 1, with no
        /// ScrollViewer, so both expanders take their full Auto height.
        /// </summary>
        internal System.Windows.Controls.Grid grdPMT;
        internal System.Windows.Controls.Grid grdPMTRibbon;
        internal FControls.FTabRibbon RBTabPMT;
        internal System.Windows.Shapes.Rectangle rectEditablePMT;
        internal System.Windows.Shapes.Rectangle rectTotalPMT;
        internal System.Windows.Shapes.Rectangle rectExemptedPMT;
        internal System.Windows.Controls.Grid PMTAllGrids;
        internal System.Windows.Controls.Expander PMT_OutwardInwardSupplies;
        /// <summary>
        /// The one DataGrid in this class created without a CellEditEnding handler; tbl_PMT_4 below
        /// it uses the shared tbl_CellEditEnding.
        /// </summary>
        internal System.Windows.Controls.DataGrid tbl_PMT_3;
        internal System.Windows.Controls.Expander PMT_PaymentTax;
        internal System.Windows.Controls.DataGrid tbl_PMT_4;

        /// <summary>
        /// Runs every Build method before any AddToRow call, because AddToRow reads the area fields
        /// and they stay null until their Build method has assigned them. The root gets an Auto row
        /// for grdMain and a default star row for the areas. All seven area grids go into row 1 and
        /// so share one cell; a Grid draws its children in the order added, so with equal ZIndex
        /// grdPMT, added last, draws on top of the other areas wherever they overlap.
        /// </summary>
        private void InitializeComponent()
        {
            StatuatoryReturns = this;
            Name = "StatuatoryReturns";

            BuildSelectionArea();
            BuildNormalArea();
            BuildNormalAnnexure1Area();
            BuildNormalAnnexure2Area();
            BuildSahajSugamArea();
            BuildSahajSugamAnnexure1Area();
            BuildSahajSugamAnnexure2Area();
            BuildPMTArea();

            RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = System.Windows.GridLength.Auto });
            RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            AddToRow(grdMain, 0);
            AddToRow(grdNormal, 1);
            AddToRow(grdNormalAnnexure1, 1);
            AddToRow(grdNormalAnnexure2, 1);
            AddToRow(grdSahajSugam, 1);
            AddToRow(grdSahajSugamAnnexure1, 1);
            AddToRow(grdSahajSugamAnnexure2, 1);
            AddToRow(grdPMT, 1);
        }

        /// <summary>
        /// Sets the attached Grid.Row on the element and then adds it to the root's Children. A row
        /// index beyond the last defined row does not raise an error: Grid places the element in
        /// its last row.
        /// </summary>
        private void AddToRow(System.Windows.UIElement element, int row)
        {
            System.Windows.Controls.Grid.SetRow(element, row);
            // An element can have only one parent, so adding an element that already belongs to
            // another panel makes Children.Add throw InvalidOperationException; each area grid
            // must therefore be passed here only once.
            Children.Add(element);
        }

        /// <summary>
        /// Creates the selection controls in display order, attaching handlers as each one is
        /// created, and builds grdMain last, once every child it contains already exists.
        /// </summary>
        private void BuildSelectionArea()
        {
            // Named sets Name and returns the same instance, so each control is created, named and
            // stored in its field in a single statement.
            lblMultyentity = Named(new System.Windows.Controls.Label(), "lblMultyentity");
            foptMultyEntiyTag = Named(new FControls.FOptionControl(), "foptMultyEntiyTag");
            lblYear = Named(new System.Windows.Controls.Label(), "lblYear");
            // The cast that follows attaches the handler through the SelectionChanged event
            // declared on Selector; cmbReportRange, cmbTypeofReturn and the table-name combo boxes
            // further down use the same form.
            cmbYear = Named(new FControls.FComboBox(), "cmbYear");
            ((System.Windows.Controls.Primitives.Selector)cmbYear).SelectionChanged += cmbYear_SelectionChanged;
            lblReportRange = Named(new System.Windows.Controls.Label(), "lblReportRange");
            cmbReportRange = Named(new FControls.FComboBox(), "cmbReportRange");
            ((System.Windows.Controls.Primitives.Selector)cmbReportRange).SelectionChanged += cmbReportRange_SelectionChanged;
            lblMQY = Named(new System.Windows.Controls.Label(), "lblMQY");
            cmbMQY = Named(new FControls.FComboBox(), "cmbMQY");
            lblTypeofReturn = Named(new System.Windows.Controls.Label(), "lblTypeofReturn");
            cmbTypeofReturn = Named(new FControls.FComboBox(), "cmbTypeofReturn");
            ((System.Windows.Controls.Primitives.Selector)cmbTypeofReturn).SelectionChanged += cmbTypeofReturn_SelectionChanged;
            lblOutput = Named(new System.Windows.Controls.Label(), "lblOutput");
            cmbOutput = Named(new FControls.FComboBox(), "cmbOutput");
            lblPMTtype = Named(new System.Windows.Controls.Label(), "lblPMTtype");
            cmbPMTtype = Named(new FControls.FComboBox(), "cmbPMTtype");
            btnOk = Named(new System.Windows.Controls.Button(), "btnOk");
            btnOk.Click += btnOk_Click;
            btnClose = Named(new System.Windows.Controls.Button(), "btnClose");
            btnClose.Click += btnClose_Click;

            // Created after every label, combo box and button, because NewStrip needs all of them
            // as arguments.
            grdMain = Named(new System.Windows.Controls.Grid(), "grdMain");
            // grdMain receives a single horizontal StackPanel and defines no rows or columns, so
            // the strip fills its one implicit cell and the controls appear left to right in
            // argument order.
            grdMain.Children.Add(NewStrip(lblMultyentity, foptMultyEntiyTag, lblYear, cmbYear, lblReportRange, cmbReportRange,
                lblMQY, cmbMQY, lblTypeofReturn, cmbTypeofReturn, lblOutput, cmbOutput, lblPMTtype, cmbPMTtype, btnOk, btnClose));
        }

        /// <summary>
        /// Builds the ribbon grid first, then each DataGrid and the expander that wraps it, then
        /// the parent expanders, then NormalAllGrids, and finally grdNormal. Each level takes
        /// already-built children as arguments, so this order cannot be reversed.
        /// </summary>
        private void BuildNormalArea()
        {
            RBTabNormal = Named(new FControls.FTabRibbon(), "RBTabNormal");
            // All seven ribbons, one per area, attach the same RBTab_OnClick handler, so any
            // change to that handler affects every area.
            RBTabNormal.OnClick += RBTab_OnClick;
            rectEditable = NewRectangle("rectEditable");
            rectTotal = NewRectangle("rectTotal");
            rectExempted = NewRectangle("rectExempted");
            // AddRows gives the ribbon grid two Auto rows: RBTabNormal in row 0 and the rectangle
            // strip in row 1.
            grdNormalRibbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdNormalRibbon"), RBTabNormal, NewStrip(rectEditable, rectTotal, rectExempted));

            // Every table in this area uses the shared tbl_CellEditEnding except tbl_7NF, while
            // each table gets its own LoadingRow handler.
            tbl_3ANF = NewDataGrid("tbl_3ANF", tbl_3ANF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_Outward_supplies = NewExpander("collapse_Div_Outward_supplies", tbl_3ANF);
            tbl_Rtn3BNF = NewDataGrid("tbl_Rtn3BNF", tbl_Rtn3BNF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_Inwards_Supplies = NewExpander("collapse_Div_Inwards_Supplies", tbl_Rtn3BNF);
            tbl_Rtn3CNF = NewDataGrid("tbl_Rtn3CNF", tbl_Rtn3CNF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_CNDN_3C = NewExpander("collapse_Div_CNDN_3C", tbl_Rtn3CNF);
            tbl_Rtn3DNF = NewDataGrid("tbl_Rtn3DNF", tbl_Rtn3DNF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_CNDN_3D = NewExpander("collapse_Div_CNDN_3D", tbl_Rtn3DNF);
            tbl_Rtn3ENF = NewDataGrid("tbl_Rtn3ENF", tbl_Rtn3ENF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_TotalValues_3D = NewExpander("collapse_Div_TotalValues_3D", tbl_Rtn3ENF);
            // Built after its five child expanders because it takes them as content; NewExpander
            // places them in an unnamed grid at rows 0 to 4 in argument order.
            summary_Out_InWardsSupplies = NewExpander("summary_Out_InWardsSupplies", collapse_Div_Outward_supplies, collapse_Div_Inwards_Supplies,
                collapse_Div_CNDN_3C, collapse_Div_CNDN_3D, collapse_Div_TotalValues_3D);

            tbl_4ANF = NewDataGrid("tbl_4ANF", tbl_4ANF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_4A = NewExpander("collapse_Div_4A", tbl_4ANF);
            tbl_Rtn4BNF = NewDataGrid("tbl_Rtn4BNF", tbl_Rtn4BNF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_4B = NewExpander("collapse_Div_4B", tbl_Rtn4BNF);
            tbl_Rtn4C = NewDataGrid("tbl_Rtn4C", tbl_Rtn4C_LoadingRow, tbl_CellEditEnding);
            collapse_Div_4C = NewExpander("collapse_Div_4C", tbl_Rtn4C);
            tbl_Rtn4DNF = NewDataGrid("tbl_Rtn4DNF", tbl_Rtn4DNF_LoadingRow, tbl_CellEditEnding);
            collapse_Div_4D = NewExpander("collapse_Div_4D", tbl_Rtn4DNF);
            tbl_Rtn4E = NewDataGrid("tbl_Rtn4E", tbl_Rtn4E_LoadingRow, tbl_CellEditEnding);
            collapse_Div_4E = NewExpander("collapse_Div_4E", tbl_Rtn4E);
            summary_InWardsSupplies = NewExpander("summary_InWardsSupplies", collapse_Div_4A, collapse_Div_4B, collapse_Div_4C, collapse_Div_4D, collapse_Div_4E);

            tbl_5NF = NewDataGrid("tbl_5NF", tbl_5NF_LoadingRow, tbl_CellEditEnding);
            AMT_TDS_TCS = NewExpander("AMT_TDS_TCS", tbl_5NF);
            tbl_6NF = NewDataGrid("tbl_6NF", tbl_6NF_LoadingRow, tbl_CellEditEnding);
            Dtls_Intrest_LateFee = NewExpander("Dtls_Intrest_LateFee", tbl_6NF);
            // tbl_7NF passes tbl_7NF_CellEditEnding, so edits in this table go to a different
            // handler than the other seven tables in this area.
            tbl_7NF = NewDataGrid("tbl_7NF", tbl_7NF_LoadingRow, tbl_7NF_CellEditEnding);
            Dtls_PaymentTax = NewExpander("Dtls_PaymentTax", tbl_7NF);
            tbl_8NF = NewDataGrid("tbl_8NF", tbl_8NF_LoadingRow, tbl_CellEditEnding);
            Dtls_RefundClimed = NewExpander("Dtls_RefundClimed", tbl_8NF);

            // The six sections land in rows 0 to 5 in argument order: summary_Out_InWardsSupplies
            // in row 0 through Dtls_RefundClimed in row 5.
            NormalAllGrids = AddRows(Named(new System.Windows.Controls.Grid(), "NormalAllGrids"), summary_Out_InWardsSupplies, summary_InWardsSupplies,
                AMT_TDS_TCS, Dtls_Intrest_LateFee, Dtls_PaymentTax, Dtls_RefundClimed);

            // The tables scroll inside the ScrollViewer while the ribbon row above it stays fixed.
            // The ScrollViewer's row is given star height, so it is limited to the space below the
            // ribbon and shows a scroll bar when the tables are taller.
            grdNormal = AddRows(Named(new System.Windows.Controls.Grid(), "grdNormal"), grdNormalRibbon, NewScrollViewer(NormalAllGrids));
            // Index 1 is the row AddRows created for the second argument, the ScrollViewer; if a
            // child is inserted before the ScrollViewer in that call, this index must move with
            // it.
            grdNormal.RowDefinitions[1].Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
        }

        /// <summary>
        /// Builds the summary tab, then the supplier-wise and document-wise tabs and the
        /// table-summary tab that contains them, then the exclusion tab, and finally the main tab
        /// control and the area grid that holds it.
        /// </summary>
        private void BuildNormalAnnexure1Area()
        {
            RBTabNormalAnnexure1 = Named(new FControls.FTabRibbon(), "RBTabNormalAnnexure1");
            RBTabNormalAnnexure1.OnClick += RBTab_OnClick;
            rectEditableAnn1 = NewRectangle("rectEditableAnn1");
            rectTotalAnn1 = NewRectangle("rectTotalAnn1");
            rectExemptedAnn1 = NewRectangle("rectExemptedAnn1");
            grdNormalAnnexure1Ribbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdNormalAnnexure1Ribbon"), RBTabNormalAnnexure1, NewStrip(rectEditableAnn1, rectTotalAnn1, rectExemptedAnn1));

            DGVNA1Main = NewDataGrid("DGVNA1Main", DGVNA1Main_LoadingRow, tbl_CellEditEnding);
            // Besides its LoadingRow and CellEditEnding handlers, the summary DataGrid is the only
            // control in this area that reacts to a double click.
            DGVNA1Main.MouseDoubleClick += DGVNA1Main_MouseDoubleClick;
            tabSummaryAnn1 = NewTabItem("tabSummaryAnn1", DGVNA1Main);

            lblTableName = Named(new System.Windows.Controls.Label(), "lblTableName");
            cmbTableName = Named(new FControls.FComboBox(), "cmbTableName");
            ((System.Windows.Controls.Primitives.Selector)cmbTableName).SelectionChanged += cmbTableName_SelectionChanged;

            btnTSSWView = Named(new System.Windows.Controls.Button(), "btnTSSWView");
            btnTSSWView.Click += btnTSSWView_Click;
            FGVTSSW = Named(new FControls.FGrid(), "FGVTSSW");
            // The unnamed grid holds the view button in row 0 and FGVTSSW in row 1, both Auto
            // height.
            tabTSSupplierWise = NewTabItem("tabTSSupplierWise", AddRows(new System.Windows.Controls.Grid(), btnTSSWView, FGVTSSW));

            lblTSSDocumentType = Named(new System.Windows.Controls.Label(), "lblTSSDocumentType");
            cmbTSSDocumentType = Named(new FControls.FComboBox(), "cmbTSSDocumentType");
            ((System.Windows.Controls.Primitives.Selector)cmbTSSDocumentType).SelectionChanged += cmbTableName_SelectionChanged;
            btnTSDWView = Named(new System.Windows.Controls.Button(), "btnTSDWView");
            btnTSDWView.Click += btnTSDWView_Click;
            FGVTSDW = Named(new FControls.FGrid(), "FGVTSDW");
            // Row 0 is a strip of document-type label, combo box and view button; row 1 is
            // FGVTSDW.
            tabTSDocumentWise = NewTabItem("tabTSDocumentWise", AddRows(new System.Windows.Controls.Grid(), NewStrip(lblTSSDocumentType, cmbTSSDocumentType, btnTSDWView), FGVTSDW));

            // Tabs are added in argument order, so the supplier-wise tab comes first here.
            tabTSSWDWAnn1 = NewTabControl("tabTSSWDWAnn1", tabTSSupplierWise, tabTSDocumentWise);
            grdTSSWDW = AddRows(Named(new System.Windows.Controls.Grid(), "grdTSSWDW"), NewStrip(lblTableName, cmbTableName), tabTSSWDWAnn1);
            tabTableSummaryAnn1 = NewTabItem("tabTableSummaryAnn1", grdTSSWDW);

            FGVExclusionData = Named(new FControls.FGrid(), "FGVExclusionData");
            tabExclusionData = NewTabItem("tabExclusionData", FGVExclusionData);

            // The summary, table-summary and exclusion tabs appear in that order.
            tabMainAnn1 = NewTabControl("tabMainAnn1", tabSummaryAnn1, tabTableSummaryAnn1, tabExclusionData);

            // Both rows are Auto height, so the tab control's height follows its content instead
            // of the space left below the ribbon.
            grdNormalAnnexure1 = AddRows(Named(new System.Windows.Controls.Grid(), "grdNormalAnnexure1"), grdNormalAnnexure1Ribbon, tabMainAnn1);
        }

        /// <summary>
        /// Same build order as BuildNormalAnnexure1Area, with the matching-results expander and the
        /// update button added.
        /// </summary>
        private void BuildNormalAnnexure2Area()
        {
            RBTabNormalAnnexure2 = Named(new FControls.FTabRibbon(), "RBTabNormalAnnexure2");
            RBTabNormalAnnexure2.OnClick += RBTab_OnClick;
            rectEditableAnn2 = NewRectangle("rectEditableAnn2");
            rectTotalAnn2 = NewRectangle("rectTotalAnn2");
            rectExemptedAnn2 = NewRectangle("rectExemptedAnn2");
            grdNormalAnnexure2Ribbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdNormalAnnexure2Ribbon"), RBTabNormalAnnexure2, NewStrip(rectEditableAnn2, rectTotalAnn2, rectExemptedAnn2));

            fgMR3a3b = Named(new FControls.FGrid(), "fgMR3a3b");
            // Both FGrids get their own Click handler, and both sit together in the expander
            // cpMatchingResults.
            fgMR3a3b.Click += fgMR3a3b_Click;
            fgMR3a3g = Named(new FControls.FGrid(), "fgMR3a3g");
            fgMR3a3g.Click += fgMR3a3g_Click;
            cpMatchingResults = NewExpander("cpMatchingResults", fgMR3a3b, fgMR3a3g);
            DGVNA2Main = NewDataGrid("DGVNA2Main", DGVNA2Main_LoadingRow, tbl_CellEditEnding);
            // The expander takes row 0 and DGVNA2Main row 1, so the matching results stay above
            // the summary table and push it down when expanded.
            tabSummaryAnn2 = NewTabItem("tabSummaryAnn2", AddRows(new System.Windows.Controls.Grid(), cpMatchingResults, DGVNA2Main));

            lblTableNameAnn2 = Named(new System.Windows.Controls.Label(), "lblTableNameAnn2");
            cmbTableNameAnn2 = Named(new FControls.FComboBox(), "cmbTableNameAnn2");
            ((System.Windows.Controls.Primitives.Selector)cmbTableNameAnn2).SelectionChanged += cmbTableNameAnn2_SelectionChanged;

            lblTSSMatchingresult = Named(new System.Windows.Controls.Label(), "lblTSSMatchingresult");
            cmbMatchingresult = Named(new FControls.FComboBox(), "cmbMatchingresult");
            lblTSSTakeAction = Named(new System.Windows.Controls.Label(), "lblTSSTakeAction");
            cmbTakeAction = Named(new FControls.FComboBox(), "cmbTakeAction");
            btnTSDWUpdate = Named(new System.Windows.Controls.Button(), "btnTSDWUpdate");
            btnTSDWUpdate.Click += btnTSDWUpdate_Click;
            btnTSDWViewAnn2 = Named(new System.Windows.Controls.Button(), "btnTSDWViewAnn2");
            btnTSDWViewAnn2.Click += btnTSDWViewAnn2_Click;
            FGVTSDWAnn2 = Named(new FControls.FGrid(), "FGVTSDWAnn2");
            // The strip runs left to right: matching-result label and combo box, take-action label
            // and combo box, update button, view button; FGVTSDWAnn2 is in the row below.
            tabTSDocumentWiseAnn2 = NewTabItem("tabTSDocumentWiseAnn2", AddRows(new System.Windows.Controls.Grid(),
                NewStrip(lblTSSMatchingresult, cmbMatchingresult, lblTSSTakeAction, cmbTakeAction, btnTSDWUpdate, btnTSDWViewAnn2), FGVTSDWAnn2));

            btnTSSWViewAnn2 = Named(new System.Windows.Controls.Button(), "btnTSSWViewAnn2");
            btnTSSWViewAnn2.Click += btnTSSWViewAnn2_Click;
            FGVTSSWAnn2 = Named(new FControls.FGrid(), "FGVTSSWAnn2");
            bdrFGVTSSWAnn2 = Named(new System.Windows.Controls.Border(), "bdrFGVTSSWAnn2");
            // Assigning Child makes the Border the FGrid's parent, so the FGrid itself must not be
            // added to any other panel.
            bdrFGVTSSWAnn2.Child = FGVTSSWAnn2;
            tabTSSupplierWiseAnn2 = NewTabItem("tabTSSupplierWiseAnn2", AddRows(new System.Windows.Controls.Grid(), btnTSSWViewAnn2, bdrFGVTSSWAnn2));

            // Here the document-wise tab is passed first, so it is the first tab shown in this
            // nested tab control.
            tabTSSWDWAnn2 = NewTabControl("tabTSSWDWAnn2", tabTSDocumentWiseAnn2, tabTSSupplierWiseAnn2);
            grdTSSWDWAnn2 = AddRows(Named(new System.Windows.Controls.Grid(), "grdTSSWDWAnn2"), NewStrip(lblTableNameAnn2, cmbTableNameAnn2), tabTSSWDWAnn2);
            tabTableSummaryAnn2 = NewTabItem("tabTableSummaryAnn2", grdTSSWDWAnn2);

            FGVExclusionDataANX2 = Named(new FControls.FGrid(), "FGVExclusionDataANX2");
            tabExclusionDataANX2 = NewTabItem("tabExclusionDataANX2", FGVExclusionDataANX2);

            // Same three-tab order as tabMainAnn1: summary, table summary, exclusion data.
            tabMainAnn2 = NewTabControl("tabMainAnn2", tabSummaryAnn2, tabTableSummaryAnn2, tabExclusionDataANX2);

            grdNormalAnnexure2 = AddRows(Named(new System.Windows.Controls.Grid(), "grdNormalAnnexure2"), grdNormalAnnexure2Ribbon, tabMainAnn2);
        }

        /// <summary>
        /// Follows the same build order as BuildNormalArea: ribbon grid, tables with their
        /// expanders, section expanders, the stacking grid, and then the area grid with a
        /// ScrollViewer.
        /// </summary>
        private void BuildSahajSugamArea()
        {
            RBTabSahajSugam = Named(new FControls.FTabRibbon(), "RBTabSahajSugam");
            RBTabSahajSugam.OnClick += RBTab_OnClick;
            rectSahajSugamEditable = NewRectangle("rectSahajSugamEditable");
            rectSahajSugamTotal = NewRectangle("rectSahajSugamTotal");
            rectSahajSugamExempted = NewRectangle("rectSahajSugamExempted");
            grdSahajRibbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajRibbon"), RBTabSahajSugam, NewStrip(rectSahajSugamEditable, rectSahajSugamTotal, rectSahajSugamExempted));

            tbl_SahajSugam_3A = NewDataGrid("tbl_SahajSugam_3A", tbl_SahajSugam_3A_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_3A = NewExpander("SahajSugam_Collapse_3A", tbl_SahajSugam_3A);
            tbl_SahajSugam_3B = NewDataGrid("tbl_SahajSugam_3B", tbl_SahajSugam_3B_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_3B = NewExpander("SahajSugam_Collapse_3B", tbl_SahajSugam_3B);
            tbl_SahajSugam_3C = NewDataGrid("tbl_SahajSugam_3C", tbl_SahajSugam_3C_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_3C = NewExpander("SahajSugam_Collapse_3C", tbl_SahajSugam_3C);
            tbl_SahajSugam_3D = NewDataGrid("tbl_SahajSugam_3D", tbl_SahajSugam_3D_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_3D = NewExpander("SahajSugam_Collapse_3D", tbl_SahajSugam_3D);
            // Takes the four expanders just built as children, so they appear in rows 0 to 3 of an
            // unnamed grid inside it.
            Expander_SahajSugam_3 = NewExpander("Expander_SahajSugam_3", SahajSugam_Collapse_3A, SahajSugam_Collapse_3B, SahajSugam_Collapse_3C, SahajSugam_Collapse_3D);

            tbl_SahajSugam_4A = NewDataGrid("tbl_SahajSugam_4A", tbl_SahajSugam_4A_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_4A = NewExpander("SahajSugam_Collapse_4A", tbl_SahajSugam_4A);
            tbl_SahajSugam_4B = NewDataGrid("tbl_SahajSugam_4B", tbl_SahajSugam_4B_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_4B = NewExpander("SahajSugam_Collapse_4B", tbl_SahajSugam_4B);
            tbl_SahajSugam_4C = NewDataGrid("tbl_SahajSugam_4C", tbl_SahajSugam_4C_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_4C = NewExpander("SahajSugam_Collapse_4C", tbl_SahajSugam_4C);
            tbl_SahajSugam_4D = NewDataGrid("tbl_SahajSugam_4D", tbl_SahajSugam_4D_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_4D = NewExpander("SahajSugam_Collapse_4D", tbl_SahajSugam_4D);
            tbl_SahajSugam_4E = NewDataGrid("tbl_SahajSugam_4E", tbl_SahajSugam_4E_LoadingRow, tbl_CellEditEnding);
            SahajSugam_Collapse_4E = NewExpander("SahajSugam_Collapse_4E", tbl_SahajSugam_4E);
            // Takes five children, placed in rows 0 to 4 from 4A to 4E.
            Expander_SahajSugam_4 = NewExpander("Expander_SahajSugam_4", SahajSugam_Collapse_4A, SahajSugam_Collapse_4B, SahajSugam_Collapse_4C,
                SahajSugam_Collapse_4D, SahajSugam_Collapse_4E);

            tbl_SahajSugam_5 = NewDataGrid("tbl_SahajSugam_5", tbl_SahajSugam_5_LoadingRow, tbl_CellEditEnding);
            Expander_SahajSugam_5 = NewExpander("Expander_SahajSugam_5", tbl_SahajSugam_5);
            tbl_SahajSugam_6 = NewDataGrid("tbl_SahajSugam_6", tbl_SahajSugam_6_LoadingRow, tbl_CellEditEnding);
            Expander_SahajSugam_6 = NewExpander("Expander_SahajSugam_6", tbl_SahajSugam_6);
            tbl_SahajSugam_7 = NewDataGrid("tbl_SahajSugam_7", tbl_SahajSugam_7_LoadingRow, tbl_CellEditEnding);
            Expander_SahajSugam_7 = NewExpander("Expander_SahajSugam_7", tbl_SahajSugam_7);
            tbl_SahajSugam_8 = NewDataGrid("tbl_SahajSugam_8", tbl_SahajSugam_8_LoadingRow, tbl_CellEditEnding);
            Expander_SahajSugam_8 = NewExpander("Expander_SahajSugam_8", tbl_SahajSugam_8);

            // Six sections in rows 0 to 5, from Expander_SahajSugam_3 through
            // Expander_SahajSugam_8.
            SahajSugamAllGrids = AddRows(Named(new System.Windows.Controls.Grid(), "SahajSugamAllGrids"), Expander_SahajSugam_3, Expander_SahajSugam_4,
                Expander_SahajSugam_5, Expander_SahajSugam_6, Expander_SahajSugam_7, Expander_SahajSugam_8);

            grdSahajSugam = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugam"), grdSahajRibbon, NewScrollViewer(SahajSugamAllGrids));
            // As in BuildNormalArea, index 1 is the ScrollViewer's row; star height limits it to
            // the space below the ribbon so it can scroll.
            grdSahajSugam.RowDefinitions[1].Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
        }

        /// <summary>
        /// Mirrors BuildNormalAnnexure1Area control for control, with the Sahaj-Sugam fields and
        /// handlers.
        /// </summary>
        private void BuildSahajSugamAnnexure1Area()
        {
            RBTabSahajSugamAnnexure1 = Named(new FControls.FTabRibbon(), "RBTabSahajSugamAnnexure1");
            RBTabSahajSugamAnnexure1.OnClick += RBTab_OnClick;
            rectEditableSahajSugamAnn1 = NewRectangle("rectEditableSahajSugamAnn1");
            rectTotalSahajSugamAnn1 = NewRectangle("rectTotalSahajSugamAnn1");
            rectExemptedSahajSugamAnn1 = NewRectangle("rectExemptedSahajSugamAnn1");
            grdSahajSugamAnnexure1Ribbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugamAnnexure1Ribbon"), RBTabSahajSugamAnnexure1,
                NewStrip(rectEditableSahajSugamAnn1, rectTotalSahajSugamAnn1, rectExemptedSahajSugamAnn1));

            DGVSahajSugamANX1Main = NewDataGrid("DGVSahajSugamANX1Main", DGVSahajSugamANX1Main_LoadingRow, tbl_CellEditEnding);
            // The summary DataGrid here also has a MouseDoubleClick handler, matching DGVNA1Main.
            DGVSahajSugamANX1Main.MouseDoubleClick += DGVSahajSugamANX1Main_MouseDoubleClick;
            tabSahajSugamSummaryAnn1 = NewTabItem("tabSahajSugamSummaryAnn1", DGVSahajSugamANX1Main);

            lblSahajSugamTableName = Named(new System.Windows.Controls.Label(), "lblSahajSugamTableName");
            cmbSahajSugamTableNameANX1 = Named(new FControls.FComboBox(), "cmbSahajSugamTableNameANX1");
            ((System.Windows.Controls.Primitives.Selector)cmbSahajSugamTableNameANX1).SelectionChanged += cmbSahajSugamTableNameANX1_SelectionChanged;

            btnSahajSugamTSSWViewANX1 = Named(new System.Windows.Controls.Button(), "btnSahajSugamTSSWViewANX1");
            btnSahajSugamTSSWViewANX1.Click += btnSahajSugamTSSWViewANX1_Click;
            FGVSahajSugamTSSWANX1 = Named(new FControls.FGrid(), "FGVSahajSugamTSSWANX1");
            // Button in row 0 and FGVSahajSugamTSSWANX1 in row 1 of an unnamed grid.
            tabSahajSugamTSSupplierWiseANX1 = NewTabItem("tabSahajSugamTSSupplierWiseANX1", AddRows(new System.Windows.Controls.Grid(), btnSahajSugamTSSWViewANX1, FGVSahajSugamTSSWANX1));

            lblSahajSugamTSSDocumentTypeANX1 = Named(new System.Windows.Controls.Label(), "lblSahajSugamTSSDocumentTypeANX1");
            cmbSahajSugamTSSDocumentTypeANX1 = Named(new FControls.FComboBox(), "cmbSahajSugamTSSDocumentTypeANX1");
            ((System.Windows.Controls.Primitives.Selector)cmbSahajSugamTSSDocumentTypeANX1).SelectionChanged += cmbSahajSugamTableNameANX1_SelectionChanged;
            btnSahajSugamTSDWViewANX1 = Named(new System.Windows.Controls.Button(), "btnSahajSugamTSDWViewANX1");
            btnSahajSugamTSDWViewANX1.Click += btnSahajSugamTSDWViewANX1_Click;
            FGVSahajSugamTSDWANX1 = Named(new FControls.FGrid(), "FGVSahajSugamTSDWANX1");
            tabSahajSugamTSDocumentWiseANX1 = NewTabItem("tabSahajSugamTSDocumentWiseANX1", AddRows(new System.Windows.Controls.Grid(),
                NewStrip(lblSahajSugamTSSDocumentTypeANX1, cmbSahajSugamTSSDocumentTypeANX1, btnSahajSugamTSDWViewANX1), FGVSahajSugamTSDWANX1));

            // Supplier-wise tab first, document-wise second, the same order as tabTSSWDWAnn1.
            tabSahajSugamTSSWDWAnn1 = NewTabControl("tabSahajSugamTSSWDWAnn1", tabSahajSugamTSSupplierWiseANX1, tabSahajSugamTSDocumentWiseANX1);
            grdSahajSugamTSSWDWANX1 = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugamTSSWDWANX1"),
                NewStrip(lblSahajSugamTableName, cmbSahajSugamTableNameANX1), tabSahajSugamTSSWDWAnn1);
            tabSahajSugamTableSummaryAnn1 = NewTabItem("tabSahajSugamTableSummaryAnn1", grdSahajSugamTSSWDWANX1);

            FGVSahajSugamExclusionData = Named(new FControls.FGrid(), "FGVSahajSugamExclusionData");
            tabSahajSugamExclusionData = NewTabItem("tabSahajSugamExclusionData", FGVSahajSugamExclusionData);

            tabSahajSugamMainAnn1 = NewTabControl("tabSahajSugamMainAnn1", tabSahajSugamSummaryAnn1, tabSahajSugamTableSummaryAnn1, tabSahajSugamExclusionData);

            grdSahajSugamAnnexure1 = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugamAnnexure1"), grdSahajSugamAnnexure1Ribbon, tabSahajSugamMainAnn1);
        }

        /// <summary>
        /// Mirrors BuildNormalAnnexure2Area, except that the document-type combo box is added to
        /// the document-wise strip and the supplier-wise FGrid is placed without a Border.
        /// </summary>
        private void BuildSahajSugamAnnexure2Area()
        {
            RBTabSahajSugamAnnexure2 = Named(new FControls.FTabRibbon(), "RBTabSahajSugamAnnexure2");
            RBTabSahajSugamAnnexure2.OnClick += RBTab_OnClick;
            rectEditableSahajSugamAnn2 = NewRectangle("rectEditableSahajSugamAnn2");
            rectTotalSahajSugamAnn2 = NewRectangle("rectTotalSahajSugamAnn2");
            rectExemptedSahajSugamAnn2 = NewRectangle("rectExemptedSahajSugamAnn2");
            grdSahajSugamAnnexure2Ribbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugamAnnexure2Ribbon"), RBTabSahajSugamAnnexure2,
                NewStrip(rectEditableSahajSugamAnn2, rectTotalSahajSugamAnn2, rectExemptedSahajSugamAnn2));

            fgMR3a3bSahajSugam = Named(new FControls.FGrid(), "fgMR3a3bSahajSugam");
            fgMR3a3bSahajSugam.Click += fgMR3a3bSahajSugam_Click;
            fgMR3a3gSahajSugam = Named(new FControls.FGrid(), "fgMR3a3gSahajSugam");
            fgMR3a3gSahajSugam.Click += fgMR3a3gSahajSugam_Click;
            // The two matching-result FGrids stack in rows 0 and 1, each with its own Click
            // handler.
            cpSahajSugamMatchingResults = NewExpander("cpSahajSugamMatchingResults", fgMR3a3bSahajSugam, fgMR3a3gSahajSugam);
            DGVSahajSugamANX2Main = NewDataGrid("DGVSahajSugamANX2Main", DGVSahajSugamANX2Main_LoadingRow, tbl_CellEditEnding);
            tabSahajSugamSummaryAnn2 = NewTabItem("tabSahajSugamSummaryAnn2", AddRows(new System.Windows.Controls.Grid(), cpSahajSugamMatchingResults, DGVSahajSugamANX2Main));

            lblSahajSugamTableNameANX2 = Named(new System.Windows.Controls.Label(), "lblSahajSugamTableNameANX2");
            cmbSahajSugamTableNameANX2 = Named(new FControls.FComboBox(), "cmbSahajSugamTableNameANX2");
            ((System.Windows.Controls.Primitives.Selector)cmbSahajSugamTableNameANX2).SelectionChanged += cmbSahajSugamTableNameANX2_SelectionChanged;

            btnSahajSugamTSSWViewANX2 = Named(new System.Windows.Controls.Button(), "btnSahajSugamTSSWViewANX2");
            btnSahajSugamTSSWViewANX2.Click += btnSahajSugamTSSWViewANX2_Click;
            FGVSahajSugamTSSWANX2 = Named(new FControls.FGrid(), "FGVSahajSugamTSSWANX2");
            tabSahajSugamTSSupplierWiseANX2 = NewTabItem("tabSahajSugamTSSupplierWiseANX2", AddRows(new System.Windows.Controls.Grid(), btnSahajSugamTSSWViewANX2, FGVSahajSugamTSSWANX2));

            lblSahajSugamTSSDocumentTypeANX2 = Named(new System.Windows.Controls.Label(), "lblSahajSugamTSSDocumentTypeANX2");
            // Unlike the first Sahaj-Sugam annexure, this document-type combo box has its own
            // handler, cmbSahajSugamTSSDocumentTypeANX2_SelectionChanged.
            cmbSahajSugamTSSDocumentTypeANX2 = Named(new FControls.FComboBox(), "cmbSahajSugamTSSDocumentTypeANX2");
            ((System.Windows.Controls.Primitives.Selector)cmbSahajSugamTSSDocumentTypeANX2).SelectionChanged += cmbSahajSugamTSSDocumentTypeANX2_SelectionChanged;
            lblTSSMatchingresultSahajSugam = Named(new System.Windows.Controls.Label(), "lblTSSMatchingresultSahajSugam");
            cmbMatchingresultSahajSugam = Named(new FControls.FComboBox(), "cmbMatchingresultSahajSugam");
            lblTSSTakeActionSahajSugam = Named(new System.Windows.Controls.Label(), "lblTSSTakeActionSahajSugam");
            cmbTakeActionSahajSugam = Named(new FControls.FComboBox(), "cmbTakeActionSahajSugam");
            btnTSDWUpdateSahajSugam = Named(new System.Windows.Controls.Button(), "btnTSDWUpdateSahajSugam");
            btnTSDWUpdateSahajSugam.Click += btnTSDWUpdateSahajSugam_Click;
            btnSahajSugamTSDWViewANX2 = Named(new System.Windows.Controls.Button(), "btnSahajSugamTSDWViewANX2");
            btnSahajSugamTSDWViewANX2.Click += btnSahajSugamTSDWViewANX2_Click;
            FGVSahajSugamTSDWANX2 = Named(new FControls.FGrid(), "FGVSahajSugamTSDWANX2");
            // The strip holds eight controls left to right, from the document-type label to the
            // view button; FGVSahajSugamTSDWANX2 is in row 1.
            tabSahajSugamTSDocumentWiseANX2 = NewTabItem("tabSahajSugamTSDocumentWiseANX2", AddRows(new System.Windows.Controls.Grid(),
                NewStrip(lblSahajSugamTSSDocumentTypeANX2, cmbSahajSugamTSSDocumentTypeANX2, lblTSSMatchingresultSahajSugam, cmbMatchingresultSahajSugam,
                    lblTSSTakeActionSahajSugam, cmbTakeActionSahajSugam, btnTSDWUpdateSahajSugam, btnSahajSugamTSDWViewANX2),
                FGVSahajSugamTSDWANX2));

            // Supplier-wise tab first here, the opposite of tabTSSWDWAnn2 in the Normal second
            // annexure.
            tabSahajSugamTSSWDWAnn2 = NewTabControl("tabSahajSugamTSSWDWAnn2", tabSahajSugamTSSupplierWiseANX2, tabSahajSugamTSDocumentWiseANX2);
            grdSahajSugamTSSWDWANX2 = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugamTSSWDWANX2"),
                NewStrip(lblSahajSugamTableNameANX2, cmbSahajSugamTableNameANX2), tabSahajSugamTSSWDWAnn2);
            tabSahajSugamTableSummaryAnn2 = NewTabItem("tabSahajSugamTableSummaryAnn2", grdSahajSugamTSSWDWANX2);

            FGVSahajSugamExclusionDataANX2 = Named(new FControls.FGrid(), "FGVSahajSugamExclusionDataANX2");
            tabSahajSugamExclusionDataANX2 = NewTabItem("tabSahajSugamExclusionDataANX2", FGVSahajSugamExclusionDataANX2);

            tabSahajSugamMainAnn2 = NewTabControl("tabSahajSugamMainAnn2", tabSahajSugamSummaryAnn2, tabSahajSugamTableSummaryAnn2, tabSahajSugamExclusionDataANX2);

            grdSahajSugamAnnexure2 = AddRows(Named(new System.Windows.Controls.Grid(), "grdSahajSugamAnnexure2"), grdSahajSugamAnnexure2Ribbon, tabSahajSugamMainAnn2);
        }

        /// <summary>
        /// Builds the smallest area: one ribbon grid and two expanders, each wrapping one DataGrid.
        /// </summary>
        private void BuildPMTArea()
        {
            RBTabPMT = Named(new FControls.FTabRibbon(), "RBTabPMT");
            RBTabPMT.OnClick += RBTab_OnClick;
            rectEditablePMT = NewRectangle("rectEditablePMT");
            rectTotalPMT = NewRectangle("rectTotalPMT");
            rectExemptedPMT = NewRectangle("rectExemptedPMT");
            grdPMTRibbon = AddRows(Named(new System.Windows.Controls.Grid(), "grdPMTRibbon"), RBTabPMT, NewStrip(rectEditablePMT, rectTotalPMT, rectExemptedPMT));

            // Passing null for cellEditEnding relies on NewDataGrid skipping that subscription, so
            // edits ending in this table raise no handler from this class.
            tbl_PMT_3 = NewDataGrid("tbl_PMT_3", tbl_PMT_3_LoadingRow, null);
            PMT_OutwardInwardSupplies = NewExpander("PMT_OutwardInwardSupplies", tbl_PMT_3);
            tbl_PMT_4 = NewDataGrid("tbl_PMT_4", tbl_PMT_4_LoadingRow, tbl_CellEditEnding);
            PMT_PaymentTax = NewExpander("PMT_PaymentTax", tbl_PMT_4);

            PMTAllGrids = AddRows(Named(new System.Windows.Controls.Grid(), "PMTAllGrids"), PMT_OutwardInwardSupplies, PMT_PaymentTax);

            // PMTAllGrids goes directly into an Auto row with no ScrollViewer or star row, so this
            // area grows with its content instead of scrolling.
            grdPMT = AddRows(Named(new System.Windows.Controls.Grid(), "grdPMT"), grdPMTRibbon, PMTAllGrids);
        }

        /// <summary>
        /// Generic so that each call returns the element with its own type and can be assigned
        /// straight to a typed field; the FrameworkElement constraint is what gives access to Name.
        /// The name is stored only as a property, while the fields are how code reaches each
        /// control.
        /// </summary>
        private static T Named<T>(T element, string name) where T : System.Windows.FrameworkElement
        {
            element.Name = name;
            return element;
        }

        /// <summary>
        /// Appends one Auto row per child and puts the child in that new row, so the rows follow
        /// argument order. For an empty grid given three children, they land in rows 0, 1 and 2; if
        /// the grid already had rows, the new children go after them. It returns the same grid so
        /// the call can be nested or assigned.
        /// </summary>
        private static T AddRows<T>(T grid, params System.Windows.UIElement[] children) where T : System.Windows.Controls.Grid
        {
            foreach (System.Windows.UIElement child in children)
            {
                grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = System.Windows.GridLength.Auto });
                // The row was added on the line before, so Count - 1 is its index: after the first
                // Add Count is 1 and the child goes to row 0, after the second Add it is 2 and the
                // child goes to row 1.
                System.Windows.Controls.Grid.SetRow(child, grid.RowDefinitions.Count - 1);
                grid.Children.Add(child);
            }
            return grid;
        }

        /// <summary>
        /// Returns an unnamed horizontal StackPanel with the children in argument order from left
        /// to right; with no arguments it returns an empty panel.
        /// </summary>
        private static System.Windows.Controls.StackPanel NewStrip(params System.Windows.UIElement[] children)
        {
            System.Windows.Controls.StackPanel strip = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            foreach (System.Windows.UIElement child in children)
                strip.Children.Add(child);
            return strip;
        }

        /// <summary>
        /// Sets only the name; size, fill and stroke are not set here.
        /// </summary>
        private static System.Windows.Shapes.Rectangle NewRectangle(string name)
        {
            return Named(new System.Windows.Shapes.Rectangle(), name);
        }

        /// <summary>
        /// With exactly one child, that child becomes the Content directly; with more than one,
        /// they are wrapped in a new unnamed grid with one Auto row each, so five children land in
        /// rows 0 to 4. With zero children the else branch runs and the Content is an empty grid.
        /// </summary>
        private static System.Windows.Controls.Expander NewExpander(string name, params System.Windows.UIElement[] children)
        {
            System.Windows.Controls.Expander expander = Named(new System.Windows.Controls.Expander(), name);
            expander.Content = children.Length == 1 ? (object)children[0] : AddRows(new System.Windows.Controls.Grid(), children);
            return expander;
        }

        /// <summary>
        /// Sets only Name and Content; no Header is assigned here.
        /// </summary>
        private static System.Windows.Controls.TabItem NewTabItem(string name, object content)
        {
            System.Windows.Controls.TabItem tabItem = Named(new System.Windows.Controls.TabItem(), name);
            tabItem.Content = content;
            return tabItem;
        }

        /// <summary>
        /// Items are added in argument order, and that order decides the order of the tab headers.
        /// </summary>
        private static System.Windows.Controls.TabControl NewTabControl(string name, params System.Windows.Controls.TabItem[] items)
        {
            System.Windows.Controls.TabControl tabControl = Named(new System.Windows.Controls.TabControl(), name);
            foreach (System.Windows.Controls.TabItem item in items)
                tabControl.Items.Add(item);
            return tabControl;
        }

        /// <summary>
        /// Attaches loadingRow unconditionally; cellEditEnding is optional, and only tbl_PMT_3
        /// passes null for it.
        /// </summary>
        private static System.Windows.Controls.DataGrid NewDataGrid(string name,
            EventHandler<System.Windows.Controls.DataGridRowEventArgs> loadingRow,
            EventHandler<System.Windows.Controls.DataGridCellEditEndingEventArgs> cellEditEnding)
        {
            System.Windows.Controls.DataGrid dataGrid = Named(new System.Windows.Controls.DataGrid(), name);
            dataGrid.LoadingRow += loadingRow;
            // Skipping the subscription when the handler is null keeps this helper usable for a
            // table that needs no edit handling.
            if (cellEditEnding != null)
                dataGrid.CellEditEnding += cellEditEnding;
            return dataGrid;
        }

        /// <summary>
        /// An instance method, unlike the other helpers, because it attaches the instance handler
        /// ScrollViewer_ScrollChanged. It is called for the Normal and Sahaj-Sugam areas only, and
        /// the ScrollViewers it returns are neither named nor kept in fields, so the handler can
        /// tell them apart only through the sender and its Content.
        /// </summary>
        private System.Windows.Controls.ScrollViewer NewScrollViewer(System.Windows.UIElement content)
        {
            System.Windows.Controls.ScrollViewer scrollViewer = new System.Windows.Controls.ScrollViewer { Content = content };
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            return scrollViewer;
        }
    }
    #endregion
}
