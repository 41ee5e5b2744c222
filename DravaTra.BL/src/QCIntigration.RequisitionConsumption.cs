/*
 * Works out how much of a QC requisition's available quantity is used up by tests that are set to
 * consume their sample. One query collects each qualifying test line with its sample settings and
 * the requisition's available quantity. The C# code then turns each row into a sample value and
 * combines the values into a single total. Any exception is written to a log file named by day,
 * month and year, and the method returns 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;
using Focus.QC.BL;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;


namespace DravaTra.BL
{
    public partial class QCIntigration
    {
        /// <summary>
        /// Returns the total consumption for one requisition in one company's tables. Reusable
        /// samples count only once, as their largest value; all other samples are added together.
        /// </summary>
        public decimal CalculateRequisitionConsumptionQty(int iRequisitionId
    , int iCompanyId)
        {
            // Stays 0 when the query returns no rows.
            decimal dTotalConsumptionQty = 0;
            try
            {
                List<ConsumptionQty> oDetail = new List<ConsumptionQty>();
                Database oDatabase;
                oDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                string strQuery;

                // The suffix picks the company's transaction tables. The "--" lines are SQL
                // comments, so the rounding is done in C# below. The distinct subquery keeps only
                // test definitions that have body rows, and the testing-header join keeps only
                // lines that have a testing record.
                strQuery = string.Format("select TH.dSampleSize,TH.iSampleSizeType,TH.iRoundType,RH.dQtyAvailable,isnull(TH.bReUseSampleInTests,0) bReUseSampleInTests \r\n" +
                                            "--,case when TH.iSampleSizeType = 1 then (RH.dQtyAvailable * TH.dSampleSize )/100 else \r\n" +
                                            "--case when TH.iRoundType = 1 then ROUND((RH.dQtyAvailable * TH.dSampleSize )/100,2) when TH.iRoundType = 2 then floor((RH.dQtyAvailable * TH.dSampleSize )/100)\r\n" +
                                            "--when TH.iRoundType = 3 then CEILING((RH.dQtyAvailable * TH.dSampleSize )/100) else (RH.dQtyAvailable * TH.dSampleSize )/100 end\r\n" +
                                            "--end dSampleValue\r\n" +
                                            "from tQC_RequisitionBody{0} RB with(ReadUnCommitted)\r\n" +
                                            "inner join tQC_RequisitionHeader{1} RH with(ReadUnCommitted) on RH.iReqHeaderId = RB.iReqHeaderId\r\n" +
                                            "inner join mQC_TestDefinitionHeader TH on TH.iTestDefHeaderId = RB.iTestDefHeaderId\r\n" +
                                            "inner join (select distinct iTestDefHeaderId from mQC_TestDefinitionBody) TB on TB.iTestDefHeaderId = TH.iTestDefHeaderId\r\n" +
                                            "inner join tQC_TestingHeader{2} SH with(ReadUnCommitted) on SH.iReqBodyId = RB.iReqBodyId\r\n" +
                                            "where TH.bTestType = 0 and isnull(TH.bConsumeDuringTest,0) = 1 and RH.iReqHeaderId = {3}"
                                                , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), iRequisitionId);

                IDataReader reader = oDatabase.ExecuteReader(CommandType.Text, strQuery);
                while (reader.Read())
                {
                    decimal dSampleValue = 0;
                    ConsumptionQty objConsumptionQty = new ConsumptionQty();
                    objConsumptionQty.dSampleSize = Convert.ToDecimal(reader["dSampleSize"]);
                    // An integer type converts to false only when it is 0, and false means the
                    // sample size is a percentage. Any non-zero type means the size is a fixed
                    // quantity.
                    objConsumptionQty.bSampleSizeType = Convert.ToBoolean(reader["iSampleSizeType"]);
                    objConsumptionQty.iRoundType = Convert.ToInt32(reader["iRoundType"]);
                    objConsumptionQty.dQtyAvailable = Convert.ToDecimal(reader["dQtyAvailable"]);
                    objConsumptionQty.bReUseSampleInTests = Convert.ToBoolean(reader["bReUseSampleInTests"]);

                    if (objConsumptionQty.bSampleSizeType == false)
                    {
                        // For example, 250 available at 2.6 percent gives 6.5. Round type 1 gives
                        // 6, because decimal Math.Round rounds halves to the even number. Type 2
                        // gives 6 and type 3 gives 7. Any other type leaves 6.5.
                        dSampleValue = (objConsumptionQty.dQtyAvailable * objConsumptionQty.dSampleSize) / new decimal(100);

                        /// Round Type 1 - NORMAL  , 2-DOWN ROUND  , 3- UP ROUND

                        if (objConsumptionQty.iRoundType == 1)
                        {
                            dSampleValue = Math.Round(dSampleValue);
                        }
                        else if (objConsumptionQty.iRoundType == 2)
                        {
                            dSampleValue = Math.Floor(dSampleValue);
                        }
                        else if (objConsumptionQty.iRoundType == 3)
                        {
                            dSampleValue = Math.Ceiling(dSampleValue);
                        }
                    }
                    else
                    {
                        // A fixed sample size is used as it is, with no rounding.
                        dSampleValue = objConsumptionQty.dSampleSize;
                    }

                    objConsumptionQty.dSampleValue = dSampleValue;
                    oDetail.Add(objConsumptionQty);
                }

                reader.Close();


                if (oDetail != null && oDetail.Count > 0)
                {
                    decimal dReuseSampleTest = 0;
                    decimal dNotReuseSampleTest = 0;

                    // Reusable rows add only their maximum, so one sample is assumed to serve
                    // every such test. Rows that are not reusable are summed. For example,
                    // reusable 5 and 8 with non-reusable 3 and 4 give 8 + 7 = 15. A group with no
                    // rows adds 0.
                    bool bResult = oDetail.Any(x => x.bReUseSampleInTests == true);
                    if (bResult)
                        dReuseSampleTest = oDetail.Where(p => p.bReUseSampleInTests == true).ToList().Max(q => q.dSampleValue);

                    bResult = oDetail.Any(x => x.bReUseSampleInTests == false);
                    if (bResult)
                        dNotReuseSampleTest = oDetail.Where(p => p.bReUseSampleInTests == false).ToList().Sum(q => q.dSampleValue);

                    dTotalConsumptionQty = dReuseSampleTest + dNotReuseSampleTest;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. Returning 0 means a failure looks the same to the
                // caller as having nothing to consume.
                FConvert.LogFile(strLogFile, ex.Message);
                return 0;
            }
            return dTotalConsumptionQty;
        }

        /// <summary>
        /// The name is built when the instance is created, so every call on one instance logs to
        /// the same file.
        /// </summary>
        private string strLogFile = string.Format("MRPQC{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
    }
}
