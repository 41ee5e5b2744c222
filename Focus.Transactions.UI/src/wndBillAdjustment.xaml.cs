/*
 * A popup window sets up bill adjustment for one voucher line. Its full constructor takes the
 * tag-wise breakup rows and any already adjusted references. It fills a BillFilter from the first
 * breakup row and chooses which tabs and inputs are visible or enabled, based on invoice type,
 * voucher type and reference type. When local currency maintenance is on and an FA tag id is
 * given, it fetches a local currency from the server and shows its symbol. FormBreakupByTagData
 * merges breakup rows that share a key into totals and replaces m_arrBreakupByTag.
 * AdjustBreakUpByTagAmount then matches adjusted references onto m_arrBreakupByTag using the same
 * key. Both methods pick that key from the m_bAccountNewRef and m_bProductNewRef flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using Focus.Security.DataStructs;
using System.Windows.Markup;
using Focus.Common.UI;

namespace Focus.Transactions.UI
{
	public partial class wndBillAdjustment : FPopupWindow, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Only loads the XAML content. The filter, reference type and breakup and reference arrays
		/// keep their field defaults, so m_arrBreakupByTag and m_arrAdjustedReferences stay null.
		/// </summary>
		public wndBillAdjustment()
		{
			InitializeComponent();
		}
		#region MemberVariables

		/// <summary>
		/// Filled by the full constructor with customer, header, dates, body id, currency,
		/// conversion rate and base currency taken from the first breakup row.
		/// </summary>
		BillFilter m_objBillFilter = new BillFilter();
		/// <summary>
		/// Raw amount; callers read it through dAmount, which rounds it to the configured decimal
		/// precision.
		/// </summary>
		decimal m_dAmount;
		/// <summary>
		/// Stays a fresh LocalCurrency unless local currency maintenance is enabled and the FA tag
		/// id is positive, in which case the server result replaces it. FormBreakupByTagData stamps
		/// its CurrencyId on each merged row.
		/// </summary>
		private LocalCurrency m_DefaultCurrency =new LocalCurrency();
		/// <summary>
		/// Read from the transfer-account narration preference in the full constructor.
		/// </summary>
		private bool m_bEnterNarration = false;
		private long m_iInvoiceDate = 0;

		private List<Installments> m_lstInstallmentsRef = new List<Installments>();
		private List<BillAdjustment> m_lstPendingBills = new List<BillAdjustment>();
        
		/// <summary>
		/// Set to -1 by the constructor for an Against reference, the same point where on-account
		/// entry is forced to zero and disabled.
		/// </summary>
		private int m_iPickAmountControl = 0;
		private int m_iColIndex;
		private bool m_bBaseCurrencyOnly = false;

		/// <summary>
		/// m_arrBreakupByTag starts as the constructor's argument array, including the currency ids
		/// filled in there. FormBreakupByTagData replaces it with its merged result.
		/// </summary>
		private BillAdjustment[] m_arrPendingBills;
		private BillAdjustment[] m_arrBreakupByTag;
		/// <summary>
		/// The constructor's argument array. AdjustBreakUpByTagAmount can set an entry's base
		/// amount to zero inside it.
		/// </summary>
		private BillAdjustment[] m_arrAdjustedReferences;
		private BillAdjustment[] m_arrInstallments;
		private BillAdjustment[] m_arrAdjustedBills;

		/// <summary>
		/// Decides which tab is shown, whether on-account entry stays enabled and how the
		/// department picker is set.
		/// </summary>
		private ReferenceType m_objReferenceType;
		private int m_iAgainstRefMasterTypeId;
		private int m_iNewRefMasterTypeId;
        bool bMaintainInInvoiceCurrency;

		/// <summary>
		/// The two NewRef flags choose the merge and match key: tag alone, tag plus account, tag
		/// plus product, or all three.
		/// </summary>
		private bool m_bAccountNewRef=false,m_bProductNewRef=false,m_bAccountAgainstRef=false,m_bProductAgainstRef=false;
		private string m_strNewRefTagName="",m_strAgainstRefTagName="";
		private bool m_bPositiveAmount = false;
		private int m_iHeaderId = 0;
		private bool bChangeIndex = false;
		private int iChangeIndexCount = 0;

		private int m_iFATagId;
		/// <summary>
		/// iLocalCurrencyId and iFATag are read from preferences only when this flag is true and
		/// m_iFATagId is positive; otherwise they keep zero.
		/// </summary>
		private bool bUseLocalCurrency = false;
		private int iLocalCurrencyId;
		private int iFATag;

        private VTTYPE m_iVTType;
        private AccountTypes m_iAccountTypes;
        AdjustedVouchers[] arrAdjustedVouchers;
        /// <summary>
        /// Holds the starting selection of cboAdjustBills: 1 for invoice type, 0 otherwise.
        /// </summary>
        int iAdjustBillsPreviousIndex;
        bool m_bInvType;
		#endregion

		#region Properities
		/// <summary>
		/// Returns m_arrAdjustedBills as is; the constructor never assigns it, so it is null until
		/// something sets it.
		/// </summary>
		public BillAdjustment[] AdjustedBills
		{
			get { return m_arrAdjustedBills; }
		}
        /// <summary>
        /// Rounds on each read, so the stored m_dAmount keeps its full precision.
        /// </summary>
        public decimal dAmount
		{
			get { return DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(m_dAmount); }
		}
		#endregion
		#region Contructors
        /// <summary>
        /// objBreakupByTag must be non-null and non-empty, because element 0 supplies body,
        /// currency, rate, due date and tags. A null array throws in the first loop, and an empty
        /// one throws when element 0 is read. Either way the catch only shows the message, and
        /// InitializeComponent has not run yet.
        /// </summary>
        public wndBillAdjustment(Int64 iInvoiceDate, BillAdjustment[] objBreakupByTag,
                                BillAdjustment[] objAdjustedReferences, ReferenceType ReferenceType, bool bInvType, int iCustomerId, bool bPositiveAmount, int iHeaderId, int iDate, int iFATagId, VTTYPE iVTType, AccountTypes iAccountTypes)
		{

			try
			{
				m_iInvoiceDate = iInvoiceDate;

                // Read from application-wide properties; AllowOnAccount sets the starting state of
                // the on-account box before the type checks narrow it.
                TransactionRights clsTransactionRights = (TransactionRights)System.Windows.Application.Current.Properties["TransRights"];

				// Rows with no currency get the default currency, written back into the caller's
				// array before the filter copies element 0's currency.
				for (int i = 0; i < objBreakupByTag.Length; i++)
				{
					if (objBreakupByTag[i].iCurrencyId == 0)
					{
				        objBreakupByTag[i].iCurrencyId = GlobalPref.DefaultCurrency.CurrencyId; 
					}
				}

                m_iVTType = iVTType;
                m_iAccountTypes = iAccountTypes;
				m_iHeaderId = iHeaderId;
				m_bPositiveAmount = bPositiveAmount;
				
				m_objBillFilter.iCustomerId = iCustomerId;
				m_objBillFilter.iHeaderId = m_iHeaderId;
				
				m_objBillFilter.DefaultCurrency = GlobalPref.DefaultCurrency;
				m_objBillFilter.iInvoiceDate = iInvoiceDate;
                m_objBillFilter.iDate = iDate;
				m_objBillFilter.iBodyId = objBreakupByTag[0].iBodyId;
                m_objBillFilter.iCurrencyId = objBreakupByTag[0].iCurrencyId == 0 ? GlobalPref.DefaultCurrency.CurrencyId : objBreakupByTag[0].iCurrencyId;
		        // The filter's rate is the first row's invoice conversion rate, even when other
		        // rows carry different rates.
		        m_objBillFilter.dRate = objBreakupByTag[0].mBAIDConversionRate;
				m_objBillFilter.iBaseCurrencyId = GlobalPref.DefaultCurrency.CurrencyId;
				m_objReferenceType = ReferenceType;
				m_arrBreakupByTag = objBreakupByTag;
				m_arrAdjustedReferences = objAdjustedReferences;
				
				// Control fields are null until this runs, so every control access in this
				// constructor has to stay below it.
				InitializeComponent();
                dtDueDate.Date = objBreakupByTag[0].dDueDate;
                m_bInvType = bInvType;
                txtOnAccount.IsEnabled = clsTransactionRights.AllowOnAccount;
                // An invoice type selects the second adjust-bills option and always disables
                // on-account entry. Otherwise, for the listed invoice, return and order types, any
                // reference other than None disables on-account. For other voucher types, a New
                // reference disables the new-reference box instead.
                if (m_bInvType)
                {
                    cboAdjustBills.SelectedIndex = 1;
                    iAdjustBillsPreviousIndex = 1;

                    txtOnAccount.IsEnabled = false;
                }
                else
                {
                    cboAdjustBills.SelectedIndex = 0;
                    iAdjustBillsPreviousIndex = 0;

                    if ((m_iVTType == VTTYPE.PURCHASEINVOICE) || ((m_iVTType == VTTYPE.SALESINVOICE) || ((m_iVTType == VTTYPE.SALESRETURN) || ((m_iVTType == VTTYPE.PURCHASERETURN) || (m_iVTType == VTTYPE.SALESORDER)))))
                    {
                        if (m_objReferenceType != ReferenceType.None)
                            txtOnAccount.IsEnabled = false;
                    }
                    else
                    {
                        if (m_objReferenceType == ReferenceType.New)
                            txtNewref.IsEnabled = false;
                    }
                }

				// Both amount boxes start with tag "0" and use the global decimal precision.
				txtNewref.Tag = "0";
				txtOnAccount.Tag = "0";
				txtNewref.DecimalPrecision = DecimalPrecisionVal.GetDecimalPrescison();
				txtOnAccount.DecimalPrecision = DecimalPrecisionVal.GetDecimalPrescison();
                
				m_bEnterNarration = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransferAccountSettings, (int)EnumTransferAccountSettingValues.EnterNarrationInTransferAccount));

				// Showing bills is possible only when adjusted references were passed in.
				if (objAdjustedReferences == null || objAdjustedReferences.Length == 0)
				{
					cboShowBills.IsEnabled = false;
				}
				else
				{
					cboShowBills.IsEnabled = true;
				}
				// For an Against reference, the AR tag is checked before the AP tag, so when both
				// are positive the picker shows the AR tag. When neither is positive, the picker
				// and its label are hidden. New shows only the tag-wise breakup tab, and None
				// hides both tabs.
				if (m_objReferenceType == ReferenceType.Against)
				{
					tbBreakUpTagWise.Visibility = Visibility.Collapsed;
					tbInstallment.Visibility = Visibility.Visible;
					if (objBreakupByTag[0].iARTag > 0)
					{
						optDepartment.SelectedID = objBreakupByTag[0].iARTag;
						optDepartment.IsEnabled = false;
					}
					else if (objBreakupByTag[0].iAPTag > 0)
					{
						optDepartment.SelectedID = objBreakupByTag[0].iAPTag;
						optDepartment.IsEnabled = false;
					}
					else
					{
						optDepartment.Visibility = Visibility.Hidden;
						lblDepartment.Visibility = Visibility.Hidden;
					}
				}
				else if (m_objReferenceType == ReferenceType.New)
				{
					tbBreakUpTagWise.Visibility = Visibility.Visible;
					tbInstallment.Visibility = Visibility.Collapsed;
				}
				else
				{
					tbBreakUpTagWise.Visibility = Visibility.Collapsed;
					tbInstallment.Visibility = Visibility.Collapsed;
				}

				// This runs after the type checks above, so for Against it overrides any earlier
				// enabling of on-account entry.
				if (m_objReferenceType == ReferenceType.Against)
				{
					txtOnAccount.Text = "0";
					txtOnAccount.IsEnabled = false;
					m_iPickAmountControl = -1;
				}

				m_iFATagId = iFATagId;
				bUseLocalCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Currency, (int)EnumCurrencyPrefValues.EnableMaintainCurrency));
				// Both conditions are needed: the preference alone does not trigger the server
				// call without a positive FA tag id.
				if (bUseLocalCurrency && m_iFATagId > 0)
				{
					iLocalCurrencyId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Currency, (int)EnumCurrencyPrefValues.LocalCurrencyID);
					iFATag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Common, (int)EnumCommonPrefValues.LocalCurrencyTag);
					
					// The request passes the tag preference, this line's FA tag id, the local
					// currency id, the first row's currency and the invoice date. ReturnData is
					// cast to LocalCurrency, so a result of another type throws and is caught
					// below.
					Output ObjOutput = GlobalPref.CallServeRequest(TransMethods.GetLocalCurrencyTagForInvoice, iFATag, m_iFATagId, iLocalCurrencyId, objBreakupByTag[0].iCurrencyId, iInvoiceDate);

					// Only rows without a local currency id get the preference value; rows that
					// already carry one keep it.
					for (int j = 0; j < objBreakupByTag.Length; j++)
					{
						if (objBreakupByTag[j].iLocalCurrencyId == 0)
						{
							objBreakupByTag[j].iLocalCurrencyId = iLocalCurrencyId;
						}
					}

					m_DefaultCurrency = (LocalCurrency)ObjOutput.ReturnData;

					// Appends the symbol to the label text as it stands, once per construction.
					tbAmtToAdjInLocalCurrency.Text = tbAmtToAdjInLocalCurrency.Text + " " + m_DefaultCurrency.Symbol;
					tbLocalConversionRate.Text = tbLocalConversionRate.Text + " " + m_DefaultCurrency.Symbol;	
			    }
				
			}
			catch (Exception objException)
			{
                // The window stays with whatever state was set before the failure; no field is
                // rolled back.
                System.Windows.MessageBox.Show(objException.Message);
			}
		}
		#endregion
		#region Functions
		/// <summary>
		/// Merges breakup rows that share a key into running totals, normalizing each merged row
		/// along the way. Each merged row's amounts become non-negative. Bill currency becomes base
		/// divided by the invoice conversion rate, and local currency is bill times the rate typed
		/// in tbLocalConversionRateValue. Example: base -1000 and rate 50 give bill 20, and a local
		/// rate of 2 gives 40. A zero conversion rate, non-numeric rate text or an empty input
		/// throws, and the catch leaves m_arrBreakupByTag unchanged.
		/// </summary>
		private void FormBreakupByTagData(BillAdjustment[] objBreakupByTag)
		{
			try
			{
				List<BillAdjustment> lstBreakupByTag = new List<BillAdjustment>();
				int i = 0;
				int iAccount = 0;
				int iProduct = 0;
				// Sorting by tag, then account (skipped when only product splits entries), then
				// product puts rows with the same key next to each other. The loop below merges
				// each run of matching rows into one entry. It only compares each row with the row
				// just before it, so it depends on this order.
				var objorderedData = objBreakupByTag.OrderBy(c1 => c1.iTag).ThenBy(c2 => (!m_bAccountNewRef && m_bProductNewRef) ? 0 : c2.iAccount).ThenBy(c3 => c3.iProduct);

				BillAdjustment objBA = new BillAdjustment();
                // The running entry is seeded from the first sorted row; the loop below reads rows
                // through objorderedData again by position.
                var objBreakupByTagArray = objorderedData.ToArray();

                i = objBreakupByTagArray[0].iTag;
                iAccount = objBreakupByTagArray[0].iAccount;
                iProduct = objBreakupByTagArray[0].iProduct;
                objBA = objBreakupByTagArray[0];
                // Zero is kept as is; any other value becomes its absolute value, so -250 becomes
                // 250.
                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);

                // Each pass first recomputes the running entry's derived amounts, then compares
                // the row at iCol with the current key.
                for (int iCol = 1; iCol < objorderedData.Count(); iCol++)
                {
                    objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                    objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                    objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                    objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;

                    if (i == objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iTag)
                    {
                        // Key is tag, account and product together.
                        if (m_bAccountNewRef && m_bProductNewRef)
                        {
                            if (iAccount == objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount && iProduct == objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct)
                            {
                                // Sums use absolute values on both sides. Example: running base
                                // 300 plus a row with -200 gives 500, and at rate 10 bill currency
                                // becomes 50. The due date follows the latest merged row.
                                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBAIDInvoiceCurrency);
                                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBATDBaseCurrency);
                                objBA.mAAIDBaseCurrency = Math.Abs(objBA.mAAIDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mAAIDBaseCurrency);
                                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.dDueDate = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).dDueDate;
                            }
                            else
                            {
                                lstBreakupByTag.Add(objBA);
                                objBA = new BillAdjustment();
                                
                                objBA = objorderedData.Cast<BillAdjustment>().ElementAt(iCol);
                                if (Math.Abs(objBA.mBATDBaseCurrency) == 0)
                                {
                                    iCol = iCol + 1;
                                    for (int j = iCol; j < objorderedData.Count(); j++)
                                    {
                                        if (Math.Abs(objBA.mBATDBaseCurrency)>0) break;
                                        
                                        iCol = j;
                                        objBA = objorderedData.Cast<BillAdjustment>().ElementAt(j);
                                        
                                    }
                                }
                                // iCol equals the count only when the zero row was the last one.
                                // Continuing leaves that zero row as the running entry, and the
                                // final check drops it.
                                if (iCol < objorderedData.Count())
                                {
                                    objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                                    objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                                    objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                    objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                    objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                    objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    
                                    objBA.dDueDate = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).dDueDate;
                                }
                                else
                                {
                                    continue;
                                }
                                // The key comes from the row at iCol, which may be the row skipped
                                // to rather than the row that broke the run.
                                i = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iTag;
                                iAccount = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount;
                                iProduct = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct;
                                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                                
                                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            }
                        }
                        else if (m_bAccountNewRef && !(m_bProductNewRef))
                        {
                            if (iAccount == objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount)
                            {
                                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBATDBaseCurrency);
                                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBAIDInvoiceCurrency);
                                objBA.mAAIDBaseCurrency = Math.Abs(objBA.mAAIDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mAAIDBaseCurrency);
                                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.dDueDate = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).dDueDate;
                            }
                            else
                            {
                                lstBreakupByTag.Add(objBA);
                                objBA = new BillAdjustment();
                                objBA = objorderedData.Cast<BillAdjustment>().ElementAt(iCol);
                                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                i = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iTag;
                                iAccount = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount;
                                iProduct = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct;
                            }
                        }
                        else if (!m_bAccountNewRef && (m_bProductNewRef))
                        {
                            if (iProduct == objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct)
                            {
                                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBATDBaseCurrency);
                                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBAIDInvoiceCurrency);
                                objBA.mAAIDBaseCurrency = Math.Abs(objBA.mAAIDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mAAIDBaseCurrency);
                                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.dDueDate = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).dDueDate;
                            }
                            else
                            {
                                lstBreakupByTag.Add(objBA);
                                objBA = new BillAdjustment();
                                objBA = objorderedData.Cast<BillAdjustment>().ElementAt(iCol);
                                i = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iTag;
                                iAccount = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount;
                                iProduct = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct;
                                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            }
                        }
                        else
                        {
                            objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBATDBaseCurrency);
                            objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mBAIDInvoiceCurrency);
                            objBA.mAAIDBaseCurrency = Math.Abs(objBA.mAAIDBaseCurrency) + Math.Abs(objorderedData.Cast<BillAdjustment>().ElementAt(iCol).mAAIDBaseCurrency);
                            objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                            objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                            objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                            objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            objBA.dDueDate = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).dDueDate;
                            i = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iTag;
                            iAccount = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount;
                            iProduct = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct;
                        }
                    }
                    else
                    {
                        objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                        objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                        lstBreakupByTag.Add(objBA);
                        objBA = new BillAdjustment();
                        objBA = objorderedData.Cast<BillAdjustment>().ElementAt(iCol);

                        objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                        objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                        objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                        objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                        objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                        objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                        objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                        i = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iTag;
                        iAccount = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iAccount;
                        iProduct = objorderedData.Cast<BillAdjustment>().ElementAt(iCol).iProduct;
                    }
                }

                // Finishes the last running entry, which the loop never stores.
                objBA.mBATDBaseCurrency = Math.Abs(objBA.mBATDBaseCurrency) == 0 ? objBA.mBATDBaseCurrency : Math.Abs(objBA.mBATDBaseCurrency);
                objBA.mBAIDInvoiceCurrency = Math.Abs(objBA.mBAIDInvoiceCurrency) == 0 ? objBA.mBAIDInvoiceCurrency : Math.Abs(objBA.mBAIDInvoiceCurrency);
                objBA.mBATDConversionRate = objBA.mBAIDConversionRate;
                objBA.mBATDBillCurrency = Math.Abs(objBA.mBATDBaseCurrency) / objBA.mBAIDConversionRate;
                objBA.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                objBA.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                objBA.mBATDLocalCurrency = objBA.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                // A single input row is kept even with a zero amount. With more rows, the last
                // entry is kept only if its base amount is nonzero. Entries closed inside the loop
                // were stored whatever their amount.
                if (objorderedData.Count() == 1)
                {
                    lstBreakupByTag.Add(objBA);
                }
                else
                {
                    if (Math.Abs(objBA.mBATDBaseCurrency) > 0)
                    {
                        lstBreakupByTag.Add(objBA);
                    }
                }
				
                // Reached only when nothing threw, so a failure leaves the previous breakup array
                // in place.
                m_arrBreakupByTag = lstBreakupByTag.ToArray();
			}
			catch (Exception objException)
			{
				System.Windows.MessageBox.Show(objException.Message);
			}
		}
		/// <summary>
		/// For each adjusted reference, finds the first breakup row with the same key, using the
		/// same flag choice as the merge. A reference with iRefType 0 passes its iRef to that row.
		/// Any other reference adds its base amount to the row's mAAIDBaseCurrency. Example: a row
		/// at 100 and two matching references of 40 and 25 end at 165. A null m_arrBreakupByTag
		/// throws and is caught. An empty one leaves every reference untouched.
		/// </summary>
		private void AdjustBreakUpByTagAmount()
		{
			try
			{
				// Without adjusted references there is nothing to match, and the breakup rows are
				// left as they are.
				if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
				{
					for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
					{
						for (int iCol = 0; iCol < m_arrBreakupByTag.Length; iCol++)
						{
							// Exactly one of the four flag branches applies per row, so the final
							// end-of-array check runs for every non-matching row.
							if (m_bAccountNewRef && m_bProductNewRef)
							{
								if (m_arrBreakupByTag[iCol].iTag == m_arrAdjustedReferences[i].iTag && m_arrBreakupByTag[iCol].iAccount == m_arrAdjustedReferences[i].iAccount && m_arrBreakupByTag[iCol].iProduct == m_arrAdjustedReferences[i].iProduct)
								{
									if (m_arrAdjustedReferences[i].iRefType == 0)
									{
										// Only the reference id is taken; the row's amounts are
										// not touched for this reference type.
										m_arrBreakupByTag[iCol].iRef = m_arrAdjustedReferences[i].iRef;
									}
									else
									{
										// Amounts add up, so references that match the same row
										// all add to it.
										m_arrBreakupByTag[iCol].mAAIDBaseCurrency = m_arrBreakupByTag[iCol].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mBATDBaseCurrency;
									}
									// Stopping at the first match means a reference is applied to
									// one row only, even if several rows share its key.
									break;
								}
							}
							else if (m_bAccountNewRef && !(m_bProductNewRef))
							{
								if (m_arrBreakupByTag[iCol].iTag == m_arrAdjustedReferences[i].iTag && m_arrBreakupByTag[iCol].iAccount == m_arrAdjustedReferences[i].iAccount)
								{
									if (m_arrAdjustedReferences[i].iRefType == 0)
									{
										m_arrBreakupByTag[iCol].iRef = m_arrAdjustedReferences[i].iRef;
									}
									else
									{
										m_arrBreakupByTag[iCol].mAAIDBaseCurrency = m_arrBreakupByTag[iCol].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mBATDBaseCurrency;
									}
									break;
								}
							}
							else if (!(m_bAccountNewRef) && m_bProductNewRef)
							{
								if (m_arrBreakupByTag[iCol].iTag == m_arrAdjustedReferences[i].iTag && m_arrBreakupByTag[iCol].iProduct == m_arrAdjustedReferences[i].iProduct)
								{
									if (m_arrAdjustedReferences[i].iRefType == 0)
									{
										m_arrBreakupByTag[iCol].iRef = m_arrAdjustedReferences[i].iRef;
									}
									else
									{
										m_arrBreakupByTag[iCol].mAAIDBaseCurrency = m_arrBreakupByTag[iCol].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mBATDBaseCurrency;
									}
									break;
								}
							}
							else if (!(m_bAccountNewRef) && !(m_bProductNewRef))
							{
								if (m_arrBreakupByTag[iCol].iTag == m_arrAdjustedReferences[i].iTag)
								{
									if (m_arrAdjustedReferences[i].iRefType == 0)
									{
										m_arrBreakupByTag[iCol].iRef = m_arrAdjustedReferences[i].iRef;
									}
									else
									{
										m_arrBreakupByTag[iCol].mAAIDBaseCurrency = m_arrBreakupByTag[iCol].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mBATDBaseCurrency;
									}
									break;
								}
							}
							// Reached only when the last row did not match, because a match breaks
							// out of the loop first. In that case the reference's base amount is
							// set to zero.
							if (iCol == m_arrBreakupByTag.Length - 1)
							{
								m_arrAdjustedReferences[i].mBATDBaseCurrency = 0;
							}
						}
					}

				}
			}
			catch (Exception objException)
			{
				System.Windows.MessageBox.Show(objException.Message);
			}
		}
		#endregion
	}
}
