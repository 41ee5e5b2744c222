using System;
using System.ServiceModel;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Session.BL;

namespace Focus.Common.Web
{
    /// <summary>
    /// The option service (OptionService.svc, binding wsHttpCommon): the server side of the
    /// client's ServeRequest(ServiceType.Option, …) that the option controls, the advanced search,
    /// the master tree, the link voucher, the ribbon and the regular-expression window send, and of
    /// ServiceType.CommonService (the same service) that the transaction and barcode screens send.
    /// Params decompresses to an Input whose Params is an object array: element 0 is the
    /// CommonMethods code, the rest the positional arguments in the order the controls send them.
    /// Each code is handed to Focus.Common.BL (COptionbase, RibbonCustomization, Regex) for the
    /// session's company and the result sent back compressed in an Output's ReturnData. A session
    /// that is not there gets the InvalidSession fault (the client signs in again); an unknown code
    /// returns null, as in the transaction service.
    /// </summary>
    public class OptionService : IOptionService
    {
        public Param ServeRequest(Param Params, string strSessionId)
        {
            Input input = (Input)Compression.DeConvert(Params);
            Object[] arrParams = (Object[])input.Params;
            object objResult = Serve((CommonMethods)arrParams[0], arrParams, GetSession(strSessionId));
            return Compression.Convert(new Output { ReturnData = objResult, Status = true });
        }

        /// <summary>
        /// Runs one request of the session's company and user.
        /// </summary>
        public object Serve(CommonMethods method, Object[] arrParams, Common.DataStructs.Session objSession)
        {
            int iCompId = objSession.CompanyId;
            COptionbase objOption = new COptionbase();

            switch (method)
            {
                // FOptionControl, wndSearchPopup: the option values, the language and the
                // alternate language; the rows the control lists.
                case CommonMethods.GetOptionValueData:
                    return GetOptionValues(objOption, (OptionValues)arrParams[1], (Int32)arrParams[2], (Int32)arrParams[3], iCompId);

                // wndAdvanceSearch: the fields a master (or a table/view) can be searched on.
                case CommonMethods.QueryFields:
                    {
                        OptionValues optVals = (OptionValues)arrParams[1];
                        return string.IsNullOrEmpty(optVals.MasterName)
                            ? objOption.LoadTableViewStructure(optVals.TableView, iCompId, false)
                            : objOption.LoadMasterStructure(optVals, iCompId);
                    }

                // wndAdvanceSearch, wndcustomize: the BOM's extra header fields.
                case CommonMethods.BomExtra:
                case CommonMethods.BomExtraGetAll:
                    return objOption.LoadExtraFlds(iCompId);

                // wndAdvanceSearch: the id of a name in the linked master.
                case CommonMethods.GenerateHashValue:
                    return objOption.GetActualId((string)arrParams[1], (Int32)arrParams[2], iCompId);

                // CLinkVoucher: the vouchers linked to a row (body id, voucher number).
                case CommonMethods.FetchLinkedRecord:
                    return objOption.GetLinkControlData((Int32)arrParams[1], (string)arrParams[2], iCompId);

                // MasterTree, the new-company window's extra master fields: a layout's columns.
                case CommonMethods.GetMasterLayout:
                    return objOption.GetMasterLayout((Int32)arrParams[1], iCompId);

                // MasterTree: the ids of a master type under a filter, and a page of its tree.
                case CommonMethods.GetMasterDataIds:
                    return objOption.GetMasterMaxIds((Int32)arrParams[1], (string)arrParams[2], iCompId);
                case CommonMethods.GetMasterData:
                    return objOption.GetMasterTreeData((MasterFields)arrParams[1], iCompId);

                // CXmlFile: the option controls' column settings (save one, load all, load one by
                // type and view form).
                case CommonMethods.SaveOptionControlFields:
                    return objOption.SaveOptionControlFields((OptionControlFields)arrParams[1], iCompId);
                case CommonMethods.GetOptionControlData:
                    return objOption.LoadAllOptionControlFields(iCompId);
                case CommonMethods.GetOptionControlFields:
                    return objOption.LoadOptionControlFields((OptionControlType)arrParams[1], (string)arrParams[2], iCompId);

                // wndProductPopup: a product group's attributes, the product of chosen attribute
                // values, and the attribute values of a configured product.
                case CommonMethods.GetProductAttributes:
                    return objOption.SetProductAttributes((Int32)arrParams[1], iCompId);
                case CommonMethods.AddToConfigureProductBom:
                    return objOption.GetProductAttributes((Int32)arrParams[1], (string[])arrParams[2], iCompId);
                case CommonMethods.GetConfigureProductAttributeBom:
                    return objOption.GetAttributesForSelectedProduct((Int32)arrParams[1], iCompId);

                // FComboBox8: id column, name column, table, the name to continue after.
                case CommonMethods.cmGetListItems:
                    return objOption.LoadComboData((string[])arrParams[1], iCompId);

                // ucFRibbon: a screen's ribbon for the user (load, save).
                case CommonMethods.GetRibbonStructure:
                    return new RibbonCustomization().GetRibbonDetails((string)arrParams[1], (Int32)arrParams[2], iCompId);
                case CommonMethods.SetRibbonStructure:
                    new RibbonCustomization().SaveRibbonDetails((RibbonStructure)arrParams[1], (Int32)arrParams[2], iCompId);
                    return null;

                // wndRegularExp: the regular expressions (name, pattern, description, test text).
                case CommonMethods.GetRegularExp:
                    return new Regex().LoadRegexValues(iCompId);
                case CommonMethods.SaveRegularExp:
                    return new Regex().SaveRegexValues(Compression.Convert((string[][])arrParams[1]), iCompId);

                // AdvanceFilterGrid: a field of one master (master type, master id, field name).
                case CommonMethods.GetValueFromMasterCache:
                    return new Filter().GetMasterValue((Int32)arrParams[1], (Int32)arrParams[2], (string)arrParams[3], iCompId);

                // The transaction screen (ServiceType.CommonService, the same service): the rows'
                // units (unit, product) in the language given.
                case CommonMethods.GetUnitData:
                    {
                        string strDisplayColumn = string.Empty;
                        return objOption.PrefetchUnits((IdNamePair[])arrParams[1], (Int32)arrParams[2], iCompId, ref strDisplayColumn);
                    }

                // wndproductlabel, wndPrintBarcode: the barcode templates; the barcodes of
                // vouchers' rows, and of chosen products.
                case CommonMethods.GetBarCodeTemplates:
                case CommonMethods.GetBarcodeTemplates:
                    return new Filter().LoadBarCode(iCompId);
                case CommonMethods.GetBarcodeTrans:
                case CommonMethods.GenerateTransBarCode:
                case CommonMethods.ShowBarcode:
                    return new Filter().GetBarcodeTextTrans((Focus.Transactions.DataStructs.Transaction[])arrParams[1], iCompId);
                case CommonMethods.GenerateProductBarCode:
                    return new Filter().GetBarcodeText((int[])arrParams[1], iCompId);

                default:
                    return null;
            }
        }

        /// <summary>
        /// The rows of an option list, by the kind of list: masters (MasterName holds the master
        /// type id or its name), BOMs, main BOMs and units have their own queries; any other list
        /// reads its table or view.
        /// </summary>
        private static string[] GetOptionValues(COptionbase objOption, OptionValues optVals, int iLanguageId, int iAlternateLanguage, int iCompId)
        {
            switch (optVals.optType)
            {
                case OptionControlType.Master:
                case OptionControlType.Masters:
                case OptionControlType.MasterTable:
                case OptionControlType.OtherMaster:
                    return objOption.GetMasterValues(optVals, iCompId, iLanguageId, iAlternateLanguage);
                case OptionControlType.Bom:
                    return objOption.GetBomValues(optVals, iCompId);
                case OptionControlType.MainBom:
                    return objOption.GetMainBomValues(optVals, iCompId);
                case OptionControlType.Unit:
                    return objOption.GetUnitValues(optVals, iLanguageId, iCompId);
                default:
                    return objOption.GetTableViewValues(optVals, iCompId);
            }
        }

        private static Common.DataStructs.Session GetSession(string strSessionId)
        {
            Common.DataStructs.Session objSession = SessionController.GetSession(strSessionId);
            if (objSession == null)
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            return objSession;
        }
    }
}
