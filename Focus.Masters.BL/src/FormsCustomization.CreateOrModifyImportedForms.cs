/*
 * Imports form definitions into the database inside one transaction, merging each imported form
 * with an existing form that has the same caption and name, or creating the form when none
 * matches. For a matched form it updates the form, then walks its tabs, tables and fields,
 * updating those it finds by tab caption, table id or field name and adding the rest. For an
 * unmatched form it saves the form, its tabs and its fields, then its rules, unique constraints
 * and external modules. Ids produced along the way are written back into the imported data as it
 * is walked, so each child is saved under its parent's current id: new form and tab ids are read
 * from m_iImportFormId and m_iImportiTabId, and table ids come from GetTableId. Errors travel
 * through strErrorMsg: each stage runs only while it is still empty, and at the end an empty
 * message commits and anything else rolls back.
 */
using System;
using System.Linq;
using System.Data.Common;
using Focus.Common.BL;

using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Data;
using System.Data.SqlClient;

namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        /// <summary>
        /// Returns true only on the path that commits; every other exit rolls back and returns
        /// false, with strErrorMsg holding either what a helper left there or an exception's
        /// message. strErrorMsg is expected to be an empty string on entry, because each stage is
        /// gated on its Length being 0: a null or leftover message makes the gated work skip and
        /// the final check roll back.
        /// </summary>
        private bool CreateOrModifyForms(FormImportExportData objFormImportExportData, FormDetail[] arrExistingForms, int iCompanyId, int iLanguageId, int iAltLanguageId, ref string strErrorMsg)
        {
            // The connection and transaction are kept in the instance fields m_dbCon and m_Trans,
            // which are replaced on each call. m_Trans is handed to every helper below that takes
            // a transaction, so their writes share it and are committed or undone together.
            using (m_dbCon = m_db.CreateConnection())
            {
            try
            {

                // A newly created connection is normally closed, and it has to be open before
                // BeginTransaction can be called on it.
                if (m_dbCon.State == ConnectionState.Closed)
                    m_dbCon.Open();

                // One transaction spans the whole import, so a failure on any form also undoes the
                // forms already processed earlier in this call. ReadUncommitted lets reads in this
                // transaction also see other sessions' uncommitted rows.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                // Null becomes an empty array so that the Any and Where lookups below can run
                // without a null check. With no existing forms, every imported form fails the
                // match and is created as new.
                arrExistingForms = (arrExistingForms != null && arrExistingForms.Length > 0) ? arrExistingForms : new FormDetail[0];

                if (arrExistingForms != null && arrExistingForms.Length >= 0)
                {
                    // Forms?.Length is null when Forms is null, and iForm < null is false, so the
                    // loop simply does not run and the method goes straight to the final check.
                    // The same pattern guards the nested Tabs, Tables, Fields, Rules,
                    // UniqueConstraints and ExternalModules loops.
                    for (int iForm = 0; iForm < objFormImportExportData.Forms?.Length; iForm++)
                    {
                        // A form matches an existing one only when both its caption and its name
                        // are equal. When several existing forms match, the first match is the one
                        // whose ids are used below.
                        bool bformPresent = arrExistingForms.Any(form => form.FormCaption == objFormImportExportData.Forms[iForm].FormCaption && form.FormName == objFormImportExportData.Forms[iForm].FormName);
                        FormDetail objSelectedForm = new FormDetail();
                        objSelectedForm = arrExistingForms.Where(form => form.FormCaption == objFormImportExportData.Forms[iForm].FormCaption && form.FormName == objFormImportExportData.Forms[iForm].FormName).FirstOrDefault();

                        if (bformPresent)
                        {
                            // The existing form's type and menu ids are copied onto the imported
                            // form, so the update and every child save below target the existing
                            // records rather than new ones.
                            objFormImportExportData.Forms[iForm].FormTypeId = objSelectedForm.FormTypeId;
                            objFormImportExportData.Forms[iForm].FormMenuId = objSelectedForm.FormMenuId;

                            UpdateImportForm(objFormImportExportData.Forms[iForm], objFormImportExportData.Forms[iForm].FormName, objFormImportExportData.Forms[iForm].FormName, iLanguageId, iAltLanguageId, ref strErrorMsg, iCompanyId, m_Trans);


                            // strErrorMsg?.Length == 0 is true only for an empty string. Null or
                            // any message skips this form's tabs, and that error then reaches the
                            // final check, which rolls everything back.
                            if (strErrorMsg?.Length == 0)
                            {
                                for (int iTabs = 0; iTabs < objFormImportExportData.Forms[iForm].Tabs?.Length; iTabs++)
                                {

                                    // Existing tabs of the matched form, found with the same
                                    // caption-and-name test that was used for the form above.
                                    var tabs = arrExistingForms.Where(form => form.FormCaption == objFormImportExportData.Forms[iForm].FormCaption && form.FormName == objFormImportExportData.Forms[iForm].FormName)
                                                                .Select(form => form.Tabs).FirstOrDefault();


                                    // TabId is set before bTabPresent is known; when no tab has
                                    // this caption, FirstOrDefault gives 0, and that 0 is what
                                    // later reaches SaveImportTab through iTabIdRetnd.
                                    objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId = tabs.Where(tab => tab.TabCaption == objFormImportExportData.Forms[iForm].Tabs[iTabs].TabCaption).Select(tab => tab.TabId).FirstOrDefault();
                                    bool bTabPresent = false;
                                    if (tabs != null)
                                        bTabPresent = tabs.Any(tab => tab.TabCaption == objFormImportExportData.Forms[iForm].Tabs[iTabs].TabCaption);

                                    // Tabs are matched by caption only. A matched tab keeps its
                                    // existing id, has only its caption, name and hidden flag
                                    // updated, and its tables are then merged one by one.
                                    if (bTabPresent)
                                    {
                                        UpdateImportTabCaption(objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId, objFormImportExportData.Forms[iForm].Tabs[iTabs].TabCaption, objFormImportExportData.Forms[iForm].Tabs[iTabs].TabName, iLanguageId, iAlternateLangId, ref strErrorMsg, iCompanyId, m_Trans, objFormImportExportData.Forms[iForm].Tabs[iTabs].IsHidden);

                                        if (strErrorMsg?.Length == 0)
                                        {
                                            for (int iTables = 0; iTables < objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables?.Length; iTables++)
                                            {
                                                // The existing tab's tables, taken from the first
                                                // existing tab that has this caption.
                                                var t = tabs.Where(tab => tab.TabCaption == objFormImportExportData.Forms[iForm].Tabs[iTabs].TabCaption).Select(tab => tab.Tables).FirstOrDefault();
                                                // The imported TableId is kept when the existing tab
                                                // has a table with that same id and becomes 0
                                                // otherwise. Example: with existing tables 57 and
                                                // 58, an imported 57 stays 57 and an imported 60
                                                // becomes 0.
                                                objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableId = t.Where(table => table.TableId == objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableId)
                                                                                                                                .Select(table => table.TableId).FirstOrDefault();
                                                bool bTablePresent = t.Any(table => table.TableId == objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableId);

                                                if (bTablePresent)
                                                {
                                                    for (int iFields = 0; iFields < objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields?.Length; iFields++)
                                                    {
                                                        // Existing fields of the matched table, found again
                                                        // through the TableId that was just resolved.
                                                        var fields = t.Where(tabl => tabl.TableId == objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableId)
                                                                    .Select(tabl => tabl.Fields).FirstOrDefault();

                                                        // FieldId is taken from the existing field with the
                                                        // same name, or is 0 when no existing field has that
                                                        // name; fields are matched by name only.
                                                        objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields].FieldId = fields.Where(field => field.FieldName == objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields].FieldName)
                                                                                                                                                        .Select(field => field.FieldId).FirstOrDefault();

                                                        bool bFieldPresent = fields.Any(field => field.FieldName == objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields].FieldName);

                                                        if (bFieldPresent)
                                                        {
                                                            FormFields objFormFields = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields];

                                                            // Existing fields flagged IsDefault are left
                                                            // untouched; only the non-default ones are passed to
                                                            // UpdateImportField.
                                                            if (objFormFields.IsDefault == false)
                                                            {
                                                                UpdateImportField(objFormFields, ref strErrorMsg, iLanguageId, iAlternateLangId, iCompanyId, m_Trans);
                                                            }

                                                        }
                                                        else
                                                        {

                                                            FormFields objFormFields = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields];
                                                            // A field that is not in the existing table is added
                                                            // to that table, under the existing tab and form ids
                                                            // resolved above.
                                                            AddFormField objForm = new AddFormField();
                                                            objForm.TableId = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableId;
                                                            objForm.TableName = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableName;
                                                            objForm.TabId = objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId;
                                                            // FormTypeId is taken from the imported form, which
                                                            // holds the existing form's id copied above.
                                                            objForm.FormTypeId = objFormImportExportData.Forms[iForm].FormTypeId;
                                                            objForm.TableType = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableType;

                                                            objForm.FieldsDetails = objFormFields;

                                                            SaveImportFormField(objForm, ref strErrorMsg, iCompanyId, m_Trans);
                                                        }

                                                    }
                                                }
                                                else
                                                {

                                                    // For a table not found on the existing tab, every
                                                    // imported field is added through
                                                    // SaveImportFormField, using the TableId left by the
                                                    // lookup above.
                                                    for (int iFields = 0; iFields < objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields?.Length; iFields++)
                                                    {
                                                        FormFields objFormFields = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields];
                                                        AddFormField objForm = new AddFormField();
                                                        objForm.TableId = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableId;
                                                        objForm.TableName = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableName;
                                                        objForm.TabId = objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId;
                                                        objForm.FormTypeId = objFormImportExportData.Forms[iForm].FormTypeId;
                                                        objForm.TableType = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableType;
                                                        objForm.FieldsDetails = objFormFields;

                                                        SaveImportFormField(objForm, ref strErrorMsg, iCompanyId, m_Trans);


                                                    }

                                                }


                                            }

                                        }
                                    }
                                    else
                                    {
                                        int iTabIdRetnd = objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId;

                                        // The tab is saved inside m_Trans and its new id, read
                                        // from m_iImportiTabId, is written to the tab, so the
                                        // fields below are saved with it.
                                        if (!SaveImportTab(objFormImportExportData.Forms[iForm].FormTypeId, objFormImportExportData.Forms[iForm].Tabs[iTabs].TabCaption, objFormImportExportData.Forms[iForm].Tabs[iTabs].TabName, ref iTabIdRetnd, objFormImportExportData.Forms[iForm].Tabs[iTabs].TabType, ref strErrorMsg, iCompanyId, m_Trans, objFormImportExportData.Forms[iForm].Tabs[iTabs].IsHidden))
                                        {
                                            // A failed tab save ends the whole import at once: the
                                            // transaction is rolled back, so none of the earlier
                                            // forms in this call are kept.
                                            m_Trans.Rollback();

                                            return false;
                                        }
                                        objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId = m_iImportiTabId;

                                        if (strErrorMsg?.Length == 0)
                                        {
                                            // Every field of the new tab is added here. No lookup
                                            // against existing fields is made, because the tab did
                                            // not exist before this call.
                                            for (int iTables = 0; iTables < objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables?.Length; iTables++)
                                            {
                                                for (int iFields = 0; iFields < objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields?.Length; iFields++)
                                                {
                                                    FormFields objFormFields = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].Fields[iFields];
                                                    // SaveImportTab has already made the new tab's iFormId fields, so as
                                                    // for a new form these three names are not saved as fields.
                                                    if (objFormFields.FieldName == "iFormId" || objFormFields.FieldName == "iRowIndex" || objFormFields.FieldName == "iStatus")
                                                        continue;
                                                    AddFormField objForm = new AddFormField();
                                                    // The new tab's own table of this type (0 main, 1 rows, 2 footer).
                                                    objForm.TableId = GetTableId(objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId, (int)objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableType, iCompanyId, m_Trans, ref strErrorMsg);
                                                    objForm.TableName = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableName;
                                                    objForm.TabId = objFormImportExportData.Forms[iForm].Tabs[iTabs].TabId;
                                                    objForm.FormTypeId = objFormImportExportData.Forms[iForm].FormTypeId;
                                                    objForm.TableType = objFormImportExportData.Forms[iForm].Tabs[iTabs].Tables[iTables].TableType;

                                                    objForm.FieldsDetails = objFormFields;

                                                    SaveImportFormField(objForm, ref strErrorMsg, iCompanyId, m_Trans);


                                                }



                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            bool bActiveForm = false;
                           
                            // SaveImportForms creates the form inside m_Trans with the active flag
                            // passed as false. When it returns false, the transaction is rolled
                            // back at once and the method returns, leaving strErrorMsg as the
                            // helper left it.
                            if (!SaveImportForms(objFormImportExportData.Forms[iForm], iCompanyId, bActiveForm, ref strErrorMsg, iLanguageId, iAltLanguageId, true, m_Trans))
                                {
                                    m_Trans.Rollback();

                                    return false;
                                }
                           

                            // The new form's id is read from m_iImportFormId after the save and
                            // stored on the imported form. The tabs, fields, unique constraints
                            // and external modules below all refer to it.
                            objFormImportExportData.Forms[iForm].FormTypeId = m_iImportFormId;
                            if (strErrorMsg?.Length == 0)
                            {
                                // iTabId holds the id of the last tab handled and is passed by ref
                                // into the next SaveImportTab call.
                                int iTabId = 0;
                                for (int iTab = 0; iTab < objFormImportExportData.Forms[iForm].Tabs?.Length; iTab++)
                                {
                                    // A tab captioned General is not saved here. Its id is looked
                                    // up by tab name under the new form with GetTabId, inside the
                                    // same transaction.
                                    if (objFormImportExportData.Forms[iForm].Tabs[iTab].TabCaption == "General")
                                    {
                                        objFormImportExportData.Forms[iForm].Tabs[iTab].TabId = GetTabId(m_iImportFormId, objFormImportExportData.Forms[iForm].Tabs[iTab].TabName, iCompanyId, m_Trans, ref strErrorMsg);
                                        iTabId = objFormImportExportData.Forms[iForm].Tabs[iTab].TabId;
                                    }
                                    else if (objFormImportExportData.Forms[iForm].Tabs[iTab].TabCaption != "General")
                                    {
                                        // Any other caption creates a new tab. The id from the
                                        // General lookup or from the previous tab goes in through
                                        // iTabId, and the new tab's own id is then read from
                                        // m_iImportiTabId.
                                        if (!SaveImportTab(objFormImportExportData.Forms[iForm].FormTypeId, objFormImportExportData.Forms[iForm].Tabs[iTab].TabCaption, objFormImportExportData.Forms[iForm].Tabs[iTab].TabName, ref iTabId, objFormImportExportData.Forms[iForm].Tabs[iTab].TabType, ref strErrorMsg, iCompanyId, m_Trans, objFormImportExportData.Forms[iForm].Tabs[iTab].IsHidden))

                                        {
                                            m_Trans.Rollback();

                                            return false;
                                        }
                                        objFormImportExportData.Forms[iForm].Tabs[iTab].TabId = m_iImportiTabId;
                                        iTabId = objFormImportExportData.Forms[iForm].Tabs[iTab].TabId;
                                    }
                                    if (strErrorMsg?.Length == 0)
                                    {

                                        for (int iTable = 0; iTable < objFormImportExportData.Forms[iForm].Tabs[iTab].Tables?.Length; iTable++)
                                        {
                                            for (int iFields = 0; iFields < objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields?.Length; iFields++)
                                            {
                                                // The same three names that are skipped on the
                                                // new-tab path above are skipped here too.
                                                if (objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields[iFields].FieldName != "iFormId" && objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields[iFields].FieldName != "iRowIndex" && objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields[iFields].FieldName != "iStatus")
                                                {
                                                    FormFields objFormFields = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields[iFields];
                                                    AddFormField objForm = new AddFormField();

                                                    // Maps the table type to the index GetTableId
                                                    // expects; any type other than the three listed
                                                    // stays -1. Example: a MultiRowData table on a tab
                                                    // with id 12 resolves through GetTableId(12, 1,
                                                    // ...).
                                                    int iTabicaption = -1;
                                                    if (objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableType == FormTableType.MainTableData)
                                                    {
                                                        iTabicaption = 0;
                                                    }
                                                    else if (objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableType == FormTableType.MultiRowData)
                                                    {
                                                        iTabicaption = 1;
                                                    }
                                                    else if (objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableType == FormTableType.MultiColumnData)
                                                    {
                                                        iTabicaption = 2;
                                                    }
                                                    // Unlike the new-tab path, the resolved id is
                                                    // written back onto the imported table as well as
                                                    // used for the field, and it is looked up again for
                                                    // each field of that table.
                                                    objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableId = GetTableId(objFormImportExportData.Forms[iForm].Tabs[iTab].TabId, iTabicaption, iCompanyId, m_Trans, ref strErrorMsg);


                                                    objForm.TableId = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableId;
                                                    objForm.TableName = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableName;
                                                    objForm.TabId = objFormImportExportData.Forms[iForm].Tabs[iTab].TabId;
                                                    objForm.FormTypeId = objFormImportExportData.Forms[iForm].FormTypeId;
                                                    objForm.TableType = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableType;

                                                    objForm.FieldsDetails = objFormFields;
                                                    // Here a failed field save rolls back and returns at
                                                    // once. In the merge paths above, the return value
                                                    // is not checked and only strErrorMsg decides the
                                                    // outcome at the end.
                                                    if (!SaveImportFormField(objForm, ref strErrorMsg, iCompanyId, m_Trans))
                                                    {
                                                        m_Trans.Rollback();
                                                        return false;
                                                    }
                                                }

                                            }



                                        }
                                    }
                                }



                                // Rules, unique constraints and external modules are saved only
                                // while strErrorMsg is still empty, so the first error stops the
                                // later stages for this form.
                                if (strErrorMsg?.Length == 0)
                                {
                                    for (int iRule = 0; iRule < objFormImportExportData.Forms[iForm].Rules?.Length; iRule++)
                                    {
                                        SaveRules(objFormImportExportData.Forms[iForm].Rules, 10, iCompanyId, ref strErrorMsg, 0);

                                    }
                                }
                                if (strErrorMsg?.Length == 0)
                                {
                                    for (int iUniqConstraint = 0; iUniqConstraint < objFormImportExportData.Forms[iForm].UniqueConstraints?.Length; iUniqConstraint++)
                                    {
                                        AddUniqueConstraints(objFormImportExportData.Forms[iForm].UniqueConstraints, objFormImportExportData.Forms[iForm].FormTypeId, ref strErrorMsg);

                                    }
                                }
                                if (strErrorMsg?.Length == 0)
                                {
                                    for (int iExtModule = 0; iExtModule < objFormImportExportData.Forms[iForm].ExternalModules?.Length; iExtModule++)
                                    {
                                        AddExternalModule(objFormImportExportData.Forms[iForm].ExternalModules, objFormImportExportData.Forms[iForm].FormTypeId, 10, ref strErrorMsg, 0);

                                    }
                                }
                            }
                        }



                    }
                }
                else
                {
                    for (int iForm = 0; iForm < objFormImportExportData.Forms?.Length; iForm++)
                    {
                        bool bActiveForm = false;
                        objFormImportExportData.Forms[iForm].FormTypeId = SaveForms(objFormImportExportData.Forms[iForm], iCompanyId, bActiveForm, ref strErrorMsg, iLanguageId, iAltLanguageId, true);
                        if (strErrorMsg?.Length == 0)
                        {


                            for (int iTab = 0; iTab < objFormImportExportData.Forms[iForm].Tabs?.Length; iTab++)
                            {
                                int iTabIdRetnd = objFormImportExportData.Forms[iForm].Tabs[iTab].TabId;

                                objFormImportExportData.Forms[iForm].Tabs[iTab].TabId = SaveTab(objFormImportExportData.Forms[iForm].FormTypeId, objFormImportExportData.Forms[iForm].Tabs[iTab].TabCaption, objFormImportExportData.Forms[iForm].Tabs[iTab].TabName, ref iTabIdRetnd, objFormImportExportData.Forms[iForm].Tabs[iTab].TabType, ref strErrorMsg, iCompanyId, objFormImportExportData.Forms[iForm].Tabs[iTab].IsHidden);
                                objFormImportExportData.Forms[iForm].Tabs[iTab].TabId = iTabIdRetnd;
                                if (strErrorMsg?.Length == 0)
                                {
                                    for (int iTable = 0; iTable < objFormImportExportData.Forms[iForm].Tabs[iTab].Tables?.Length; iTable++)
                                    {
                                        for (int iFields = 0; iFields < objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields?.Length; iFields++)
                                        {
                                            FormFields objFormFields = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].Fields[iFields];
                                            AddFormField objForm = new AddFormField();
                                            objForm.TableId = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableId;
                                            objForm.TableName = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableName;
                                            objForm.TabId = objFormImportExportData.Forms[iForm].Tabs[iTab].TabId;
                                            objForm.FormTypeId = objFormImportExportData.Forms[iForm].FormTypeId;
                                            objForm.TableType = objFormImportExportData.Forms[iForm].Tabs[iTab].Tables[iTable].TableType;
                                            objForm.FieldsDetails = objFormFields;
                                            SaveImportFormField(objForm, ref strErrorMsg, iCompanyId, m_Trans);
                                        }

                                    }
                                }
                            }

                            if (strErrorMsg?.Length == 0)
                            {
                                for (int iRule = 0; iRule < objFormImportExportData.Forms[iForm].Rules?.Length; iRule++)
                                {
                                    SaveRules(objFormImportExportData.Forms[iForm].Rules, 10, iCompanyId, ref strErrorMsg, 0);

                                }
                            }
                            if (strErrorMsg?.Length == 0)
                            {
                                for (int iUniqConstraint = 0; iUniqConstraint < objFormImportExportData.Forms[iForm].UniqueConstraints?.Length; iUniqConstraint++)
                                {
                                    AddUniqueConstraints(objFormImportExportData.Forms[iForm].UniqueConstraints, objFormImportExportData.Forms[iForm].FormTypeId, ref strErrorMsg);

                                }
                            }
                            if (strErrorMsg?.Length == 0)
                            {
                                for (int iExtModule = 0; iExtModule < objFormImportExportData.Forms[iForm].ExternalModules?.Length; iExtModule++)
                                {
                                    AddExternalModule(objFormImportExportData.Forms[iForm].ExternalModules, objFormImportExportData.Forms[iForm].FormTypeId, 10, ref strErrorMsg, 0);

                                }
                            }
                        }
                    }

                }


                // The outcome rests only on strErrorMsg: an empty message commits and returns
                // true, while anything else, including null, rolls back and returns false.
                if (strErrorMsg?.Length == 0)
                {
                    // A SqlClient transaction's Connection is null once it has been committed or
                    // rolled back, so Commit is skipped for a transaction that is already
                    // completed; the method still returns true in that case.
                    if (m_Trans != null)
                        if (m_Trans.Connection != null)
                            m_Trans.Commit();
                    return true;
                }
                else
                {
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside a helper, rolls back the whole import
                // and replaces strErrorMsg with the exception's message.
                if (m_Trans != null)
                    m_Trans.Rollback();

                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                // Closes the connection on every exit, including the early returns after a
                // rollback; the using block then disposes it.
                if (m_dbCon.State != ConnectionState.Closed)
                    m_dbCon.Close();
            }
            }
        }




    }
}
