/*
 * Converts quantities into an alternate unit through a formula kept in company preferences. That
 * conversion is then used to split work into capacity-sized chunks and to total work already
 * allocated to a work center. The formula text and the per-variant extra-field values are cached
 * in the shared fields strFormula and lstFieldAndValues, filled from the database on first use and
 * then reused by both conversion methods. FwdForCapacity is the scheduling path: it narrows and
 * reloads the shared Allocations list for one work center, then converts the remaining quantity,
 * caps it at the work center's maximum capacity and books a slot for each chunk on every capacity
 * node. Queries are plain SQL text built with string formatting and company-specific table
 * suffixes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using static DravaTra.BL.MRPBL;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Evaluates the preference formula with BOMQTY set to fQty and the variant's extra-field
        /// values as further variables, returning the converted quantity.
        /// </summary>
        public decimal CalculateAlternateQty(Database objDB, decimal fQty, int iVaraintId,int iCompanyId=0)
        {
            // With no database passed in, the company's database is opened using iCompanyId, which
            // defaults to 0.
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            // The formula is read only while strFormula is empty. A missing preference row
            // converts to an empty string, so the lookup repeats on every call until a value
            // exists.
            if(strFormula == "")
            {
                string strSql = string.Format("select sValue from cCore_PreferenceText{0} where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), 20, 22);
                strFormula = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strSql));
            }

            CFormula objCFormula = new CFormula();
            objCFormula.AddVar("BOMQTY", (double)fQty);
            bool exists = false;
            // A variant counts as cached once any entry in lstFieldAndValues carries its ID. A
            // variant whose query returned no rows leaves nothing cached, so its fields are
            // fetched again on the next call.
            for (int x = 0; x < lstFieldAndValues.Count; x++)
            {
                if (lstFieldAndValues[x].ID == iVaraintId)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
                lstFieldAndValues.AddRange(GetBOMBodyExtraFieldsData(iVaraintId, objDB));
            // Each cached entry for the variant becomes a formula variable named by its ExtraInfo,
            // with Tag as its value; null columns were stored as 0.
            for (int x = 0; x < lstFieldAndValues.Count; x++)
            {
                if (lstFieldAndValues[x].ID == iVaraintId)
                    objCFormula.AddVar(lstFieldAndValues[x].ExtraInfo, Convert.ToDouble(lstFieldAndValues[x].Tag));

            }

            // Only the second element of the result array is read and converted to decimal.
            string[] results = objCFormula.Result(strFormula);
            return Convert.ToDecimal(results[1]);
        }

        /// <summary>
        /// Answers the reverse question: how many base units fit into a given alternate-unit
        /// capacity. The formula is evaluated for one unit and divided into the capacity. For
        /// example, with formula BOMQTY*WEIGHT, WEIGHT 2 and fCap 10, it evaluates 10/(1*2) = 5.
        /// </summary>
        public decimal CalculateAlternateQtyForMaxCpacity(Database objDB, decimal fCap, int iVaraintId, int iCompanyId = 0)
        {
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            if (strFormula == "")
            {
                string strSql = string.Format("select sValue from cCore_PreferenceText{0} where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), 20, 22);
                strFormula = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strSql));
            }

            string strFormulaToApply = strFormula;
            // The wrapping is skipped for an empty formula, so the empty text is evaluated as it
            // stands.
            if (strFormulaToApply.Length > 0)
            {
                strFormulaToApply = "CAPACITY/(" + strFormulaToApply + ")";
            }
            CFormula objCFormula = new CFormula();
            // BOMQTY is fixed at 1 so that the bracketed formula yields the alternate quantity of
            // a single unit.
            objCFormula.AddVar("BOMQTY", 1d);
            objCFormula.AddVar("CAPACITY", (double)fCap);
            bool exists = false;
            for (int x = 0; x < lstFieldAndValues.Count; x++)
            {
                if (lstFieldAndValues[x].ID == iVaraintId)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
                lstFieldAndValues.AddRange(GetBOMBodyExtraFieldsData(iVaraintId, objDB));
            for (int x = 0; x < lstFieldAndValues.Count; x++)
            {
                if (lstFieldAndValues[x].ID == iVaraintId)
                    objCFormula.AddVar(lstFieldAndValues[x].ExtraInfo, Convert.ToDouble(lstFieldAndValues[x].Tag));

            }
            string[] results = objCFormula.Result(strFormulaToApply);
            return Convert.ToDecimal(results[1]);
        }

        /// <summary>
        /// Loads the values of the variant's numeric-type BOM body extra fields as IdNamePair
        /// entries tagged with the variant ID. These are the entries that the conversion methods
        /// cache in lstFieldAndValues.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNamePair> GetBOMBodyExtraFieldsData(int iVarientId,Database db)
        {
            try
            {

            List<Focus.Common.DataStructs.IdNamePair> lstReturn = new List<Focus.Common.DataStructs.IdNamePair>();
            List<Focus.Common.DataStructs.IdNamePair> lstValues = new List<Focus.Common.DataStructs.IdNamePair>();
          
            // Reads the line-level field definitions (bHeader = 0, field types 1 and 6). Each
            // definition's sName is used below as a column name, and its sVariableName is used as
            // the formula variable.
            string strSqlExtraFields = "select sVariableName,sName,Id from mMRP_ExtraFields where bHeader= 0 and iFieldType in (1,6)";
            IDataReader Reader = db.ExecuteReader(CommandType.Text, strSqlExtraFields);
            while (Reader.Read())
            {
                Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair { Name = Convert.ToString(Reader["sName"]), ExtraInfo = Convert.ToString(Reader["sVariableName"]), ID = Convert.ToInt32(Reader["Id"]) };
                lstReturn.Add(idNamePair);
            }
            Reader.Close();

            string strSql = string.Empty;
            if (lstReturn != null && lstReturn.Count > 0)
            {
                // Builds the select list from the defined column names, falling back to the body
                // ID alone when no fields are defined.
                strSql = "mMRP_BOMBody.iBomBodyId," + string.Join(",",lstReturn.Select(p=>p.Name).ToArray());
            }
            else
                strSql = "mMRP_BOMBody.iBomBodyId";
            strSqlExtraFields = "";
                

            // Limits the query to the variant's main-output BOM body row, joined to its
            // extra-field row.
            strSqlExtraFields = string.Format(@"select {0}  from mMRP_BOMBody
                inner join mMRP_BomExtraBody on mMRP_BomExtraBody.iBomBodyId=mMRP_BOMBody.iBomBodyId
                where iVariantId ={1} and mMRP_BOMBody.bMainOutPut=1", strSql, iVarientId);
            Reader = db.ExecuteReader(CommandType.Text, strSqlExtraFields);
            while (Reader.Read())
            {
                Focus.Common.DataStructs.IdNamePair idNamePair = null;
                // Every row read produces one pair per defined field. Name holds the field's ID as
                // text, and ID holds the variant ID that the callers match on.
                for (int i = 0; i < lstReturn.Count;i++ )
                {
                    idNamePair = new Focus.Common.DataStructs.IdNamePair();
                    idNamePair.Name = lstReturn[i].ID.ToString();
                    idNamePair.ExtraInfo = lstReturn[i].ExtraInfo;
                    idNamePair.ID = iVarientId;
                    idNamePair.Tag = Reader[lstReturn[i].Name] == DBNull.Value ? 0 : Reader[lstReturn[i].Name];
                    lstValues.Add(idNamePair);
                }
               
            }
            Reader.Close();
            return lstValues;
 
            }
            catch (Exception)
            {
            }
            // Any exception while reading ends in a null return rather than a partial list.
            return null;
            
        }
        /// <summary>
        /// Splits dQty into chunks that fit the work center's MaxCapacity and books each chunk on
        /// every node in arrCapacities. The result list holds the AllocationData list at index 0
        /// and the NodeCapacitiesData list at index 1, or is null when initialisation fails or a
        /// node has calendar 0.
        /// </summary>
        private List<object> FwdForCapacity(List<NodeCapacitiesData> arrCapacities, FDateTime dtForcedStartTime, Database objDB, int iCompanyId, Allocations[] objRes, double dQty, WCData data, int iNodeNo, int iVariantId, int iRoutingId, int iProfileId, List<Allocations> lstTempAllocations = null)
        {
            List<NodeCapacitiesData> lstAllocCaps = new List<NodeCapacitiesData>();
            List<AllocationData> arrAllocData = new List<AllocationData>();

            // The shared dtStart only ever moves earlier here, and it is the start time given to
            // every slot search below.
            if (dtForcedStartTime < dtStart)
                dtStart = dtForcedStartTime;

            NodeCapacitiesData dataAllocCaps = new NodeCapacitiesData();

            FDateTime dtAllocStart = new FDateTime(DateTime.Now, CalendarType.Dynamic);

            // The allocation window opens at the earlier of now and dtStart, truncated to midnight
            // when passed to InitializeList.
            if (dtStart < dtAllocStart)
                dtAllocStart = dtStart;
            // Drops allocations of other work centers from the shared list; decrementing x keeps
            // the next element from being skipped after RemoveAt.
            for (int x = 0; x < Allocations.Count; x++)
            {
                if (Allocations[x].iWorkCenter != data.iWorkCenter)
                {
                    Allocations.RemoveAt(x);
                    x--;
                }
            }
            if (!InitializeList(new FDateTime(new DateTime(dtAllocStart.Year, dtAllocStart.Month, dtAllocStart.Day, 0, 0, 0), CalendarType.Dynamic), new FDateTime(CalendarType.Dynamic).MaxValue, iRoutingId, data.iWorkCenter, objDB, iCompanyId, false))
                return null;

            // Temporary allocations for the same work center are appended only after
            // InitializeList has run.
            if (lstTempAllocations != null && lstTempAllocations.Count > 0)
            {
                for (int x = 0; x < lstTempAllocations.Count; x++)
                {
                    if (lstTempAllocations[x].iWorkCenter == data.iWorkCenter)
                    {
                        Allocations.Add(lstTempAllocations[x]);
                    }
                }

            }
            decimal fCurrentQty;
            decimal fConsumption = 0;
            // Worked example with the preference off and MaxCapacity 10: dQty 25 books chunks of
            // 10 and 10, then the remaining 5 fits and ends the loop.
            while (dQty > 0)
            {
                fCurrentQty = (decimal)dQty;
                
                if (m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity)
                {
                    fCurrentQty = CalculateAlternateQty(objDB, (decimal)dQty, iVariantId, 0);
                    fConsumption = fCurrentQty;
                }
                
                // The comparison is strict, so a remainder exactly equal to MaxCapacity takes the
                // capped branch. It is subtracted there and still ends the loop, for example 10 -
                // 10 = 0.
                if (data.MaxCapacity > fCurrentQty)
                {
                    fConsumption = fCurrentQty;
                    fCurrentQty = (decimal)dQty;
                    dQty =0;
                }
                else
                {
                    fConsumption = data.MaxCapacity;
                    fCurrentQty = m_objMrpPref.bCheckCapacityBasedOnAlternateQuantity ? CalculateAlternateQtyForMaxCpacity(objDB, fConsumption, iVariantId, 0) : fConsumption;
                    // This decrease depends on the amount (CalculateAlternateQtyForMaxCpacity's
                    // result, or MaxCapacity when the preference is off) being positive, since
                    // that is what lets the loop reach zero.
                    dQty -= (double)fCurrentQty;
                }
                // Each chunk is searched and booked on every capacity node, always from the same
                // dtStart.
                for (int i = 0; i < arrCapacities.Count; i++)
                {
                    double iFinishTime=0;
                    // A node without a calendar abandons the whole run, discarding chunks already
                    // collected in the local lists.
                    if (arrCapacities[i].arrCapacities[0].iCalendar==0)
                        return null;
                    var objAllocationData = SearchForContinuousSlotManual(arrCapacities[i].arrCapacities[0].iWorkCenter, fCurrentQty, iNodeNo, arrCapacities[i].arrCapacities[0].iCalendar, arrCapacities[i].arrCapacities, dtStart, ref iFinishTime, -1d, iCompanyId);
                    objAllocationData.iCapacityTagId = iProfileId;
                    objAllocationData.dMaxCapacity = data.MaxCapacity;
                    objAllocationData.dMinCapacity = data.MinCapacity;
                    objAllocationData.dConsumptionCapacity = fConsumption;
                    
                    dataAllocCaps = arrCapacities[i];
                    dataAllocCaps.arrCapacities[0].arrTimeData = objAllocationData.arrTimeData.ToArray();
                    lstAllocCaps.Add(dataAllocCaps);
                    arrAllocData.Add(objAllocationData);
                    Allocations inAlloc = new Allocations();
                    inAlloc.dMaxCapacity = data.MaxCapacity;
                    inAlloc.dMinCapacity = data.MinCapacity;
                    inAlloc.iWorkCenter = arrCapacities[i].arrCapacities[0].iWorkCenter;
                    inAlloc.Data = new List<AllocationData>();
                    inAlloc.iCapacityTagId = iProfileId;
                    inAlloc.iVariantId = iVariantId;
                    inAlloc.iRoutingId = iRoutingId;
                    inAlloc.iCalId = data.iCal;
                    inAlloc.dConsumptionCapacity = fConsumption;
                    inAlloc.Data.Add(objAllocationData);
                    // Each booking is also added to the shared Allocations list, carrying the
                    // profile, variant, routing and calendar IDs.
                    Allocations.Add(inAlloc);
              
                }
            }
            List<object> lstReturn = new List<object>();
            lstReturn.Add(arrAllocData);
            lstReturn.Add(lstAllocCaps);
            return lstReturn;
        }
        /// <summary>
        /// Reads the capacity and calendar IDs of the work center's category-0 capacity. Only the
        /// first row is used, and with no row both ref values keep what the caller passed.
        /// </summary>
        private void LoadCalIdFromWorkCenter(Database objDB, int iWorkCenter, ref int iCapacity, ref int iCal)
        {
            string strQry = string.Format(@"Select iCapcity,iCalender From muMrp_WorkCenter_Capacity_Details ws
                                join muMrp_Capacity on muMrp_Capacity.iMasterId = iCapcity
                                where ws.iMasterId = {0} And iCapacitycategory = 0", iWorkCenter);

            IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQry);
            if (dr.Read())
            {
                iCapacity = Convert.ToInt32(dr["iCapcity"]);
                iCal = Convert.ToInt32(dr["iCalender"]);
            }
            dr.Close();
        }

        /// <summary>
        /// Totals, in alternate units, the quantity already allocated to a work center for exactly
        /// the given start and end dates. Sums are grouped per schedule and variant because each
        /// variant converts through its own extra-field values.
        /// </summary>
        public decimal LoadWorkCenterCapcityDoneOnDates(int iWorkCenter, long iStartDate, long iEndDate, int iCompanyId)
        {
            decimal fTotal = 0;
            Database objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strQry = string.Format(@"select SUM(fQty) fQuantity,allcoDetails.iScheduleId,ProdOrder.iVaraintId  from tMrp_AllocDetails{0} allcoDetails
                inner join tMrp_ProdOrder{1}  ProdOrder on ProdOrder.iScheduleId=allcoDetails.iScheduleId
                where iWorkCenter={2} and allcoDetails.iStartDate={3} and allcoDetails.iEndDate={4}
                group by iWorkCenter,allcoDetails.iScheduleId,ProdOrder.iVaraintId", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), iWorkCenter, iStartDate, iEndDate);

            IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQry);
            List<WorkCenterAllotedQuantities> lstQuantities = new List<WorkCenterAllotedQuantities>();
            while (dr.Read())
            {
                WorkCenterAllotedQuantities objQty = new WorkCenterAllotedQuantities();
                objQty.dQuanitity = Convert.ToDecimal(dr[0]);
                objQty.iScheduleId = Convert.ToInt64(dr[1]);
                objQty.iVarientId = Convert.ToInt32(dr[2]);
                lstQuantities.Add(objQty);
            }
            dr.Close();
            // With no matching allocations the total stays 0.
            if (lstQuantities.Count > 0)
            {
                for (int x = 0; x < lstQuantities.Count; x++)
                {
                    fTotal += CalculateAlternateQty(objDB, lstQuantities[x].dQuanitity, lstQuantities[x].iVarientId, 0);
                }
            }
            return fTotal;
        }

        /// <summary>
        /// Orders time slots by start time only. CompareTo casts its argument, so it needs another
        /// TimeSlots instance; iScheduleId and dtEnd play no part in the ordering.
        /// </summary>
        public class TimeSlots : IComparable
        {
            public long iScheduleId;
            public FDateTime dtStart;
            public FDateTime dtEnd;
            public virtual int CompareTo(object data2)
            {
                TimeSlots data = (TimeSlots)data2;
                return dtStart.Value.CompareTo(data.dtStart.Value);
            }
        }
    }
}
