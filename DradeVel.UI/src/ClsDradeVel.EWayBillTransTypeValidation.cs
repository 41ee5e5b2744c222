/*
 * Checks the e-way bill transaction type chosen on a voucher against the company's preferences and
 * reports any problem in a message box. The method reads the location from application properties,
 * confirms that preferences exist and that the voucher type is mapped, then reads the selected
 * type and a category-of-service value from the voucher's header extras. It passes them to
 * objBLPref.TransTypeFieldsCheck and remembers the last type that passed in PrevId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FControls;
using System.Windows;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns true after any error message is shown, including caught exceptions. Returns
        /// false when nothing was reported, including when the type value is blank.
        /// </summary>
        public bool IsValidEWBTransTypeEntry(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                // Vouchers with no body rows, or suspended ones, skip every check and reach the
                // final return false.
                if (objTrans.BodyData != null && objTrans.BodyData.Length > 0 && objTrans.Header.Flags.Suspended == false)
                {
                    int iVoucherTypeId = objTrans.Header.VoucherType;

                    if (iVoucherTypeId > 0)
                    {
                        int iLocId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                        string strErrMsg = string.Empty;
                        int i = 0;
                        // The book is taken from the first body row only, which is why the row
                        // count must be checked first.
                        int iBookId = objTrans.BodyData[0].Book;
                        

                        if (objBLGen.IsPreferencesExists(iLocId))
                        {
                            
                            if (objBLGen.IsVoucherMapped(iVoucherTypeId, ref strErrMsg))
                            {
                                
                                // The header-extra entry is matched by the field id bitwise OR-ed
                                // with the constant, the same way the "ex_tp" field is matched
                                // below. If no entry matches, i stays 0.
                                List<IdNamePair> lstIdNamePairTransType = objTrans.HeaderExtra.Where(x => x.ID == (iFieldId | 67108864)).ToList();
                                if (lstIdNamePairTransType.Count > 0)
                                {
                                    if (!string.IsNullOrWhiteSpace(lstIdNamePairTransType[0].Tag.ToString()) )
                                    {
                                        // A non-numeric Tag makes Convert.ToInt32 throw, which the
                                        // catch below reports.
                                        i = Convert.ToInt32(lstIdNamePairTransType[0].Tag);
                                    }
                                    else
                                        return false;
                                }
                               
                                // PrevId persists between calls, so the field check runs only when
                                // the selected type differs from the last one that passed it. A
                                // type that failed is checked, and its error shown, again.
                                if(PrevId != i)
                                {
                                    int iCategoriOfService = 0;
                                    // Looks up the voucher type's header field tagged "ex_tp" so
                                    // its value can be read as the category of service.
                                    List<IDNameTag> lstHeaderFlds = objBLGen.GetFieldsId(iLocId, iVoucherTypeId, "'ex_tp'", 1);
                                    if (lstHeaderFlds.ToList().Where(y => y.Tag == "ex_tp").ToList().Count > 0)
                                    {
                                        lstIdNamePairTransType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.ToList().Where(y => y.Tag == "ex_tp").ToList()[0].Id | 67108864)).ToList();
                                        if (lstIdNamePairTransType.Count > 0)
                                        {
                                            string strValueFromUI = Convert.ToString(lstIdNamePairTransType[0].Tag);
                                            // On a failed parse, TryParse sets iCategoriOfService
                                            // to 0, the same value used when no field is found.
                                            if (Int32.TryParse(strValueFromUI, out iCategoriOfService))
                                            {}
                                        }
                                    }

                                    // An empty result means the type passed. Example: PrevId 3 and
                                    // i 5, check passes, PrevId becomes 5, so a second call with 5
                                    // skips the check.
                                    strErrMsg = objBLPref.TransTypeFieldsCheck(iLocId, i, iVoucherTypeId, iBookId, 0, iCategoriOfService);
                                    if (strErrMsg == "")
                                        PrevId = i;
                                }
                               
                                // When the check was skipped, strErrMsg holds whatever
                                // IsVoucherMapped left in it.
                                if (strErrMsg != "")
                                {
                                    FMessageBox.Show(strErrMsg, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return true;
                                }

                            }
                            else
                            {
                                FMessageBox.Show("Voucher does not mapped in preferences level.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                return true;
                            }
                        }
                        else
                        {
                            FMessageBox.Show("No data available in Preferences", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                            return true;
                        }

                      
                    }
                   
                }
                
             
            }
            catch(Exception ex)
            {
                // Any exception is shown with its message and treated as an error by returning
                // true.
                FMessageBox.Show(ex.Message, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }
            return false;
        }
    }

}
