/*
 * Holds the state and public surface of a WPF grid control that shows rows of object arrays, edits
 * cells in place and can draw a tree of checkable nodes. Data arrives through the Source and
 * DataSource dependency properties, whose change handlers store the array in m_objDataSource and
 * call BindDataGrid. DataSource also resets per-binding state first and refreshes the totals grid.
 * The constructor must run InitializeComponent before anything else, because it then wires mouse,
 * key, scroll, focus and cell events on the named XAML parts and builds the menus, brushes,
 * default font and number culture. Cell positions live in m_objGridIndex as 1-based current and
 * previous indices, and ReorderRow moves one row inside m_arrData by rotating the block of rows
 * between the two positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Data;
using System.Xml;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.Windows.Markup;					//Created For XAML
using System.Xml.Serialization;					// Created For XAML
using Drawing = System.Drawing;
using DataTable = System.Data.DataTable;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using Focus.Common.DataStructs;
using Focus.Common;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Linq;


namespace FControls
{
   public partial class FGrid : Grid
   {
	private	bool		m_bKeyboardFocusOut		= false,
						m_bTabKeyPress			= false,
						m_bDeleteKeyPress		= false,
						m_bCtrlKeyPress			= false,
						m_bCheckRecursive		= false;

	private bool m_bRowheaderDrag=false, m_bAscending = false, m_bCtrlSelectedRow=false, m_bChkboxImage=false, m_bFocusCell=false,
		m_bShowCalculateGrid=false;


	private int		m_iAddControl			=	1,
					m_iDragColIndex			=	-1,
					m_iGridRows				=	0,
					m_iFixedGridRows		=	0,
					m_iReorderSourceRow		=	0,
					m_iReorderSourceColumn	=	0;

	private int		m_iSearch	= 0;

	
	/// <summary>
	/// Cell indices used by the copy-by-drag feature; -1 means unset, and ReinitializeClipBoard
	/// puts all four back to -1.
	/// </summary>
	private int		m_iIncrementRowIndex	= -1,
					m_iIncrementColumnIndex	= -1,
					m_iBeginRowIndex		= -1,
					m_iBeginColumnIndex		= -1,
					m_iBindingColumns		= 0,
					m_iGrColumns			= 0,
					m_iFillColumn			= 0;

	private double	m_dRowAndColumnLocation	= 0,
					m_dCalculateHeight		= 0,
					m_dStartDragValue		= 0,
					m_dIncrementDragValue	= 0,
					m_dOldMarginX			= 0,
					m_dOldMarginY			= 0,
					m_dDownYPosition		= 0,
					m_dDownXPosition		= 0,
					m_dRectDownTop			= 0,
					m_dRectDownBottom		= 0;

	private string	m_strDefDateFormat		= string.Empty;
	/// <summary>
	/// Selected rows as one string of 1-based row numbers, each with FConvert.SEPARATOR before it;
	/// SelectedRowIndex converts it to and from a 0-based int array.
	/// </summary>
	private string	m_strSelectedRow		= null;

	private string[]	m_arrFilterData				= null;

	private bool	m_bDown					= false,
					m_bRectDown				= false,
					m_blnHighlightSelectedRow	= false,
					m_blnAllowUserToAddRows	= false,
					m_blnDoNotAddHorizontalScroll	= false,
					m_bOldMargin			= false,
					m_bNegative				= false,
					m_bInitialShift			= false,
					m_bMargin				= false,
					m_bIsFocus				= false;

	private bool	m_bResetFControl		= false;

	private bool	m_bGroupHeader			= false;
			
	Point			m_ptDown				= new Point();

	Point			m_ptRectDown			= new Point();
	
	Brush			m_brGridlines			= null,
					m_brMainGrid			= null,
					m_brGridBackground		= null;


	private Rectangle	m_Rect	= null;

	private Size		m_mySize	= Size.Empty;


	private bool [] m_arrIsSuperVisibleColumns	= null;
	private bool [] m_arrIsHiddenColumns		= null;
	private bool [] m_arrIslnFrozenColumn		= null;
	private bool [] m_arrIslnSortColumnList		= null;
	
	private Rectangle	m_rectGotFocus			= new Rectangle();
	
	private	FDateTimePicker m_dtPicker			= null;
	private FTimePickerControl m_tmPicker		= null;
	


	private TextBox		m_txtControl			= null;
	private FTextBox	m_fTxtControl			= null;
	private FPasswordBox	m_fPwdControl		= null;
	private CheckBox	m_chkControl			= null;
	private FSpinControl m_spinControl			= null;
	private ContextMenu	m_mnuColumnWise			= null;
	private ContextMenu m_mnuRowWise			= null; 
	private ContextMenu	m_mnuFreeze				= new ContextMenu();
	private ContextMenu	m_mnuFreezeRow			= new ContextMenu();
	private ContextMenu	m_mnuCopyText			= new ContextMenu();

	private MenuItem	m_miCopyDuplicate		= new MenuItem();
	private MenuItem	m_miCopyIncrement		= new MenuItem();
	private MenuItem	m_miFreezeRow			= new MenuItem();
	private MenuItem	m_miFreezeColumn		= new MenuItem();
	private MenuItem	m_miFilter				= new MenuItem();
	private MenuItem	m_miInsert				= new MenuItem();
	private MenuItem	m_miDelete				= new MenuItem();
	
	#region Private Controls	

	private FSearchControl m_frmSearchControl	= null;
	private UIElement		m_ctrlFocus			= null;
	private TextBlock		m_lblMovingBlock	= null;

	#endregion

	
	private List<int>				m_lstHideRows;

	private List<int>				m_lstMarkRows;

	private List<CheckBoxControl>	m_lstCheckboxStatus	= new List<CheckBoxControl>();

	private List<StoreFTextBoxControl>	m_lstFTextBox	= new List<StoreFTextBoxControl>();
	
	private List<StoreFPasswordBoxControl>	m_lstFPasswordBox	= new List<StoreFPasswordBoxControl>();

	private ArrayList				m_arrComboColumnList	= new ArrayList();
	private List<StoreOptionControls> m_arrOptionColumnList		= new List<StoreOptionControls>();
	private ArrayList				m_arrDocumentColumnList	= new ArrayList();
	private ArrayList				m_arrImageColumnList	= new ArrayList();
	private ArrayList				m_arrDateTimePicker		= new ArrayList();
	private ArrayList				m_arrTimePicker			= new ArrayList();
	private ArrayList				m_arrBrColumns			= new ArrayList();
	protected List<BrushRows>				m_arrBrRows			= new List<BrushRows>();
	private ArrayList				m_arrBrCells			= new ArrayList();	
	private ArrayList				m_arrFillValue			= new ArrayList();

	private List<int[]>				m_lstSearchIndex		= null;	
	private List<int[]>				m_lstGroupHeaderIndex	= null;
	private Dictionary<int, byte>	m_arrRowType			= null;

	private StoreControls			m_objStoreControls		= null;
	/// <summary>
	/// Current and previous cell positions; the current ones are 1-based (0 or -1 means no cell),
	/// and FGrid_GotFocus subtracts 1 before calling FocusCell.
	/// </summary>
	private StoreGridIndex			m_objGridIndex			= null;
	private StrorePosition			m_objGridPosition		= null;

	private ObservableCollection<GridColumnDetails> m_arrColumns = null;


	private int[]					m_arrSearchIndex = null;
	private int[]					m_arrSortedAscending = null;
	protected int					m_iTreeColumnIndex = -1;
	protected int					m_iFreezeColIndex   = -1;
	protected int					m_iFreezeRowIndex   = -1;
	private int[]					m_arrMapping = null;
	private List<int>				arrPreviousParentIndex = new List<int>();
	private List<UIElement>			lstControls = new List<UIElement>();
	protected double				m_dScrHorz = 0, m_dScrVert = 0;
	private double[]				m_arrFixedRowHeight = null;
	/// <summary>
	/// InitializeRuntimeChanges indexes the width and hidden-column arrays by data column, which is
	/// the Columns index plus 1 while RowHeaderVisible is true.
	/// </summary>
	protected double[]				m_arrRowHeight = null;
	protected double[]				m_arrRowWidth = null;
	protected int[]					m_arrColumnWidth = null;
	private string[]				m_arrDataPropertyName = null;
	private string[]				m_arrColumnName		= null;
	protected double				m_dCalculateWidth	= 0d;

	protected object[]					m_arrNodeRectangle	= null;
	protected List<TreeIndex>		m_lstTreeIndex		= null;
    protected object[]              m_arrCheckboxPosition = null;

	// data source to be displayed
	private object[][]				m_arrDataSorce		= null, m_arrData = null;
	//store the column data records
	public object[]					m_objDataSource		= null;

	//Pen for drawing the grid lines
	protected Pen					line	= null;

	// DefaultColor
	private Color					m_DefaultColor	= new Color();

	/// <summary>
	/// Static, so every FGrid shares one brush, and each new instance's constructor replaces it.
	/// </summary>
	public  static SolidColorBrush	m_DefaultBrush = null;

	public object					m_objSetObject				= null;
	private CultureInfo				m_objCulture				= null;

	private bool					m_bScrolled					= false;

	private Pen						m_DefaultPen				= null;
	public  bool					m_bShiftPressed				= false;
	private FontClass				m_DefaultFont				= null;

	#region GridCellProperty Commands...
	/// <summary>
	/// Static, so this flag holds one value for all FGrid instances at once.
	/// </summary>
	private	static	bool			m_bCellReadOnly			= false;
	#endregion

	/// <summary>
	/// Win32 call that moves the mouse pointer to the given screen coordinates.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SetCursorPos")]
	private static extern bool SetCursorPos(int X, int Y);

	#region GetAndSet Commands...

	/// <summary>
	/// Get/Set the Row Index selected
	/// </summary>
	/// <returns></returns>
	public int CurrentRowIndex { get; set; }

	/// <summary>
	/// Get/Set the Column Index selected
	/// </summary>
	/// <returns></returns>
	public int CurrentColumnIndex { get; set; }

	/// <summary>
	/// Write-only; sets IsChecked on every tree node to the same value, then calls InvalidateVisual
	/// so the grid redraws.
	/// </summary>
	public bool CheckAllNodes
	{
		set
		{
			for(int iIndex = 0; iIndex < m_lstTreeIndex.Count; iIndex++)
			{
				m_lstTreeIndex[iIndex].IsChecked = value;
			}
            this.InvalidateVisual();
		}
	}

	/// <summary>
	/// Get returns the positions of checked nodes. Set only checks the listed nodes and leaves the
	/// others as they are; for example, [0, 3] checks nodes 0 and 3 without unchecking node 1.
	/// </summary>
	public int[] CheckNodes
	{
		get 
		{
            // Positions are counted after OfType, which drops null entries from the list.
            return m_lstTreeIndex.OfType<TreeIndex>().Select((b, i) => new { Item = b, Index = i }).Where(p => p.Item.IsChecked).Select(p => p.Index).ToArray();
		}
		set
		{
			for(int iIndex = 0; iIndex < value.Length; iIndex++)
			{
				m_lstTreeIndex[value[iIndex]].IsChecked = true;
			}

			this.InvalidateVisual();
		}
	}
	
	/// <summary>
	/// Mirror of CheckNodes: get lists the unchecked positions, and set clears only the given
	/// nodes.
	/// </summary>
	public int[] UnCheckNodes
	{
		get 
		{ 
            return m_lstTreeIndex.OfType<TreeIndex>().Select((b, i) => new { Item = b, Index = i }).Where(p => p.Item.IsChecked == false).Select(p => p.Index).ToArray();

		}
		set
		{
			for(int iIndex = 0; iIndex < value.Length; iIndex++)
			{
				m_lstTreeIndex[value[iIndex]].IsChecked = false;
			}

			this.InvalidateVisual();
		}
	}

	public bool ShowCheckBox { get; set; }


	public bool ReorderRows { get; set; }

	public bool ReorderColumns { get; set; }

	public bool TreeStructure { get; set; }

	public SelectionMode RowSelectionMode { get; set; }

	public bool MultipleRowSelection { get; set; }

	/// <param name="iRowIndex">int</param>
	/// <param name="iColIndex">int</param>
	/// <returns>object</returns>
	public object this[int iRowIndex, int iColIndex]
	{
		get
		{
			// Cell access by 0-based row and column; reading goes through GetText.
			return GetText(iRowIndex,iColIndex);
		}

		set
		{
			// A null value is stored as an empty string, and true is passed on to SetCellText.
			SetCellText(iRowIndex,iColIndex,(value==null?"":value), true);
		}
	}

	/// <summary>
	/// Sets Gridlines visible or hidden//Gets Whether visible or hidden
	/// </summary>
	public bool GridLines { get; set; }
	

	public double GridHeight
	{
		get
		{ 
			// Walks a fixed visual path: first child ScrollViewer, its Grid content, then that
			// Grid's first child Grid. A different XAML layout makes a cast fail. WPF returns NaN
			// here when no explicit Height was set.
			return ((Grid)((Grid)((ScrollViewer)this.Children[0]).Content).Children[0]).Height;
		}
	}
	
	public ContextMenu RowContextMenu
	{
		//Return Row context menu to the interface.
		get
		{
			return m_mnuRowWise;
		}

		//A new context menu can also be assigned to the grid control..
		set
		{
			m_mnuRowWise = value;
		}
	}
	
	public ContextMenu ColumnContextMenu
	{
		//Return Column context menu to the interface
		get
		{
			return m_mnuColumnWise;
		}

		//A new context menu can also be assigned to the grid control...
		set
		{
			m_mnuColumnWise	= value;
		}
	}

	public int SortColumn { get; set; }

	public object ParentColumn { get; set; }

	public object ChildColumn { get; set; }

	public bool ReadOnly { get; set; }

	public int []SelectedRowIndex
	{
		get
		{
			// A null or empty string means nothing is selected, so callers get null rather than an
			// empty array.
			if(string.IsNullOrEmpty(m_strSelectedRow))
			{
				return null;
			}

			string[] strTemp	= m_strSelectedRow.Split(FConvert.SPLIT_CHAR);
			List<int> arrRowIndex = new List<int>();

			for(int iIndex = 0; iIndex < strTemp.Length; iIndex++)
			{
				if(strTemp[iIndex] != string.Empty)
				{
					// Stored numbers are 1-based, so 1 is subtracted. Empty pieces from splitting
					// are skipped.
					arrRowIndex.Add(System.Convert.ToInt32(strTemp[iIndex]) - 1);
				}
			}

			int[] arrRowIndexTemp = arrRowIndex.ToArray();
			// Sorting means the order given to the setter is not kept; for example, setting [4, 1]
			// reads back as [1, 4], and duplicates stay.
			if (arrRowIndexTemp != null)
				System.Array.Sort(arrRowIndexTemp);
			return arrRowIndexTemp;
		}

		set 
		{ 
			m_strSelectedRow		= string.Empty; 
			// Null turns row highlighting off and leaves the string empty, so the getter then
			// returns null.
			m_blnHighlightSelectedRow = value == null ? false : true;

			if(value != null)
			{
				for(int iIndex = 0; iIndex < value.Length; iIndex++)
				{
					// Example: value [0, 2] builds separator + "1" + separator + "3".
					m_strSelectedRow += FConvert.SEPARATOR + (value[iIndex] + 1);
				}
			}

			InvalidateVisual();
		}
	}

	public bool ColumnMerge { get; set; }

	public bool WordWrap { get; set; }

	public bool CellSelection { get; set; }

	#endregion


	#region GetAndSetForArray and Datasource
	public object Source
	{
		get
		{
			try
			{
				// Returns data only when a non-empty source is bound; GetSourceData runs first,
				// and any exception gives null.
				if(m_objDataSource != null && m_objDataSource.Length > 0)
				{
					GetSourceData();
					return m_objDataSource;
				}
			}
			catch(Exception ex)
			{
				
			}
			return null;
		}

		set
		{
			try
			{
				// Exceptions from setting the dependency property are swallowed, so a failed set
				// leaves the previous value.
				SetValue(SourceProperty, value);
			}
			catch(Exception ex)
			{
			}
		}
	}

	/// <summary>
	/// Property to set the Data structure for an existing Document/Plan to the Grid
	/// to display.
	/// </summary>
	public object[] DataSource
	{
		get
		{
			try
			{
				// Any exception from GetData is turned into a null result.
				return GetData();
			}
			catch
			{
				return null;
			}
		}

		set
		{
			try
			{
				// Setting the property runs OnDataSourceChanged, which binds the data before the
				// numeric totals are rebuilt and the totals grid is redrawn.
				SetValue(DataSourceProperty, value);
				AddNumericTotal();
                grdCalculateTotal.InvalidateVisual();
			}
			catch
			{
				// Every failure is replaced by this one message, so the caller does not get the
				// original exception.
				throw new Exception("Data could not be set");
			}
		}
	}

	/// <summary>
	/// Property to get the Data structure from the grid control.
	/// Though the return is of object type, the client can convert
	/// it into their respective type of data structures
	/// </summary>
	public object SetDataStructure
	{
		get
		{ 
			return	m_objSetObject;
		}

		set
		{
			m_objSetObject = value;
		}
	}

	public bool DonotAllowToInsertRow { get; set; }
	#endregion


	#region GetAndSetForColumnProperty

	public bool AllowUserToAddRows { get; set; }

	public bool AllowUserToDeleteRows { get; set; }

	public bool ShowSerialNumber { get; set; }

	/// <summary>
	/// Back Color for AlternateRows 
	/// </summary>
	public System.Windows.Media.Brush AlternateRowsBackColor { get; set; }
	/// <summary>
	/// Back Color for specified Rows
	/// </summary>
	public System.Windows.Media.Brush RowBackColor { get; set; }

	public bool RowHeaderVisible { get; set; }

	public string ColumnNames { get; set; }
	/// <summary>
	/// GridRowCount
	/// </summary>
	public int GridRows 
	{
		get
		{
			return m_iGridRows;
		}

		set
		{ 
			// The row count is also kept as the fixed row count, but only while no data source or
			// array source has been set.
			if(m_objDataSource == null && m_arrDataSorce == null)
			{
				m_iFixedGridRows	= value;
			}
			m_iGridRows	= value;
		}
	}
	/// <summary>
	/// RowHeight
	/// </summary>
	public double RowHeight { get; set; }

	#endregion
	
	/// <summary>
	/// Set the Fedit value in the respective cell of grid
	/// </summary>
	public string SetText
	{
		set
		{
			// Writes into the cell last left (the previous indices), not the current one. With a
			// row header, data column c maps to Columns[c - 1], so column 0 is never written.
			if(RowHeaderVisible)
			{
				if(m_objGridIndex.iPrevColIndex > 0 && !Columns[m_objGridIndex.iPrevColIndex - 1].ReadOnly)
				{
					m_arrData[m_objGridIndex.iPrevRowIndex][m_objGridIndex.iPrevColIndex] = value == null ? string.Empty : value;
				}
			}
			else
			{
				if(!Columns[m_objGridIndex.iPrevColIndex].ReadOnly)
				{
					m_arrData[m_objGridIndex.iPrevRowIndex][m_objGridIndex.iPrevColIndex] = value == null ? string.Empty : value;
				}
			}
			// The column total is recalculated even when the write was skipped because the column
			// is read-only.
			CalcTotal(m_objGridIndex.iPrevColIndex);
		}
	}

	public System.Windows.Media.Brush RowColor
	{
		get 
		{ 
			return (System.Windows.Media.Brush)GetValue(RowColorProperty);
		}
		set
		{
			SetValue(RowColorProperty, value);
		}
	}

	public System.Windows.Media.Brush GridlinesBrush
	{
		get{return m_brGridlines;}
		set {m_brGridlines = value;}
	}
	
	public System.Windows.Media.Brush ColumnHeaderBrush
	{
		get 
		{ 
			return (System.Windows.Media.Brush)GetValue(ColumnHeaderBrushProperty);
		}

		set
		{
			SetValue(ColumnHeaderBrushProperty, value);
		}
	}

     
	public object[][] ArrayDataSource
	{
		get
		{
			return GetArrayData();
		}
		set
		{
			// Only stores the array; nothing is rebound here, and a null value also clears the
			// column definitions.
			m_arrDataSorce	= value;
			if(value == null)
				Columns.Clear();
		}
	}

	public ObservableCollection<GridColumnDetails> Columns
	{
		set
		{
			m_arrColumns	= value;

		}
		get
		{
			return m_arrColumns;

		}
	}


	protected static void OnDataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		FGrid objFGrid	= sender as FGrid;
		// Variables are reinitialized only when the new value is a non-null Array. Binding always
		// runs with the cast value, including null.
		if (e.NewValue != null && e.NewValue is Array)
		{
			objFGrid.ReInitializeVariables();
		}
		// Binding runs for every new value, so a null source still reaches BindDataGrid.
		objFGrid.m_objDataSource = (Object[])(e.NewValue);
		objFGrid.BindDataGrid();
	}

	protected static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		FGrid objFGrid	= sender as FGrid;
		// Only non-null arrays are taken in. The grid binds only once columns exist; otherwise the
		// array is kept in m_objDataSource for a later bind.
		if (e.NewValue != null && e.NewValue is Array)
		{
			objFGrid.m_objDataSource = (Object[])(e.NewValue);
			if(objFGrid.Columns.Count > 0)
			objFGrid.BindDataGrid();
		}
	}

	public void setSource(object[] arr)
	{
		// Goes through the DataSource setter, so the reset, binding and totals refresh all happen.
		DataSource	= arr;
	}

	public FGrid()
	{
		// Must run first: svGrid, MainGrid, popupSearch, scrlViewerCalculate and grdCalculateTotal
		// are set by InitializeComponent, and the code below uses them.
		InitializeComponent();

		CellSelection						= true;
		m_lstGroupHeaderIndex				= new List<int[]>(5);
		m_lblMovingBlock					= new TextBlock();
		m_lblMovingBlock.Background			= new SolidColorBrush(Colors.LightBlue);
		m_arrSearchIndex					= new int[2];
		m_arrColumns						= new ObservableCollection<GridColumnDetails>();
		SortColumn							= -1;
		GridLines							= true;
		m_iTreeColumnIndex					= -1;
		m_lstMarkRows						= new List<int>();
		// Starts the scroll viewer's Tag at -1.
		svGrid.Tag							= -1;
		RowHeight							= 23;
		m_bDown								= false;
		m_ctrlFocus							= new UIElement();

		// The search popup hosts an FSearchControl; its close, up, down and text events are routed
		// to this grid's handlers.
		m_frmSearchControl					= (FSearchControl)popupSearch.Content;
		m_frmSearchControl.imgClose.PreviewMouseDown	+= new MouseButtonEventHandler(imgClose_PreviewMouseDown);
		m_frmSearchControl.btnDown.PreviewMouseDown		+= new MouseButtonEventHandler(btnDown_Click);
		m_frmSearchControl.btnUp.PreviewMouseDown		+= new MouseButtonEventHandler(btnUp_Click);
		m_frmSearchControl.txtSearch.TextChanged		+= new System.Windows.Controls.TextChangedEventHandler(txtSearch_TextChanged);

		this.LostFocus						+= new RoutedEventHandler(FGrid_LostFocus);
		this.GotFocus						+= new RoutedEventHandler(FGrid_GotFocus);
		scrlViewerCalculate.PreviewMouseDown	+= new MouseButtonEventHandler(scrlViewerCalculate_PreviewMouseDown);
		scrlViewerCalculate.ScrollChanged	+= new ScrollChangedEventHandler(scrlViewerCalculate_ScrollChanged);
		MainGrid.PreviewMouseMove			+= new MouseEventHandler(MainGrid_PreviewMouseMove);
		MainGrid.PreviewMouseUp				+= new MouseButtonEventHandler(MainGrid_PreviewMouseUp);
		m_rectGotFocus.PreviewMouseDown		+= new MouseButtonEventHandler(rectGotFocus_PreviewMouseDown);
		CellLeave							+= new CellLeaveEventHandler(FGrid_CellLeave);
		svGrid.ScrollChanged				+= new ScrollChangedEventHandler(svGrid_ScrollChanged);
		MainGrid.PreviewKeyDown				+= new KeyEventHandler(MainGrid_PreviewKeyDown);
		svGrid.PreviewMouseDown				+= new MouseButtonEventHandler(svGrid_PreviewMouseLeftButtonDown);

		m_objGridIndex						= new StoreGridIndex();
		m_objGridPosition					= new StrorePosition();
		m_objStoreControls					= new StoreControls();

		MainGrid.Background					= Brushes.Transparent;
		MainGrid.PreviewMouseDown			+= new MouseButtonEventHandler(MainGrid_PreviewMouseDown);
		CellEnter							+= new CellEnterEventHandler(FGrid_CellEnter);
		ForcedCellEnter						+= new ForcedCellEnterEventHandler(FGrid_ForcedCellEnter);

		m_miCopyDuplicate.Foreground		= Brushes.Black;
		m_miCopyDuplicate.Click				+= new RoutedEventHandler(miCopyDuplicate_Click);
		m_miCopyDuplicate.Background		= Brushes.White;
		m_mnuCopyText.Items.Add(m_miCopyDuplicate);

		m_miCopyIncrement.Foreground		= Brushes.Black;
		m_miCopyIncrement.Click				+= new RoutedEventHandler(miCopyIncrement_Click);
		m_miCopyIncrement.Background		= Brushes.White;
		m_mnuCopyText.Items.Add(m_miCopyIncrement);

		// The freeze menu is the default right-click menu for the main grid area.
		MainGrid.ContextMenu				= m_mnuFreeze;

		m_brGridlines						= new SolidColorBrush(Color.FromArgb(255, 195, 199, 176));
		m_brMainGrid						= Brushes.WhiteSmoke;
		m_brGridBackground					= m_brMainGrid;
		line								= new Pen(m_brGridlines, 0.5);

		popupSearch.Visibility				= Visibility.Hidden;

		m_DefaultColor						= Color.FromArgb(255, 245, 245, 236);
		m_DefaultBrush						= new SolidColorBrush(m_DefaultColor);
		ColumnHeaderBrush					= m_DefaultBrush;
		m_arrRowType						= new Dictionary<int, byte>();

		m_DefaultPen						= new Pen(new SolidColorBrush(Colors.Olive), 0.5);
		// A frozen pen cannot be changed afterwards, and WPF can use it without tracking changes.
		m_DefaultPen.Freeze();

		m_DefaultFont						= new FontClass();
		// Uses the main window's font when an application window exists; otherwise it falls back
		// to the named font.
		m_DefaultFont.FontFamily			= Application.Current != null && Application.Current.MainWindow != null ? Application.Current.MainWindow.FontFamily.Source : "MS Sans Seriff";
		m_DefaultFont.Foreground			= -16777216;
		m_DefaultFont.Background			= -1;
		m_DefaultFont.FontStyle				= 0;
		m_DefaultFont.FontSize				= 11;
		m_DefaultFont.FontWeight			= 0;

		if(Application.Current != null && Application.Current.Properties["Pref"] != null)
		{
			// A NumericSeparator preference of 0 selects hi-IN (Indian digit grouping); any other
			// value selects en-US, as does having no stored preference.
			string strCulture	= ((GeneralPreference)Application.Current.Properties["Pref"]).NumericSeparator == 0 ? "hi-IN" : "en-US";
			m_objCulture		= new CultureInfo(strCulture);
		}
		else
		{
			m_objCulture		= new CultureInfo("en-US");
		}
	}

	private void FGrid_ForcedCellEnter(object sender, CellEnterEventArgs e)
	{
	}

	private void FGrid_GotFocus(object sender, RoutedEventArgs e)
	{
		// Only focus given to the grid itself counts; focus events that bubble up from child
		// editors are ignored.
		if(!(e.Source is FGrid))
		{
			return;
		}

		// The handler is detached while it moves focus into a cell, so focus changes caused by
		// FocusCell or AddControlToCell do not re-enter it; it is attached again at the end.
		this.GotFocus -= new RoutedEventHandler(FGrid_GotFocus);

		if(m_objGridIndex.iCurrentRowIndex > 0 && m_objGridIndex.iCuurentColIndex > 0)
		{
			// A cell was already current, so focus returns to it, using 0-based indices.
			FocusCell(m_objGridIndex.iCurrentRowIndex - 1, m_objGridIndex.iCuurentColIndex - 1);
		}
		else
		{
			// No current cell: the first non-hidden column in row 1 becomes current. For example,
			// with column 0 hidden and column 1 visible, iCuurentColIndex becomes 2 and
			// CurrentColumnIndex becomes 1. If every column is hidden, nothing is selected.
			for(int iIndex = 0; iIndex < Columns.Count; iIndex++)
			{
				if(!Columns[iIndex].Hidden)
				{
					m_objGridIndex.iCurrentRowIndex	= 1;
					m_objGridIndex.iCuurentColIndex	= iIndex + 1;
					// -1 marks that there is no previous cell yet.
					m_objGridIndex.iPrevRowIndex	= -1;
					m_objGridIndex.iPrevColIndex	= -1;
					CurrentRowIndex					= 0;
					CurrentColumnIndex				= iIndex;
					// The editor control that AddControlToCell creates for the cell is handed to
					// the CellEnter event.
					OnCellEnter(new CellEnterEventArgs(0, iIndex, AddControlToCell(m_objGridIndex.iCurrentRowIndex - 1, iIndex, false, true), "", false));
					break;
				}
			}
		}

		this.GotFocus += new RoutedEventHandler(FGrid_GotFocus);
	}

	#region Reinitialize Clipboard
	/// <summary>
	/// Reinitialize C;lipboard
	/// </summary>
	private void ReinitializeClipBoard()
	{
		// Clears the copy-by-drag state: margin flags, saved mouse positions and the four begin
		// and increment indices.
		m_bOldMargin						= m_bNegative	= m_bInitialShift	=	false;
		m_dOldMarginX	= m_dOldMarginY = m_dDownYPosition	= m_dDownXPosition		= 0;

		m_iIncrementRowIndex	= m_iIncrementColumnIndex = m_iBeginRowIndex	= m_iBeginColumnIndex	= -1;
	}
	#endregion

	#region ReinitializeVariables

	private void ReInitializeVariables()
	{
		// Clears state tied to the previous data: checkbox status, freeze column, column counters,
		// cell indices, row selection, tree column and the per-type editor column lists.
		// OnDataSourceChanged calls it before a new array is bound.
		m_lstCheckboxStatus.Clear();
		m_iFreezeColIndex					= -1;
		m_iGrColumns						= 0;
		m_iFillColumn						= 0;
		ColumnNames							= string.Empty;
		m_iAddControl						= 1;
		m_iDragColIndex						= -1;
		m_dCalculateHeight					= 0;
		m_objGridIndex.iCurrentRowIndex		= -1;
		m_objGridIndex.iCuurentColIndex		= -1;
		m_objGridIndex.iPrevColIndex		= -1;
		m_objGridIndex.iPrevRowIndex		= -1;
		m_blnHighlightSelectedRow			= false;
		m_strSelectedRow					= string.Empty;
		m_iTreeColumnIndex					= -1;
		m_arrComboColumnList.Clear();
		m_arrOptionColumnList.Clear();
		m_arrDocumentColumnList.Clear();
		m_arrImageColumnList.Clear();
		m_arrDateTimePicker.Clear();
		m_arrTimePicker.Clear();
	}
	#endregion

	private void InitializeRuntimeChanges()
	{
		// Applies column settings changed after binding. Each column's slot is offset by one when
		// the row header is shown.
		for(int iIndex = 0; iIndex < Columns.Count; iIndex++)
		{
			int iColumn = RowHeaderVisible ? iIndex+1 : iIndex;
			
			// A pending filter is passed to the column's option control once; CheckFilter is then
			// cleared so it is not applied again.
			if(Columns[iIndex].ColumnType == GridColumnType.OptionControl && !string.IsNullOrEmpty(Columns[iIndex].Filter) && Columns[iIndex].CheckFilter)
			{
				StoreOptionControls[] objStore = m_arrOptionColumnList.Where(p => p.iColIndex == iColumn).ToArray();
				if(objStore != null && objStore.Length > 0)
				{
					objStore[0].optControl.Filter	= Columns[iIndex].Filter;
					Columns[iIndex].CheckFilter = false;
				}
			}

			// Hidden and SuperHidden columns both get width 0 so they take no space.
			if(Columns[iIndex].Hidden || Columns[iIndex].SuperHidden)
			{
				m_arrIsHiddenColumns[iColumn]	= true;
				m_arrColumnWidth[iColumn]		= 0;
			}
			else if(!Columns[iIndex].Hidden)
			{
				m_arrIsHiddenColumns[iColumn]	= false;
				m_arrColumnWidth[iColumn]		= System.Convert.ToInt32(Columns[iIndex].Width);
			}
		}

		// The totals grid gets 25 units more than the summed column width.
		GetTotalColumnWidth();
		grdCalculateTotal.Width				= m_dCalculateWidth + 25;
	}
	#region ReorderRow
	/// <summary>
	/// 
	/// </summary>
	/// <param name="iOriginRow"></param>
	/// <param name="iDestinationRow"></param>
	private void ReorderRow(int iOriginRow, int iDestinationRow)
	{
		// Moves the row at iOriginRow to iDestinationRow by rotating the rows between them by one
		// place. The block is first copied to a snapshot, because the writes below overwrite rows
		// that are still to be read.
		int iIndex			= 0, iSubIndex = 0, iDestIndex = 0;
	
		bool bDownWords		= false;
		int iCnt			= 0;

		// The snapshot copies m_iBindingColumns cells when set, else Columns.Count + 1 cells, but
		// only the first m_iGrColumns cells are written back.
		iCnt	= m_iBindingColumns > 0 ? m_iBindingColumns : Columns.Count + 1;

		int iStartIndex		= iOriginRow;

		// Moving upward swaps the bounds so the loop always runs from the lower index to the
		// higher one.
		if(iOriginRow > iDestinationRow)
		{
			bDownWords		= true;
			int iTemp		= iOriginRow;
			iOriginRow		= iDestinationRow;
			iStartIndex		= iOriginRow;
			iDestinationRow	= iTemp;
		}

		// One snapshot row for each row in the inclusive range; for example, rows 2..5 give 4
		// entries.
		object[][] arrData	= new object[iDestinationRow - iOriginRow + 1][];

		iIndex				= 0;

		for(;iIndex < arrData.GetLength(0); iIndex++)
		{
			arrData[iIndex]	= new object[iCnt];
		}

		iIndex				= 0;

		for(;iIndex < arrData.GetLength(0); iIndex++)
		{
			for(iSubIndex = 0; iSubIndex < iCnt; iSubIndex++)
			{
				arrData[iIndex][iSubIndex]			= m_arrData[iStartIndex][iSubIndex];
			}

			iStartIndex++;
		}

		iIndex				= iOriginRow;

		for(; iIndex <= iDestinationRow; iIndex++)
		{
			if(bDownWords)
			{
				// Upward rotation, for example origin 5 and destination 2: row 2 receives old row
				// 5 (the last snapshot entry), and rows 3, 4 and 5 receive old rows 2, 3 and 4.
				if(iIndex == iOriginRow)
				{
					for(iSubIndex = 0; iSubIndex < m_iGrColumns; iSubIndex++)
					{
						m_arrData[iIndex][iSubIndex]	= arrData[arrData.GetLength(0) - 1][iSubIndex];
					}
				}
				else
				{
					for(iSubIndex = 0; iSubIndex < m_iGrColumns; iSubIndex++)
					{
						m_arrData[iIndex][iSubIndex]	= arrData[iDestIndex - 1][iSubIndex];
					}
				}
			}
			else
			{
				// Downward rotation, for example origin 2 and destination 5: rows 2, 3 and 4
				// receive old rows 3, 4 and 5, and row 5 receives old row 2. When origin equals
				// destination, the one row is copied onto itself.
				if(iIndex == iDestinationRow)
				{
					for(iSubIndex = 0; iSubIndex < m_iGrColumns; iSubIndex++)
					{
						m_arrData[iIndex][iSubIndex]	= arrData[0][iSubIndex];
					}
				}
				else
				{
					for(iSubIndex = 0; iSubIndex < m_iGrColumns; iSubIndex++)
					{
						m_arrData[iIndex][iSubIndex]	= arrData[iDestIndex + 1][iSubIndex];
					}
				}
			}

			// iDestIndex counts the position within the block, in step with iIndex.
			iDestIndex++;
		}
	}
	#endregion
   }
}
