/*
 * Builds and stores GST return form data, and prepares a fixed annexure summary table.
 * SaveGSTNormalForm turns a list of form rows into one XML document, replacing blank amounts with
 * "0.00". It embeds that XML, with the form type, year, tag and date range, in a stored procedure
 * call that objBLReg.GetExecute runs. Both methods catch their own exceptions: the save method
 * reports failure as -1 with the message in strError, while GetNormalAnnexure1Data logs the error
 * and returns the list it holds. The annexure method reads no input, so its eighteen rows come
 * only from fixed labels and a new, unfilled summary object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DradeVel.BL;
using DradeVel.DataStructs;
using System.Xml.Linq;
using Focus.Common.DataStructs;
using SetLog = TelsaRix.Schema.SetLog;
namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns the positive value from GetExecute on success, or -1 on any failure, with the
        /// reason in strError. An empty list still runs the procedure, with a GSTNormalForm root
        /// that has no Table children. A null list makes the LINQ query throw, so it ends in the
        /// catch block and returns -1.
        /// </summary>
        public int SaveGSTNormalForm(string sFormType, string sYear, int iTag, long iFromDate, long iToDate, List<DGVGSTNormalForm> lstNormalFormData, ref string strError)
        {
            // Stays 0 only until GetExecute assigns it, so every path that reaches the final
            // return carries the executed result.
            int iResult = 0;
            try
            {
                // Each input row becomes one Table element whose attributes are the row's string
                // amounts, passed through unparsed. Every amount attribute falls back to "0.00"
                // when null or empty. SNO has no fallback: XAttribute throws on a null value, so a
                // row with a null SNO sends the whole save to the catch block. For example, a row
                // with TaxableValue "1500" and CGST "" yields TaxableValue="1500" and CGST="0.00".
                XElement InRateDetails = new XElement("GSTNormalForm",
                from NGRData in lstNormalFormData
                select new XElement("Table",
                      new XAttribute("SNO", NGRData.SNO),
                      new XAttribute("TaxableValue", (string.IsNullOrEmpty(NGRData.TaxableValue)) ? "0.00" : NGRData.TaxableValue),
                      new XAttribute("CGST", (string.IsNullOrEmpty(NGRData.CGST)) ? (string.IsNullOrEmpty(NGRData.CGST)) ? "0.00" : NGRData.CGST : NGRData.CGST),
                      new XAttribute("SGST", string.IsNullOrEmpty(NGRData.SGST) ? "0.00" : NGRData.SGST),
                      new XAttribute("IGST", string.IsNullOrEmpty(NGRData.IGST) ? "0.00" : NGRData.IGST),
                      new XAttribute("Cess", string.IsNullOrEmpty(NGRData.Cess) ? "0.00" : NGRData.Cess),
                      new XAttribute("InterestCGST", (string.IsNullOrEmpty(NGRData.InterestCGST)) ? "0.00" : NGRData.InterestCGST),
                       new XAttribute("InterestSGST", string.IsNullOrEmpty(NGRData.InterestSGST) ? "0.00" : NGRData.InterestSGST),
                       new XAttribute("InterestIGST", string.IsNullOrEmpty(NGRData.InterestIGST) ? "0.00" : NGRData.InterestIGST),
                       new XAttribute("InterestCess",  string.IsNullOrEmpty(NGRData.InterestCess) ? "0.00" : NGRData.InterestCess),
                       new XAttribute("LateFeeCGST", (string.IsNullOrEmpty(NGRData.LateFeeCGST)) ? "0.00" : NGRData.LateFeeCGST),
                       new XAttribute("LateFeeSGST", string.IsNullOrEmpty(NGRData.LateFeeSGST) ? "0.00" : NGRData.LateFeeSGST),
                       new XAttribute("TaxCess", string.IsNullOrEmpty(NGRData.TaxCess) ? "0.00" : NGRData.TaxCess),
                       new XAttribute("Interest",  string.IsNullOrEmpty(NGRData.Interest) ? "0.00" : NGRData.Interest),
                       new XAttribute("LateFee", (string.IsNullOrEmpty(NGRData.LateFee)) ? "0.00" : NGRData.LateFee),
                       new XAttribute("Tax", string.IsNullOrEmpty(NGRData.Tax) ? "0.00" : NGRData.Tax),
                       new XAttribute("Penalty", string.IsNullOrEmpty(NGRData.Penalty) ? "0.00" : NGRData.Penalty),
                       new XAttribute("Fee",  string.IsNullOrEmpty(NGRData.Fee) ? "0.00" : NGRData.Fee),
                        new XAttribute("Other", (string.IsNullOrEmpty(NGRData.Other)) ? "0.00" : NGRData.Other),
                        new XAttribute("TaxAlreadyPaidRC", string.IsNullOrEmpty(NGRData.TaxAlreadyPaidRC) ? "0.00" : NGRData.TaxAlreadyPaidRC),
                        new XAttribute("TaxAlreadyPaidOtherRC", string.IsNullOrEmpty(NGRData.TaxAlreadyPaidOtherRC) ? "0.00" : NGRData.TaxAlreadyPaidOtherRC),
                        new XAttribute("AdjNegtiveRC", (string.IsNullOrEmpty(NGRData.AdjNegtiveRC)) ? "0.00" : NGRData.AdjNegtiveRC),
                        new XAttribute("AdjNegtiveOtherRC", string.IsNullOrEmpty(NGRData.AdjNegtiveOtherRC) ? "0.00" : NGRData.AdjNegtiveOtherRC),
                         new XAttribute("InvoiceValue", string.IsNullOrEmpty(NGRData.InvoiceValue) ? "0.00" : NGRData.InvoiceValue)
                      ));

                // The whole call is one SQL string, so each single quote in the text arguments and
                // in the serialized XML is doubled to keep the literals closed. A year like O'25
                // is sent as 'O''25'. A null sFormType or sYear becomes an empty quoted string
                // through the ?. operator. The long dates and the tag are numbers and are written
                // in without quotes.
                var sSQLQuery = $@"EXEC pGST_NewGSTReturns @sFormType = '{sFormType?.Replace("'", "''")}',@sYear= '{sYear?.Replace("'", "''")}',@iFromDatep= {iFromDate},@iToDatep= {iToDate},@iTag = {iTag},@InRateDetails= '{InRateDetails.ToString().Replace("'", "''")}', @sErrorMsg =''";
                // GetExecute fills sError, which this method does not declare, and the result is
                // checked right after the call.
                iResult = objBLReg.GetExecute(sSQLQuery, ref sError, 0);
                // Zero or any negative result counts as failure, even though no exception was
                // thrown.
                if (iResult <= 0)
                {
                    // The error text is copied out before returning, because the caller sees only
                    // strError and not sError.
                    strError = sError;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                // The log line joins the current time, a fixed class and method tag, and the
                // exception message. This covers failures in building the XML as well as in
                // running the SQL.
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + "[BLNewGSTReturn] SaveGSTNormalForm : " + ex.Message.ToString());
                strError = ex.Message;
                return -1;
            }
            // Reached only when the result was positive, so the caller receives GetExecute's own
            // value rather than a fixed success code.
            return iResult;
        }
        /// <summary>
        /// Produces the eighteen rows of the annexure summary grid in a fixed order. SNO runs from
        /// "1" to "18", and each row carries a supply type label.
        /// </summary>
        public List<Annexure1Summary> GetNormalAnnexure1Data()
        {
            // Starts as an empty list, so an exception raised before the assignment below still
            // returns an empty list rather than null.
            List<Annexure1Summary> lstRes = new List<Annexure1Summary>();
            try
            {
                // A new object with default property values. It is never filled here, so every row
                // below copies the same defaults.
                Annexure1Summary A1Sum = new Annexure1Summary();
                // All rows read from the same A1Sum, so they differ only in SNO, label, and
                // Centraltax and Statetax. NumberofRecords becomes "0" when A1Sum's value is null
                // or empty. Rows 3, 4, 8, 9, 10 and 16 set Centraltax and Statetax to the literal
                // "0" and keep only Integratedtax and Cess. The total rows 6, 12 and 18 do no
                // summing and just copy the same values.
                lstRes = new List<Annexure1Summary>()
                        {
                            new Annexure1Summary{ SNO="1",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3A- Supplies to unregistered persons/consumers (B2C)", TaxableValue= Convert.ToString(A1Sum.TaxableValue)  , Centraltax=  Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) ,Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary { SNO="2",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords, OutwardInwardSupplyType= "3B- Supplies to registered persons (B2B)", TaxableValue= Convert.ToString(A1Sum.TaxableValue)  , Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=Convert.ToString(A1Sum.Integratedtax) , Cess= Convert.ToString( A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="3",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3C & 3D- Exports with/without payment of tax (EXP)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax="0" , Statetax=  "0" , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="4",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3E & 3F- Supplies to SEZ with/without payment of tax (SEZ)", TaxableValue= Convert.ToString(A1Sum.TaxableValue) , Centraltax="0"  , Statetax=  "0" , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="5",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3G- Deemed exports (DE)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="6",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "Total Outward supplies (1 to 5)", TaxableValue= Convert.ToString(A1Sum.TaxableValue) , Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="7",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3H- Inward supplies attracting reverse charge (RCM)", TaxableValue= Convert.ToString(A1Sum.TaxableValue)  , Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="8",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3I- Import of Services (IMPS)", TaxableValue=  Convert.ToString(A1Sum.TaxableValue), Centraltax="0" , Statetax=  "0" , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="9",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3J- Import of Goods (IMPG)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax="0" , Statetax=  "0" , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="10",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,  OutwardInwardSupplyType= "3K- Import of goods from SEZ units/developers (IMPG SEZ)", TaxableValue=  Convert.ToString(A1Sum.TaxableValue), Centraltax="0" , Statetax=  "0" , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)  },
                            new Annexure1Summary{ SNO="11",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3L- Missing documents (provisional credit availed)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="12",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "Total Liability excluding amendments", TaxableValue=  Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="13",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "4- Supplies made through e-commerce operators", TaxableValue=  Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="14",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3B. Amendment regular- registered persons (B2BA)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="15",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3BA. Amendment (others)- registered persons (B2BAO)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="16",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax="0" , Statetax=  "0" , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="17",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "3E&3G. Amendment- Deemed exports (DEA)", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    },
                            new Annexure1Summary{ SNO="18",NumberofRecords=string.IsNullOrEmpty(A1Sum.NumberofRecords) ? "0" : A1Sum.NumberofRecords,   OutwardInwardSupplyType= "Total Liability including amendments", TaxableValue= Convert.ToString(A1Sum.TaxableValue), Centraltax= Convert.ToString(A1Sum.Centraltax) , Statetax= Convert.ToString(A1Sum.Statetax) , Integratedtax=  Convert.ToString(A1Sum.Integratedtax) , Cess=  Convert.ToString(A1Sum.Cess)    }


                        };
            }
            catch (Exception ex)
            {
                // The failure is written to a named log file rather than passed to the caller. The
                // caller learns of it only by getting an empty list back.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] GetNormalAnnexure1Data : " + ex.Message.ToString());
            }
            // The list has eighteen rows on success, or stays empty if building it threw.
            return lstRes;
        }
    }
}
