/*
 * Decides which extra GST fields a voucher type still lacks and queues their definitions for
 * creation. VoucherAddInFieldsCreation runs a series of independent sections keyed on the voucher
 * kind (iTypeofVoucher), the business type text sBtype, the nature of the document and global
 * flags on BL_General. Each candidate field is queued only when objBLGen.CheckVoucherHdrBodyFlds
 * reports it missing. After the sections, QR fields may be created directly for B2C invoices, and
 * the queued list is then passed to Focus8FieldCreation in a single call. A voucher can match
 * several sections, so its fields accumulate from all of them.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using FControls;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using DradeVel.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using iTextSharp.text;
using System;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Builds the list of extra voucher fields for one voucher type and hands it to
        /// Focus8FieldCreation. The voucher nature, sBtype and the global popup flags decide which
        /// fields are added. Returns false and fills strError when an exception is caught. It also
        /// returns false, with strError left unchanged, when the delivery-note voucher lookup
        /// yields null.
        /// </summary>
        public bool VoucherAddInFieldsCreation(int iCompId, int iVType, bool bGroup, int iTypeofVoucher, string sBtype, int iNatureOfDoc, IDNameTag objeTIN, ref string strError)
        {
            // str receives the error text from every check and lookup in this method and is
            // overwritten by each call. It is never copied to strError, so only exceptions and the
            // preference and QR steps report through strError.
            string str = string.Empty;
            try
            {
                // sSql is passed to Focus8FieldCreation as its first argument and is not assigned
                // anywhere else in this method.
                string sSql = string.Empty;
                // objVouFlds collects every missing field definition. Nothing is created until the
                // Focus8FieldCreation call at the end, so an exception or an early return discards
                // the whole list.
                List<ClsVoucherFieldsCreation> objVouFlds = new List<ClsVoucherFieldsCreation>();

                #region Regular Sales

                // When the global flag is set, credit and debit notes get their invoice reference
                // fields in the body rather than the header. This flag also selects the
                // item/invoice branch further down.
                bool bCrDrBodyPop = false;
                if (BL_General.bCrDrbodyFlds)
                {
                    if (iTypeofVoucher == (int)FTypeOfVoucher.CreditNote || iTypeofVoucher == (int)FTypeOfVoucher.DebitNote)
                    {
                        bCrDrBodyPop = true;
                    }
                }
                // Sales and Assembly vouchers get a per-line Type of Purchase combo plus header
                // Bill No and Bill Date fields. Assembly also matches the later section for
                // Assembly, Receipt and Payment, so it collects those invoice reference fields as
                // well.
                if (iTypeofVoucher == (int)FTypeOfVoucher.Sales || iTypeofVoucher == (int)FTypeOfVoucher.Assembly)
                {
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "TypeofPurchase", 0, ref str))
                    {
                        // The combo options are listed in sDefaultValue as value, caption pairs,
                        // here 0 to 6. The choice is stored in an int column on each body row, so
                        // every line can carry its own type.
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Type of Purchase",
                            sFieldName = "TypeofPurchase",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = true,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                    // The fourth argument is 0 for body fields and 1 for header fields. The
                    // existing comment calls it add or edit, but every call passes 0 exactly where
                    // bBody is true. A field is queued only when this check returns false, so a
                    // field that already exists is never added twice.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BillNo", 1, ref str))    // ZERO For Add and ONE For Edit
                    {
                        // Bill No is a header text field; iMaxSize 60 matches the nvarchar(60)
                        // column width.
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Bill No",
                            sFieldName = "BillNo",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.PlainText,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }

                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BillDate", 1, ref str))
                    {
                        // Bill Date is a Date field stored in an int column of size 4, the same
                        // storage every date field in this method uses.
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Bill Date",
                            sFieldName = "BillDate",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Date,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                }

                // iVType qualifies when it appears as an ID among the voucher types derived from
                // the listed base types. The third argument is 0 in every lookup here.
                List<IdNamePair> idNamesReturnVTypes = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref str, 0);
                // Base voucher types that are purchase-side credit or debit notes get Type of
                // Purchase only when the business type is CN-Purchase or DN-Purchase. The CN/DN
                // section below can queue the same field again, since each check looks only at the
                // database and not at objVouFlds.
                if (idNamesReturnVTypes.Count(x => x.ID == iVType) > 0 && (sBtype == "CN-Purchase" || sBtype == "DN-Purchase"))
                {
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "TypeofPurchase", 0, ref str))
                    {
                        // Same definition as in the Sales section, so whichever section queues it,
                        // the field created is identical.
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Type of Purchase",
                            sFieldName = "TypeofPurchase",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = true,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                }

                // Fetched and null-tested before the delivery challan test. A null result
                // therefore stops the method even when iNatureOfDoc is not a delivery challan.
                List<IdNamePair> idNamesTransVTypeDeliveryNote = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref str, 0);
                // A null result ends the whole method before any collected fields are created,
                // including fields added by the earlier sections.
                if (idNamesTransVTypeDeliveryNote == null) return false;
                // Type of Delivery Note needs both conditions: the document is a delivery challan,
                // and the voucher type derives from one of the base types fetched above.
                if (iNatureOfDoc==(int)FONatureOfDocument.DeliveryChallan)
                {
                    if (idNamesTransVTypeDeliveryNote.Count(x => x.ID == iVType) > 0)
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "TypeofDeliveryNote", 1, ref str))    // ZERO For Add and ONE For Edit
                        {
                            // A header combo with options 0 to 4, where 4 is None.
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Type of Delivery Note",
                                sFieldName = "TypeofDeliveryNote",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Control,
                                iDisplayControlId = (int)FControlType.Combo,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Job Work,1,Supply on approval,2,Liquid Gas,3,Intra-State,4,None",
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                    }
                }

                // The Claim Refund combo (0 NA, 1 No, 2 Yes) depends only on sBtype being EXP, so
                // any voucher kind with that business type receives it.
                if (sBtype == "EXP")
                {
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "ClaimRefund", 1, ref str))    // ZERO For Add and ONE For Edit
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Claim Refund",
                            sFieldName = "ClaimRefund",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,NA,1,No,2,Yes",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                }

                // Stock journals get an editable Inclusive Tax header combo with 0 No and 1 Yes.
                if (iTypeofVoucher == (int)FTypeOfVoucher.StockJournal)
                {
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "InclusiveTax", 1, ref str))    // ZERO For Add and ONE For Edit
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Inclusive Tax",
                            sFieldName = "InclusiveTax",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,No,1,Yes",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                }
                #endregion Regular Sales

                #region Credit / Debit Note
                // Journal vouchers choose fields by sBtype. The three business types exclude each
                // other, and any other sBtype adds nothing in this region.
                if (iTypeofVoucher == (int)FTypeOfVoucher.Journal)
                {
                    if (sBtype == "Refund Voucher")
                    {
                        // Refund vouchers need Reason For Issuing Note as a header combo with
                        // reasons 0 to 6. Credit and debit notes and Assembly, Receipt and Payment
                        // vouchers use the same list.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "ReasonForIssuingNote", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Reason For Issuing Note",
                                sFieldName = "ReasonForIssuingNote",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Control,
                                iDisplayControlId = (int)FControlType.Combo,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others",
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                    }
                    else if (sBtype == "Reverse Charge (UR Dealer)")
                    {
                        // Reverse charge from unregistered dealers adds a per-line free-text Units
                        // field with an empty default, plus header Bill No and Bill Date.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "Units", 0, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Units",
                                sFieldName = "Units",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.PlainText,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = true,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "",
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BillNo", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Bill No",
                                sFieldName = "BillNo",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.PlainText,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BillDate", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Bill Date",
                                sFieldName = "BillDate",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Date,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            }); 
                        }
                    }
                    else if (sBtype == "Advance (Reverse Charge Supplies)")
                    {
                        // Advance journals on reverse charge supplies get the Inclusive Tax combo
                        // as an editable header field.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "InclusiveTax", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Inclusive Tax",
                                sFieldName = "InclusiveTax",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Control,
                                iDisplayControlId = (int)FControlType.Combo,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,No,1,Yes",
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            }); 
                        }
                    }
                }
                #endregion

                #region CN AND DN PURCHASE
                // Everything down to the end of the CN and DN Sales region sits inside this check.
                // The sales-side fields below (inum and idt or the per-line Item, InvoiceNo and
                // InvoiceDate, plus val, InclusiveTax, PlaceofSupply, ReasonForIssuingNote and
                // GSTRate) are therefore considered for every credit or debit note, not only
                // CN-Sales or DN-Sales.
                if (iTypeofVoucher == (int)FTypeOfVoucher.CreditNote || iTypeofVoucher == (int)FTypeOfVoucher.DebitNote)
                {
                    // Purchase-side notes also get header Bill No and Bill Date and a per-line
                    // Item tag.
                    if (sBtype == "CN-Purchase" || sBtype == "DN-Purchase")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BillNo", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Bill No",
                                sFieldName = "BillNo",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.PlainText,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }

                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BillDate", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Bill Date",
                                sFieldName = "BillDate",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Date,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }

                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "Item", 0, ref str))
                        {
                            // Item is a Tag field linked to the ItemGroup master and shown as a
                            // grid. Tag fields here use iMaxSize 0, and sMandatoryFields names the
                            // master columns to pick: iMasterId and sName.
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Item",
                                sFieldName = "Item",
                                iVoucherType = iVType,
                                iMasterTypeId = (int)FMasterType.ItemGroup,
                                iDataTypeId = (int)FDataType.Tag,
                                iDisplayControlId = (int)FControlType.Grid,
                                bBody = true,
                                sColumnToType = "int",
                                iMaxSize = 0,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None,
                                iMasterLink = (int)FMasterType.ItemGroup,
                                sMandatoryFields = "iMasterId,sName"
                            });
                        }
                    }
                #endregion CN AND DN PURCHASE

                #region CN AND DN Sales
                    // In this branch the item and invoice reference are captured per body row. In
                    // the else branch they become header inum/idt fields, which are placed in the
                    // body only when bCrDrBodyPop is set.
                    if (bCrDrBodyPop || (BL_General.bCrDrNewPopup &&
                       (sBtype == "CN-Sales" || sBtype == "DN-Sales")))
                    {
                        // Both Item checks look only at the database. For a CN-Purchase note with
                        // bCrDrBodyPop set and no Item field yet, the check above and this one
                        // both return false, and Item is queued twice.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "Item", 0, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Item",
                                sFieldName = "Item",
                                iVoucherType = iVType,
                                iMasterTypeId = (int)FMasterType.ItemGroup,
                                iDataTypeId = (int)FDataType.Tag,
                                iDisplayControlId = (int)FControlType.Grid,
                                bBody = true,
                                sColumnToType = "int",
                                iMaxSize = 0,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None,
                                iMasterLink = (int)FMasterType.ItemGroup,
                                sMandatoryFields = "iMasterId,sName"
                            });
                        }
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "InvoiceNo", 0, ref str))
                        {
                            // InvoiceNo holds the referenced invoice number on each line, up to 60
                            // characters.
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "InvoiceNo",
                                sFieldName = "InvoiceNo",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.PlainText,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = true,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }

                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "InvoiceDate", 0, ref str))
                        {
                            // InvoiceDate is the per-line date of the referenced invoice, stored
                            // as an int like the other dates.
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "InvoiceDate",
                                sFieldName = "InvoiceDate",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Date,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = true,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                    }
                    else
                    {
                        // This branch runs only when the condition above fails, which means
                        // bCrDrBodyPop is false here. So bBody and bHidden below both evaluate to
                        // false: inum and idt are always created as visible header fields.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "inum", 1, ref str))    // ZERO For Add and ONE For Edit
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Invoice No",
                                sFieldName = "inum",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.PlainText,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = bCrDrBodyPop,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }

                        // idt is hidden only when it goes to the body under bCrDrBodyPop.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "idt", 1, ref str))
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Invoice Date",
                                sFieldName = "idt",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Date,
                                iDisplayControlId = (int)FControlType.None,
                                bBody = bCrDrBodyPop,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = bCrDrBodyPop,
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                    }

                    // Invoice Value is a header float of size 8 for the value of the referenced
                    // invoice.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "val", 1, ref str))
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Invoice Value",
                            sFieldName = "val",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.DecimalNumber,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = false,
                            sColumnToType = "float",
                            iMaxSize = 8,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                    // On credit and debit notes, Inclusive Tax is read-only. On stock journals and
                    // advance journals it is editable.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "InclusiveTax", 1, ref str))
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Inclusive Tax",
                            sFieldName = "InclusiveTax",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = true,
                            bHidden = false,
                            sDefaultValue = "0,No,1,Yes",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }

                    // When no State master exists (id 0 or less), Place of Supply falls back to
                    // plain text instead of a linked tag grid. The id is still stored as the
                    // master link.
                    int iStateMasterId = objBLGen.GetMasterTypeId(iCompId, "State", "Core", ref str);
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "PlaceofSupply", 1, ref str))
                    {
                        // The column is nvarchar(60) for both the tag grid and the text fallback,
                        // so the choice of control does not change the storage.
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Place of Supply",
                            sFieldName = "PlaceofSupply",
                            iVoucherType = iVType,
                            iMasterTypeId = iStateMasterId,
                            iDataTypeId = iStateMasterId>0 ? (int)FDataType.Tag:(int)FDataType.PlainText,
                            iDisplayControlId = iStateMasterId>0 ? (int)FControlType.Grid:(int)FControlType.None,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None,
                            iMasterLink = iStateMasterId,
                             sMandatoryFields = "iMasterId,sName"
                        });
                    }
                    // A Journal cannot reach this point, so this check does not overlap with the
                    // Refund Voucher block, although the option list is the same.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "ReasonForIssuingNote", 1, ref str))
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Reason For Issuing Note",
                            sFieldName = "ReasonForIssuingNote",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                    if (sBtype == "CN-Purchase" || sBtype == "DN-Purchase")
                    {
                        // Type of Purchase Vouhcer wise
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "TypeofPurchase", 0, ref str))    // ZERO For Add and ONE For Edit
                        {
                            // Per-line Type of Purchase for purchase notes, with the same seven
                            // options as the Sales definition.
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Type of Purchase",
                                sFieldName = "TypeofPurchase",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Control,
                                iDisplayControlId = (int)FControlType.Combo,
                                bBody = true,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)",
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                    }
                    // Sales-side notes get a per-line Other Charges combo with 0 No and 1 Yes.
                    if (sBtype == "CN-Sales" || sBtype == "DN-Sales")
                    {
                        //Other Charges

                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "OtherCharges", 0, ref str))    // ZERO For Add and ONE For Edit
                        {
                            objVouFlds.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Other Charges",
                                sFieldName = "OtherCharges",
                                iVoucherType = iVType,
                                iDataTypeId = (int)FDataType.Control,
                                iDisplayControlId = (int)FControlType.Combo,
                                bBody = true,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,No,1,Yes",
                                FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                            });
                        }
                    }
                    // The rate is stored as a float and shown with two decimals.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "GSTRate", 0, ref str))
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "GST Rate",
                            sFieldName = "GSTRate",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.DecimalNumber,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = true,
                            sColumnToType = "float",
                            iMaxSize = 8,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0.00",
                            iNoDecimal = 2,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                }
                #endregion   CN and DN Sales

                #region Supplementary note Type
                // This region is outside the credit/debit note check. Supply Note Type therefore
                // depends only on the global popup flag and on sBtype being CN-Sales or DN-Sales,
                // whatever iTypeofVoucher is.
                if (BL_General.bCrDrNewPopup && (sBtype == "CN-Sales" || sBtype == "DN-Sales"))
                {
                    // Supplementary note Type vouhcer wise
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "SupplyNoteType", 1, ref str))    // ZERO For Add and ONE For Edit
                    {
                        // Option 0 has an empty caption, so a new note has no type selected.
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Supply Note Type",
                            sFieldName = "SupplyNoteType",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,,1,Regular,2,B2CS,3,B2CL,4,EXPWP,5,EXPWOP,6,SEWP,7,SEWOP,8,DE,9,IntraState IGST",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                }
                #endregion Supplementary note Type

                #region CHKDN
                // Assembly, Receipt and Payment vouchers get editable header fields for the
                // referenced invoice: reason, number, date and value. Because Assembly also
                // matched the Sales section, an Assembly voucher ends up with Type of Purchase,
                // Bill No and Bill Date too.
                if (iTypeofVoucher == (int)FTypeOfVoucher.Assembly || iTypeofVoucher == (int)FTypeOfVoucher.Receipt || iTypeofVoucher == (int)FTypeOfVoucher.Payment)
                {
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "ReasonForIssuingNote", 1, ref str))    // ZERO For Add and ONE For Edit
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Reason For Issuing Note",
                            sFieldName = "ReasonForIssuingNote",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Control,
                            iDisplayControlId = (int)FControlType.Combo,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others",
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "inum", 1, ref str))    // ZERO For Add and ONE For Edit
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Invoice No",
                            sFieldName = "inum",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.PlainText,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }

                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "idt", 1, ref str))
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Invoice Date",
                            sFieldName = "idt",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.Date,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }

                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "val", 1, ref str))
                    {
                        objVouFlds.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Invoice Value",
                            sFieldName = "val",
                            iVoucherType = iVType,
                            iDataTypeId = (int)FDataType.DecimalNumber,
                            iDisplayControlId = (int)FControlType.None,
                            bBody = false,
                            sColumnToType = "float",
                            iMaxSize = 8,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                        });
                    }
                    // This result is ignored, so nothing is added to the list for CVType here.
                    objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "CVType", 1, ref str);    // ZERO For Add and ONE For Edit
                }
                #endregion CHKDN

                #region TIN_Voucher
                // Only these six business types can receive the tax identification field.
                if (
                  sBtype == "B2B" || sBtype == "B2C" ||
                  sBtype == "CN-Purchase" || sBtype == "DN-Purchase" ||
                  sBtype == "CN-Sales" || sBtype == "DN-Sales"
                  )
                {
                    // The tax id field is added only when Id is 1, and its caption comes from Tag.
                    if (objeTIN.Id == 1)
                    {
                        // The voucher type must derive from one of these base types, a longer list
                        // than the one used for delivery notes.
                        List<IdNamePair> idNamesTransVType = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,4608,4096,3840,2048", ref str, 0);
                        if (idNamesTransVType.Count(x => x.ID == iVType) > 0)
                        {
                            // Punctuation and spaces are removed from the caption to form the
                            // field name. For example, a caption of "GST No." becomes the field
                            // name "GSTNo". Two captions that differ only in those characters map
                            // to the same field.
                            string sField = objeTIN.Tag.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
                            // The stripped name is what is checked, so a caption that was already
                            // turned into a field is not queued again.
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, sField, 1, ref str))    // ZERO For Add and ONE For Edit
                            {
                                // The caption keeps the original Tag text, while the column uses
                                // the stripped name and holds up to 60 characters.
                                objVouFlds.Add(new ClsVoucherFieldsCreation
                                {
                                    sCaption = objeTIN.Tag,
                                    sFieldName = sField,
                                    iVoucherType = iVType,
                                    iDataTypeId = (int)FDataType.PlainText,
                                    iDisplayControlId = (int)FControlType.None,
                                    bBody = false,
                                    sColumnToType = "nvarchar(60)",
                                    iMaxSize = 60,
                                    bReadOnly = false,
                                    bHidden = false,
                                    sDefaultValue = "",
                                    FormulaBehaviour = (int)FInputItemTag.FormulaBehaviourTypes.None
                                });
                            }
                        }
                    }
                }
                #endregion TIN_Voucher


                // The company is read from the web session when the code runs inside an ASP.NET
                // app domain, and from the WPF application properties otherwise. When neither
                // holds a positive id, the QR step is skipped.
                int iCompanyId = 0;
                if (System.Web.HttpRuntime.AppDomainAppId != null)
                {
                    // Convert.ToInt32 turns a missing session entry (null) into 0, which skips the
                    // QR step.
                    iCompanyId = Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]);
                }
                else
                {
                    // As with the session, a missing CompId property converts to 0 and skips the
                    // QR step.
                    iCompanyId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                }
                if (iCompanyId > 0)
                {
                    // This block uses the company taken from the session or the application, not
                    // the iCompId argument that every field check above uses. The QR decision
                    // therefore follows the company currently open.
                    int iFinYearId = FConvert.GetYearId(iCompanyId);

                    //Check Fin year is exist or not for this company
                    GSTPreferences oPref = GetPreferencesDetails(iCompanyId, iFinYearId, ref strError);
                    // strError is passed by reference to this lookup and to QRCodeFieldCreation,
                    // so it can hold their messages even when the method then returns true.
                    if (oPref != null)
                    {
                        if (oPref.iCDId > 0)
                        {
                            // QR fields are added only for B2C invoice documents, and only when
                            // the year's preferences exist with a positive iCDId and B2C QR is
                            // enabled.
                            if (oPref.bQRCodeforB2C)
                            {
                                if (sBtype == "B2C" && iNatureOfDoc==(int)FONatureOfDocument.Invoice)
                                {
                                    // QR fields are created here directly, before the queued list
                                    // is processed. bGroup is used only in this call, and the
                                    // result is not checked.
                                    QRCodeFieldCreation(iCompanyId, iVType, bGroup, ref strError);
                                }
                            }
                        }
                    }
                }
                ////*** For Focus8 Expense
                Focus8FieldCreation(sSql, objVouFlds, null);

                // true is returned once Focus8FieldCreation completes, including when no field was
                // missing and objVouFlds is empty.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from any lookup or from field creation land here. Fields are created
                // only at the end, so an earlier exception creates nothing from objVouFlds, though
                // QR fields may already exist.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherAddInFieldsCreation : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }
    }
}
