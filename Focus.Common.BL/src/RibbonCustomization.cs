/*
 * Stores and loads per-form ribbon layouts kept in three tables: cCore_Ribbon holds a row per form
 * and user, cCore_RibbonGroups holds its groups and cCore_RibbonButtons holds each group's
 * buttons. SaveRibbonDetails replaces one user's layout for one form in a single transaction,
 * writing parents before children and passing each new row's identity on to its children.
 * GetRibbonDetails rebuilds a RibbonStructure from those rows, and DeleteRibbonDetails removes
 * every layout whose form name starts with a voucher type number. Both writers delete buttons,
 * then groups, then ribbons, following the id links between the tables.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Common.BL
{
    public class RibbonCustomization : IRibbonCustomization
    {
        /// <summary>
        /// Replaces the stored ribbon of iUserId for objData.FormName with the groups and buttons
        /// in objData. The three deletes and all the inserts share objTrans, so either the whole
        /// new layout is stored or, after a rollback, the old one stays. Exceptions do not reach
        /// the caller, and the method returns normally either way.
        /// </summary>
        public void SaveRibbonDetails(RibbonStructure objData, int iUserId,int CompanyId)
        {
            Database objDb = null;
            DbTransaction objTrans = null;
            DbCommand objDBCom = null;
            DbConnection objCon = null;
            string sSQL = null;
            string sSQL1 = null;
            
            int i = 0;
            int k = 0;
            int iFormId = 0;
            int iRibbonId = 0;
            System.Text.StringBuilder objStr = new System.Text.StringBuilder();
            try
            {
                objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(CompanyId);
                objCon = objDb.CreateConnection();
                objCon.Open();
                objTrans = objCon.BeginTransaction();
                //Removal of old Ribbon and on the fly grouping of the buttons based on form and userid
                sSQL = string.Format("delete from  cCore_RibbonButtons where iGroupId in (select iGroupId  from  cCore_RibbonGroups where iRibbonId  in (select iRibbonId  from cCore_Ribbon where iUserId={0} and sFormName=@p1))",iUserId);
                // Buttons are deleted before groups, and groups before the ribbon, because each
                // delete finds its rows through the parent table's ids, which must still exist at
                // that point.
                objDBCom = objDb.GetSqlStringCommand(sSQL);
                objDb.AddInParameter(objDBCom, "@p1", DbType.String, objData.FormName ?? string.Empty);
                objDb.ExecuteNonQuery(objDBCom, objTrans);
                sSQL = string.Format("delete from cCore_RibbonGroups where iRibbonId in (select iRibbonId  from cCore_Ribbon where iUserId={0} and sFormName=@p1)",iUserId);
                objDBCom = objDb.GetSqlStringCommand(sSQL);
                objDb.AddInParameter(objDBCom, "@p1", DbType.String, objData.FormName ?? string.Empty);
                objDb.ExecuteNonQuery(objDBCom, objTrans);
                sSQL = string.Format("delete from cCore_Ribbon where iUserId={0} and sFormName=@p1",iUserId);
                objDBCom = objDb.GetSqlStringCommand(sSQL);
                objDb.AddInParameter(objDBCom, "@p1", DbType.String, objData.FormName ?? string.Empty);
                objDb.ExecuteNonQuery(objDBCom, objTrans);

                // Creating new Ribbon for that user, with the given form
                sSQL1 = string.Format("Insert into cCore_Ribbon (sFormName,iUserId) \r\n                Values (@p1,{0});SELECT @@IDENTITY",iUserId);
                objDBCom = objDb.GetSqlStringCommand(sSQL1);
                objDb.AddInParameter(objDBCom, "@p1", DbType.String, objData.FormName ?? string.Empty);
                // SELECT @@IDENTITY in the same batch returns the iRibbonId just generated. It
                // becomes the parent key for every group inserted below.
                iRibbonId = Convert.ToInt32(objDb.ExecuteScalar(objDBCom, objTrans));

                // A null RibbonGroup array throws here and lands in the catch, whose rollback
                // restores the old layout.
                for (i = 0; i < objData.RibbonGroup.Length; i++)
                {
                    objDBCom = (DbCommand)objDb.DbProviderFactory.CreateCommand();
                    // Creating new Ribbon group for the created Ribbon
                    sSQL1 = string.Format("Insert into cCore_RibbonGroups (iRibbonId,iSequence,iNoOfRows,iNoOfColumns,bCustomizable) Values ({0},{1},{2},{3},{4});SELECT @@IDENTITY", iRibbonId, objData.RibbonGroup[i].Sequence, objData.RibbonGroup[i].NoOfRow, objData.RibbonGroup[i].NoOfColumn, (objData.RibbonGroup[i].Customizabale)?1:0);
                    objDBCom = objDb.GetSqlStringCommand(sSQL1);
                    // Each group's new identity is kept in iFormId and written as iGroupId on that
                    // group's buttons, so buttons always attach to the group inserted just before
                    // them.
                    iFormId = Convert.ToInt32(objDb.ExecuteScalar(objDBCom, objTrans));

                    //inserting the empty buttons, if they are expanded by the user.
                    for (k = 0; k < objData.RibbonGroup[i].RibbonFormButtons.Length; k++)
                    {
                        // The boolean Tag is stored as 1 or 0 in bTag. Text values go through
                        // parameters, with null turned into an empty string.
                        sSQL1 = string.Format("insert into cCore_RibbonButtons(iGroupId,sButtonName,sButtonContent,iRow,iColumn,iRowSpan,iColumnSpan,iImageHeight,iTextImageRelation,sBGImageSource,sImageSource,bTag) values({0},@p1,@p2,{1},{2},{3},{4},{5},{6},@p3,@p4,{7})", iFormId, objData.RibbonGroup[i].RibbonFormButtons[k].Row, objData.RibbonGroup[i].RibbonFormButtons[k].Column, objData.RibbonGroup[i].RibbonFormButtons[k].RowSpan, objData.RibbonGroup[i].RibbonFormButtons[k].ColumnSpan, objData.RibbonGroup[i].RibbonFormButtons[k].ImageHeight, objData.RibbonGroup[i].RibbonFormButtons[k].TextImageRelation, objData.RibbonGroup[i].RibbonFormButtons[k].Tag ? 1 : 0);
                        objDBCom = objDb.GetSqlStringCommand(sSQL1);
                        objDb.AddInParameter(objDBCom, "@p1", DbType.String, objData.RibbonGroup[i].RibbonFormButtons[k].ButtonName ?? string.Empty);
                        objDb.AddInParameter(objDBCom, "@p2", DbType.String, objData.RibbonGroup[i].RibbonFormButtons[k].Content ?? string.Empty);
                        objDb.AddInParameter(objDBCom, "@p3", DbType.String, objData.RibbonGroup[i].RibbonFormButtons[k].BGImageSource ?? string.Empty);
                        objDb.AddInParameter(objDBCom, "@p4", DbType.String, objData.RibbonGroup[i].RibbonFormButtons[k].ImageSource ?? string.Empty);
                        objDb.ExecuteScalar(objDBCom, objTrans);
                    }
                }
                // Commit runs only after every group and button insert has succeeded.
                objTrans.Commit();
            }
            catch (Exception exp)
            {
                sSQL = exp.Message;
                objTrans.Rollback();
            }
            finally
            {
                if (objCon.State == ConnectionState.Open)
                    objCon.Close();
            }
        }

        /// <summary>
        /// Loads the ribbon stored for strFormName and returns null when none exists: with no row,
        /// ExecuteScalar returns null, Convert.ToInt32 turns that into 0, and objData is never
        /// created. When several rows share the form name, ExecuteScalar returns the iRibbonId of
        /// the first row read.
        /// </summary>
        public RibbonStructure GetRibbonDetails(string strFormName,int iUserId,int iCompanyId)
        {
            Database objDb = null;
            int i = 0;
            string sSQL = null;
            string value = string.Empty;
            DbCommand objDBCom = null;

            IDataReader IDR = null;
            int iFormId = 0;
            RibbonGroup objRGrp = null;
            System.Collections.Generic.List<RibbonGroup> arrGroup = null;
            System.Collections.Generic.List<RibbonFormButtons> arrFormbuttons = null;
            RibbonFormButtons objRF = null;
            RibbonStructure objData = null;
            try
            {
                objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                sSQL = "select iRibbonId from cCore_Ribbon where sFormName=@p1";
                objDBCom = objDb.GetSqlStringCommand(sSQL);
                objDb.AddInParameter(objDBCom, "@p1", DbType.String, strFormName ?? string.Empty);
                // iFormId holds a ribbon id here, and the groups below are selected by it.
                iFormId = Convert.ToInt32(objDb.ExecuteScalar(objDBCom));

                if (iFormId > 0)
                {
                    objData = new RibbonStructure();
                    objData.FormName = strFormName;
                    //To get the Groups in the Ribbon
                    sSQL = string.Format("select iGroupId,iRibbonId,iSequence,iNoOfRows,iNoOfColumns,bCustomizable from cCore_RibbonGroups where iRibbonId = {0}", iFormId);
                    objDBCom = objDb.GetSqlStringCommand(sSQL);
                    IDR = objDb.ExecuteReader(objDBCom);
                    arrGroup = new System.Collections.Generic.List<RibbonGroup>();
                    while (IDR.Read())
                    {
                        objRGrp = new RibbonGroup();
                        objRGrp.GroupID = Convert.ToInt32(IDR["iGroupId"]);
                        objRGrp.Sequence = Convert.ToInt32(IDR["iSequence"]);
                        objRGrp.NoOfRow = Convert.ToInt32(IDR["iNoOfRows"]);
                        objRGrp.NoOfColumn =Convert.ToInt32(IDR["iNoOfColumns"]);
                        objRGrp.Customizabale = Convert.ToBoolean(IDR["bCustomizable"]);                        
                        arrGroup.Add(objRGrp);
                        // Builds the comma list of group ids for the IN clause below. For groups
                        // 5, 7 and 9, value grows from "5" to "5,7" to "5,7,9".
                        value += (value.Length > 0 ? "," : string.Empty) + objRGrp.GroupID;
                    }
                    IDR.Close();
                    //To Get the buttons in the groups in the ribbon
                    sSQL = string.Format("select iGroupId,sButtonName,sButtonContent,iRow,iColumn,iRowSpan,iColumnSpan,iImageHeight,iTextImageRelation,sBGImageSource,sImageSource from cCore_RibbonButtons where iGroupId IN ({0}) order by bTag,iColumn,iRow ", value);
                    objDBCom = objDb.GetSqlStringCommand(sSQL);
                    IDR = objDb.ExecuteReader(objDBCom);
                    arrFormbuttons = new System.Collections.Generic.List<RibbonFormButtons>();
                    while (IDR.Read())
                    {
                        objRF =new RibbonFormButtons();
                        objRF.GroupID =Convert.ToInt32(IDR["iGroupId"]);
                        objRF.ButtonName = IDR["sButtonName"].ToString();
                        objRF.Content = IDR["sButtonContent"].ToString();
                        objRF.Row = Convert.ToInt32(IDR["iRow"]);
                        objRF.Column = Convert.ToInt32(IDR["iColumn"]);
                        objRF.RowSpan = Convert.ToInt32(IDR["iRowSpan"]);
                        objRF.ColumnSpan = Convert.ToInt32(IDR["iColumnSpan"]);
                        objRF.ImageHeight = Convert.ToInt32(IDR["iImageHeight"]);
                        objRF.TextImageRelation = Convert.ToInt32(IDR["iTextImageRelation"]);
                        objRF.BGImageSource = IDR["sBGImageSource"].ToString();
                        objRF.ImageSource = IDR["sImageSource"].ToString();

                        arrFormbuttons.Add(objRF);
                    }
                    IDR.Close();
                    // ToArray runs the Where filter at once, so the lambda reads arrGroup[i] with
                    // the current i rather than the value i has after the loop. A group without
                    // buttons gets an empty array.
                    for (i = 0; i < arrGroup.Count; i++)
                    {
                        // Seperating along buttons to the right group.
                        arrGroup[i].RibbonFormButtons = arrFormbuttons.Where(p => p.GroupID == arrGroup[i].GroupID).ToArray();
                    }
                    objData.RibbonGroup = arrGroup.ToArray();
                }
            }
            catch (Exception exp)
            {
                // An error is reported through FormName with a leading "!", also when the
                // failure happened before objData was created.
                objData = objData ?? new RibbonStructure();
                objData.FormName = "!" + exp.Message;
            }
            finally
            {
                if (objDBCom != null)
                {
                    if (objDBCom.Connection != null)
                    {
                        if (objDBCom.Connection.State != ConnectionState.Closed)
                        {
                            objDBCom.Connection.Close();
                        }
                    }
                }
            }

            // Callers get null when no ribbon is stored, a filled structure on success, or a
            // structure whose FormName starts with "!" on failure.
            return objData;
        }



        /// <summary>
        /// Deletes every ribbon whose sFormName begins with the digits of iVoucherType, together
        /// with its groups and buttons. It returns false on any exception and true otherwise. For
        /// iVoucherType 12 the pattern is LIKE '12%', which matches names starting with 12,
        /// including those starting with 120. The three deletes run without a transaction, so a
        /// failing delete does not undo the ones before it.
        /// </summary>
        public bool DeleteRibbonDetails(int iVoucherType,int iCompId)
        {
            Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);
            DbConnection conn = objDb.CreateConnection();
            DbCommand comm = null;
            IDataReader IDR = null;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder strRibbonId = new System.Text.StringBuilder();
            System.Text.StringBuilder sRibbonGroups = new System.Text.StringBuilder();
            string strSQL = string.Empty;
            try
            {
                conn.Open();                
                strSQL = string.Format("select iRibbonId from cCore_Ribbon where sFormName like '{0}%'", iVoucherType.ToString());
                comm = objDb.GetSqlStringCommand(strSQL);
                IDR = objDb.ExecuteReader(comm);
                while (IDR.Read())
                {
                    // Each id is appended with a trailing comma, which is removed afterwards.
                    // Ribbon ids 3 and 8 give "3,8," and then "(3,8)", ready for an IN clause.
                    strBuilder.Append(string.Format("{0},",IDR[0]));
                }
                if (strBuilder.Length > 0)
                {
                    strBuilder.Remove(strBuilder.Length - 1, 1);
                    strRibbonId.Append(string.Format("({0})", strBuilder));
                }
                // A new builder collects the group ids in the same way.
                strBuilder = new System.Text.StringBuilder();
                // With no matching ribbons nothing is deleted, and the method still returns true.
                if (strRibbonId.Length > 0)
                {
                    strSQL = string.Format("select iGroupId from cCore_RibbonGroups where iRibbonId in {0}", strRibbonId);
                    comm = objDb.GetSqlStringCommand(strSQL);
                    IDR = objDb.ExecuteReader(comm);
                    while (IDR.Read())
                    {
                        strBuilder.Append(string.Format("{0},", IDR[0]));
                    }
                    if (strBuilder.Length > 0)
                    {
                        strBuilder.Remove(strBuilder.Length - 1, 1);
                        sRibbonGroups.Append(string.Format("({0})", strBuilder));
                    }
                    // Deletes run from children to parents, in the same order as
                    // SaveRibbonDetails.
                    strSQL = string.Format("delete from cCore_RibbonButtons where iGroupId in {0}", sRibbonGroups);
                    comm = objDb.GetSqlStringCommand(strSQL);
                    objDb.ExecuteNonQuery(comm);
                    strSQL = string.Format("delete from cCore_RibbonGroups where iGroupId in {0}", sRibbonGroups);
                    comm = objDb.GetSqlStringCommand(strSQL);
                    objDb.ExecuteNonQuery(comm);
                    strSQL = string.Format("delete from cCore_Ribbon where iRibbonId in {0}", strRibbonId);
                    comm = objDb.GetSqlStringCommand(strSQL);
                    objDb.ExecuteNonQuery(comm);
                }
                
            }
            catch
            {
                return false;
            }
            finally
            {
                conn.Close();
            }
            return true;
        }

    }
}
