/*
 * Builds descriptions of extra fields for several master types and then saves them in a single
 * pass. CreateMasterExtraFields always queues one field for master type 1 and one for master type
 * 2. It then adds more groups depending on its arguments: a country link (plus PIN, and GSTIN if
 * asked) for the shipping address master, a long set of address and contact fields for the iMETag
 * master, an eTIN field or a service call for e-commerce, and address fields for the
 * iExpImpPointPIN master. Some branches first ask the Masters service to run its own field
 * creation, and the shipping branch also makes sure an "NA" record exists. MasterFieldCreation
 * then resolves each group's tab, drops fields that already exist, numbers the rest from the tab's
 * next field order and saves each one in-process or through the Masters service.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns false only when an exception escapes to the outer catch. A failed or empty save
        /// inside MasterFieldCreation still returns true and only reports through strError.
        /// iShippingAddress chooses the shipping branch: 0 adds nothing, 1 puts the country field
        /// on master type 1, and 2 or more is treated as the shipping master's own type id. iMETag,
        /// iEComTag and iExpImpPointPIN likewise act as master type ids when positive, except that
        /// iEComTag 1 means the account master.
        /// </summary>
        public bool CreateMasterExtraFields(int CompId, int iMETag, int iEComTag, int iExpImpPointPIN, bool bShipMasterValidateGSTIN, int iShippingAddress, string sShippingAddressName, ref string strError)
        {
            try
            {
                // The same string is passed by ref to every GetMasterTypeId call and later serves
                // as MasterFieldCreation's error argument. Whatever it holds after that call is
                // what gets logged and copied into strError.
                string strMastType = string.Empty;
                // Collects one entry per target master and tab. Nothing is written until
                // MasterFieldCreation receives the whole list at the end, so a group added by any
                // branch below is saved together with the rest.
                List<ClsMasterFieldsCreation> lstFieldsCreation = new List<ClsMasterFieldsCreation>();
                // Queued on every call. The default value alternates a number and a caption,
                // "0,Normal", then "1,Compound Trader" and so on, giving 15 pairs numbered 0 to
                // 14.
                lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                {
                    iMasterTypeId = 1,
                    sMasterName = "Account",
                    sTabCaption = "GST",
                    MasterFields = new List<ClsMasterFields>() { 
                        new ClsMasterFields()
                        {
                            // Data type 9 is not 12, so MasterFieldCreation saves this field
                            // through its plain branch, with the default value string and display
                            // control 2 passed as given.
                            iDataTypeId = 9,
                            sFieldCaption = "Type of Tax payers",
                            sFieldName = "TypeofTaxpayers",
                            MaxSize = 50,
                            ReadOnly = false,
                            sDefaultValue="0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer",
                            iDisplayControlId = 2
                        }
                    }
                });
                // Also queued on every call, on the product master (type 2), with a two-pair
                // default value numbered 0 and 1.
                lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                {
                    iMasterTypeId = 2,
                    sMasterName = "Product",
                    sTabCaption = "GST",
                    MasterFields = new List<ClsMasterFields>() { 
                        new ClsMasterFields()
                        {
                            iDataTypeId = 9,
                            sFieldCaption = "ECom Product",
                            sFieldName = "EComProduct",
                            MaxSize = 50,
                            ReadOnly = false,
                            sDefaultValue="0,NA,1,Sec 9(5) notified",
                            iDisplayControlId = 2
                        }
                    }
                });

                // With value 1 there is no separate shipping master, so the country link is placed
                // on the account master (type 1) instead.
                if (iShippingAddress == 1)
                {
                    // The resolved Country master type id becomes the field's iMasterTypeId, which
                    // MasterFieldCreation later sends as LinkMasterId.
                    int iGSTCountry = objBLGen.GetMasterTypeId(CompId, "Country", "Core", ref strMastType);
                    lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                    {
                        iMasterTypeId = 1,
                        sMasterName = "Account",
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>() { 
                        new ClsMasterFields()
                        {
                            // Data type 12 is the one MasterFieldCreation turns into a link field,
                            // whose value column is iMasterId and display column is sName of the
                            // linked master.
                            iDataTypeId = 12,
                            sFieldCaption = "Country",
                            sFieldName = "iGSTCountry",
                            MaxSize = 4,
                            ReadOnly = false,
                            iMasterTypeId = iGSTCountry,
                            iDisplayControlId = 4
                        }
                    }
                    });
                }
                else if (iShippingAddress >= 2)
                {
                    VoucherWiz objvw = new VoucherWiz();
                    // Asks the Masters service to run its own field creation for the shipping
                    // master id. Only an empty Message is logged as success; any other message is
                    // ignored and the method continues to queue the local fields.
                    Output oData = Connection.CallServeRequest(ServiceType.Masters, new object[] { MastersMethods.GSTFieldCreationShippingAddress, iShippingAddress });
                    if (oData.Message == "")
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] CreateMasterExtraFields : GSTFieldCreationShippingAddress - Success");
                    }
                    // The Country type is looked up again here because the value from the
                    // iShippingAddress == 1 branch is scoped to that block.
                    int iGSTCountry = objBLGen.GetMasterTypeId(CompId, "Country", "Core", ref strMastType);
                    // The GSTIN field (up to 16 characters) is added only when
                    // bShipMasterValidateGSTIN is set. Both variants carry the country link and a
                    // 6-character PIN.
                    if (bShipMasterValidateGSTIN)
                    {
                        // This group targets the shipping master by its type id alone, with an
                        // empty master name, on a tab captioned "GST".
                        lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                        {
                            iMasterTypeId = iShippingAddress,
                            sMasterName = "",
                            sTabCaption = "GST",
                            MasterFields = new List<ClsMasterFields>() { 
                                new ClsMasterFields()
                                {
                                    iDataTypeId = 12,
                                    sFieldCaption = "Country",
                                    sFieldName = "iGSTCountry",
                                    MaxSize = 4,
                                    ReadOnly = false,
                                    iMasterTypeId = iGSTCountry,
                                    iDisplayControlId = 4
                                },
                                new ClsMasterFields()
                                {
                                    iDataTypeId = 0,
                                    sFieldCaption = "PIN",
                                    sFieldName = "PIN",
                                    MaxSize = 6,
                                    ReadOnly = false
                                },
                                new ClsMasterFields()
                                {
                                    iDataTypeId = 0,
                                    sFieldCaption = "GSTIN",
                                    sFieldName = "GSTIN",
                                    MaxSize = 16,
                                    ReadOnly = false
                                }
                            }
                        });
                    }
                    else
                    {
                        // Same group as above without the GSTIN field.
                        lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                        {
                            iMasterTypeId = iShippingAddress,
                            sMasterName = "",
                            sTabCaption = "GST",
                            MasterFields = new List<ClsMasterFields>() { 
                                new ClsMasterFields()
                                {
                                    iDataTypeId = 12,
                                    sFieldCaption = "Country",
                                    sFieldName = "iGSTCountry",
                                    MaxSize = 4,
                                    ReadOnly = false,
                                    iMasterTypeId = iGSTCountry,
                                    iDisplayControlId = 4
                                },
                                new ClsMasterFields()
                                {
                                    iDataTypeId = 0,
                                    sFieldCaption = "PIN",
                                    sFieldName = "PIN",
                                    MaxSize = 6,
                                    ReadOnly = false
                                }
                            }
                        });
                    }
                    // Ensures the shipping master has a record named "NA". Any exception in this
                    // block is logged and swallowed, so field creation for the other groups still
                    // goes ahead.
                    int iNA = 0;
                    string sReturnData = string.Empty;
                    try
                    {
                        // The table name is built by prefixing the shipping master's name; for
                        // example, "ShipAddr" gives "vmCore_ShipAddr". The lookup searches that
                        // table for a record named "NA".
                        iNA = objBLGen.GetMasterId(CompId, "vmCore_" + sShippingAddressName, "NA", ref strError);
                        // A result of zero or less is taken to mean the record is missing, and a
                        // new one is created.
                        if (iNA <= 0)
                        {
                            MasterGeneration objMg = new MasterGeneration(CompId);
                            MasterAPI objMaster = new MasterAPI();
                            // The record is built as a non-group entry on the shipping master
                            // type, with name and code both "NA", language 0 and user 1.
                            objMaster.MasterTypeId = iShippingAddress;
                            objMaster.LanguageId = 0;
                            objMaster.UserId = 1;
                            objMaster.Name = "NA";
                            objMaster.Code = "NA";
                            objMaster.IsGroup = false;
                            // Sends the record to the Masters service through SaveMasterFromJSON.
                            Output oMasterData = Connection.CallServeRequest(ServiceType.Masters, new object[] { MastersMethods.SaveMasterFromJSON, objMaster, sReturnData });
                            if (!string.IsNullOrEmpty(sReturnData))
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Shipping Tag(NA) : CallServeRequest - " + sReturnData);
                            }
                            // ReturnData is read as the new record's id, and 0 is logged as a
                            // failed creation. A non-numeric ReturnData makes Convert.ToInt32
                            // throw, and the catch below logs that.
                            int iNew_MasterId = Convert.ToInt32(oMasterData.ReturnData);
                            if (iNew_MasterId == 0)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Shipping Tag(NA) creation failed.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Shipping Tag(NA) Creation : " + ex.Message);
                    }
                }

                // For a positive iMETag, the service first runs its own field creation for that
                // master. After that, 18 fields are queued locally on its "GST" tab.
                if (iMETag > 0)
                {
                    Output oData = Connection.CallServeRequest(ServiceType.Masters, new object[] { MastersMethods.GSTFieldCreationGSTTag, iMETag });
                    if (oData.Message == "")
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] CreateMasterExtraFields : GSTFaTagFieldsCreation - Success");
                    }
                    // State and City type ids feed link fields. City is always declared as type
                    // 12, even when the lookup returns 0. OLD State becomes a type 12 link with
                    // display control 4 only when iState is positive; otherwise it falls back to
                    // type 0 with display control 0 and is saved through the plain branch.
                    int iState = objBLGen.GetMasterTypeId(CompId, "State", "Core", ref strMastType);
                    int iCity = objBLGen.GetMasterTypeId(CompId, "City", "Core", ref strMastType);
                    // No master name is set on this group, so AddField.MasterName receives the
                    // property's default value.
                    lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                    {
                        iMasterTypeId = iMETag,
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>() { 
                            new ClsMasterFields()
                            {
                                // Most fields here use type 0 with a MaxSize that caps their
                                // length. The two ATO fields use type 6 with MaxSize 2.
                                iDataTypeId = 0,
                                sFieldCaption = "Legal Name",
                                sFieldName = "LegalName",
                                MaxSize = 100,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 6,
                                sFieldCaption = "ATO (Last FY)",
                                sFieldName = "ATOLastFY",
                                MaxSize = 2,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 6,
                                sFieldCaption = "ATO (Apr-June2017)",
                                sFieldName = "ATOAprJune2017",
                                MaxSize = 2,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Voucher prefix",
                                sFieldName = "Voucherprefix",
                                MaxSize = 60,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "GSTN User",
                                sFieldName = "GSTNUser",
                                MaxSize = 20,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Contact Person",
                                sFieldName = "ContactPerson",
                                MaxSize = 100,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Address",
                                sFieldName = "Address",
                                MaxSize = 200,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Address1",
                                sFieldName = "Address1",
                                MaxSize = 200,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Mobile",
                                sFieldName = "Mobile",
                                MaxSize = 20,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Phone",
                                sFieldName = "Phone",
                                MaxSize = 20,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 12,
                                sFieldCaption = "City",
                                sFieldName = "iCity",
                                MaxSize = 4,
                                ReadOnly = false,
                                iMasterTypeId = iCity,
                                iDisplayControlId = 4
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "PIN",
                                sFieldName = "PIN",
                                MaxSize = 6,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "District",
                                sFieldName = "District",
                                MaxSize = 60,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Email",
                                sFieldName = "Email",
                                MaxSize = 100,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "OLD GSTIN",
                                sFieldName = "OLDGSTIN",
                                MaxSize = 16,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = iState>0? 12 : 0,
                                sFieldCaption = "OLD State",
                                sFieldName = "OLDState",
                                MaxSize = 4,
                                ReadOnly = false,
                                iMasterTypeId = iState,
                                iDisplayControlId = iState>0? 4 : 0
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Branch IFSC",
                                sFieldName = "BranchIFSC",
                                MaxSize = 30,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "UPI ID",
                                sFieldName = "UPIID",
                                MaxSize = 100,
                                ReadOnly = false
                            }
                        }
                    });
                }
                // With value 1, the eTIN field goes directly on the account master. With 2 or
                // more, only the service call runs and no field is queued locally.
                if (iEComTag == 1)
                {
                    lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                    {
                        iMasterTypeId = 1,
                        sMasterName = "Account",
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>() { 
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "eTIN",
                                sFieldName = "eTIN",
                                MaxSize = 60,
                                ReadOnly = false
                            }
                        }
                    });
                }
                else if (iEComTag >= 2)
                {
                    // Server-side field creation for the e-commerce master id. As with the other
                    // service calls, only an empty Message is logged; a non-empty one is not acted
                    // on.
                    Output oData = Connection.CallServeRequest(ServiceType.Masters, new object[] { MastersMethods.GSTFieldCreationECom, iEComTag });
                    if (oData.Message == "")
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] CreateMasterExtraFields : GSTFieldCreationECom - Success");
                    }
                }
                // A positive id adds five address fields on a tab captioned "General" rather than
                // "GST". City and State each become type 12 links only when their own lookup
                // returned a positive id; otherwise they are plain type 0 fields.
                if (iExpImpPointPIN > 0)
                {
                    int iState = objBLGen.GetMasterTypeId(CompId, "State", "Core", ref strMastType);
                    int iCity = objBLGen.GetMasterTypeId(CompId, "City", "Core", ref strMastType);
                    lstFieldsCreation.Add(new ClsMasterFieldsCreation()
                    {
                        iMasterTypeId = iExpImpPointPIN,
                        sTabCaption = "General",
                        MasterFields = new List<ClsMasterFields>() { 
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Address1",
                                sFieldName = "Address1",
                                MaxSize = 200,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "Address2",
                                sFieldName = "Address2",
                                MaxSize = 200,
                                ReadOnly = false
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = iCity>0? 12 : 0,
                                sFieldCaption = "City",
                                sFieldName = "City",
                                MaxSize = 4,
                                ReadOnly = false,
                                iMasterTypeId = iCity,
                                iDisplayControlId = iCity>0? 4 : 0
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = iState>0? 12 : 0,
                                sFieldCaption = "State",
                                sFieldName = "State",
                                MaxSize = 4,
                                ReadOnly = false,
                                iMasterTypeId = iState,
                                iDisplayControlId = iState>0? 4 : 0
                            },
                            new ClsMasterFields()
                            {
                                iDataTypeId = 0,
                                sFieldCaption = "PIN",
                                sFieldName = "PIN",
                                MaxSize = 6,
                                ReadOnly = false
                            }
                        }
                    });
                }

                if (lstFieldsCreation.Count > 0)
                {
                    // A false result means no field was saved across all groups, including the
                    // case where every field already existed, or that MasterFieldCreation caught
                    // an exception. In either case, a non-empty strMastType is logged and copied
                    // into strError.
                    if (!MasterFieldCreation(CompId, lstFieldsCreation, ref strMastType))
                    {
                        if (strMastType != string.Empty)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] CreateMasterExtraFields : MasterFieldCreation - " + strMastType);
                            strError = strMastType;
                        }
                    }
                }
                // Reached whether or not any field was saved, so callers must inspect strError to
                // tell a partial or empty save from full success.
                return true;
            }
            catch (Exception ex)
            {
                // Catches anything thrown while building the list or calling the services. The
                // message goes into strError and the method returns false.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetGSTFields : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Saves each group's fields one at a time and returns true if at least one field was saved
        /// across all groups. It replaces each group's MasterFields with the filtered list, so the
        /// caller's objects show which fields were actually attempted. strError is handed to the
        /// in-process save and is overwritten if an exception is caught.
        /// </summary>
        public bool MasterFieldCreation(int iCompId, List<ClsMasterFieldsCreation> lstMasterFieldsCreation, ref string strError)
        {
            try
            {
                // Used only on the in-process save path below.
                MasterCustomization objMC = new MasterCustomization();
                string sqerrmsg = string.Empty;
                bool bFlag = false;
                // A running total of successful saves across every group. It only decides the
                // return value and is never reset between groups.
                int Count = 0;
                for (int k = 0; k < lstMasterFieldsCreation.Count; k++)
                {
                    // Both values are reset for each group. iTabId stays 0 when no tab with that
                    // caption exists on that master, and the fields are still saved with TabId 0.
                    int iTabId = 0, NewFieldOrder = 0;
                    // Single quotes in the caption are doubled and a null caption is treated as
                    // empty. For caption "GST" on type 1, the filter reads sCaption = 'GST' and
                    // iMasterId = 1.
                    System.Data.DataSet ds = objBLReg.GetData("select iTabId from cCore_MasterTabs where sCaption = '" + (lstMasterFieldsCreation[k].sTabCaption ?? string.Empty).Replace("'", "''") + "' and iMasterId = " + lstMasterFieldsCreation[k].iMasterTypeId.ToString(), ref sqerrmsg, iCompId);
                    // A null DataSet is treated as a failed query; the error text is logged if
                    // present and the group continues with tab 0.
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // If several tabs on the same master share the caption, only the first
                            // returned row is used.
                            iTabId = Convert.ToInt32(ds.Tables[0].Rows[0]["iTabId"].ToString());
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(sqerrmsg))
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] MasterFieldCreation : GetData - " + sqerrmsg);
                        }
                    }
                    // A group with no fields is skipped entirely and adds nothing to Count.
                    if (lstMasterFieldsCreation[k].MasterFields.Count > 0)
                    {
                        var t = lstMasterFieldsCreation[k].MasterFields;
                        // Joins the names with "','" between them; for example, PIN and GSTIN give
                        // PIN','GSTIN.
                        var strVal = string.Join("','", t.Select(x => x.sFieldName));
                        // For a single-field group, the join has no separator, so the condition
                        // holds and strVal is set to that field's name. Multi-field joins always
                        // contain a comma and are kept as built.
                        if (!(strVal.Contains(",") && (lstMasterFieldsCreation[k].MasterFields.Count > 1)))
                        {
                            strVal = lstMasterFieldsCreation[k].MasterFields[0].sFieldName;
                        }
                        // The fields returned here are removed from the group before saving. An
                        // empty list means nothing is removed.
                        var list = objBLGen.CheckMatserFields(strVal, iTabId, ref sqerrmsg);
                        if (list.Count > 0)
                        {
                            // Except keeps only fields not equal to any returned one, under
                            // ClsMasterFields' equality. It also drops duplicates within the
                            // group, and the filtered list replaces the group's original one.
                            lstMasterFieldsCreation[k].MasterFields = t.Except(list).ToList();
                        }
                        else
                        {
                            // An empty list is normal when no field exists yet. It is logged only
                            // if the check also left an error message.
                            if (!string.IsNullOrEmpty(sqerrmsg))
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] MasterFieldCreation : CheckMatserFields - " + sqerrmsg);
                            }
                        }
                        // If every field was filtered out, this loop does not run and the group
                        // saves nothing.
                        for (int j = 0; j < lstMasterFieldsCreation[k].MasterFields.Count; j++)
                        {
                            // The next field order is fetched once per group and then incremented
                            // only after a successful save. For example, if the next order is 15
                            // and the first save succeeds, the second field gets 16; if that save
                            // fails, the third field also gets 16.
                            if (j == 0)
                            {
                                NewFieldOrder = objBLGen.GetNewMatserFieldOrder(iTabId, ref sqerrmsg);
                                if (!string.IsNullOrEmpty(sqerrmsg))
                                {
                                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] MasterFieldCreation : GetNewMatserFieldOrder - " + sqerrmsg);
                                }
                            }
                            Focus.Masters.DataStructs.AddField objAF = new Focus.Masters.DataStructs.AddField();
                            // Only type 12 receives link settings: the linked master id comes from
                            // the field's iMasterTypeId, values come from iMasterId, display comes
                            // from sName, and iMasterId, sName and sCode are listed as mandatory
                            // columns. All other types send the same details without link
                            // settings.
                            if (lstMasterFieldsCreation[k].MasterFields[j].iDataTypeId == 12)
                            {
                                objAF.FieldsDetails = new Focus.Masters.DataStructs.Fields()
                                {
                                    DataTypeId = lstMasterFieldsCreation[k].MasterFields[j].iDataTypeId,
                                    FieldCaption = lstMasterFieldsCreation[k].MasterFields[j].sFieldCaption,
                                    FieldName = lstMasterFieldsCreation[k].MasterFields[j].sFieldName,
                                    FieldOrder = NewFieldOrder,
                                    MaxSize = lstMasterFieldsCreation[k].MasterFields[j].MaxSize,
                                    ReadOnly = lstMasterFieldsCreation[k].MasterFields[j].ReadOnly,
                                    DefaultValue = lstMasterFieldsCreation[k].MasterFields[j].sDefaultValue,
                                    DisplayControlId = lstMasterFieldsCreation[k].MasterFields[j].iDisplayControlId,
                                    LinkMasterId = lstMasterFieldsCreation[k].MasterFields[j].iMasterTypeId,
                                    LinkValueField = "iMasterId",
                                    LinkDisplayField = "sName",
                                    MandatoryFields = "iMasterId,sName,sCode"
                                };
                            }
                            else
                            {
                                objAF.FieldsDetails = new Focus.Masters.DataStructs.Fields()
                                {
                                    DataTypeId = lstMasterFieldsCreation[k].MasterFields[j].iDataTypeId,
                                    FieldCaption = lstMasterFieldsCreation[k].MasterFields[j].sFieldCaption,
                                    FieldName = lstMasterFieldsCreation[k].MasterFields[j].sFieldName,
                                    FieldOrder = NewFieldOrder,
                                    MaxSize = lstMasterFieldsCreation[k].MasterFields[j].MaxSize,
                                    ReadOnly = lstMasterFieldsCreation[k].MasterFields[j].ReadOnly,
                                    DefaultValue = lstMasterFieldsCreation[k].MasterFields[j].sDefaultValue,
                                    DisplayControlId = lstMasterFieldsCreation[k].MasterFields[j].iDisplayControlId
                                };
                            }
                            // Master name, type id, tab caption and the resolved tab id come from
                            // the group and are identical for each of its fields. Table id, view
                            // id and table name are always sent as zero or empty.
                            objAF.MasterName = lstMasterFieldsCreation[k].sMasterName;
                            objAF.MasterTypeId = lstMasterFieldsCreation[k].iMasterTypeId;
                            objAF.TabCaption = lstMasterFieldsCreation[k].sTabCaption;
                            objAF.TabId = iTabId;
                            objAF.TableId = 0;
                            objAF.ViewId = 0;
                            objAF.TableName = "";
                            // A non-null AppDomainAppId indicates an ASP.NET-hosted domain, where
                            // the save runs in-process. Otherwise the request goes through the
                            // Masters service.
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                            {
                                // On this path the company id is read from the session's CompanyId
                                // entry, not from iCompId. A return of 1 counts as success; any
                                // other value leaves both Count and the field order unchanged.
                                int i = objMC.SaveExtraField(objAF, ref strError, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), false);
                                if (i == 1)
                                {
                                    Count = Count + 1;
                                    NewFieldOrder = NewFieldOrder + 1;
                                }
                            }
                            else
                            {
                                // Service path: ReturnData of 1 counts as success, just as in the
                                // in-process branch.
                                Output oData = Connection.CallServeRequest(ServiceType.Masters, new object[] { MastersMethods.SaveExtraField, objAF });
                                if (Convert.ToInt32(oData.ReturnData) == 1)
                                {
                                    Count = Count + 1;
                                    NewFieldOrder = NewFieldOrder + 1;
                                }
                            }
                        }
                    }
                }
                // True as soon as any single save succeeded, even if other fields or groups
                // failed.
                if (Count > 0)
                {
                    bFlag = true;
                }
                return bFlag;
            }
            catch (Exception ex)
            {
                // An exception stops all remaining groups, while fields already saved stay saved.
                // The message is written to strError and the method returns false.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] MasterFieldCreation : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }
    }
}
