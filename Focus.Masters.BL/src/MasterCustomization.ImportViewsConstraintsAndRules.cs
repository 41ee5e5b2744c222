/*
 * Carries imported master definitions into the target company by rewriting ids taken from the
 * import file into the ids now in use, then creating views, unique constraints, external modules
 * and field rules through other MasterCustomization members. It relies on each imported master
 * already holding both its current ids and the file's ids in its Old… members (OldMasterTypeId,
 * OldViewId, OldTabId, OldFieldId). Most steps walk the same Masters, Tabs, Tables and Fields
 * nesting and change objMasterImportExportData in place, keeping each replaced id in an Old…
 * member so later steps can still match the file's ids. Several steps detect failure only by
 * strErrorMsg becoming non-empty, so callers must pass it in as an empty string. m_db is fetched
 * lazily per company, and only CreateOrModifyMastersView opens its own connection and transaction,
 * held in m_dbCon and m_Trans.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;


namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// Points every extra field of the other masters that links to master iOldLinkMasterId at
        /// iLinkMasterId instead, recording the previous id in OldLinkMasterId. Each tab's Tag is
        /// read as the id of its table, and only OtherExtraFields with that TableId are visited, so
        /// fields of a table no tab names are left alone. Example: old 5 and new 12 turn a field
        /// with LinkMasterId 5 into LinkMasterId 12 with OldLinkMasterId 5, while one with 7 is
        /// untouched. Any exception, such as a null array, returns false with earlier tabs already
        /// changed.
        /// </summary>
        private bool ChangingLinkOtherMasterIds(ref Focus.Masters.DataStructs.MasterImportExportData objMasterImportExportData,
                                               int iOldLinkMasterId,
                                               int iLinkMasterId)
        {
            try
            {
                for (int i = 0; i < objMasterImportExportData.OtherMaster.Length; i++)
                {
                    for (int j = 0; j < objMasterImportExportData.OtherMaster[i].OtherMasterTab.Tabs.Length; j++)
                    {
                        // The unboxing cast needs Tag to hold an int; any other value throws and
                        // ends the whole method with false.
                        int iTable = (int)objMasterImportExportData.OtherMaster[i].OtherMasterTab.Tabs[j].Tag;
                        Fields[] arrOFS = new Fields[0];
                        // With no field of this table, arrOFS stays empty and the rebuild below
                        // yields the same fields in the same order.
                        if (objMasterImportExportData.OtherMaster[i].OtherMasterTab.OtherExtraFields.Where(p => p.TableId == iTable).Count() > 0)
                            arrOFS = objMasterImportExportData.OtherMaster[i].OtherMasterTab.OtherExtraFields.Where(p => p.TableId == iTable).ToArray();
                        // The rebuild after this loop appends this table's fields last, so after
                        // all tabs OtherExtraFields lists fields of tables no tab names first,
                        // then each tab's table in tab order.
                        for (int k = 0; k < arrOFS.Length; k++)
                            if (arrOFS[k].LinkMasterId == iOldLinkMasterId)
                            {
                                // OldLinkMasterId is written only on matched fields, so the others
                                // keep whatever the import carried.
                                arrOFS[k].OldLinkMasterId = iOldLinkMasterId;
                                arrOFS[k].LinkMasterId = iLinkMasterId;
                            }
                        // OtherExtraFields keeps the fields of the other tables and takes the
                        // current tab's table fields from arrOFS.
                        objMasterImportExportData.OtherMaster[i].OtherMasterTab.OtherExtraFields = objMasterImportExportData.OtherMaster[i].OtherMasterTab.OtherExtraFields.Where(p => p.TableId != iTable).Concat(arrOFS).ToArray();

                    }
                }
            }
            catch (Exception)
            { return false; }
            return true;

        }
        /// <summary>
        /// Same remap for the fields of the imported masters themselves, writing through the array
        /// indices of Masters, Tabs, Tables and Fields. A null array at any level throws and
        /// returns false, with the fields visited so far already changed. Passing equal old and new
        /// ids changes only OldLinkMasterId.
        /// </summary>
        private bool ChangingLinkMasterIds(ref Focus.Masters.DataStructs.MasterImportExportData objMasterImportExportData,
                                                  int iOldLinkMasterId,
                                                  int iLinkMasterId)
        {
            try
            {
                for (int i = 0; i < objMasterImportExportData.Masters.Length; i++)
                {
                    for (int j = 0; j < objMasterImportExportData.Masters[i].Tabs.Length; j++)
                    {
                        for (int k = 0; k < objMasterImportExportData.Masters[i].Tabs[j].Tables.Length; k++)
                        {
                            for (int l = 0; l < objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields.Length; l++)
                                if (objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].LinkMasterId == iOldLinkMasterId)
                                {
                                    objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].OldLinkMasterId = iOldLinkMasterId;
                                    objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].LinkMasterId = iLinkMasterId;
                                }
                        }
                    }
                }
            }
            catch (Exception)
            { return false; }

            return true;
        }

        //1. Creating master view

        public bool CreateOrModifyMastersView(MasterImportExportData objMasterImportExportData,
                                              Master[] arrExistingMastersView,
                                              int iCompanyId,
                                              ref string strErrorMsg)
        {

            // m_db is fetched only when null, so a database already held by this instance is
            // reused whatever iCompanyId is passed.
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            // m_dbCon and m_Trans are instance fields rather than locals, so they still refer to
            // this connection and transaction after the using block disposes the connection.
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    // ReadUncommitted lets reads inside this transaction see rows that other
                    // transactions have not yet committed.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // A false result rolls back m_Trans, and the reason is left in strErrorMsg by
                    // CreateAllMastersView.
                    if (!CreateAllMastersView(objMasterImportExportData,
                                          arrExistingMastersView,
                                          iCompanyId,
                                          ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        return false;                      
                    }
                    // If Commit throws, control reaches the catch below, which attempts a
                    // rollback.
                    m_Trans.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // m_Trans may still hold a finished transaction from an earlier call if Open
                    // or BeginTransaction threw. Rollback is only attempted on an open one.
                    if (m_Trans != null && m_Trans.Connection != null) m_Trans.Rollback();
                    // Here the exception message replaces strErrorMsg, whereas the other steps in
                    // this class append to it.
                    strErrorMsg = ex.Message;
                    return false;
                }
                finally { if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close(); }
            }
        }

        /// <summary>
        /// Works in two passes. The first pass changes each view's MasterTypeId and ViewId to those
        /// of the imported master whose OldMasterTypeId or OldViewId matches; when several masters
        /// match, the last one wins, and views matching none keep the file's ids. The second pass
        /// creates each non-default view from its caption and remapped master type. Example: a view
        /// with MasterTypeId 3001 and a master with OldMasterTypeId 3001 and MasterTypeId 3050
        /// leave the view with MasterTypeId 3050 and OldMasterTypeId 3001.
        /// </summary>
        private bool CreateAllMastersView(MasterImportExportData objMasterImportExportData,
                                              Master[] arrExistingMastersView,
                                              int iCompanyId,
                                              ref string strErrorMsg)
        {
            for (int i = 0; i < objMasterImportExportData.Views.Length; i++)
            {
                // OldMasterTypeId and the view id are captured before any remap, and both
                // comparisons use the captured ids, so a new id that happens to equal a later
                // master's old id is not remapped a second time.
                objMasterImportExportData.Views[i].OldMasterTypeId = objMasterImportExportData.Views[i].MasterTypeId;
                int iOldViewId = objMasterImportExportData.Views[i].ViewId;
                for (int j = 0; j < objMasterImportExportData.Masters.Length; j++)
                {
                    if (objMasterImportExportData.Views[i].OldMasterTypeId == objMasterImportExportData.Masters[j].OldMasterTypeId)
                    {
                        objMasterImportExportData.Views[i].MasterTypeId = objMasterImportExportData.Masters[j].MasterTypeId;

                    }
                    if (iOldViewId == objMasterImportExportData.Masters[j].OldViewId)
                    {
                        objMasterImportExportData.Views[i].ViewId = objMasterImportExportData.Masters[j].ViewId;

                    }

                }
            }

            // Views are created in array order, and an error stops the loop with earlier views
            // already created.
            for (int i = 0; i < objMasterImportExportData.Views.Length; i++)
            {
                // Default views are not created; only their ids are remapped by the first pass.
                if (!objMasterImportExportData.Views[i].IsDefault)
                {
                    // A new MasterViewCustomization is made for each view, and it is given
                    // iCompanyId rather than this instance's connection.
                    MasterViewCustomization oViewCustomization = new MasterViewCustomization();
                    oViewCustomization.CreateMasterView(objMasterImportExportData.Views[i].Caption,
                                                          true,
                                                          objMasterImportExportData.Views[i].MasterTypeId,
                                                          iCompanyId,
                                                          ref strErrorMsg, false, false, new int[] { 1 });
                    // Failure is seen only through strErrorMsg, so a null or non-empty message on
                    // entry makes the first non-default view report an error.
                    if (strErrorMsg != "")
                    {
                        strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Creating Tabs";
                        return false;
                    }

                }
            }
            return true;
            
        }

        //2. Create Unique constraints

        private bool CreateOrModifyUniqConstOnMaster(MasterImportExportData objMasterImportExportData,
                                                    int iCompanyId,
                                                    ref string strErrorMsg)
        {
            // For each master, changes the TabId and each constraint field's FieldId of its
            // UniqueConstraints from the file's ids to the current ones by matching against the
            // OldTabId and OldFieldId of the master's tabs and fields. It then adds the
            // constraints with AddUniqueConstraintsIE under the master's MasterTypeId. An
            // exception appends its message and returns false, leaving the constraints of earlier
            // masters already added.
            try
            {
                for (int Imasters = 0; Imasters < objMasterImportExportData.Masters.Length; Imasters++)
                {
                    // Both sets hold constraint indices, are reset for each master, and mark what
                    // has already been remapped. Example: a constraint field with FieldId 17 meets
                    // a field with OldFieldId 17 and FieldId 240, so it becomes 240 with
                    // OldFieldId 17. A later field whose OldFieldId is 240 finds the pair already
                    // in the set and cannot remap it again.
                    HashSet<Tuple<int, int>> setRemappedUCFields = new HashSet<Tuple<int, int>>();
                    HashSet<int> setRemappedUCTabs = new HashSet<int>();
                    for (int iTabs = 0; iTabs < objMasterImportExportData.Masters[Imasters].Tabs.Length; iTabs++)
                    {
                        for (int iTables = 0; iTables < objMasterImportExportData.Masters[Imasters].Tabs[iTabs].Tables.Length; iTables++)
                        {
                            // Because the constraint loops sit inside this field loop, a
                            // constraint's TabId is remapped only when the matching tab has at
                            // least one field and the constraint has at least one constraint
                            // field. Otherwise it keeps the file's TabId.
                            for (int iFields = 0; iFields < objMasterImportExportData.Masters[Imasters].Tabs[iTabs].Tables[iTables].Fields.Length; iFields++)
                            {
                                //update unique constraint tab and field ids
                                for (int iUC = 0; iUC < objMasterImportExportData.Masters[Imasters].UniqueConstraints.Length; iUC++)
                                {
                                    for (int iUCFields = 0; iUCFields < objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].ConstraintFields.Length; iUCFields++)
                                    {
                                        // The tab check sits inside the field loops, so it repeats
                                        // for every field and constraint field. A constraint's tab
                                        // is remapped once, on its first match.
                                        if (objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].TabId == objMasterImportExportData.Masters[Imasters].Tabs[iTabs].OldTabId
                                            && setRemappedUCTabs.Add(iUC))
                                        {
                                            objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].OldTabId = objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].TabId;
                                            objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].TabId = objMasterImportExportData.Masters[Imasters].Tabs[iTabs].TabId;

                                        }
                                        // A constraint field is remapped once, when its FieldId
                                        // first equals an imported field's OldFieldId. After the
                                        // swap, OldFieldId keeps the id from the import file.
                                        if (objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].ConstraintFields[iUCFields].FieldId == objMasterImportExportData.Masters[Imasters].Tabs[iTabs].Tables[iTables].Fields[iFields].OldFieldId
                                            && setRemappedUCFields.Add(Tuple.Create(iUC, iUCFields)))
                                        {
                                            objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].ConstraintFields[iUCFields].OldFieldId = objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].ConstraintFields[iUCFields].FieldId;
                                            objMasterImportExportData.Masters[Imasters].UniqueConstraints[iUC].ConstraintFields[iUCFields].FieldId = objMasterImportExportData.Masters[Imasters].Tabs[iTabs].Tables[iTables].Fields[iFields].FieldId;

                                        }
                                    }
                                }

                            }
                        }
                    }
                    // Constraints are passed on only after every tab of this master has been
                    // scanned, and any id that matched no imported tab or field is passed
                    // unchanged.
                    AddUniqueConstraintsIE(objMasterImportExportData.Masters[Imasters].UniqueConstraints,
                        objMasterImportExportData.Masters[Imasters].MasterTypeId,
                        ref strErrorMsg);
                    // As with the views, an error is recognised only by a non-empty strErrorMsg,
                    // so the message must be empty on entry.
                    if (strErrorMsg != "")
                    {
                        strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Unique Constraints Creation...";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            { strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Unique Constraints Creation..." + ex.Message; return false; }
            return true;
        }

        //Create or modify Incremental 
        bool CreateOrModifyIncreamental(MasterImportExportData objMasterImportExportData,
                                        int iCompanyId,
                                        ref string strErrorMsg)
        {
            // Treats the TypeID of each field increment as a field id from the file. The first
            // entry in lstNewFieldCreated1 whose OldFieldId equals it supplies the new FieldId,
            // and lstFieldtoUpdate1 is then searched the same way. Each increment changed by a
            // lookup is appended to lstNewIncre, which is rebuilt on every call. Increments
            // matching neither list, and fields whose FieldIncrement is null, are left as they are
            // and are not collected.
            try
            {
                lstNewIncre = new List<Masters.DataStructs.FieldIncrement>();
                for (int iIEMaster = 0; iIEMaster < objMasterImportExportData.Masters.Length; iIEMaster++)
                {
                    for (int iTabs = 0; iTabs < objMasterImportExportData.Masters[iIEMaster].Tabs.Length; iTabs++)
                    {
                        for (int iTables = 0; iTables < objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables.Length; iTables++)
                        {
                            for (int iFields = 0; iFields < objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields.Length; iFields++)
                            {
                                for (int iUC = 0; iUC < objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields.Length; iUC++)
                                {
                                    if (objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement != null)
                                        for (int iIncre = 0; iIncre < objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement.Length; iIncre++)
                                        {
                                            // When several entries share the same OldFieldId,
                                            // First() means the earliest one in the list supplies
                                            // the id.
                                            if (lstNewFieldCreated1.Where(p =>
                                                                        p.OldFieldId ==
                                                                        objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre].TypeID).Count() > 0)
                                            {
                                                objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre].TypeID =
                                                    lstNewFieldCreated1.Where(p => p.OldFieldId ==
                                                                        objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre].TypeID).First().FieldId;
                                                lstNewIncre.Add(objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre]);

                                            }

                                            // This search uses TypeID as already rewritten by the
                                            // step above, so one increment can be changed and
                                            // appended by both steps.
                                            if (lstFieldtoUpdate1.Where(p =>
                                                                        p.OldFieldId ==
                                                                        objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre].TypeID).Count() > 0)
                                            {
                                                objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre].TypeID =
                                                    lstFieldtoUpdate1.Where(p => p.OldFieldId ==
                                                                        objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre].TypeID).First().FieldId;
                                                lstNewIncre.Add(objMasterImportExportData.Masters[iIEMaster].Tabs[iTabs].Tables[iTables].Fields[iUC].FieldIncrement[iIncre]);

                                            }
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Unique Constraints Creation..." + ex.Message; return false; }

            return true;

        }

        //Create or modify External Module ON Fields

        public bool CreateOrModifyExternalModulesOnfields(MasterImportExportData objMasterImportExportData,
                                                          Master[] arrExistingMasters,
                                                          int iCompanyId,
                                                          ref string strErrorMsg)
        {
            // For each imported field, works out which external modules to add and passes them to
            // AddExternalModuleIE under the field's FieldId, together with each module's position
            // in the add list. Existing modules come from the existing master with the same
            // MasterName. With no existing modules, all imported ones are added; with existing
            // modules but none imported, nothing is added. No connection or transaction is opened
            // here, and the first failure returns false with earlier fields' modules already
            // added.
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            for (int i = 0; i < objMasterImportExportData.Masters.Length; i++)
            {
                for (int j = 0; j < objMasterImportExportData.Masters[i].Tabs.Length; j++)
                {
                    for (int k = 0; k < objMasterImportExportData.Masters[i].Tabs[j].Tables.Length; k++)
                    {
                        for (int l = 0; l < objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields.Length; l++)
                        {
                            // lstEM is created anew for each field, so the positions passed to
                            // AddExternalModuleIE start again at 0 for every field.
                            List<ExternalModules> lstEM = new List<ExternalModules>();
                            // Existing modules are found by FieldName in the existing master of
                            // the same name. The last field with that name wins.
                            ExternalModules[] arrEMExisting = getExistingEMonFields(arrExistingMasters == null ? null : arrExistingMasters.Where(p => p.MasterName == objMasterImportExportData.Masters[i].MasterName).ToArray(),
                                                                                  objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l]);

                            if (arrEMExisting != null && arrEMExisting.Length > 0)
                            {
                                if (objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules != null &&
                                    objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules.Length > 0)
                                {

                                    // An imported module is added once for each existing module it
                                    // differs from in type, module name, class or function.
                                    // Example: existing [A, B] and imported [A, C] give lstEM [C,
                                    // A, C]. Against A only C differs, and against B both A and C
                                    // differ.
                                    for (int a = 0; a < arrEMExisting.Length; a++)
                                    {
                                        for (int m = 0; m < objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules.Length; m++)
                                        {
                                            ExternalModules x = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules[m];

                                            if (x.ModuleType == arrEMExisting[a].ModuleType &&
                                                    x.ModuleName == arrEMExisting[a].ModuleName &&
                                                    x.ClassName == arrEMExisting[a].ClassName &&
                                                    x.FunctionName == arrEMExisting[a].FunctionName)
                                            { }
                                            else
                                            { lstEM.Add(x); }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                if (objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules != null &&
                                    objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules.Length > 0)

                                    lstEM = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].ExternalModules.ToList();

                            }

                            for (int a = 0; a < lstEM.Count; a++)
                            {
                                if (!AddExternalModuleIE(lstEM[a], a,
                                                            objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].FieldId,
                                                            2, ref strErrorMsg))
                                {
                                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Creating External Module";
                                    return false;
                                }
                            }
                            // This check runs for every field, even one with no modules to add, so
                            // a message already present on entry fails at the first field.
                            if (strErrorMsg != "")
                            {
                                strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Creating External Module";
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        //Create or modify Rules ON Fields

        public bool CreateOrModifyRulesOnfields(MasterImportExportData objMasterImportExportData,
                                                        Master[] arrExistingMasters,
                                                        int iCompanyId,
                                                        ref string strErrorMsg)
        {
            // Splits each imported field's rules by RuleName against the rules of the same-named
            // field in the existing master with the same MasterName. Names found only in the file
            // become new rules, names found in both overwrite the existing rule, and rules that
            // exist only in the company are left alone. Both groups get their condition LinkIDs
            // resolved by GetLinkIds and go to AddRules with the field's FieldId; new rules carry
            // the master's MasterTypeId and updated ones carry 0. There is no try/catch here, so
            // exceptions reach the caller.
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            // This runs once over the whole import before the per-field loop, so every rule
            // reaching AddRules below has already passed through it.
            ChangingFieldIDsInRulesOnFields(objMasterImportExportData);
            for (int i = 0; i < objMasterImportExportData.Masters.Length; i++)
            {
                // The master's field details are taken once per master, and GetLinkIds uses them
                // to turn a condition's LinkIdFieldName into a FieldId.
                Masters.DataStructs.FieldsDtls[] iFields = objMasterImportExportData.Masters[i].GetFieldsDtls();
                for (int j = 0; j < objMasterImportExportData.Masters[i].Tabs.Length; j++)
                {

                    for (int k = 0; k < objMasterImportExportData.Masters[i].Tabs[j].Tables.Length; k++)
                    {
                        for (int l = 0; l < objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields.Length; l++)
                        {
                            Masters.DataStructs.Rules[] arrRules = null;
                            Masters.DataStructs.Rules[] arrRulestoImport = null;
                            Masters.DataStructs.Rules[] arrRulestoImportExistFields = null;
                            //get existing values 
                            if (arrExistingMasters != null
                                    && arrExistingMasters.Length > 0
                                    && arrExistingMasters.Select(p => p.MasterName).Contains(objMasterImportExportData.Masters[i].MasterName))
                            {
                                // Only the first existing field with this FieldName supplies the
                                // rules compared against.
                                arrRulestoImportExistFields = getExistingFieldRules(arrExistingMasters.Where(p => p.MasterName == objMasterImportExportData.Masters[i].MasterName).ToArray(),
                                                                                     objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l]);

                                if (arrRulestoImportExistFields != null && arrRulestoImportExistFields.Length > 0)
                                {
                                    if (objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules != null &&
                                            objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules.Length > 0)
                                    {
                                        // Names are compared with ordinal, case-sensitive string
                                        // equality. Distinct affects only the name lists, since
                                        // the filters below keep every imported rule whose name is
                                        // listed, duplicates included. Example: file rules X and Y
                                        // with existing Y give new [X] and update [Y].
                                        string[] arrToImport = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules
                                                            .Select(p => p.RuleName)
                                                            .Distinct()
                                                            .Except(arrRulestoImportExistFields.Select(p => p.RuleName)
                                                                                            .Distinct()).ToArray();

                                        arrRules = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules.Where(p => arrToImport.Distinct()
                                                                                           .Select(q => q)
                                                                                           .Contains(p.RuleName)).ToArray();

                                        string[] arrToExistImport = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules
                                                            .Select(p => p.RuleName)
                                                            .Distinct()
                                                            .Intersect(arrRulestoImportExistFields.Select(p => p.RuleName)
                                                                                            .Distinct()).ToArray();

                                        arrRulestoImport = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules.Where(p => arrToExistImport.Distinct()
                               .Select(q => q)
                               .Contains(p.RuleName)).ToArray();
                                    }
                                }
                                else
                                {
                                    // When the master exists but its field has no rules, every
                                    // imported rule is new.
                                    if (objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules != null &&
                                        objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules.Length > 0)
                                        arrRules = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules;
                                }
                            }
                            else
                            {
                                // Without a matching master every rule is new; Rules may be null
                                // here, and the check below then skips the field.
                                arrRules = objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].Rules;
                            }

                            if (arrRules != null && arrRules.Length > 0)
                            {
                                for (int m = 0; m < arrRules.Length; m++)
                                {
                                    // OldRuleId keeps the file's id while RuleId and every
                                    // RuleConditionId become 0, so no id from the import file
                                    // reaches AddRules for these rules.
                                    arrRules[m].OldRuleId = arrRules[m].RuleId;
                                    arrRules[m].RuleId = 0;
                                    for (int n = 0; arrRules[m].RuleBody != null && n < arrRules[m].RuleBody.Length; n++)
                                        arrRules[m].RuleBody[n].RuleConditionId = 0;
                                }

                                arrRules = GetLinkIds(arrRules,iFields);

                                // The outcome is read from strErrorMsg, not from the returned
                                // bool.
                                bool bRes = AddRules(arrRules,
                                                  objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].FieldId,
                                                  ref strErrorMsg,
                                                  true,objMasterImportExportData.Masters[i].MasterTypeId);
                                if (strErrorMsg != "")
                                {
                                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Rules Creation...";
                                    return false;
                                }
                            }
                            if (arrRulestoImport != null && arrRulestoImport.Length > 0)
                            {
                                // lstDeletedConditions is shared by all updated rules of this
                                // field, so each rule's DeletedRuleConditions also holds the
                                // condition ids of the rules before it. Example: updated rules R1
                                // then R2, whose existing rules have conditions 4, 5 and 9, give
                                // R1 [4, 5] and R2 [4, 5, 9].
                                List<int> lstDeletedConditions = new List<int>();
                                for (int m = 0; m < arrRulestoImport.Length; m++)
                                {
                                    // First() finds a match because arrRulestoImport holds only
                                    // names present in arrRulestoImportExistFields; when names
                                    // repeat, the first existing rule of that name is used.
                                    Masters.DataStructs.Rules oExistingRule = arrRulestoImportExistFields.Where(p => p.RuleName == arrRulestoImport[m].RuleName).First();
                                    // The conditions of an updated rule keep the RuleConditionId
                                    // values from the file, unlike those of new rules above.
                                    arrRulestoImport[m].RuleId = oExistingRule.RuleId;
                                    for (int n = 0; n < oExistingRule.RuleBody.Length; n++)
                                        lstDeletedConditions.Add(oExistingRule.RuleBody[n].RuleConditionId);
                                    arrRulestoImport[m].DeletedRuleConditions = lstDeletedConditions.ToArray();
                                }

                                arrRulestoImport = GetLinkIds(arrRulestoImport, iFields);

                                bool bRes = AddRules(arrRulestoImport,
                                                  objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].FieldId,
                                                  ref strErrorMsg,
                                                  true, 0);
                                if (strErrorMsg != "")
                                {
                                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Rules Creation...";
                                    return false;
                                }
                            }

                            // When bWriteLog is set, one line per field is written to
                            // ImportMasters.txt after both rule groups, whether or not the field
                            // had rules.
                            if (bWriteLog) FConvert.LogFile("ImportMasters.txt", "End Master Name " + 
                                                                                 objMasterImportExportData.Masters[i].Caption + 
                                                                                 " Tab Name" + 
                                                                                 objMasterImportExportData.Masters[i].Tabs[j].TabCaption + 
                                                                                " Table Name " + 
                                                                                 objMasterImportExportData.Masters[i].Tabs[j].Tables[k].TableName +
                                                                                 " Field NAme:" + 
                                                                                 objMasterImportExportData.Masters[i].Tabs[j].Tables[k].Fields[l].FieldCaption + 
                                                                                 " at " + 
                                                                                 System.DateTime.Now.ToString());


                        }
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// For each rule condition, sets LinkID to the FieldId of the first entry in arrFields
        /// whose FieldName equals LinkIdFieldName; conditions with no match keep their LinkID.
        /// Rules are changed in place and the same array is returned, and null or empty input comes
        /// back as given. A rule with a null RuleBody is skipped, but each body entry's
        /// RuleCondition must be non-null.
        /// </summary>
        Masters.DataStructs.Rules[] GetLinkIds(Masters.DataStructs.Rules[] arrRulestoImport, Masters.DataStructs.FieldsDtls[] arrFields)
        {
            if (arrRulestoImport != null && arrRulestoImport.Length > 0)
            {
                for (int i = 0; i < arrRulestoImport.Length; i++)
                {
                    for (int m = 0; arrRulestoImport[i].RuleBody != null && m < arrRulestoImport[i].RuleBody.Length; m++)
                        for (int n = 0; n < arrRulestoImport[i].RuleBody[m].RuleCondition.Length; n++)
                        {
                            if (arrFields.Where(p => p.FieldName == arrRulestoImport[i].RuleBody[m].RuleCondition[n].LinkIdFieldName).Count() > 0)
                            {
                                Masters.DataStructs.FieldsDtls f = arrFields.Where(p => p.FieldName == arrRulestoImport[i].RuleBody[m].RuleCondition[n].LinkIdFieldName).First();
                                arrRulestoImport[i].RuleBody[m].RuleCondition[n].LinkID = f.FieldId;
                            }
                        }
                }
            }
            return arrRulestoImport;
        }

        /// <summary>
        /// Returns the Rules of the first field named like fields.FieldName, searching masters,
        /// tabs and tables in order, or null when there is none. arrExistingMasters must not be
        /// null; its caller checks that before calling.
        /// </summary>
        private Masters.DataStructs.Rules[] getExistingFieldRules(Masters.DataStructs.Master[] arrExistingMasters,
                                                                 Masters.DataStructs.Fields fields)
        {
            Masters.DataStructs.Rules[] arrFR = null;
            for (int i = 0; i < arrExistingMasters.Length; i++)
            {
                for (int j = 0; j < arrExistingMasters[i].Tabs.Length; j++)
                {

                    for (int k = 0; k < arrExistingMasters[i].Tabs[j].Tables.Length; k++)
                    {
                        for (int l = 0; l < arrExistingMasters[i].Tabs[j].Tables[k].Fields.Length; l++)
                        {
                            if (arrExistingMasters[i].Tabs[j].Tables[k].Fields[l].FieldName == fields.FieldName)
                            {
                                // Since the loop returns at its first match, the earlier fields of
                                // this table did not match, so First() yields this same field.
                                arrFR = arrExistingMasters[i].Tabs[j].Tables[k].Fields.Where(p => p.FieldName == fields.FieldName).First().Rules;
                                return arrFR;
                            }
                        }

                    }


                }
            }
            return arrFR;

        }

        /// <summary>
        /// Returns the ExternalModules of a field named like fields.FieldName, or null when
        /// arrExistingMasters is null, empty or has no such field. The scan does not stop at a
        /// match: within one table the first field of that name supplies the modules, and the last
        /// table in master, tab and table order that holds the name decides the result.
        /// </summary>
        private Masters.DataStructs.ExternalModules[] getExistingEMonFields(Masters.DataStructs.Master[] arrExistingMasters,
                                                                 Masters.DataStructs.Fields fields)
        {
            Masters.DataStructs.ExternalModules[] arrEM = null;
            if (arrExistingMasters != null && arrExistingMasters.Length > 0)
            {
                for (int i = 0; i < arrExistingMasters.Length; i++)
                {
                    for (int j = 0; j < arrExistingMasters[i].Tabs.Length; j++)
                    {

                        for (int k = 0; k < arrExistingMasters[i].Tabs[j].Tables.Length; k++)
                        {
                            for (int l = 0; l < arrExistingMasters[i].Tabs[j].Tables[k].Fields.Length; l++)
                            {
                                if (arrExistingMasters[i].Tabs[j].Tables[k].Fields[l].FieldName == fields.FieldName)
                                    arrEM = arrExistingMasters[i].Tabs[j].Tables[k].Fields.Where(p => p.FieldName == fields.FieldName).First().ExternalModules;
                            }

                        }
                    }
                }
            }
            return arrEM;

        }

    }
}
