/*
 * Builds GST field-mapping lists and runs lookup and setup queries for a business-logic class.
 * RetItemsFieldsInw supplies fixed item-level parameter mappings, and GSTMandatoryFields adds
 * default header mappings for any mandatory field that a caller's list lacks. CheckConditions
 * checks whether a company's section mapping covers the voucher types needed for a given type id.
 * The other methods read masters, external modules, menus and voucher types into lists through
 * objBLreg.GetData, and a few write back through GetExecute. Most methods catch exceptions, log
 * the message and return an empty, partial or default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;

namespace IxlaBex.GST.BL
{
	public partial class BLGeneralW
	{
		#region properties

		/// <summary>
		/// Returns twelve mappings in a fixed order. Eleven of them carry only a parameter name
		/// with empty table, column and join values; only hsn_sc names a source.
		/// </summary>
		List<GSTFieldsMapping> RetItemsFieldsInw()
		{
			List<GSTFieldsMapping> lstSGFM = new List<GSTFieldsMapping>();

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "status", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tx_c", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tx_s", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tc_c", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tc_s", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" }));

			// hsn_sc reads the HSNSAC column of vmCore_Product, whose iMasterId is joined to
			// iProduct of tCore_Indta_, and it is the only item mapping that sets iHBSFM.
			lstSGFM.Add((new GSTFieldsMapping() { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 }));


			return lstSGFM;
		}
		/// <summary>
		/// Returns only the defaults that are missing, not the input merged with them, so a mapping
		/// already in lstSGFM takes precedence over the default for the same field. For example, if
		/// lstSGFM already holds VNo and GSTIN, seven of the nine defaults come back. A null
		/// lstSGFM throws inside the try, is logged and yields null, so callers must tell null
		/// apart from an empty list.
		/// </summary>
		List<GSTFieldsMapping> GSTMandatoryFields(List<GSTFieldsMapping> lstSGFM)
		{
			List<GSTFieldsMapping> lstGSTFM = new List<GSTFieldsMapping>();

			try
			{
				// The match is an exact, case-sensitive string comparison on sFocusFieldName, so
				// an entry named "vno" would not suppress the VNo default.
				if (lstSGFM.Where(X => X.sFocusFieldName == "VNo").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnVNo", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
				if (lstSGFM.Where(X => X.sFocusFieldName == "VDate").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnDate", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
				if (lstSGFM.Where(X => X.sFocusFieldName == "GSTIN").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnGSTIN", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
				// Customer/Vendor and Sales Account/Pur Account both read sName from
				// vmCore_Account, but they join tCore_Data on different keys (iBookNo versus
				// iCode), so the same column resolves to two different accounts.
				if (lstSGFM.Where(X => X.sFocusFieldName == "Customer/Vendor").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnCustname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
				if (lstSGFM.Where(X => X.sFocusFieldName == "Sales Account/Pur Account").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnSalAccname", sFocusFieldName = "Sales Account/Pur Account", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iCode", iHBSFM = 5, bCustField = true });
				if (lstSGFM.Where(X => X.sFocusFieldName == "Inv Value").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnInvValue", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 5, bCustField = true });
				// These last three defaults name no table or column and leave iHBSFM at its
				// default value; they carry only a parameter name and the bCustField flag.
				if (lstSGFM.Where(X => X.sFocusFieldName == "Place of Supply").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "Mnpos", sFocusFieldName = "Place of Supply", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
				if (lstSGFM.Where(X => X.sFocusFieldName == "Business Types").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "MnBusinessTypes", sFocusFieldName = "Business Types", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
				if (lstSGFM.Where(X => X.sFocusFieldName == "Reverse Charge").Count() == 0)
					lstGSTFM.Add(new GSTFieldsMapping { sParameterName = "rchrg", sFocusFieldName = "Reverse Charge", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });

			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GSTMandatoryFields : " + ex.Message);
				return null;
			}
			return lstGSTFM;
		}
		#endregion


		/// <summary>
		/// Returns false when the company setup lacks what the given type id needs, and true
		/// otherwise. Type ids other than 104, 105, 106 and 110 skip every check and return true.
		/// Any exception is logged and yields false.
		/// </summary>
		public bool CheckConditions(int iTypeId, int CompanyId)
		{
			try
			{
				string strError = string.Empty;
				// These locals shadow the same-named members that the other methods in the class
				// use.
				var objBLreg = new BL_General();
				var objBLGen = new BLPreferences();
				
				if (iTypeId == 104 || iTypeId == 105)
				{
					List<IdNamePair> lstSalV = objBLreg.GetVTypesByBaseVType("3328,6144,6912,5632,7424,1792,3840,4096,4608,4864", ref strError, 0);    //Sales Invoice Voucher,Fee Voucher,Sales Service Voucher,R-Sales Voucher, Sales Return Voucher,Project Sales Invoice Voucher,POS Sales Voucher,Sales UR
					// A null list means the voucher-type lookup failed, and strError holds its
					// reason.
					if (lstSalV == null)
					{
						FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : CheckConditions : GetVTypesByBaseVType - " + strError);
						return false;
					}

					
						List<VoucherMapping> lstVoucherMapping = objBLGen.GetSectionsData(CompanyId, ref strError);
						// Keeps only the mappings whose iVoucherType appears in lstSalV and whose
						// section is not one of the three excluded names. If GetSectionsData
						// returned null, this Where throws and the catch returns false.
						lstVoucherMapping = lstVoucherMapping.Where(p1 => lstSalV.Any(p2 => p2.ID == p1.iVoucherType && p1.sSectionName != "CN-Purchase" && p1.sSectionName != "DN-Sales" && p1.sSectionName != "CDNURPur")).ToList();

						if (lstVoucherMapping.Count <= 0)
						{
							FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : CheckConditions : GetSectionsData - " + strError);
							return false;
						}
					
				}
				else if (iTypeId == 106)
				{
					//Credit Note Voucher,Debit Note Voucher,Purchase Invoice Voucher,R-Purchase Voucher,Stock Journal,
					//Opening Stock Voucher,Purchase Return Voucher,POP Voucher,Stock Transfer Voucher,CNUROut,DNUROut
					List<VoucherMapping> lstVoucherMapping = objBLGen.GetSectionsData(CompanyId, ref strError);
					// Unlike the 104/105 branch, this branch first drops mappings with an empty
					// section name and only then filters by voucher type.
					lstVoucherMapping = lstVoucherMapping.Where(x => x.sSectionName != "").ToList();

					List<IdNamePair> lstPurV = objBLreg.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192,3840,4096", ref strError, 0);
					if (lstPurV == null)
					{
						FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : CheckConditions : GetVTypesByBaseVType - " + strError);
						return false;
					}
					// Mirrors the sales branch, but against the base types listed above and with a
					// different set of excluded section names.
					lstVoucherMapping = lstVoucherMapping.Where(p1 => lstPurV.Any(p2 => p2.ID == p1.iVoucherType && (p1.sSectionName != "DN-Purchase" && p1.sSectionName != "CN-Sales" && p1.sSectionName != "CDNURSal"))).ToList();

					if (lstVoucherMapping.Count <= 0)
					{
						FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : CheckConditions : GetVTypesByBaseVType - " + strError);
						return false;
					}
				}
				else if (iTypeId == 110)
				{
					GSTPreferences objGSTPreferences = new GSTPreferences();
					// Preferences are fetched for the year held in GetiYearID.iYearID. The check
					// fails only when a preferences object comes back with iCDId <= 0; a null
					// result falls into the empty else and the method returns true.
					int iYearId = GetiYearID.iYearID;
					int iCompanyId = CompanyId;
					objGSTPreferences = objBLGen.GetPreferencesDetails(iCompanyId, iYearId, ref strError);
					if (objGSTPreferences != null)
					{
						if (objGSTPreferences.iCDId <= 0)
						{
							FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : CheckConditions : GetPreferencesDetails - " + strError);
							return false;
						}
					}
					else
					{
					}
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : CheckConditions : GetPreferencesDetails - " + ex.Message);
				return false;
			}
			return true;
		}


		/// <summary>
		/// The list starts with a blank placeholder {0, ""}, so it is never empty: two matching
		/// rows give three entries. On an exception, the rows read so far, plus the placeholder,
		/// are returned.
		/// </summary>
		public List<IdNamePair> GetCustomerData(bool bSubLedger = false)
		{
			List<IdNamePair> lstcustomers = new List<IdNamePair>();
			lstcustomers.Add(new IdNamePair { ID = 0, Name = "" });
			try
			{
				string sSqlQuery = string.Empty;
				// Both queries apply identical filters (status not 1 or 5, account type 5, 6 or 7,
				// non-group, tree id 0 or NULL); only the source view differs.
				if (bSubLedger)
				{
					sSqlQuery = "select iMasterId,sName from vmCore_SubLedger where (iStatus <> 1 and iStatus <> 5) and iAccountType IN (5,6,7) and bGroup=0 and (ISNULL(iTreeId, 0) = 0)";
				}
				else
				{
					sSqlQuery = "select iMasterId,sName from vmCore_Account where (iStatus <> 1 and iStatus <> 5) and iAccountType IN (5,6,7) and bGroup=0 and (ISNULL(iTreeId, 0) = 0)";
				}
				DataSet ds = objBLreg.GetData(sSqlQuery, ref strError, 0);
				for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
				{
					IdNamePair obj = new IdNamePair();
					obj.ID = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
					obj.Name = ds.Tables[0].Rows[i]["sName"].ToString();
					lstcustomers.Add(obj);
				}
				return lstcustomers;
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetStateCode: " + ex.Message);
				return lstcustomers;
			}
		}

		/// <summary>
		/// No placeholder entry is added here. Because the filter compares iTreeId = 0 without
		/// ISNULL, products whose iTreeId is NULL are not returned, unlike in the customer query.
		/// </summary>
		public List<IdNamePair> GetProductsList()
		{
			List<IdNamePair> lstproducts = new List<IdNamePair>();
			try
			{

				DataSet ds = objBLreg.GetData("select iMasterId,sName from vmCore_Product where (iStatus <> 1 and iStatus <> 5) and iTreeId = 0", ref strError, 0);
				for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
				{
					IdNamePair obj = new IdNamePair();
					obj.ID = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"].ToString());
					obj.Name = ds.Tables[0].Rows[i]["sName"].ToString();
					lstproducts.Add(obj);
				}
				return lstproducts;
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW GetProducts: " + ex.Message);
				return lstproducts;
			}
		}

		/// <summary>
		/// Filters the caller's list down to the voucher types derived from the listed base types,
		/// leaving lstgetnature itself unchanged. A failed lookup or an exception returns an empty
		/// list, because the assignment is the last step in the try.
		/// </summary>
		public List<VoucherMapping> LoadEWaybillTags(List<VoucherMapping> lstgetnature)
		{
			List<VoucherMapping> lstvouchertype = new List<VoucherMapping>();
			try
			{
				//Delivery Challan,Project Sales Invoice Voucher,Sales Invoice Voucher,POS Return Voucher,Sales Order Voucher,Goods Dispatch Advice Voucher,Sales Return Voucher,POS Sales Voucher,Sales UR
				List<IdNamePair> lstPurSalRV = objBLGen.GetVTypesByBaseVType("768,6400,3328,1792,1280,6912,7936,8192,6144", ref strError, 0);
				if (lstPurSalRV == null)
				{
					return lstvouchertype;
				}
				lstvouchertype = lstgetnature.Where(x => lstPurSalRV.Any(y => y.ID == x.iVoucherType)).ToList();
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : LoadEWaybillTags: " + ex.Message);
			}

			return lstvouchertype;
		}
		/// <summary>
		/// Rows map iModuleId to Id, sModuleName to Name and sFunctionName to Tag; ISNULL in the
		/// query turns NULL text into empty strings.
		/// </summary>
		public List<IDNameTag> GetExternalmoduleList()
		{
			List<IDNameTag> lstExternalmodule = new List<IDNameTag>();
			try
			{
				string sSqlQuery = "select iModuleId,ISNULL(sModuleName,'') sModuleName,ISNULL(sFunctionName,'') sFunctionName from cCore_ExternalModule where iModuleType=3 and (sModuleName like '%NorvaRa%') or (sModuleName like '%valrenixpartner%')";

				DataSet ds = objBLreg.GetData(sSqlQuery, ref strError, 0);
				for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
				{
					IDNameTag obj = new IDNameTag();
					obj.Id = Convert.ToInt32(ds.Tables[0].Rows[i]["iModuleId"]);
					obj.Name = ds.Tables[0].Rows[i]["sModuleName"].ToString();
					obj.Tag = ds.Tables[0].Rows[i]["sFunctionName"].ToString();
					lstExternalmodule.Add(obj);
				}
				return lstExternalmodule;
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetExternalmoduleList: " + ex.Message);
				return lstExternalmodule;
			}
		}

		/// <summary>
		/// Id takes iMenuId and Name holds the sURL text; Tag is never set on these entries.
		/// </summary>
		public List<IDNameTag> GetExternalmodule_MenusList()
		{
			List<IDNameTag> lstExternalmodule = new List<IDNameTag>();
			try
			{
				string sSqlQuery = "select iMenuId,sURL from mcore_menu where (sURL like '%NorvaRa%') or (sURL like '%valrenixpartner%')";

				DataSet ds = objBLreg.GetData(sSqlQuery, ref strError, 0);
				for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
				{
					IDNameTag obj = new IDNameTag();
					obj.Id = Convert.ToInt32(ds.Tables[0].Rows[i]["iMenuId"]);
					obj.Name = ds.Tables[0].Rows[i]["sURL"].ToString();
					lstExternalmodule.Add(obj);
				}
				return lstExternalmodule;
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetExternalmodule_MenusList: " + ex.Message);
				return lstExternalmodule;
			}
		}
		
		/// <summary>
		/// The table name is built by appending iYearId, which is fixed at 0 here, so the query
		/// always reads cCore_Vouchers_0. A null DataSet returns an empty list.
		/// </summary>
		public List<int> GetListbUpdateFA_Vouchers()
		{
			List<int> lstVoucherType = new List<int>();
			try
			{
				int iYearId = 0;
				string sSqlQuery = "select iVoucherType from cCore_Vouchers_" + iYearId.ToString() + " where bUpdateFA=1";

				DataSet ds = objBLreg.GetData(sSqlQuery, ref strError, 0);
				if (ds != null)
				{
					for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
					{
						int VoucherType = 0;
						VoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
						lstVoucherType.Add(VoucherType);
					}
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetListbUpdateFA_Vouchers: " + ex.Message);
				return lstVoucherType;
			}
			return lstVoucherType;
		}

		/// <summary>
		/// Same table and reading loop as GetListbUpdateFA_Vouchers, but without the bUpdateFA
		/// filter, so every voucher type row is returned.
		/// </summary>
		public List<int> GetTotalList_Vouchers()
		{
			List<int> lstVoucherType = new List<int>();
			try
			{
				int iYearId = 0;
				string sSqlQuery = "select iVoucherType from cCore_Vouchers_" + iYearId.ToString();

				DataSet ds = objBLreg.GetData(sSqlQuery, ref strError, 0);
				if (ds != null)
				{
					for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
					{
						int VoucherType = 0;
						VoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
						lstVoucherType.Add(VoucherType);
					}
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetTotalList_Vouchers: " + ex.Message);
				return lstVoucherType;
			}
			return lstVoucherType;
		}

		/// <summary>
		/// Returns -1 when the mCore_Company_CompDetails table does not exist or an error occurs
		/// before bTable is set. When a write happens, it returns GetExecute's result. When a write
		/// is skipped, it returns 1. Steps: table existence check, company id lookup for year 0,
		/// row-count check for that id, then insert or update.
		/// </summary>
		public int GetCompTabDetails(GSTPreferences obj, GSTIntegration objintegration)
		{
			int bTable = -1;
			string query = string.Empty;
			try
			{
				query = "select 1 bTable from sys.tables where name='mCore_Company_CompDetails'";
				DataSet ds = objBLreg.GetData(query, ref strError, 0);
				if (ds != null)
				{
					for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
					{
						// The last row wins; the existence query returns at most one row, so
						// bTable ends as 1 or stays -1.
						bTable = Convert.ToInt32(ds.Tables[0].Rows[i]["bTable"]);
					}
					if (bTable == 1)
					{
						int icount = -1;
						// This count for iMasterId=1 is replaced at the later count when that
						// query returns a row, so it only survives if the per-company count yields
						// nothing.
						query = "select case when count(*) >0 then 1 else 0 end icount From mCore_Company_CompDetails where iMasterId=1";
						DataSet ds1 = objBLreg.GetData(query, ref strError, 0);
						if (ds1 != null)
						{
							for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
							{
								icount = Convert.ToInt32(ds1.Tables[0].Rows[j][0]);
							}
							// Single quotes are doubled because these values are spliced into SQL
							// string literals, and a null address becomes empty. Convert.ToInt32
							// on sPIN throws for non-numeric text; the catch then returns bTable,
							// which is already 1 at that point.
							string Address1 = (objintegration.sAddress ?? string.Empty).Replace("'", "''");
							int State = obj.iStateName;
							int City = objintegration.iCity;
							int Pin = Convert.ToInt32(obj.sPIN);
							string GSTIN = (obj.sGSTIN ?? string.Empty).Replace("'", "''");
							int iCompanyId = -1;
							string query1 = "select m.iCompanyId from tCore_Company_Details t join mCore_Company m on t.iCompanyId=m.iCompanyId where t.iYearId=0";
							DataSet ds2 = objBLreg.GetData(query1, ref strError, 0);
							if (ds2 != null)
							{
								for (int t = 0; t < ds2.Tables[0].Rows.Count; t++)
								{
									// If several company rows match year 0, the last one read is
									// used.
									iCompanyId = Convert.ToInt32(ds2.Tables[0].Rows[t][0]);
								}

								query = "select case when count(*) >0 then 1 else 0 end icount From mCore_Company_CompDetails where iMasterId=@iMasterId";
								// This count uses a parameter for the company id rather than
								// splicing it into the text.
								DataSet ds3 = objBLreg.GetData(query, ref strError, 0, "@iMasterId", iCompanyId);
								if (ds3 != null && ds3.Tables[0].Rows.Count > 0)
								{
									icount = Convert.ToInt32(ds3.Tables[0].Rows[0][0]);
								}

								// With no row for that company id an insert is made, keyed by the
								// company id found above; if that query returned no rows
								// iCompanyId stays -1, nothing is written and the method falls
								// through to return 1.
								if (icount == 0)
								{
									if (iCompanyId != -1)
									{
										query = string.Format("Insert into mCore_Company_CompDetails (iMasterId,Address1,State,City,Pin,GSTIN) values({0},'{1}',{2},{3},'{4}','{5}')",
											iCompanyId, Address1, State, City, Pin, GSTIN);
										// The insert's GetExecute result is returned directly as
										// the method's result.
										int res = objBLreg.GetExecute(query, ref strError, 0);
										return res;
									}
								}
								else
								{
									// The update is keyed by iCompanyId, the same id the existence
									// check counted rows for.
									query = string.Format("update mCore_Company_CompDetails set Address1='{0}',State={1},City={2},Pin={3},GSTIN='{4}' where iMasterId={5}", Address1,
										State, City, Pin, GSTIN, iCompanyId);
									int res = objBLreg.GetExecute(query, ref strError, 0);
									return res;
								}
							}
						}
					}
					else
					{
						// Reached only when the existence query found no row, so the value
						// returned here is -1.
						return bTable;
					}
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetCompTabDetails: " + ex.Message);
				return bTable;
			}
			return bTable;
		}

		/// <summary>
		/// Counts header rows, not distinct voucher types, by fetching every matching row and
		/// reading Rows.Count; three vouchers of one bUpdateFA type give 3. The year id is spliced
		/// into both table names.
		/// </summary>
		public int GETCount_FAVouchers(int iYearid)
		{
			int count = 0;
			string sError = string.Empty;
			try
			{
				string sSqlQuery = "select th.iVoucherType from tCore_Header_" + iYearid.ToString() + " th " +
				" join cCore_vouchers_" + iYearid.ToString() + " cv on th.iVoucherType=cv.iVoucherType where cv.bUpdateFA=1";

				DataSet ds = objBLreg.GetData(sSqlQuery, ref sError, 0);
				if (ds != null)
				{
					count = ds.Tables[0].Rows.Count;
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetExternalmoduleList: " + ex.Message);
				return count;
			}
			return count;
		}
		/// <summary>
		/// Returns "" when no preferences row exists or the version is NULL (ISNULL in the query).
		/// Returns null when GetData yields no DataSet (strError takes sErr) or an exception occurs
		/// (strError takes its message). top(1) picks a single row if several match.
		/// </summary>
		public string GetGSTPatchVersion(int iCompanyId, ref string strError)
		{
			string patchvalue = string.Empty;
			string sErr = string.Empty;
			string sSqlQuery = string.Empty;
			try
			{
				sSqlQuery = "select top(1) iCDId,iCompanyId,isnull(sPatchVersion,'') sPatchVersion from cGST_Preferences " +
					"where iCompanyId ='" + iCompanyId.ToString() + "'";

				DataSet ds = objBLreg.GetData(sSqlQuery, ref sErr, 0);
				if (ds != null)
				{
					if (ds.Tables[0].Rows.Count > 0)
					{
						patchvalue = Convert.ToString(ds.Tables[0].Rows[0]["sPatchVersion"]);
					}
				}
				else
				{
					strError = sErr;
					return null;
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("DradeVelHelp.log", DateTime.Now.ToString() + " [GetIxlaBexPatchVersion] :" + ex.Message);
				strError = ex.Message;
				return null;
			}

			return patchvalue;
		}

		/// <summary>
		/// Sets the default value of the Terms_Conditions field for one voucher type in the
		/// year-specific voucher field table, with single quotes doubled for the SQL literal.
		/// sError is set only when an exception is caught; a null sTandCvalue throws there, and the
		/// method returns 0.
		/// </summary>
		public int UpdateTrmsConditionsFieldValue(string sTandCvalue, int iYearid,int iVoucherType, ref string sError)
        {
			int res = 0;
			try
			{
				string Query = string.Format("UPDATE cCore_VoucherFields_{0} SET sDefaultValue='{1}' where sFieldName='Terms_Conditions' and iVoucherType={2}", iYearid, sTandCvalue.Replace("'", "''").Replace("{", "{{").Replace("}", "}}"), iVoucherType);
				res = objBLreg.GetExecute(Query, ref strError, 0);
			}
			catch (Exception ex)
			{
				sError = ex.Message;
				FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetExternalmoduleList: " + ex.Message);
			}
			return res;
		}
	}
}
