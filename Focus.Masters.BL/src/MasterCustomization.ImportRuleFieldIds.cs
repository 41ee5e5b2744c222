/*
 * Remaps field IDs inside imported rule definitions and runs the transactional import of rules and
 * related master objects. The three remapping methods walk the same nesting: master, tab, table,
 * field, rule, rule body, then that body's condition and formatting arrays. Each one rewrites
 * FieldId and LinkID in place and first copies the old value into OldFieldId or OldLinkID.
 * CreateOrModifyRulesOnMaster_Import opens one connection and one transaction, keeps them in the
 * m_dbCon and m_Trans fields, and runs six import steps in a fixed order. If any step fails, the
 * transaction is rolled back and false is returned.
 */
#region
using System;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Focus.Common;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Reflection;
#endregion

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        #region For Rule Import

        /// <summary>
        /// Remaps rule references that point at the field owning the rule, using that field's own
        /// OldFieldId to FieldId pair. A condition or formatting entry on field X is changed only
        /// when its FieldId or LinkID equals X.OldFieldId. References to other fields are left as
        /// they are. For example, a field with OldFieldId 15 and FieldId 402 turns a condition
        /// FieldId of 15 into 402 and stores 15 in the condition's OldFieldId.
        /// </summary>
        private void ChangingFieldIDsInRulesOnFieldsPreve(MasterImportExportData objMasterImportExportData)
        {
            // Only Rules, RuleBody, RuleCondition and RuleFormatting are checked for null. The
            // Masters, Tabs, Tables and Fields arrays must be non-null, or the indexing throws a
            // NullReferenceException.
            for (int iM = 0; iM < objMasterImportExportData.Masters.Length; iM++)
            {
                for (int iT = 0; iT < objMasterImportExportData.Masters[iM].Tabs.Length; iT++)
                {
                    for (int j = 0; j < objMasterImportExportData.Masters[iM].Tabs[iT].Tables.Length; j++)
                    {
                        for (int iF = 0; iF < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Length; iF++)
                        {
                            // A field with a null or empty Rules array is skipped. The same guard
                            // pattern repeats for RuleBody, RuleCondition and RuleFormatting.
                            if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules.Length > 0)
                            {
                                for (int iR = 0; iR < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules.Length; iR++)
                                {
                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody.Length > 0)
                                    {
                                        for (int iRB = 0; iRB < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody.Length; iRB++)
                                        {
                                            // The match key is the owning field's pre-import id.
                                            // It stays the same for every body, condition and
                                            // formatting entry of this field.
                                            int OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].OldFieldId;

                                            if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition.Length > 0)
                                            {
                                                for (int iRC = 0; iRC < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition.Length; iRC++)
                                                {
                                                    // The test compares against the value read before
                                                    // any write in this iteration, so each entry is
                                                    // matched on its imported id.
                                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId == OldFieldId)
                                                    {
                                                        // OldFieldId must be saved before FieldId is
                                                        // overwritten, because after the write the imported
                                                        // value can no longer be recovered from this entry.
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId;
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].FieldId;
                                                    }

                                                    // LinkID is tested on its own, not in an else
                                                    // branch. An entry whose FieldId and LinkID both
                                                    // equal the old id has both remapped to the same new
                                                    // FieldId.
                                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID == OldFieldId)
                                                    {
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].OldLinkID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID;
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].FieldId;
                                                    }
                                                }
                                            }

                                            // Formatting entries follow exactly the same rule as
                                            // conditions, with the owning field's OldFieldId as
                                            // the key and its FieldId as the replacement.
                                            if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting.Length > 0)
                                            {
                                                for (int iRF = 0; iRF < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting.Length; iRF++)
                                                {
                                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId == OldFieldId)
                                                    {
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId;
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].FieldId;
                                                    }

                                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID == OldFieldId)
                                                    {
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].OldLinkID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID;
                                                        objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].FieldId;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remaps every condition and formatting entry to the field it refers to, not only to the
        /// owning field. For each entry it searches the current table's Fields for one whose
        /// OldFieldId equals the entry's FieldId and takes that field's FieldId as the replacement.
        /// The lookup covers only the same table, so an id that belongs to a field in another table
        /// or tab is left unchanged. If several fields share that OldFieldId, the first one in
        /// array order wins.
        /// </summary>
        private void ChangingFieldIDsInRulesOnFields(MasterImportExportData objMasterImportExportData)
        {
            for (int iM = 0; iM < objMasterImportExportData.Masters.Length; iM++)
            {
                for (int iT = 0; iT < objMasterImportExportData.Masters[iM].Tabs.Length; iT++)
                {
                    for (int j = 0; j < objMasterImportExportData.Masters[iM].Tabs[iT].Tables.Length; j++)
                    {
                        for (int iF = 0; iF < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Length; iF++)
                        {
                            if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules.Length > 0)
                            {
                                for (int iR = 0; iR < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules.Length; iR++)
                                {
                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody.Length > 0)
                                    {
                                        for (int iRB = 0; iRB < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody.Length; iRB++)
                                        {
                                            // This starting value is never used for a comparison.
                                            // Each match branch below overwrites OldFieldId before
                                            // testing against it, and the value then carries over
                                            // between iterations only as a stale variable.
                                            int OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].OldFieldId;

                                            if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition.Length > 0)
                                            {
                                                for (int iRC = 0; iRC < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition.Length; iRC++)
                                                {
                                                    // Reset for each condition, so a failed lookup never
                                                    // reuses the previous entry's replacement id.
                                                    int NewFieldId = 0;

                                                    // The entry's current FieldId is both the lookup key
                                                    // and the value that later lands in OldFieldId. An
                                                    // entry with no match keeps it untouched.
                                                    int iConditionFID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId;

                                                    // The Where filter is evaluated three times, here
                                                    // and in the next two statements, with each run
                                                    // scanning the whole Fields array. All three runs
                                                    // return the same first match because nothing in
                                                    // Fields changes in between.
                                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).ToArray().Length > 0)
                                                    {
                                                        // The matched field is found by OldFieldId ==
                                                        // iConditionFID, so OldFieldId here always equals
                                                        // iConditionFID. The FieldId test below therefore
                                                        // always passes once a match exists.
                                                        OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).First().OldFieldId;
                                                        NewFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).First().FieldId;

                                                        // Example: table fields A (OldFieldId 15, FieldId
                                                        // 402) and B (OldFieldId 20, FieldId 407). A
                                                        // condition with FieldId 20 becomes FieldId 407 with
                                                        // OldFieldId 20, whatever field owns the rule.
                                                        if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId == OldFieldId)
                                                        {
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId;
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId = NewFieldId;
                                                        }

                                                        // LinkID is compared with the id matched from
                                                        // FieldId, not looked up on its own. A condition
                                                        // with FieldId 20 and LinkID 15 keeps LinkID 15 in
                                                        // the example above. A LinkID is only remapped when
                                                        // it equals the entry's original FieldId.
                                                        if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID == OldFieldId)
                                                        {
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].OldLinkID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID;
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID = NewFieldId;
                                                        }
                                                    }
                                                }
                                            }

                                            // Formatting uses the same table-scoped lookup keyed
                                            // on the formatting entry's FieldId. The same limits
                                            // apply: first match wins, and LinkID changes only
                                            // when it equals the original FieldId.
                                            if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting != null && objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting.Length > 0)
                                            {
                                                for (int iRF = 0; iRF < objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting.Length; iRF++)
                                                {
                                                    int NewFieldId = 0;
                                                    // Read before any write, so the lookup uses the
                                                    // imported id even though FieldId is overwritten a
                                                    // few lines below.
                                                    int formatFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId;

                                                    if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).ToArray().Length > 0)
                                                    {
                                                        OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).First().OldFieldId;
                                                        NewFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).First().FieldId;

                                                        if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId == OldFieldId)
                                                        {
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].OldFieldId = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId;
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId = NewFieldId;
                                                        }

                                                        if (objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID == OldFieldId)
                                                        {
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].OldLinkID = objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID;
                                                            objMasterImportExportData.Masters[iM].Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID = NewFieldId;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same table-scoped remapping as the MasterImportExportData overload, but for
        /// the tabs of a single Master. The lookup, first-match rule and LinkID handling are
        /// identical. The difference is that it walks Masters.Tabs directly instead of iterating
        /// over an array of masters.
        /// </summary>
        private void ChangingFieldIDsInRulesOnFields(Master Masters)
        {
            for (int iT = 0; iT < Masters.Tabs.Length; iT++)
            {
                for (int j = 0; j < Masters.Tabs[iT].Tables.Length; j++)
                {
                    for (int iF = 0; iF < Masters.Tabs[iT].Tables[j].Fields.Length; iF++)
                    {
                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules != null && Masters.Tabs[iT].Tables[j].Fields[iF].Rules.Length > 0)
                        {
                            for (int iR = 0; iR < Masters.Tabs[iT].Tables[j].Fields[iF].Rules.Length; iR++)
                            {
                                if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody != null && Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody.Length > 0)
                                {
                                    for (int iRB = 0; iRB < Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody.Length; iRB++)
                                    {
                                        // Overwritten by the lookup before any comparison, as in
                                        // the other overload.
                                        int OldFieldId = Masters.Tabs[iT].Tables[j].Fields[iF].OldFieldId;

                                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition != null && Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition.Length > 0)
                                        {
                                            for (int iRC = 0; iRC < Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition.Length; iRC++)
                                            {
                                                int NewFieldId = 0;

                                                int iConditionFID = Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId;

                                                // The checks at each nesting level test the same
                                                // predicate on an unchanged array. Once this outer
                                                // one passes, the inner ones always pass too, and
                                                // OldFieldId and NewFieldId are both set from the
                                                // same first match.
                                                if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).Count() > 0)
                                                {
                                                    if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).ToArray().Length > 0)
                                                    {
                                                        if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).Count() > 0)
                                                        {
                                                            OldFieldId = Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).First().OldFieldId;
                                                        }

                                                        if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).Count() > 0)
                                                        {
                                                            NewFieldId = Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == iConditionFID).First().FieldId;
                                                        }

                                                        // This is always true after a match, because
                                                        // OldFieldId came from the field whose OldFieldId
                                                        // equals this entry's FieldId. The old value is
                                                        // saved before the new FieldId is written.
                                                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId == OldFieldId)
                                                        {
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].OldFieldId = Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId;
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].FieldId = NewFieldId;
                                                        }

                                                        // LinkID is remapped only when it equals the entry's
                                                        // original FieldId. A LinkID pointing at some other
                                                        // field in the table is left unchanged.
                                                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID == OldFieldId)
                                                        {
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].OldLinkID = Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID;
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleCondition[iRC].LinkID = NewFieldId;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Formatting entries follow the condition logic exactly,
                                        // including reading the FieldId before it is rewritten.
                                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting != null && Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting.Length > 0)
                                        {
                                            for (int iRF = 0; iRF < Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting.Length; iRF++)
                                            {
                                                int NewFieldId = 0;
                                                // Captured before the write below so the lookup key
                                                // is the imported id.
                                                int formatFieldId = Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId;

                                                if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).Count() > 0)
                                                {
                                                    if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).ToArray().Length > 0)
                                                    {
                                                        if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).Count() > 0)
                                                        {
                                                            OldFieldId = Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).First().OldFieldId;
                                                        }

                                                        if (Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).Count() > 0)
                                                        {
                                                            NewFieldId = Masters.Tabs[iT].Tables[j].Fields.Where(p => p.OldFieldId == formatFieldId).First().FieldId;
                                                        }

                                                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId == OldFieldId)
                                                        {
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].OldFieldId = Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId;
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].FieldId = NewFieldId;
                                                        }

                                                        if (Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID == OldFieldId)
                                                        {
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].OldLinkID = Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID;
                                                            Masters.Tabs[iT].Tables[j].Fields[iF].Rules[iR].RuleBody[iRB].RuleFormatting[iRF].LinkID = NewFieldId;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports the EM entries, info panels, master rules, field rules, external modules and
        /// report attachments for the supplied masters inside one database transaction. Returns
        /// true only after a commit. On failure the transaction is rolled back, false is returned,
        /// and strErrorMsg carries the failing step's message or the exception text.
        /// arrExistingMasters is not passed on to any step here, and every step receives null as
        /// its second argument.
        /// </summary>
        public bool CreateOrModifyRulesOnMaster_Import(MasterImportExportData objMasterImportExportData, Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg)
        {
            // The database handle is created for this company only when none exists yet. An m_db
            // already set by an earlier call is reused, even if iCompanyId differs.
            if (m_db == null)
            {
                m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            // The connection is assigned to both the local conn and the m_dbCon field. The using
            // block disposes it on every exit path, including the early returns.
            using (DbConnection conn = m_dbCon = this.m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    // The transaction is kept only in m_Trans, since no step receives it as an
                    // argument. ReadUncommitted lets its reads see rows that other transactions
                    // have not yet committed.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    #region

                    // The steps run in a fixed order, and each one short-circuits the rest on
                    // failure. The first two steps roll back without writing a log entry.
                    if (!CreateOrModifyEMOnMaster(objMasterImportExportData, null, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        return false;
                    }

                    if (!CreateOrModifyInfoPanels(objMasterImportExportData, null, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        return false;
                    }

                    // Logging happens only when bWriteLog is set and goes to ImportMasters.txt.
                    // GetCurrentMethod().Name gives this method's name, and the literal suffix
                    // names the step that failed.
                    if (!CreateOrModifyRulesOnMaster(objMasterImportExportData, null, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();

                        if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(@"ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyRulesOnMaster \t INFO:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, strErrorMsg));

                        return false;
                    }

                    // A field-rule failure whose message contains "msgRuleExists" does not abort
                    // the import. The transaction stays open and the remaining steps still run.
                    if (!CreateOrModifyRulesOnfields(objMasterImportExportData, null, iCompanyId, ref strErrorMsg))
                    {
                        if (!strErrorMsg.Contains("msgRuleExists"))
                        {
                            m_Trans.Rollback();

                            if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(@"ImportMasters.txt", string.Format("METHOD:{0}-CreateOrModifyRulesOnfields \t INFO:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, strErrorMsg));

                            return false;
                        }
                        else
                        {
                            // Clears the tolerated message so that later steps start from an empty
                            // string. A fully successful import then returns true with no leftover
                            // error text.
                            strErrorMsg = "";
                        }
                    }

                    // The log line for this step has no step label, unlike the others, so it shows
                    // only the method name and message.
                    if (!CreateOrModifyExternalModulesOnfields(objMasterImportExportData, null, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(@"ImportMasters.txt", string.Format("METHOD:{0} \t INFO:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, strErrorMsg));
                        return false;
                    }

                    // Report attachment is the last step. Its failure discards everything the
                    // earlier steps wrote in this transaction.
                    if (!AttachingReportsOnMaster(objMasterImportExportData, null, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();

                        if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(@"ImportMasters.txt", string.Format("METHOD:{0}-AttachingReportsOnMaster \t INFO:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, strErrorMsg));

                        return false;
                    }

                    // Reached only when every step returned true, or when the field-rule step
                    // failed only with msgRuleExists. Nothing is committed until this point.
                    m_Trans.Commit();
                    #endregion

                }
                catch (Exception ex)
                {
                    // Any exception from opening, beginning or a step lands here. Only an open
                    // m_Trans is rolled back, and the exception text replaces strErrorMsg.
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    // The connection is closed here, and the enclosing using block still disposes
                    // it as control leaves the block.
                    m_dbCon.Close();
                    // The exception text replaces whatever a step may already have written into
                    // strErrorMsg.
                    strErrorMsg = ex.Message;
                    return false;

                }

            }

            // Reached only after a commit, because every failure path returns false from inside
            // the using block.
            return true;

        }

        #endregion

    }
}
