/*
 * Lets the user attach RMA numbers to one voucher row, one number per unit, in a grid whose row
 * count is the row quantity rounded up. The constructor reads the RMA preferences and the row
 * context. The Loaded handler then gathers the numbers other rows already use, builds the grid
 * columns and pre-fills the grid: inward rows from RMANo plus any outward details the server
 * reports, outward rows from the server's RMA records. Inward rows generate series from a start
 * number and a count, while outward rows accept only numbers the server confirms, whether typed,
 * pasted or picked in the search window. On save the grid is checked for duplicates, here and, for
 * inward rows, on the server, and the result is returned through RMANo and Quantity.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Focus.Common;
using Focus.TranSettings.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Transactions.UI.VoucherPopups;

namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndRMA.xaml
	/// </summary>
	public partial class wndRMA : FPopupWindow
	{
		#region Variables

		/// <summary>
		/// Set on load only for an inward row with a saved body id when the server returns outward
		/// details; FillInwordsGrid then takes document text and date from those details instead of
		/// the current voucher.
		/// </summary>
		private bool m_bShowOutwardRMADetails = false;
		private bool m_bIsInword = false;
		/// <summary>
		/// Set when Enter is pressed in the serial box of an inward row. btnAdd then treats a
		/// number already in the grid as an error instead of stepping past it, and resets the flag
		/// at its end and on its duplicate paths.
		/// </summary>
		private bool m_FromKeyPressEvent = false;
		private int m_iBodyId;
		private int m_iProductId;
		private int m_iInvTagId;
		/// <summary>
		/// Row quantity rounded up in the constructor; it sets the initial grid row count and is
		/// passed to the search window.
		/// </summary>
		private decimal m_dQuantity;
		private int m_iDate;
		private string m_strVocuherNo = string.Empty;
		private string m_strVoucherType = string.Empty;
		/// <summary>
		/// Voucher date as display text in the global calendar type, written into the date column
		/// for numbers created on this voucher.
		/// </summary>
		private string m_strdate = string.Empty;
		/// <summary>
		/// RMA preference flags, loaded once in the constructor from the global preferences and
		/// fixed for the life of the window.
		/// </summary>
		bool m_RMABasedAlternateQuantity = false;
		bool m_RMANumberAlwaysUnique = false;
		bool m_RMANumberCantBeResend = false;
		bool m_RMANumberUniqueAcrossAllItems = false;
		bool m_PrefixVoucherNoToSerialNoInInward = false;
		bool m_InputRMANoBeforeQuantity = false;
		bool m_RMAAlwaysNumeric = false;
		long m_iReserveTransId = 0;
		long m_iBatchTransactionId = 0;
		/// <summary>
		/// Comma list of body ids that the server uses to identify the other rows. It starts at "0"
		/// and Loaded appends each positive ID, so rows 12 and 15 give "0,12,15".
		/// </summary>
		string m_sOtherRowBodyId = "0";


		/// <summary>
		/// Passed to every server lookup and to the search window; the caller sets it before the
		/// window loads, because Loaded and the add and paste handlers read it.
		/// </summary>
		public long BatchTransactionId { get => m_iBatchTransactionId;
			set { m_iBatchTransactionId = value;} }
		/// <summary>
		/// Reservation id passed to GetRMA and to the search window; the caller sets it before the
		/// window loads.
		/// </summary>
		public long ReservationTransId { get => m_iReserveTransId ; 
			set { m_iReserveTransId = value ; } }
		
		/// <summary>
		/// RMA numbers already assigned to other rows of the voucher, filled on load from the
		/// PreviousRowsRMANo tags. Inward adds and every save reject a match, ignoring case.
		/// </summary>
		private List<string> m_lstOtherRowsRMA = new List<string>();
		#endregion
		#region Class Properties

		/// <Summary>
		/// This property is used to  get  and set The RMANos
		/// </Summary>
		public string[] RMANo
		{
			// Before the window is shown, the numbers to pre-fill; after a successful save, the
			// accepted numbers in grid order, in an array sized to the filled count.
			get { return arrRMANo; }
			set { arrRMANo = value; }
		}
		public string BatchNo { get; set; }
		/// <Summary>
		/// This property is used to  get  and set The PreviousRowsRMANo
		/// </Summary>
		public IdNamePair[] PreviousRowsRMANo
		{
			// Each entry's Tag must be a string array of that row's numbers, and its ID that row's
			// body id. Loaded reads Length with no null check, so it must be set, even to an empty
			// array; a null value throws and the rest of the load is skipped.
			get { return arrPreviousRowsRMANo; }
			set { arrPreviousRowsRMANo = value; }
		}
		/// <Summary>
		/// This property is used to  get  and set The Quantity
		/// </Summary>
		public decimal Quantity
		{
			// After save, this holds the count of filled rows read from lblItems, not the quantity
			// passed to the constructor.
			get { return m_dQuantity; }
			set { m_dQuantity = value; }
		}


		#endregion

		#region Class Constructor

		/// <summary>
		/// Builds only the XAML; no row context or preferences are loaded, so the fields keep their
		/// defaults.
		/// </summary>
		public wndRMA()
		{
			InitializeComponent();
		}
		
		public wndRMA(bool bIsInword, int iBodyId, decimal dQuantity, string strVoucherNo
			, int iDate, string strVoucherType, int iProductid, int iInvTagId)
		{

			try
			{
				// Each preference is read as a boolean from the RMA category of the global
				// preferences.
				m_RMABasedAlternateQuantity = Convert.ToBoolean(Preference.GetValue
					(GlobalPref.Preferences, PreferenceCategories.RMA, (int)Preference.RMA.RMABasedOnAlternateQuantity));
				m_RMANumberCantBeResend = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.RMA
									, (int)Preference.RMA.RMANumberCantBeResend));
				m_RMANumberUniqueAcrossAllItems = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.RMA
									, (int)Preference.RMA.RMANumberUniqueAcrossAllItems));
				m_PrefixVoucherNoToSerialNoInInward = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.RMA
									, (int)Preference.RMA.PrefixVoucherNoToSerialNoInInward));
				m_InputRMANoBeforeQuantity = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.RMA
									, (int)Preference.RMA.InputRMANoBeforeQuantity));
				m_RMAAlwaysNumeric = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.RMA
									, (int)Preference.RMA.RMAAlwaysNumeric));

				m_bIsInword = bIsInword;
				m_iBodyId = iBodyId;
				// Rounded up so that a part unit still gets a grid row: a quantity of 2.5 gives 3
				// rows.
				m_dQuantity = Math.Ceiling(dQuantity);
				m_strVocuherNo = strVoucherNo;
				m_strVoucherType = strVoucherType;
				m_strdate = (new Date(iDate, GlobalPref.CalType)).ToString();
				m_iDate = iDate;
				m_iProductId= iProductid;
				m_iInvTagId = iInvTagId;
				// Controls exist only after this call, so the field assignments above can run
				// first, but the control setup below cannot.
				InitializeComponent();
				txtSerialNumber.TextBoxType = FControls.FTextBox.FTextBoxType.General;
				// Inward rows create numbers, so search and paste are hidden. Outward rows pick
				// existing numbers, so add and paste are shown.
				if (m_bIsInword)
				{
					btnSearch.Visibility = Visibility.Collapsed;
					btnPaste.Visibility = Visibility.Collapsed;
					txtQuantity.Text = (Convert.ToInt32(m_dQuantity)).ToString();
					lblItems.Content = 0;
				}
				else
				{
					btnAdd.Visibility = Visibility.Visible;
					btnAdd.IsEnabled = true;
					btnPaste.Visibility = Visibility.Visible;
					txtQuantity.Text = (Convert.ToInt32(m_dQuantity)).ToString();
					lblItems.Content = 0;
				}
			}
			catch (Exception et)
			{
				// A failure is absorbed here, which leaves any later fields and controls at their
				// defaults.
				strVoucherNo = et.Message;
			}
		}

		#endregion
		#region Methods
		/// <Summary>
		/// Make the Inwards type grid
		/// </Summary>	
		
		private void FillInwordsGrid(List<IdNamePair> lstRMAOutWardData )
		{
			// Writes at most GridRows numbers from arrRMANo, so with 5 numbers and 3 rows only the
			// first 3 appear. When outward details are shown, each number takes the document text
			// (Tag) and date (ID) of its first match in the outward list. Otherwise it gets the
			// current voucher as type:number and the voucher date.
			string doctype = string.Empty; 
			int docdate = 0;
			if (arrRMANo != null && arrRMANo.Length > 0)
			{
				if (arrRMANo.Length <= fgRMA.GridRows)
				{
					for (int iCount = 0; iCount < arrRMANo.Length; iCount++)
					{
						doctype = string.Empty;
						docdate = 0;
						fgRMA.SetCellText(iCount, 0, arrRMANo[iCount]);
						if(m_bShowOutwardRMADetails)
						{
							int iIndex = -1;
							for (int iCounter = 0; iCounter < lstRMAOutWardData.Count; iCounter++)
							{
								if(lstRMAOutWardData[iCounter].Name == arrRMANo[iCount])
								{
									iIndex = iCounter;
									break;
								}
							}
							if(iIndex > -1)
							{
								IdNamePair idNamePair = lstRMAOutWardData[iIndex];
								doctype = idNamePair.Tag.ToString();
								docdate = idNamePair.ID;
								// The match is removed so that a number repeated in arrRMANo pairs
								// with the next matching outward entry, not the same one again.
								lstRMAOutWardData.RemoveAt(iIndex);
							}
						}
						fgRMA.SetCellText(iCount, 1, doctype == "" ? m_strVoucherType + ":" + m_strVocuherNo : doctype);
						fgRMA.SetCellText(iCount, 2, docdate == 0 ? m_strdate : (new Date(docdate, GlobalPref.CalType)).ToString());
						// The label is set to index plus one, so it ends equal to the number of
						// rows written.
						lblItems.Content = (iCount + 1).ToString();
					}
				}
				else
				{
					for (int i = 0; i < fgRMA.GridRows; i++)
					{
						doctype = string.Empty;
						docdate = 0;
						fgRMA.SetCellText(i, 0, arrRMANo[i]);
						if (m_bShowOutwardRMADetails)
						{
							int iIndex = -1;
							for (int iCounter = 0; iCounter < lstRMAOutWardData.Count; iCounter++)
							{
								if (lstRMAOutWardData[iCounter].Name == arrRMANo[i])
								{
									iIndex = iCounter;
									break;
								}
							}
							if (iIndex > -1)
							{
								IdNamePair idNamePair = lstRMAOutWardData[iIndex];
								doctype = idNamePair.Tag.ToString();
								docdate = idNamePair.ID;
								lstRMAOutWardData.RemoveAt(iIndex);
							}
						}
						fgRMA.SetCellText(i, 1, doctype == "" ? m_strVoucherType + ":" + m_strVocuherNo : doctype);
						fgRMA.SetCellText(i, 2, docdate == 0 ? m_strdate : (new Date(docdate, GlobalPref.CalType)).ToString());
						lblItems.Content = (i + 1).ToString();
					}
				}	
			}
		}

		/// <Summary>
		/// Make the OutWards type grid
		/// </Summary>	
		private void FillOutWordsGrid()
		{
			// An unsaved row (body id 0) has no server history, so its numbers are shown against
			// the current voucher and date.
			if (m_iBodyId == 0)
			{
				if (arrRMANo != null && arrRMANo.Length > 0)
				{
					if (arrRMANo.Length <= fgRMA.GridRows)
					{
						for (int iCount = 0; iCount < arrRMANo.Length; iCount++)
						{
							fgRMA.SetCellText(iCount, 0, arrRMANo[iCount]);
							fgRMA.SetCellText(iCount, 1, m_strVoucherType + ":" + m_strVocuherNo);
							fgRMA.SetCellText(iCount, 2, m_strdate);
							lblItems.Content = (iCount + 1).ToString();
						}
					}
					else
					{
						for (int iCount = 0; iCount < fgRMA.GridRows; iCount++)
						{
							fgRMA.SetCellText(iCount, 0, arrRMANo[iCount]);
							fgRMA.SetCellText(iCount, 1, m_strVoucherType + ":" + m_strVocuherNo);
							fgRMA.SetCellText(iCount, 2, m_strdate);
							lblItems.Content = (iCount + 1).ToString();
						}
					}
				}
			}
			else
			{
				RMASearchData[] RMADetails = null;
				// Fetches the RMA records for this item, tag and row, passing the other rows' body
				// ids, the reservation, the batch and the date; each grid number is then looked up
				// there by serial number.
				object RowDataObject = GlobalPref.CallServeRequest(TransMethods.GetRMA,
					m_iProductId, m_iInvTagId, m_iBodyId, m_iReserveTransId,m_sOtherRowBodyId, m_iBatchTransactionId, m_iDate).ReturnData;
				RMADetails = (RMASearchData[])RowDataObject;
				
				if (arrRMANo != null && arrRMANo.Length > 0)
				{
					if (arrRMANo.Length <= fgRMA.GridRows)
					{
						for (int iCount = 0; iCount < arrRMANo.Length; iCount++)
						{
							for (int j = 0; j < RMADetails.Length; j++)
							{
								// A number with no match leaves its row blank, yet the label still
								// reads the last matched index plus one. With three numbers where
								// only the first and third match, rows 0 and 2 are filled and the
								// label reads 3.
								if (RMADetails[j].SerialNo == arrRMANo[iCount])
								{
									fgRMA.SetCellText(iCount, 0, arrRMANo[iCount]);
									fgRMA.SetCellText(iCount, 1, RMADetails[j].DocumentNo);
									fgRMA.SetCellText(iCount, 2, RMADetails[j].dDate);
									lblItems.Content = (iCount + 1).ToString();
									break;
								}
							}
						}
					}
					else
					{
						for (int iCount = 0; iCount < fgRMA.GridRows; iCount++)
						{
							for (int j = 0; j < RMADetails.Length; j++)
							{
								if (RMADetails[j].SerialNo == arrRMANo[iCount])
								{
									fgRMA.SetCellText(iCount, 0, arrRMANo[iCount]);
									fgRMA.SetCellText(iCount, 1, RMADetails[j].DocumentNo);
									fgRMA.SetCellText(iCount, 2, RMADetails[j].dDate);
									lblItems.Content = (iCount + 1).ToString();
									break;
								}
							}
						}
					}
				}
			}
		}
	  	#endregion

		#region Event Handlers

		private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Pools every other row's numbers for the duplicate checks and builds the body-id
				// list that is sent to the server.
				if(PreviousRowsRMANo.Length > 0)
				{
					for (int i = 0; i < PreviousRowsRMANo.Length; i++)
					{
						m_lstOtherRowsRMA.AddRange((string[])PreviousRowsRMANo[i].Tag);
						if(PreviousRowsRMANo[i].ID > 0)
						{
							m_sOtherRowBodyId = m_sOtherRowBodyId + "," + PreviousRowsRMANo[i].ID.ToString();
						}
					}
				}
				List<IdNamePair> lstoutwardData = null;
				// Only an inward row that already has a body id asks the server for outward
				// details of its numbers.
				if(m_bIsInword && m_iBodyId > 0)
				{
					lstoutwardData = (List<IdNamePair>)GlobalPref.CallServeRequest(TransMethods.GetRMAOutWardDuplicateCheckOrInfo
						, m_iBodyId, m_bIsInword).ReturnData;
					if(lstoutwardData != null && lstoutwardData.Count > 0)
					{
						m_bShowOutwardRMADetails = true;
					}
				}
				// Columns and the row count must exist before either fill method writes cells.
				CreateRMAGridColumns();
				if(m_InputRMANoBeforeQuantity)
				{
					// With the RMA-before-quantity preference, the quantity box becomes editable
					// so its value can drive the grid size in btnAdd.
					txtQuantity.IsEnabled = true;
				}
				if(m_bIsInword)
				{
					FillInwordsGrid(lstoutwardData);
				}
				else
				{
					FillOutWordsGrid();
				}
			}
			catch (Exception ex)
			{
				ex.Message.ToString();
			}
		}

		/// <summary>
		/// Adds the numbers from txtSerialNumber to empty grid rows. Inward rows take
		/// "start,count", or a start with the count from txtQuantity, and write successive values
		/// from FConvert.GetNextNo. Outward rows take one number, which the server must confirm.
		/// When no return is hit, the serial box is cleared and m_FromKeyPressEvent is reset at the
		/// end.
		/// </summary>
		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			// A blank serial stops here unless bFromLeave is set.
			if(txtSerialNumber.Text.Trim().Length == 0 && !bFromLeave){
			FMessageBox.Show("Enter the Starting Serial No.", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);	
			return;
			}
			string strSerial = string.Empty;
			int iCreateQty = 0;
			try
			{
				if (m_bIsInword)
				{
					int icnt = 0;
					if (!m_InputRMANoBeforeQuantity)
					{
						// "A100,5" gives start A100 and count 5. The count must parse as an
						// integer: "A100," makes Convert.ToInt32 throw into the outer catch, and
						// nothing is added.
						if (txtSerialNumber.Text.Contains(','))
						{
							string[] spliRMA = txtSerialNumber.Text.Split(',');
							if (spliRMA != null && spliRMA.Length > 0)
							{
								strSerial = spliRMA[0];
								iCreateQty =Convert.ToInt32(spliRMA[1]);
							}
						}
						else
						{
							// Without a comma, the count comes from the quantity box; the "1"
							// fallback applies only when the blank check above is passed by
							// bFromLeave.
							strSerial = (txtSerialNumber.Text.Trim() == string.Empty ? "1" : txtSerialNumber.Text);
							iCreateQty = Convert.ToInt32(txtQuantity.Text.Trim());
						}
					}
					else
					{
						try
						{
							if (txtSerialNumber.Text.Trim().Length == 0)
							{
								FMessageBox.Show("RMA Number Cannot be Left Blank", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
								return;
							}
							iCreateQty = 0;
							// In this mode the count in "start,count" also resizes the grid to
							// exactly that many rows and rebinds it, and the label restarts at 0.
							if (txtSerialNumber.Text.Contains(','))
							{
								string[] spliRMA = txtSerialNumber.Text.Split(',');
								if (spliRMA != null && spliRMA.Length > 0)
								{
									strSerial = spliRMA[0];
									iCreateQty = Convert.ToInt32(spliRMA[1]);
									txtQuantity.Text = iCreateQty.ToString();
									lblItems.Content = 0;
									fgRMA.GridRows = iCreateQty;
									fgRMA.DataBind();
								}
							}
							else
							{
								if (txtQuantity.Text.Trim() == "" && (txtSerialNumber.Text.Trim() == "" || txtQuantity.Text.Trim() == "0"))
								{
									FMessageBox.Show("RMA Number Cannot be Left Blank", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
								}
								else if (txtSerialNumber.Text.Trim() != "" && (txtQuantity.Text.Trim() == "" || txtQuantity.Text.Trim() == "0"))
								{
									FMessageBox.Show("Enter Quantity For RMA", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
									return;
								}
								else
								{
									strSerial = txtSerialNumber.Text.Trim();
									iCreateQty = Convert.ToInt32(txtQuantity.Text.Trim());
									txtQuantity.Text = iCreateQty.ToString();
									lblItems.Content = 0;
									// A grid with no rows is sized to the count, and a larger grid
									// shrinks to it. A smaller or equal grid keeps its rows,
									// recounts its filled rows into the label and grows by
									// appended rows: 3 rows with a count of 5 gets 2 more.
									if (fgRMA.GridRows == 0)
									{
										fgRMA.GridRows = iCreateQty;
										fgRMA.DataBind();
									}
									else if (fgRMA.GridRows > iCreateQty)
									{
										fgRMA.GridRows = iCreateQty;
										fgRMA.DataBind();
									}
									else
									{
										lblItems.Content = Enumerable.Range(0, fgRMA.GridRows).Count(r => Convert.ToString(fgRMA[r, 0]) != string.Empty);
										for (int i = fgRMA.GridRows; i < iCreateQty; i++)
										{
											fgRMA.AddRowToGrid();
										}
									}
								}
							}
						}
						catch(Exception exi)
						{ strSerial = exi.Message;
						// Any parse failure in this block lands here and reports the expected
						// "number, length" format.
						FMessageBox.Show("Given RMA is not in Correct Format " + Environment.NewLine + " Enter the RMA in Format 'RMA NUmber, Length' ", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
							return;
						}
					}
					// GetNextNo signals that the numeric part overflowed by returning the Int64
					// exception text, so that text is searched for here; the start number is
					// rejected before any row is written.
					if (FConvert.GetNextNo(strSerial).Contains("Value was either too large or too small for an Int64."))
					{
						FMessageBox.Show("Cannot Exceed Max Length of 25 Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
						this.txtSerialNumber.Text = "";
						return;
					}

					// A count of 0 writes one number into the first empty row and stops; filled
					// rows before it are passed over and counted in icnt. The whole grid is
					// checked for the candidate before each row.
					if (iCreateQty == 0)
					{
						for (int i = 0; i < fgRMA.GridRows; i++)
						{
							string strAddRMA = (m_PrefixVoucherNoToSerialNoInInward ? m_strVocuherNo : "") + strSerial;
							// Other rows are compared ignoring case, while the grid scan below
							// needs an exact match.
							if (m_lstOtherRowsRMA.ToArray().Length >0)
							{
								bool bIsExist = false;
								for (int iCnt = 0; iCnt < m_lstOtherRowsRMA.Count; iCnt++)
								{
									if(m_lstOtherRowsRMA[iCnt].ToUpper() == strAddRMA.ToUpper())
									{
										bIsExist = true;
										break;
									}
								}
								if(bIsExist)
								{
									FMessageBox.Show("RMA Number Series Already Exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
									return;
								}
							}
							for (int c = 0; c < fgRMA.GridRows; c++)
							{ 
								if(Convert.ToString(fgRMA.GetText(c,0)) == strAddRMA)
								{
									FMessageBox.Show("RMA Number Series Already Exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
									return;
								}
								}
								if (Convert.ToString(fgRMA.GetText(i, 0)) != string.Empty)
							{
								icnt = icnt + 1;
							}
							else
							{
								fgRMA.SetCellText(i, 0,strAddRMA);
								fgRMA.SetCellText(i, 1, m_strVoucherType + ":" + m_strVocuherNo);
								fgRMA.SetCellText(i, 2, m_strdate);
								strSerial = FConvert.GetNextNo(strSerial);
								icnt = icnt + 1;
								lblItems.Content = icnt.ToString();
								if (iCreateQty == 0)
								{
									break;
								}
							}
						}
					}
					else
					{
						// Otherwise empty rows are filled in order until icnt reaches the count or
						// the grid ends. Filled rows are skipped without counting, so "start,3"
						// over rows [A, empty, empty, empty] writes rows 1 to 3.
						for (int i = 0; i < fgRMA.GridRows; i++)
						{
							if (icnt == iCreateQty)
							{
								break;
							}
							else if (Convert.ToString(fgRMA[i, 0]) == string.Empty)
							{
								// The numeric-only preference takes precedence over the
								// voucher-number prefix, so no prefix is added in that mode.
								string strAddRMA = (m_RMAAlwaysNumeric ? "" : m_PrefixVoucherNoToSerialNoInInward ? m_strVocuherNo : "") + strSerial;
								if (m_lstOtherRowsRMA.ToArray().Length >0)
								{
									bool bIsExist = false;
									for (int iCnt = 0; iCnt < m_lstOtherRowsRMA.Count; iCnt++)
									{
										if(m_lstOtherRowsRMA[iCnt].ToUpper() == strAddRMA.ToUpper())
										{
											bIsExist = true;
											break;
										}
									}
									if(bIsExist)
									{
										FMessageBox.Show("RMA Number Series Already Exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
										return;
									}
								}
								// A clash inside the grid moves this candidate one step on with
								// GetNextNo, once for each matching row found, and later rows are
								// compared with the new value. After Enter in the serial box, the
								// clash instead clears the input and stops.
								for (int c = 0; c < fgRMA.GridRows; c++)
								{
									if (Convert.ToString(fgRMA.GetText(c, 0)) == strAddRMA)
									{
										if (!m_FromKeyPressEvent)
										{
											strAddRMA = FConvert.GetNextNo(strAddRMA);
										}
										else
										{
											this.txtSerialNumber.Text = string.Empty;
											FMessageBox.Show("RMA Number Series Already Exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
											m_FromKeyPressEvent = false;
											return;
										}
									}
								}
								fgRMA.SetCellText(i, 0, strAddRMA);
								fgRMA.SetCellText(i, 1, m_strVoucherType + ":" + m_strVocuherNo);
								fgRMA.SetCellText(i, 2, m_strdate);
								strSerial = FConvert.GetNextNo(strSerial);
								// If the label reads 0 after rows were already written in this
								// call, it is first set to the number written so far, so the
								// increment below counts from there.
								if (Convert.ToInt32(lblItems.Content) == 0 && icnt > 0 && m_InputRMANoBeforeQuantity)
								{
									lblItems.Content = icnt.ToString();
								}
								icnt = icnt + 1;
								lblItems.Content = (Convert.ToInt32(lblItems.Content) + 1).ToString();
							}
						}
					}
				}
				else
				{
					// Outward rows take one number per click; any ",count" part is dropped from
					// the text box before validation.
					if (txtSerialNumber.Text.Contains(','))
					{
						string[] spliRMA = txtSerialNumber.Text.Split(',');
						if (spliRMA != null && spliRMA.Length > 0)
						{
							txtSerialNumber.Text = spliRMA[0];
							iCreateQty = 1;
						}
					}
					else
					{
						iCreateQty = 1;
					}
					// The server must confirm that the number exists for this item, tag, date, row
					// and batch.
					bool bIsValidRMA = (bool)GlobalPref.CallServeRequest(TransMethods.IsRMANoValid
						, m_iProductId, m_iInvTagId, txtSerialNumber.Text, m_iDate, m_iBodyId, m_iBatchTransactionId).ReturnData;
					if(!bIsValidRMA)
					{
						FMessageBox.Show("RMA number series does not exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
						return;
					}
					for (int i = 0; i < fgRMA.GridRows; i++)
					{
						if (Convert.ToString(fgRMA.GetText(i, 0)) == txtSerialNumber.Text)
						{
							this.txtSerialNumber.Text = string.Empty;
							FMessageBox.Show("RMA Number Series Already Exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
							m_FromKeyPressEvent = false;
							return;
						}
					}
					// Other rows' numbers are compared with an exact, case-sensitive Contains on
					// each row's Tag array.
					for (int i = 0; i < arrPreviousRowsRMANo.Length; i++)
						{
						string[] arrOtherRMA = (string[])arrPreviousRowsRMANo[i].Tag;
						if (arrOtherRMA.Length > 0)
						{
							if(arrOtherRMA.Contains(txtSerialNumber.Text))
							{
								this.txtSerialNumber.Text = string.Empty;
								FMessageBox.Show("RMA Number Already Used", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
								m_FromKeyPressEvent = false;
								return;
							}
						}
					}
					// The number goes into the first empty row with blank document and date cells;
					// if no row is empty, nothing is written.
					for (int i = 0; i < fgRMA.GridRows; i++)
					{
						if (Convert.ToString(fgRMA.GetText(i, 0)) == string.Empty)
						{
							fgRMA.SetCellText(i, 0, txtSerialNumber.Text);
							fgRMA.SetCellText(i, 1,"");
							fgRMA.SetCellText(i, 2,"");
							lblItems.Content = Convert.ToInt32(lblItems.Content) + 1;
							break;
						}
					}

					// With RMA before quantity, the quantity box follows the filled count.
					if(m_InputRMANoBeforeQuantity)
					{
					txtQuantity.Text = lblItems.Content.ToString();
				}
				}
			}
			catch (Exception ex)
			{
				strSerial = ex.Message;
			}
			m_FromKeyPressEvent = false;
			this.txtSerialNumber.Text = string.Empty;
		}

		private void btnCustomize_Click(object sender, RoutedEventArgs e)
		{

		}

		private void btnFilter_Click(object sender, RoutedEventArgs e)
		{

		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// The filled count in lblItems sizes RMANo, so the label must match the grid's
			// non-empty rows when Save runs.
			Quantity = Convert.ToDecimal(lblItems.Content.ToString() == "" ? "0" : lblItems.Content);
			RMANo = new string[Convert.ToInt32(this.Quantity)];
			int j = 0;
			bool bIsWefound = false;
			List<int> lstGridRows = new List<int>();
			// Blank rows are only noted here. A number that repeats in the grid or appears in
			// another row, ignoring case, marks its row and stops the save. lstGridRows records
			// the grid row of each accepted number.
			for (int i = 0; i < this.fgRMA.GridRows; i++)
			{
				if (fgRMA[i, 0] == null || fgRMA[i, 0].ToString().Trim() == string.Empty)
					bIsWefound = true;
				else
				{
					if (fgRMA[i, 0].ToString().Trim() != string.Empty)
					{
						if (!RMANo.Contains(Convert.ToString(fgRMA[i, 0]), StringComparer.OrdinalIgnoreCase) && !this.m_lstOtherRowsRMA.Contains(Convert.ToString(fgRMA[i, 0]), StringComparer.OrdinalIgnoreCase))	
						{
							RMANo[j] = Convert.ToString(fgRMA[i, 0]);
							lstGridRows.Add(i);
							j = j + 1;
						}
						else
						{
							fgRMA.MarkRows(new int[] { i });
							FMessageBox.Show("RMA Number should be unique", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
							return;
						}
					}
				}
			}
			
			if (this.m_bIsInword)
			{

                // The server receives the accepted numbers with the resend and cross-item
                // uniqueness preferences and returns one flag per number; position i refers to
                // RMANo[i], and a flag of 1 is treated as a duplicate.
                int[] arrResult = (int[])GlobalPref.CallServeRequest(TransMethods.CheckRMAOutWardDuplicate, m_RMANumberCantBeResend, m_RMANumberUniqueAcrossAllItems
                    , RMANo, m_iProductId,m_iBodyId,m_iInvTagId, m_sOtherRowBodyId).ReturnData;
				List<int> iSerial = new List<int>();
				for (int i = 0; i < arrResult.Length; i++)
				{
					if (arrResult[i] == 1)
					{
						iSerial.Add(lstGridRows[i]);
					}
				}
				if (iSerial.Count > 0)
				{
					// The flag positions are mapped back to grid row indexes when marking rows
					// and clearing their numbers.
					fgRMA.MarkRows(iSerial.ToArray());
					for (int i = 0; i < iSerial.Count; i++)
					{
						fgRMA.SetCellText(iSerial[i], 0, "");
						// The label drops by one for each cleared row, so it stays equal to the
						// filled rows.
						this.lblItems.Content = (Convert.ToInt32(this.lblItems.Content) - 1).ToString();
					}
					FMessageBox.Show("RMA Number should be unique", "RMA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
								 
				}

			}
			// Blank rows need confirmation; choosing Yes closes the window with only the filled
			// numbers.
			if (bIsWefound && FMessageBox.Show("RMA Number Cannot be Left Blank" + Environment.NewLine + "Do you want to continue with the selected quantity",
				 "RMA", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
			{
				return;
			}

			// DialogResult true tells the caller to read RMANo and Quantity.
			this.DialogResult = true;
			base.Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		/// <Summary>
		/// Add the columns to grid
		/// </Summary>	
		private void CreateRMAGridColumns()
		{
			// Column captions and field names come from the server; the three known field names
			// get their own setup and any other field becomes a read-only text column.
			GridHeaderDetails[] arrGridHeaderDetails = (GridHeaderDetails[])GlobalPref.CallServeRequest(TransMethods.GetRMAGridHeader).ReturnData;
			for (int iCount = 0; iCount < arrGridHeaderDetails.Length; iCount++)
			{
				GridColumnDetails column = new GridColumnDetails();
				column.HeaderText = arrGridHeaderDetails[iCount].FieldCaption;
				column.Name = arrGridHeaderDetails[iCount].FieldName;
				switch (arrGridHeaderDetails[iCount].FieldName)
				{ 
					case "sRMANo":
						// Numeric-only mode makes the RMA column an integer with no decimals.
						if(m_RMAAlwaysNumeric)
						{
							column.DataType = ColumnDataType.FInteger;
							column.Precision = 0;
						}
						else
						{
							column.DataType = ColumnDataType.FDouble;
						}

						column.ColumnType = GridColumnType.TextBox;
						// On outward rows the RMA column is read-only, so numbers arrive only
						// through add, paste or search.
						if(!m_bIsInword)
						{
							column.ReadOnly = true;
						}
						column.Width = 200;
						fgRMA.AddColumnToGrid(column);
						break;
					case "sDocumentNo":
						column.DataType = ColumnDataType.FDouble;
						column.ColumnType = GridColumnType.Text;
						column.ReadOnly = true;
						fgRMA.AddColumnToGrid(column);
						break;
					case "iDocumentDate":
						column.DataType = ColumnDataType.FDouble;
						column.ColumnType = GridColumnType.Text;
						column.ReadOnly = true;
						fgRMA.AddColumnToGrid(column);
						break;
					default:
						column.DataType = ColumnDataType.FDouble;
						column.ColumnType = GridColumnType.Text;
						column.ReadOnly = true;
						fgRMA.AddColumnToGrid(column);
						break;
				}
			}
			fgRMA.RowHeaderVisible = true;
			// Handlers are attached here, so this must run once per window; a second call would
			// attach them again.
			fgRMA.CellLeave += (fgRMA_CellLeave);
			fgRMA.KeyDown += new KeyEventHandler(FgRMA_KeyDown);
			fgRMA.ShowSerialNumber = true;
			fgRMA.AllowUserToAddRows = false;
			fgRMA.DonotAllowToInsertRow = true;
			fgRMA.RowHeaderVisible = true;
			// m_dQuantity is already rounded up, so this is the whole-unit row count.
			fgRMA.GridRows =Convert.ToInt32(Math.Ceiling(this.m_dQuantity));
			fgRMA.CellSelection = true;
			fgRMA.DataBind();
			// The clear commands exist only for inward rows, where numbers are created here.
			if (m_bIsInword)
			{
				fgRMA.AddMoreMenu("Clear Line", "");
				fgRMA.AddMoreMenu("Clear All", "");
			}
			fgRMA.ContextMenuClick += new FGrid.ContextMenuEventHandler(fgRMA_ContextMenuClick);
		}

        private void FgRMA_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void fgRMA_ContextMenuClick(object sender, FGrid.ContextMenuEventArgs e)
		{
			if (e.Name == "Clear Line")
			{
				// Clear Line acts on the first selected row only, and only if it holds a number;
				// the label never drops below 0.
				if (fgRMA.SelectedRowIndex != null && fgRMA.SelectedRowIndex.Length > 0 && Convert.ToString(fgRMA.GetText(fgRMA.SelectedRowIndex[0], 0)) != string.Empty)
				{
					fgRMA.SetCellText(fgRMA.SelectedRowIndex[0], 0, "");
					fgRMA.SetCellText(fgRMA.SelectedRowIndex[0], 1, "");
					fgRMA.SetCellText(fgRMA.SelectedRowIndex[0], 2, "");
					lblItems.Content = (Convert.ToInt32(lblItems.Content) > 0 ? (Convert.ToInt32(lblItems.Content) - 1) : 0).ToString();
				}
			}
			else if (e.Name == "Clear All")
			{
				// Clear All empties every filled row and lowers the label once for each row
				// cleared.
				for (int i = 0; i < fgRMA.GridRows; i++)
				{
					if (Convert.ToString(fgRMA.GetText(i, 0)) != string.Empty)
					{
						fgRMA.SetCellText(i, 0, "");
						fgRMA.SetCellText(i, 1, "");
						fgRMA.SetCellText(i, 2, "");
						lblItems.Content = (Convert.ToInt32(lblItems.Content) > 0 ? (Convert.ToInt32(lblItems.Content) - 1) : 0).ToString();
					}
				}
			}
		}

		/// <Summary>
		/// Validates the RMA number of the cell being left and recounts the filled rows
		/// </Summary>	
		private void fgRMA_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
		{
			try
			{
				string strText = Convert.ToString(fgRMA.GetText(e.RowIndex, e.ColumnIndex));
				int counter;
				// In numeric-only mode, any ASCII letter in the RMA cell clears it; digits and
				// other symbols pass this check.
				if (m_RMAAlwaysNumeric && e.ColumnIndex == 0)
				{
					for (int i = 0; i < strText.Length; i++)
					{
						if (Regex.IsMatch(strText.Substring(i, 1), "^[a-zA-Z]+$"))
						{
							FMessageBox.Show("RMA No should be numeric", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
							fgRMA.SetCellText(e.RowIndex, e.ColumnIndex, "");
							return;
						}
					}
				}
				if (e.ColumnIndex == 0)
				{
					// The RMA cell may hold 50 characters, or 25 in numeric-only mode. When the
					// cell passes, the serial box is checked by the same rules as its LostFocus
					// handler.
					if (strText.Length > 50 && !m_RMAAlwaysNumeric)
					{
						FMessageBox.Show("Cannot Exceed Max Length of 50 Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
						fgRMA.SetCellText(e.RowIndex, e.ColumnIndex, "");
					}
					else if (strText.Length > 25 && m_RMAAlwaysNumeric)
					{
						FMessageBox.Show("Cannot Exceed Max Length of 25 Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
						fgRMA.SetCellText(e.RowIndex, e.ColumnIndex, "");
					}
					else if(txtSerialNumber.Text.Length > 25 && !m_RMAAlwaysNumeric)
					{
						if (Regex.Matches(txtSerialNumber.Text, "[a-zA-Z]").Count == 0 && txtSerialNumber.Text.Length > 25 )
						{
							FMessageBox.Show("Cannot Exceed Max Length of 25 Characters in a sting containing All numeric Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
							this.txtSerialNumber.Text = "";
						}
						else if (CheckNumericCharLength(txtSerialNumber.Text) > 25 && !m_RMAAlwaysNumeric)
						{
							FMessageBox.Show("Cannot Exceed Max Length of 25 Characters in a sting containing numeric Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
							this.txtSerialNumber.Text = "";
						}
					}
				}
				if (m_bIsInword)
				{
					// On inward rows, a value that equals another row's number exactly clears the
					// cell just left, not the earlier one.
					for (int i = 0; i < fgRMA.GridRows; i++)
					{
						if ((i != e.RowIndex) && fgRMA[i, 0] != null && fgRMA[i, 0].ToString() != string.Empty && Convert.ToString(fgRMA[i, 0]) == strText)
						{
							FMessageBox.Show("RMA Number should be unique", "RMA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
							fgRMA[e.RowIndex, 0] = string.Empty;
						}
					}
				}
				// The filled rows are recounted from scratch, so the label is correct after any
				// edit, including a cell that was just cleared.
				counter = 0;
				for (int i = 0; i < fgRMA.GridRows; i++)
				{
					if (fgRMA[i, 0] != null && fgRMA[i, 0].ToString() != string.Empty)
					{
						counter = counter + 1;
						this.lblItems.Content = counter.ToString();
					}
				}
				if (counter == 0)
					this.lblItems.Content = "0";

			}
			catch (Exception excep)
			{
				excep.Message.ToString();
			}
		}
		#region Validation Events

		/// <summary>
		/// Both checks always run, so both messages can appear, and focus then ends on the quantity
		/// box.
		/// </summary>
		private bool ValidatePage()
		{
			bool bIsValid = true;
			if (txtSerialNumber.Text.Trim() == string.Empty)
			{
				bIsValid = false;
				FMessageBox.Show("Enter Serial Number", "RMA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				txtSerialNumber.Text = string.Empty;
				this.txtSerialNumber.Focus();
			}
			if (txtQuantity.Text.Trim() == string.Empty)
			{
				bIsValid = false;
				FMessageBox.Show("Enter Quantity", "RMA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				txtQuantity.Text = string.Empty;
				this.txtQuantity.Focus();
			}
			return bIsValid;
		}

		#endregion
		
		#endregion
		
		private void FPopupWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V is detected from the keyboard state rather than from e.Key, and runs the
			// paste handler.
			if (Keyboard.IsKeyDown(Key.V))
			{
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
				{
					btnPaste_Click(btnPaste, new RoutedEventArgs());
				}
			}
			if(e.Key == Key.Escape)
			{
				// Escape closes through the cancel handler, leaving DialogResult unset.
				btnCancel_Click(btnCancel, new RoutedEventArgs());
			}
		}

		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				List<string> lstRMA = new List<string>();
				string strRMANo;
				// When the label shows a nonzero count, the non-empty grid numbers are passed to
				// the search window as the current selection.
				if (Convert.ToInt32(this.lblItems.Content) != 0)
				{
					strRMANo = string.Empty;
                    for (int i = 0; i < fgRMA.GridRows; i++)
                    {
						strRMANo = Convert.ToString(fgRMA.GetText(i, 0) == null ? "" : fgRMA.GetText(i, 0));
						if (strRMANo.Length > 0)
						{
							lstRMA.Add(strRMANo);
						}
					}
				}

				// The search window gets the same row context as the server lookups here, plus the
				// other rows' numbers.
				wndSearchRMA wndSearchRMA = new wndSearchRMA(this.m_iProductId, this.m_iInvTagId, this.m_dQuantity
					, lstRMA.ToArray(), m_lstOtherRowsRMA.ToArray(), m_iBodyId, m_sOtherRowBodyId, m_iReserveTransId, m_iDate);
				wndSearchRMA.BatchTransactionId = m_iBatchTransactionId;
				wndSearchRMA.InputRMANoBeforeQuantity = m_InputRMANoBeforeQuantity;
				if (m_InputRMANoBeforeQuantity)
					wndSearchRMA.txtQuantity.Text = txtQuantity.Text;

				wndSearchRMA.ShowDialog();
				// A non-empty selection replaces the grid: rows are resized to the selection count
				// and the label, and the quantity in RMA-before-quantity mode, follow it. An empty
				// selection leaves the grid as it was.
				if (wndSearchRMA.RMASearchData != null && wndSearchRMA.RMASearchData.Length > 0)
				{
					this.fgRMA.GridRows = wndSearchRMA.RMASearchData.Length;
					fgRMA.DataBind();
					for (int i = 0; i < wndSearchRMA.RMASearchData.Length; i++)
					{
						fgRMA.SetCellText(i, 0, wndSearchRMA.RMASearchData[i].SerialNo);
						fgRMA.SetCellText(i, 1, wndSearchRMA.RMASearchData[i].DocumentNo);
						fgRMA.SetCellText(i, 2, wndSearchRMA.RMASearchData[i].dDate.ToString());
					}
					this.lblItems.Content = wndSearchRMA.RMASearchData.Length.ToString();
					if (m_InputRMANoBeforeQuantity)
						txtQuantity.Text = wndSearchRMA.RMASearchData.Length.ToString();
				}
			}
			catch (Exception ex)
			{
				ex.Message.ToString();
			}
		}

		private void txtSerialNumber_LostFocus(object sender, RoutedEventArgs e)
		{
			// Free text may be 50 characters, or 25 in numeric-only mode. Free text over 25
			// characters is also cleared when it is all digits or ends in more than 25 digits: ten
			// letters followed by 20 digits (30 characters) is kept, while three letters followed
			// by 26 digits is cleared.
			if (txtSerialNumber.Text.Length > 50 && !m_RMAAlwaysNumeric)
			{
				FMessageBox.Show("Cannot Exceed Max Length of 50 Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				this.txtSerialNumber.Text = "";
			}
			else if (txtSerialNumber.Text.Length > 25 && m_RMAAlwaysNumeric)
			{
				FMessageBox.Show("Cannot Exceed Max Length of 25 Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				this.txtSerialNumber.Text = "";
			}
			else if (txtSerialNumber.Text.Length > 25 && !m_RMAAlwaysNumeric)
			{
				if (Regex.Matches(txtSerialNumber.Text, "[a-zA-Z]").Count == 0 && txtSerialNumber.Text.Length > 25)
				{
					FMessageBox.Show("Cannot Exceed Max Length of 25 Characters in a sting containing All numeric Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					this.txtSerialNumber.Text = "";
				}
				else if (CheckNumericCharLength(txtSerialNumber.Text) > 25 && !m_RMAAlwaysNumeric)
				{
					FMessageBox.Show("Cannot Exceed Max Length of 25 Characters in a sting containing numeric Characters", "RMA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					this.txtSerialNumber.Text = "";
				}
			}
		}

		/// <summary>
		/// Returns the length of the trailing run of ASCII digits, or -1 when there is none:
		/// "INV00123" gives 5, "ABC" gives -1 and an empty string gives -1.
		/// </summary>
		private int CheckNumericCharLength(string strSeries)
		{
			string strNumericString = "";
			try
			{
				char[] arrStr = strSeries.ToCharArray();
				int i = arrStr.Length;
				for (; i > 0; i--)
				{
					// Walking back from the end, the run stops at the first non-digit, so "12AB34"
					// counts only 34 and gives 2.
					if (arrStr[i - 1] == '0' || arrStr[i - 1] == '1' || arrStr[i - 1] == '2' || arrStr[i - 1] == '3' || arrStr[i - 1] == '4' || arrStr[i - 1] == '5' || arrStr[i - 1] == '6' || arrStr[i - 1] == '7' || arrStr[i - 1] == '8' || arrStr[i - 1] == '9')
					{
						strNumericString = strNumericString + arrStr[i - 1].ToString();
					}
					else
					{
						break;
					}
				}
				string originalStr = strSeries.Substring(0, i);
				i = strNumericString.Length;
				strSeries = "";
				// The collected digits are in reverse order and are turned back here; only the
				// length of the result is returned.
				for (; i > 0; i--)
				{
					strSeries = strSeries + strNumericString[i - 1].ToString();
				}
				if (strSeries == string.Empty)
				{
					return -1;
				}
				return strSeries.Length;
			}
			catch (Exception etp)
			{
				FMessageBox.Show(etp.Message);
				return -1;
			}

		}

		private void txtSerialNumber_KeyDown(object sender, KeyEventArgs e)
		{
			if(txtSerialNumber.Text.Trim().Length== 0)
            {
				txtSerialNumber.Focus();
            }

			// For inward rows in numeric-only mode, only digits, Tab, Enter and a single comma get
			// through; any other key is swallowed.
			if (m_RMAAlwaysNumeric && m_bIsInword)
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
				{
					e.Handled = true;
				}
				if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Tab || e.Key == Key.Enter || e.Key==Key.OemComma)
				{
					if(e.Key == Key.OemComma && txtSerialNumber.Text.Contains(','))
						e.Handled = true;
					else
						e.Handled = false;
		}
				else
				{
					e.Handled = true;
				}
			}
            else if (m_bIsInword && e.Key == Key.OemComma && txtSerialNumber.Text.Contains(','))
            {
				e.Handled = true;
            }
			// Enter turns a bare number into "number,1" so btnAdd writes just that one, and marks
			// the entry so that a clash with the grid counts as an error rather than a step to the
			// next number.
			if (m_bIsInword && e.Key == Key.Enter && txtSerialNumber.Text.Trim().Length > 0)
			{
				if (!txtSerialNumber.Text.Contains(','))
				{
					txtSerialNumber.Text = txtSerialNumber.Text + ",1";
					m_FromKeyPressEvent = true;
				}
				else
				{
					m_FromKeyPressEvent = true;
				}
			}
		}

		private void btnPaste_Click(object sender, RoutedEventArgs e)
		{
			// Pasting applies only to outward rows. The separator is chosen in order: tab, then
			// line break, then comma; "A\tB\tC" gives A, B and C. A single value with none of
			// these is refused.
			if (!m_bIsInword && Clipboard.ContainsText())
			{
				List<string> pasteData = null;
				string pasteText = Clipboard.GetText(TextDataFormat.Text);
				if(pasteText.Contains("\t"))
            {
					pasteText = pasteText.Replace("\r\n", "");
					pasteText = pasteText.Replace("\t", "|");
				}
				else if (pasteText.Contains("\r\n"))
				{
					pasteText = pasteText.Replace("\r\n", "|");
				}
				else if (pasteText.Contains(","))
				{
					pasteText = pasteText.Replace(",", "|");
				}
				else
				{
					FMessageBox.Show("RMA number series does not exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
				pasteData = pasteText.Split('|').ToList();
				// Empty pieces are removed, so "A,,B" gives two entries.
				pasteData.RemoveAll(str => string.IsNullOrEmpty(str));

				// The server checks every pasted number in one call and returns one flag per
				// entry, in the same order as pasteData.
				List<bool> result = ((bool[])GlobalPref.CallServeRequest(TransMethods.IsRMANoValid
					, m_iProductId, m_iInvTagId, pasteData.ToArray(), m_iDate, m_iBodyId, m_iBatchTransactionId).ReturnData).ToList();
				if(result == null || result.Count == 0)
				{
					FMessageBox.Show("RMA number series is not in proper format", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
				List<string> lstToAdd = new List<string>();
				string strExist = string.Empty;
				string strNA = string.Empty;
				bool bIsFound = false;
				// Confirmed numbers not already in the grid are queued to add; unconfirmed ones
				// are collected for the warning. Confirmed duplicates are dropped.
				for (int i = 0; i < result.Count; i++)
				{
					if(result[i])
                    {
						for (int j = 0; j < fgRMA.GridRows; j++)
						{
							if (Convert.ToString(fgRMA.GetText(j, 0)) == pasteData[i])
							{
								strExist = strExist + (strExist == string.Empty ? "" : ",") + pasteData[i];
								bIsFound = true;
								break;
							}
						}
						if (!bIsFound)
						{
							lstToAdd.Add(pasteData[i]);
						}
						else
						{
							bIsFound = false;
						}
					}
					else
                    {
						strNA = strNA + (strNA == string.Empty ? "" : ",") + pasteData[i];
					}
                }

				// Each queued number goes into the first empty row; numbers beyond the last empty
				// row are not written.
				for (int i = 0; i < lstToAdd.Count; i++)
				{
					for (int j = 0; j < fgRMA.GridRows; j++)
					{
						if (Convert.ToString(fgRMA.GetText(j, 0)) == string.Empty)
						{
							fgRMA.SetCellText(j, 0, lstToAdd[i]);
							fgRMA.SetCellText(j, 1, "");
							fgRMA.SetCellText(j, 2, "");
							lblItems.Content = Convert.ToInt32(lblItems.Content) + 1;
							break;
						}
					}
				}
				if (m_InputRMANoBeforeQuantity)
					txtQuantity.Text = lblItems.Content.ToString();
				if (strNA.Trim().Length > 0)
				{
					FMessageBox.Show(string.Format("RMA number '{0}' not available", strNA), "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
		}


		#region Class Variables

		/// <summary>
		/// Lets btnAdd proceed with a blank serial box.
		/// </summary>
		private bool bFromLeave = false;
		/// <summary>
		/// Backing store for RMANo, read by both fill methods and rebuilt on save.
		/// </summary>
		private string[] arrRMANo;
		private IdNamePair[] arrPreviousRowsRMANo;
		#endregion
	}
}
