/*
 * Builds the data for printing labels of masters and lists the columns a master's view offers for
 * them. Both public methods open m_db from the company id when it is still null, and later calls
 * reuse it. PrintMasterLabel reads the chosen masters from a view whose name is "v" plus the
 * master name. For ingredients and allergens it selects the fields the caller asks for and gathers
 * each field's values across rows under that field's caption. Other master types get Quantity,
 * Name and Code entries. GetFieldNamesfromView runs a query that returns no rows so it can read
 * the view's column names, and it leaves out a fixed set of system columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Masters.DataStructs;
using System.Data;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using System.Data.Common;
using Focus.DatabaseFactory;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// Returns an empty list when no rows match. Otherwise it returns one "Print Label" group
        /// that holds every collected field.
        /// </summary>
        public List<HeaderGroup> PrintMasterLabel(int iMasterTypeId, int[] arrMasterId, FieldsDtls[] arrFields, int iCompanyId)
        {
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            DbCommand cmdRead = null;
            string strMasterName = "";
            string strTableName = "v" + GetMasterName(iMasterTypeId, iCompanyId, ref strMasterName);
            List<IdNamePair> lstColumnNames = new List<IdNamePair>();
            string strquery = "";
            // Only ingredient and allergen masters use arrFields. Every other type gets a fixed
            // select list.
            if (iMasterTypeId == Convert.ToInt32(MasterTypeId.Ingredient) || iMasterTypeId == Convert.ToInt32(MasterTypeId.Allergen))
            {
                StringBuilder sbField = new StringBuilder();

                for (int i = 0; i < arrFields.Length; i++)
                {
                    string strName = string.Empty;
                    IdNamePair idn = new IdNamePair();
                    // Data types 8 and 9 read the view column named after the field with "Name"
                    // added, not the raw field column.
                    if (arrFields[i].DataType == 9 || arrFields[i].DataType == 8)
                    {
                        strName = arrFields[i].FieldName + "Name";
                    }
                    else
                    {
                        strName = arrFields[i].FieldName;
                    }

                    // Both branches record the same column metadata. They differ only in the comma
                    // that separates the select items.
                    if (i == 0)
                    {
                        sbField.Append(QuoteColumnName(strName));
                        idn.ID = arrFields[i].DataType;
                        idn.Name = strName;
                        idn.Tag = arrFields[i].Caption;
                        lstColumnNames.Add(idn);
                    }
                    else
                    {
                        sbField.Append("," + QuoteColumnName(strName));
                        idn.ID = arrFields[i].DataType;
                        idn.Name = strName;
                        idn.Tag = arrFields[i].Caption;
                        lstColumnNames.Add(idn);
                    }
                }
                // For example, fields A (type 1) and B (type 9) with ids 3 and 7 give "Select
                // [A],[BName] From v… where iMasterId in (3,7) and iTreeId=0". An empty
                // arrMasterId leaves "in ()" in the query.
                strquery = string.Format("Select {0} From {1}  where iMasterId in ({2}) and iTreeId=0", sbField.ToString(), strTableName, string.Join(",", arrMasterId.Select(b => b.ToString()).ToArray()));
            }
            else
            {
                // The constant 1 gives every row a quantity of one.
                strquery = string.Format("Select sName, sCode, 1 iQuantity From {0} where iMasterId in ({1}) and iTreeId=0", strTableName, string.Join(",", arrMasterId.Select(b => b.ToString()).ToArray()));
            }

            cmdRead = m_db.DbProviderFactory.CreateCommand();
            cmdRead.CommandType = CommandType.Text;
            cmdRead = m_db.GetSqlStringCommand(strquery);
            // A timeout of 0 means the command waits with no time limit.
            cmdRead.CommandTimeout = 0;
            IDataReader dr = m_db.ExecuteReader(cmdRead);

            List<HeaderGroup> lstHeader = new List<HeaderGroup>();
            List<TemplateFields> lsttempfield = new List<TemplateFields>();
            int iReadCount = 0;
            while (dr.Read())
            {
                // iReadCount tells whether this is the first row. The first row creates one entry
                // per caption, and every later row appends to the entry that has the same caption.
                iReadCount++;
                if (iMasterTypeId == Convert.ToInt32(MasterTypeId.Ingredient) || iMasterTypeId == Convert.ToInt32(MasterTypeId.Allergen))
                {
                    for (int i = 0; i < lstColumnNames.Count; i++)
                    {
                        string strCaption = Convert.ToString(lstColumnNames[i].Tag);
                        // ID holds the field's data type, copied from arrFields when the select
                        // list was built.
                        if (lstColumnNames[i].ID == 8 || lstColumnNames[i].ID == 9)
                        {
                            if (lstColumnNames[i].Name.Substring((lstColumnNames[i].Name.Length - 4), 4) == "Name")
                            {
                                if (iReadCount > 1)
                                {
                                    // A later row only adds a value when an entry with this
                                    // caption already exists, so a caption that got no entry on
                                    // the first row collects nothing.
                                    if (lsttempfield.Where(s => s.Name == strCaption).Count()>0)
                                    {
                                        // Values is an object array, so each append copies it to a
                                        // list, adds the value and stores a new array. For
                                        // example, two rows with captions "Name" = X and Y end as
                                        // Values {X, Y}.
                                        List<object> lstValues = ((object[])lsttempfield.Where(s => s.Name == strCaption).First().Values).ToList();
                                        lstValues.Add(dr[lstColumnNames[i].Name]);

                                        lsttempfield.Where(s => (s.Name == strCaption)).First().Values = lstValues.ToArray();
                                    }
                                }
                                else
                                {
                                    // The first row starts the entry with this row's value for the
                                    // column.
                                    lsttempfield.Add(new TemplateFields { Name = Convert.ToString(lstColumnNames[i].Tag), Values = new object[] { dr[lstColumnNames[i].Name] } });
                                }
                            }
                        }
                        else
                        {
                            if (iReadCount > 1)
                            {
                                if (lsttempfield.Where(s => s.Name == strCaption).Count() > 0)
                                {
                                    List<object> lstValues = ((object[])lsttempfield.Where(s => s.Name == strCaption).First().Values).ToList();
                                    lstValues.Add(dr[lstColumnNames[i].Name]);

                                    lsttempfield.Where(s => (s.Name == strCaption)).First().Values = lstValues.ToArray();
                                }
                            }
                            else
                            {

                                // For data type 4, only the first row's value is cut at its first
                                // space. Later rows append the raw column value.
                                if (lstColumnNames[i].ID == 4)
                                {
                                    
                                    // A database null is read as an empty string. An empty value
                                    // adds no entry.
                                    string tempName = Convert.ToString(dr[lstColumnNames[i].Name] == DBNull.Value ? "" :  dr[lstColumnNames[i].Name]);

                                    if (tempName.Length > 0)
                                    {
                                        // For example, "Red Onion" stores "Red". A value with no
                                        // space is stored whole.
                                        string[] splitName = tempName.Split(' ');

                                        if (splitName != null && splitName.Length > 0)
                                            lsttempfield.Add(new TemplateFields { Name = Convert.ToString(lstColumnNames[i].Tag), Values = new object[] { splitName[0] } });
                                    }
                                }
                                else
                                {
                                    lsttempfield.Add(new TemplateFields { Name = Convert.ToString(lstColumnNames[i].Tag), Values = new object[] { dr[lstColumnNames[i].Name] } });
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Each row adds three separate entries. Two rows therefore give six entries,
                    // with each name appearing twice.
                    lsttempfield.Add(new TemplateFields { Name = "Quantity", Values = new object[] { dr["iQuantity"] } });
                    lsttempfield.Add(new TemplateFields { Name = "Name", Values = new object[] { dr["sName"] } });
                    lsttempfield.Add(new TemplateFields { Name = "Code", Values = new object[] { dr["sCode"] } });
                }
            }
            dr.Close();
            // When no rows are read, the list stays empty and no group is added.
            if ((lsttempfield?.Count ?? 0) > 0)
            {
                HeaderGroup hp = new HeaderGroup { GroupName = "Print Label", Fields = lsttempfield.ToArray() };
                lstHeader.Add(hp);
            }
            return lstHeader;
        }

        public string[] GetFieldNamesfromView(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            List<string> lst=new List<string>();
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                string sql;

                // Unlike PrintMasterLabel, this method takes the view name from
                // GetViewNameByMasterTypeId.
                string strTableName = GetViewNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strError);

                // The READUNCOMMITTED table hint is left out when m_bMemory is set.
                string strNoLock = m_bMemory ? "" : "WITH(READUNCOMMITTED)";

                // The condition 1=0 returns no rows, but the reader still exposes the view's full
                // column list.
                sql = string.Format("Select * from {0} {1} where 1=0", strTableName, strNoLock);

                var cmdRead = m_db.GetSqlStringCommand(sql);
                cmdRead.CommandTimeout = 0;
                IDataReader dr = m_db.ExecuteReader(cmdRead);

                // Column names listed here are never returned. The match is exact and
                // case-sensitive.
                string[] blockedTypes = new string[] {"iEditingLocation"
                                                      ,"iParentId"
                                                      ,"iSequence"
                                                      ,"iAuthStatus"
                                                      ,"iLevel"
                                                      ,"iTreeId"
                                                      ,"iMasterId"
                                                      ,"bGroup"
                                                      ,"iStatus"
                                                      ,"bDoNotRestrict"
                                                      ,"iLocationId"
                                                      ,"bEditedFrom"
                                                      ,"iCreatedBy"
                                                      ,"iCreatedByName"
                                                      ,"iCreatedDate"
                                                      ,"iModifiedBy"
                                                      ,"iModifiedByName"
                                                      ,"iModifiedDate"
                                                      ,"iModifiedByDate"
                                                      ,"iClosingDate"
                                                      ,"bAllowOtherCompaniesToViewRecord"
                                                      ,"iSyncReceivedDate"
                                                      ,"pImageName"
                                                     };

                // Column order in the result follows the order of the view's columns.
                for (int i = 0; i < dr.FieldCount; i++)
                {
                    string strName = dr.GetName(i);
                    if (!blockedTypes.Contains(strName)) lst.Add(strName);
                }

                dr.Close();
                // This closes the command's connection as well as the reader.
                cmdRead.Connection.Close();
            }
            catch (Exception Ex)
            {
                // A failure is logged to strImportLogBC and not rethrown. strError is not set
                // here.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                                DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + Ex.ToString()));                
                // Returns the names gathered before the failure, which is an empty array if the
                // query itself failed.
                return lst.ToArray();
            }
            return lst.ToArray();
        }

        private static string QuoteColumnName(string strName)
        {
            // Wraps the name in square brackets and doubles any "]" inside it, so "a]b" becomes
            // "[a]]b]". A null name becomes "[]".
            return "[" + (strName ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
