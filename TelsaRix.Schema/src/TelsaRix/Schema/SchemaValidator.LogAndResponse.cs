/*
 * Turns the error lists gathered by a schema check into one block of text, writes that text to a
 * file and can open it. GetSchemaLog picks the lists for one return type and joins them.
 * GSTRSchemaLogOpen hands that text to GSTRSchemaLog, which stamps each line, and then optionally
 * to the one-argument GSTRSchemaLogOpen, which launches the file. SetLog.Log keeps a separate
 * daily append-only log, and GetSchemaLog reports its own failures there. Both writers choose the
 * DradeVelLog folder the same way, and SchemaResponse holds the outcome of a check.
 */
using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models.GSTR3B;
using TelsaRix.Schema.Models.GSTR4;
using TelsaRix.Schema.Models.GSTR9;
using TelsaRix.Schema.Models.GSTR9A;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Web;
using Newtonsoft.Json.Linq;
using TelsaRix.Schema.Models;
using System.Diagnostics;

namespace TelsaRix.Schema
{
    #region Schema Validator
    public partial class SchemaValidator
    {
        /// <summary>
        /// Builds the log text for one return type from the error lists held by the schema result.
        /// Each non-empty list is appended in a fixed order, and every entry ends with
        /// Environment.NewLine. Returns an empty string when no list has entries or the type has no
        /// case here. Returns null and sets strError only when an exception is caught.
        /// </summary>
        public string GetSchemaLog(GSTReturnType eGSTReturnType, GSTRSchemaValidator objSchema, ref string strError)
        {
            // Every list is read through objSchema, so a null objSchema throws on the first read
            // in any listed case and ends in the catch with a null result. For a return type with
            // no case, objSchema is never touched, so the method returns an empty string even when
            // objSchema is null.
            try
            {
                // Take GSTR1 with hdrerrors = ["E1"], b2berrors = ["E2", "E3"] and every other
                // list empty. The result is four lines, each ended by Environment.NewLine: E1,
                // then ":: b2b schema validation errors ::", then E2 and E3.
                string strErr = string.Empty;
                // Each case picks the error lists that belong to its return type. A list filled
                // for a different type is ignored, so adding a section to the model also means
                // adding it to the right case here.
                switch (eGSTReturnType)
                {
                    // The GSTR1 order is header, b2b, b2cl, b2cs, exp, at, atadj, cdnr, cdnur,
                    // nil, hsn, doc. Moving a block changes where its section appears in the log,
                    // but not which entries appear.
                    case GSTReturnType.GSTR1:
                        // Header errors come first and get no section banner, so they read as the
                        // opening lines of the log.
                        if (objSchema.hdrerrors != null && objSchema.hdrerrors.Count > 0)
                        {
                            // Entries are copied in list order with no sorting or de-duplication,
                            // so a message added twice shows twice. A null entry joins as an empty
                            // string and leaves a blank line.
                            foreach (string str in objSchema.hdrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // A section banner is written only when its list has at least one entry,
                        // so sections without errors leave no trace in the log.
                        if (objSchema.b2berrors != null && objSchema.b2berrors.Count > 0)
                        {
                            // Banner lines go into the same string as the entries, so
                            // GSTRSchemaLog later gives them the same date, time and tag prefix as
                            // any error line.
                            strErr = strErr + ":: b2b schema validation errors ::" + Environment.NewLine;
                            foreach (string str in objSchema.b2berrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.b2clerrors != null && objSchema.b2clerrors.Count > 0)
                        {
                            // System.Environment.NewLine and Environment.NewLine name the same
                            // property, since the file imports System, so the two spellings give
                            // identical output.
                            strErr = strErr + ":: b2cl schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.b2clerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.b2cserrors != null && objSchema.b2cserrors.Count > 0)
                        {
                            strErr = strErr + ":: b2cs schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.b2cserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.experrors != null && objSchema.experrors.Count > 0)
                        {
                            strErr = strErr + ":: exp schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.experrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // aterrors and atadjerrors are read again by the GSTR4 case under
                        // identical banners. Here they follow exp; in GSTR4 they close the log, so
                        // the return type passed in alone decides where they land.
                        if (objSchema.aterrors != null && objSchema.aterrors.Count > 0)
                        {
                            strErr = strErr + ":: at schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.aterrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.atadjerrors != null && objSchema.atadjerrors.Count > 0)
                        {
                            strErr = strErr + ":: atadj schema validation errors ::" + Environment.NewLine;
                            foreach (string str in objSchema.atadjerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // cdnr and cdnur come right after atadj here, while the GSTR4 case places
                        // them before txos, at and atadj.
                        if (objSchema.cdnrerrors != null && objSchema.cdnrerrors.Count > 0)
                        {
                            strErr = strErr + ":: cdnr schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.cdnrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.cdnurerrors != null && objSchema.cdnurerrors.Count > 0)
                        {
                            strErr = strErr + ":: cdnur schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.cdnurerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // nil, hsn and doc are read only by this case, so entries placed in these
                        // lists never reach the log for any other return type.
                        if (objSchema.nilerrors != null && objSchema.nilerrors.Count > 0)
                        {
                            strErr = strErr + ":: nil schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.nilerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.hsnerrors != null && objSchema.hsnerrors.Count > 0)
                        {
                            strErr = strErr + ":: hsn schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.hsnerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.docerrors != null && objSchema.docerrors.Count > 0)
                        {
                            strErr = strErr + ":: doc schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.docerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // Each case ends in break because C# does not allow falling through, so
                        // one call never mixes blocks from two return types.
                        break;
                    // GSTR3B reuses the same header list but has its own section lists. None of
                    // the GSTR1 section lists are read here.
                    case GSTReturnType.GSTR3B:
                        // The shared header list is written first, with no banner, in GSTR1,
                        // GSTR3B, GSTR4, GSTR9 and GSTR9A. The eInvoice, EWaybill and
                        // eWayBillByIRN cases never read it.
                        if (objSchema.hdrerrors != null && objSchema.hdrerrors.Count > 0)
                        {
                            foreach (string str in objSchema.hdrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // The banner uses the underscore name sup_details while the list is
                        // supdetailserrors, so a search of the log must use the banner text, not
                        // the field name.
                        if (objSchema.supdetailserrors != null && objSchema.supdetailserrors.Count > 0)
                        {
                            strErr = strErr + ":: sup_details schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.supdetailserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // supintererrors is titled inter_sup, with its two words in the opposite
                        // order to the field name.
                        if (objSchema.supintererrors != null && objSchema.supintererrors.Count > 0)
                        {
                            strErr = strErr + ":: inter_sup schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.supintererrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.itcelgerrors != null && objSchema.itcelgerrors.Count > 0)
                        {
                            strErr = strErr + ":: itc_elg schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.itcelgerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // inwardsuperrors appears as inward_sup, and intrltfeeerrors below appears
                        // as intr_ltfee.
                        if (objSchema.inwardsuperrors != null && objSchema.inwardsuperrors.Count > 0)
                        {
                            strErr = strErr + ":: inward_sup schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.inwardsuperrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.intrltfeeerrors != null && objSchema.intrltfeeerrors.Count > 0)
                        {
                            strErr = strErr + ":: intr_ltfee schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.intrltfeeerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        break;
                    // The GSTR4 order is header, b2b, b2bur, imps, cdnr, cdnur, txos, at, atadj.
                    case GSTReturnType.GSTR4:
                        if (objSchema.hdrerrors != null && objSchema.hdrerrors.Count > 0)
                        {
                            foreach (string str in objSchema.hdrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // b2berrors is the same list the GSTR1 case writes, with an identical
                        // banner, so its entries read the same in both logs.
                        if (objSchema.b2berrors != null && objSchema.b2berrors.Count > 0)
                        {
                            strErr = strErr + ":: b2b schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.b2berrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // b2burerrors, and txoserrors further down, are read only in this case.
                        if (objSchema.b2burerrors != null && objSchema.b2burerrors.Count > 0)
                        {
                            strErr = strErr + ":: b2bur schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.b2burerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // The GSTR4 case reads the same experrors list as GSTR1 but writes it
                        // under the "imps" banner.
                        if (objSchema.experrors != null && objSchema.experrors.Count > 0)
                        {
                            strErr = strErr + ":: imps schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.experrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.cdnrerrors != null && objSchema.cdnrerrors.Count > 0)
                        {
                            strErr = strErr + ":: cdnr schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.cdnrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.cdnurerrors != null && objSchema.cdnurerrors.Count > 0)
                        {
                            strErr = strErr + ":: cdnur schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.cdnurerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.txoserrors != null && objSchema.txoserrors.Count > 0)
                        {
                            strErr = strErr + ":: txos schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.txoserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.aterrors != null && objSchema.aterrors.Count > 0)
                        {
                            strErr = strErr + ":: at schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.aterrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.atadjerrors != null && objSchema.atadjerrors.Count > 0)
                        {
                            strErr = strErr + ":: atadj schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.atadjerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        break;
                    // The e-way bill case writes ewbrerrors without a banner, so the whole log is
                    // that one list.
                    case GSTReturnType.EWaybill:
                        // This case reads no other list and has no header block, so when
                        // ewbrerrors is null or empty the EWaybill log is an empty string.
                        if (objSchema.ewbrerrors != null && objSchema.ewbrerrors.Count > 0)
                        {
                            foreach (string str in objSchema.ewbrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        break;
                    // The GSTR9 order is header, then tables 4 to 10 and 14 to 18 in ascending
                    // order. Tables 11 to 13 have no block here.
                    case GSTReturnType.GSTR9:

                        if (objSchema.hdrerrors != null && objSchema.hdrerrors.Count > 0)
                        {
                            foreach (string str in objSchema.hdrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // Table blocks stay in ascending table order, so a new table list belongs
                        // between its numeric neighbours to keep the log readable in that order.
                        if (objSchema.table4errors != null && objSchema.table4errors.Count > 0)
                        {
                            strErr = strErr + ":: table4 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table4errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table5errors != null && objSchema.table5errors.Count > 0)
                        {
                            strErr = strErr + ":: table5 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table5errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table6errors != null && objSchema.table6errors.Count > 0)
                        {
                            strErr = strErr + ":: table6 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table6errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table7errors != null && objSchema.table7errors.Count > 0)
                        {
                            strErr = strErr + ":: table7 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table7errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table8errors != null && objSchema.table8errors.Count > 0)
                        {
                            strErr = strErr + ":: table8 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table8errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table9errors != null && objSchema.table9errors.Count > 0)
                        {
                            strErr = strErr + ":: table9 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table9errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table10errors != null && objSchema.table10errors.Count > 0)
                        {
                            strErr = strErr + ":: table10 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table10errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table14errors != null && objSchema.table14errors.Count > 0)
                        {
                            strErr = strErr + ":: table14 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table14errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table15errors != null && objSchema.table15errors.Count > 0)
                        {
                            strErr = strErr + ":: table15 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table15errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table16errors != null && objSchema.table16errors.Count > 0)
                        {
                            strErr = strErr + ":: table16 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table16errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table17errors != null && objSchema.table17errors.Count > 0)
                        {
                            strErr = strErr + ":: table17 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table17errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // table18 is the last block, so when it has entries they end the GSTR9
                        // log.
                        if (objSchema.table18errors != null && objSchema.table18errors.Count > 0)
                        {
                            strErr = strErr + ":: table18 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table18errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        break;

                    // GSTR9A repeats the GSTR9 sections except table4, table17 and table18, which
                    // are not read for this type.
                    case GSTReturnType.GSTR9A:

                        // GSTR9A writes the shared header list first and then moves straight to
                        // table5.
                        if (objSchema.hdrerrors != null && objSchema.hdrerrors.Count > 0)
                        {
                            foreach (string str in objSchema.hdrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }

                        // The GSTR9A table blocks use the same lists and the same banner text as
                        // GSTR9, so a table's section reads the same in both logs.
                        if (objSchema.table5errors != null && objSchema.table5errors.Count > 0)
                        {
                            strErr = strErr + ":: table5 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table5errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table6errors != null && objSchema.table6errors.Count > 0)
                        {
                            strErr = strErr + ":: table6 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table6errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table7errors != null && objSchema.table7errors.Count > 0)
                        {
                            strErr = strErr + ":: table7 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table7errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table8errors != null && objSchema.table8errors.Count > 0)
                        {
                            strErr = strErr + ":: table8 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table8errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table9errors != null && objSchema.table9errors.Count > 0)
                        {
                            strErr = strErr + ":: table9 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table9errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table10errors != null && objSchema.table10errors.Count > 0)
                        {
                            strErr = strErr + ":: table10 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table10errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // table14 follows table10 directly, and, as in GSTR9, tables 11 to 13 have
                        // no block.
                        if (objSchema.table14errors != null && objSchema.table14errors.Count > 0)
                        {
                            strErr = strErr + ":: table14 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table14errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table15errors != null && objSchema.table15errors.Count > 0)
                        {
                            strErr = strErr + ":: table15 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table15errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.table16errors != null && objSchema.table16errors.Count > 0)
                        {
                            strErr = strErr + ":: table16 schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.table16errors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        
                        // Nothing after table16 is read for GSTR9A.
                        break;
                    // The eInvoice case reads nineteen lists, more than any other case. Its
                    // banners use mixed-case names such as DocDtls, unlike the lowercase banners
                    // of the return cases.
                    case GSTReturnType.eInvoice:
                        // Transaction detail errors stand in for the header block in the e-invoice
                        // case and get no banner.
                        if (objSchema.trandtlserrors != null && objSchema.trandtlserrors.Count > 0)
                        {
                            foreach (string str in objSchema.trandtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // DocDtls is the first titled block, directly after the untitled
                        // transaction detail entries.
                        if (objSchema.docdtlserrors != null && objSchema.docdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: DocDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.docdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // Each block is tested on its own, so BuyerDtls errors still appear when
                        // SellerDtls has none, and the order stays fixed whatever is empty.
                        if (objSchema.sellerdtlserrors != null && objSchema.sellerdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: SellerDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.sellerdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.buyerdtlserrors != null && objSchema.buyerdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: BuyerDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.buyerdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // dispdtlserrors is shared with the eWayBillByIRN case, which writes it
                        // under the same DispDtls banner.
                        if (objSchema.dispdtlserrors != null && objSchema.dispdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: DispDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.dispdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.shipdtlserrors != null && objSchema.shipdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: ShipDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.shipdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.valdtlserrors != null && objSchema.valdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: ValDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.valdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // ItemList comes after ValDtls and before BchDtls and AttribDtls.
                        if (objSchema.itemlisterrors != null && objSchema.itemlisterrors.Count > 0)
                        {
                            strErr = strErr + ":: ItemList schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.itemlisterrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.bchdtlserrors != null && objSchema.bchdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: BchDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.bchdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.attribdtlserrors != null && objSchema.attribdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: AttribDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.attribdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // PayDtls, RefDtls, DocPerdDtls, PrecDocDtls, ContrDtls and AddlDocDtls
                        // follow one another in that order between AttribDtls and ExpDtls.
                        if (objSchema.paydtlserrors != null && objSchema.paydtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: PayDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.paydtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.refdtlserrors != null && objSchema.refdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: RefDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.refdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.docperddtlserrors != null && objSchema.docperddtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: DocPerdDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.docperddtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.precdocdtlserrors != null && objSchema.precdocdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: PrecDocDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.precdocdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.contrdtlserrors != null && objSchema.contrdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: ContrDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.contrdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.addldocdtlserrors != null && objSchema.addldocdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: AddlDocDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.addldocdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.expdtlserrors != null && objSchema.expdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: ExpDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.expdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // ewbrerrors is listed under the EwbDtls banner here, while the EWaybill
                        // and eWayBillByIRN cases write it without a banner.
                        if (objSchema.ewbrerrors != null && objSchema.ewbrerrors.Count > 0)
                        {
                            strErr = strErr + ":: EwbDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.ewbrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // generalerrors is read only in this case, and when it has entries it
                        // always closes the eInvoice log.
                        if (objSchema.generalerrors != null && objSchema.generalerrors.Count > 0)
                        {
                            strErr = strErr + ":: General schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.generalerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        break;
                    case GSTReturnType.eWayBillByIRN:

                        // For eWayBillByIRN, ewbrerrors leads without a banner. expdtlserrors is
                        // listed under the ExpShipDtls banner rather than ExpDtls.
                        if (objSchema.ewbrerrors != null && objSchema.ewbrerrors.Count > 0)
                        {
                            foreach (string str in objSchema.ewbrerrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        if (objSchema.expdtlserrors != null && objSchema.expdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: ExpShipDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.expdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        // DispDtls is the last eWayBillByIRN block, so an eWayBillByIRN log with
                        // no entries in its three lists is empty.
                        if (objSchema.dispdtlserrors != null && objSchema.dispdtlserrors.Count > 0)
                        {
                            strErr = strErr + ":: DispDtls schema validation errors ::" + System.Environment.NewLine;
                            foreach (string str in objSchema.dispdtlserrors)
                            {
                                strErr = strErr + str + Environment.NewLine;
                            }
                        }
                        
                        // The switch has no default branch, so any GSTReturnType value without a
                        // case passes through with strErr still empty.
                        break;


                }
                // Strings are joined by repeated concatenation, so the cost grows with the square
                // of the total error count. A StringBuilder would keep large error sets cheap.
                return strErr;
            }
            catch(Exception e)
            {
                // The failure goes to the dated FocusGSPAPI log as well as to the caller through
                // strError. The null return tells the caller this apart from an empty log.
                SetLog.Log("FocusGSPAPI", "GetSchemaLog Error : " + e.Message);
                // strError is written only here, so after a successful call the caller's variable
                // keeps whatever it held before, and the null return is the reliable sign of
                // failure. If SetLog.Log itself throws, that exception leaves GetSchemaLog before
                // this line runs, strError stays unchanged and no value is returned.
                strError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Writes the log file and, when bOPen is true, opens it. Any exception from either step is
        /// swallowed, so the caller gets no sign that writing or opening failed.
        /// </summary>
        public void GSTRSchemaLogOpen(string sMessage, string sFileName,bool bOPen)
        {
            // The write and the open share one try, so a failed write also skips the open.
            try
            {
              // The file must be written before the open below, or the open would show an old file
              // or none.
              GSTRSchemaLog(sMessage, sFileName);
              // The call under this test passes one argument, so it binds to the one-parameter
              // GSTRSchemaLogOpen overload and does not call this method again.
              if(bOPen)
               GSTRSchemaLogOpen(sFileName);
           }
            catch(Exception)
            {
            }
        }
        /// <summary>
        /// Writes content to DradeVelLog\sFileName and replaces any file already there. Under
        /// ASP.NET (HttpRuntime.AppDomainAppId set), the folder sits under the temp path instead of
        /// the application base directory.
        /// </summary>
        public void GSTRSchemaLog(string content,string sFileName)
        {
            // This base-or-temp folder choice matches the one SetLog.Log makes, so within one
            // process both logs end up in the same DradeVelLog folder.
            string ApplicationPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (HttpRuntime.AppDomainAppId != null)
                ApplicationPath = Path.GetTempPath() + "DradeVelLog";
            // Directory.CreateDirectory also creates any missing parent folders, so a first run
            // with no DradeVelLog folder still succeeds.
            if (!Directory.Exists(ApplicationPath))
                Directory.CreateDirectory(ApplicationPath);
            // The old file is deleted first, so each call leaves only the latest log. The seek to
            // the end further down then starts at offset 0.
            if (File.Exists(ApplicationPath + "\\" + sFileName))
                File.Delete(ApplicationPath + "\\" + sFileName);
            // sGSTR stays empty unless the file name has text before SchemaLog_. A null sFileName
            // makes the IndexOf call below throw before any file is opened.
            string sGSTR = string.Empty;
            // The text before "SchemaLog_" becomes a tag in every line prefix. For example,
            // "GSTR1SchemaLog_x.txt" gives "[GSTR1 Schema]". When the marker is at index 0 or
            // absent, the test is false and the tag reads "[Schema]".
            if(sFileName.IndexOf("SchemaLog_") >0)
            sGSTR=sFileName.Substring(0, sFileName.IndexOf("SchemaLog_")) + " ";

            // sFileName is joined as given, so a name that contains folder parts places the file
            // in a subfolder, and that subfolder must already exist for the FileStream to open.
            string fullpath = ApplicationPath + "\\" + sFileName;
            // The old file was just deleted, so OpenOrCreate creates a fresh, empty file here.
            FileStream fs = new FileStream(fullpath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            // A StreamWriter built over a stream this way writes UTF-8 without a byte order mark.
            StreamWriter SW = new StreamWriter(fs);
            SW.BaseStream.Seek(0, SeekOrigin.End);
            // Every line break gets the date, time and tag added after it, so each line after the
            // first carries the same prefix. The WriteLine below adds the prefix to the first
            // line. Content that already ends in a newline, as GetSchemaLog output does, leaves a
            // final line that holds only the prefix.
            content = content.Replace(Environment.NewLine, Environment.NewLine +  DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + sGSTR + "Schema] ");
            // With content "A" + NewLine + "B" and file name "GSTR1SchemaLog_x.txt", two lines are
            // written, each starting with the short date, a dash, the short time and "[GSTR1
            // Schema] " before A and B. DateTime.Now is read again here, so across a minute
            // boundary the first line can show a later time than the lines stamped by the Replace
            // above.
            SW.WriteLine( DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + sGSTR + "Schema] " + content);
            SW.Flush();
            // Closing the writer also closes the FileStream under it, which releases the file
            // before GSTRSchemaLogOpen hands it to another program.
            SW.Close();
            
        }

        /// <summary>
        /// Opens the log with the program the shell associates with its file type. The path is
        /// always built under the application base directory, while GSTRSchemaLog writes under the
        /// temp path when running under ASP.NET, so in that case the file opened here is not the
        /// one just written.
        /// </summary>
        public void GSTRSchemaLogOpen(string sFileName)
        {
            // The folder is created here even though nothing is written, so the only path problem
            // left for Process.Start is a missing file.
            string ApplicationPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(ApplicationPath))
                Directory.CreateDirectory(ApplicationPath);
            string fullpath = ApplicationPath + "\\" + sFileName;
                // A missing file, or a file type with no associated program, makes Process.Start
                // throw. When the call comes through the three-argument GSTRSchemaLogOpen, that
                // exception is swallowed there.
                Process.Start(fullpath);
        }

    }
    #endregion

    #region Schema and Errorlog Logger
    /// <summary>
    /// Appends timestamped lines to one file per log name per day, in the same folder choice as
    /// GSTRSchemaLog.
    /// </summary>
    public static class SetLog
    {
        /// <summary>
        /// Each call opens the file, appends one line and closes it, so no handle is kept between
        /// calls. The name is built from the date at call time, so entries made after midnight
        /// start a new file.
        /// </summary>
        public static void Log(string LogName, string content)
        {
            // Slashes in the short date are replaced because they are not allowed in a file name.
            // For example, "FocusGSPAPI" with 05/03/2024 gives "FocusGSPAPI05-03-2024.txt". The
            // exact form depends on the current culture.
            var sFName = LogName + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt";
          
            string sFolder = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (HttpRuntime.AppDomainAppId != null)
                sFolder = Path.GetTempPath() + "DradeVelLog";

            if (!(Directory.Exists(sFolder)))
            {
                Directory.CreateDirectory(sFolder);
            }
            // A DradeVelLog folder is created under the base directory even when the log goes to
            // the temp folder.
            if (!(Directory.Exists(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVelLog")))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVelLog");
            }
          
            // LogName is used as given as the file-name prefix, so the same LogName on the same
            // day always reaches the same file.
            string fullpath = sFolder + "\\" + sFName;

            // OpenOrCreate followed by the seek to the end appends to the file and keeps earlier
            // entries.
            FileStream fs = new FileStream(fullpath, FileMode.OpenOrCreate, FileAccess.Write);
            StreamWriter SW = new StreamWriter(fs);
            SW.BaseStream.Seek(0, SeekOrigin.End);
            // Each entry is the local date and time in the current culture's default format, a
            // space-dash-space separator and the content. A null content leaves only the stamp and
            // separator.
            SW.WriteLine(DateTime.Now.ToString() + " - " + content);
            SW.Flush();
            SW.Close();
        }
    }
    #endregion


    /// <summary>
    /// Result of a schema check: the outcome flag, the error message, the JSON text, the log file
    /// path and the log text.
    /// </summary>
    public class SchemaResponse
    {
        /// <summary>
        /// result is a bool and starts false, so a new SchemaResponse reads as a failure until
        /// result is set to true.
        /// </summary>
        public Boolean result { get; set; }
        /// <summary>
        /// The four string members start null, so a consumer must allow for null in errmsg, json,
        /// logfilepath and log.
        /// </summary>
        public string errmsg { get; set; }
        public string json { get; set; }
        public string logfilepath { get; set; }
       public string log { get; set; }
    }
}
