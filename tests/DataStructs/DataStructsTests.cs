/*
 * Tests data structures and helpers shared across modules. The topics are sign handling after a
 * voucher is loaded and the voucher-class checks, the packed date, rounding, print fields,
 * sorting, number formatting, preferences, change notification, serializer round trips,
 * reservations, document mapping and view refresh. Each test builds an object, passes it through
 * one helper and compares the fields that come back. Serializer tests share DataContractRoundTrip;
 * others use Compression's Convert and DeConvert or XmlSerializer. Mapping tests build their
 * source with MappingSource and map it through Map, and view tests build fields with ViewField and
 * read the result through Refreshed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Xunit;
using CoreMastersDS = Focus.CoreMasters.DataStructs;
using CoreTransactionDS = Focus.CoreTransaction.DataStructs;

namespace Focus.Tests.DataStructs
{
    public class DataStructsTests
    {
        /// <summary>
        /// Builds a one-row voucher of the given type with 5 in all three quantity fields, 100 in
        /// amount slot 0 and 40 in slot 1, so each test can see which of these ProcessAfterLoading
        /// changes.
        /// </summary>
        private static Transaction LoadedVoucher(int iVoucherType)
        {
            Transaction objTrans = new Transaction();
            objTrans.Header.VoucherType = iVoucherType;
            TransBody objBody = new TransBody();
            objBody.Sales = new TransSales { Quantity = 5, BaseQuantity = 5, AlternateQuantity = 5 };
            objBody.Amounts[0] = 100;
            objBody.Amounts[1] = 40;
            objTrans.BodyData = new[] { objBody };
            return objTrans;
        }

        [Fact]
        public void ProcessAfterLoading_SalesVoucherShowsQuantitiesNegatedAndSlot1Flipped()
        {
            // 0x1801: a voucher of the sales class 0x1800.
            Transaction objTrans = FTransUtils.ProcessAfterLoading(LoadedVoucher(0x1801));
            // Quantity and base quantity 5 come back as -5, slot 0 keeps 100, and slot 1 turns
            // from 40 into -40.
            Assert.Equal(-5m, objTrans.BodyData[0].Sales.Quantity);
            Assert.Equal(-5m, objTrans.BodyData[0].Sales.BaseQuantity);
            Assert.Equal(100m, objTrans.BodyData[0].Amounts[0]);
            Assert.Equal(-40m, objTrans.BodyData[0].Amounts[1]);
        }

        [Fact]
        public void ProcessAfterLoading_InwardAndClass0B00KeepQuantities()
        {
            // 0x0901: purchase (inward); 0x0B02: the sales class whose quantities stay.
            Assert.Equal(5m, FTransUtils.ProcessAfterLoading(LoadedVoucher(0x0901)).BodyData[0].Sales.Quantity);
            Assert.Equal(5m, FTransUtils.ProcessAfterLoading(LoadedVoucher(0x0B02)).BodyData[0].Sales.Quantity);
        }

        [Fact]
        public void VoucherClassIsTheHighByte()
        {
            // 0x0D17 and 0x0917 share the low byte 0x17, so only the high byte (0x0D against 0x09)
            // makes one a sale and the other an inward voucher.
            Assert.True(FConvert.IsItSales(0x0D17));
            Assert.False(FConvert.IsItSales(0x0917));
            Assert.True(FConvert.IsItInwardVoucher(0x0917));
        }

        [Fact]
        public void NewHeaderDefaultsToTodayPacked()
        {
            DateTime dtToday = DateTime.Today;
            // The date packs year, month and day into one int: the year is shifted 16 bits, the
            // month 8, and the day sits in the low byte. For example, 5 Mar 2024 gives
            // (2024<<16)|(3<<8)|5 = 132645637.
            Assert.Equal((dtToday.Year << 16) | (dtToday.Month << 8) | dtToday.Day, new TransHeader().Date);
        }

        /// <summary>
        /// 12.37 at a step of 0.05 is 247.4 steps, so Normal drops to 247 steps (12.35) and RoundUp
        /// goes to 248 (12.40). 12.5 at step 1 becomes 13, and a zero step leaves the value
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData(12.37, 0.05, RoundingType.Normal, 12.35)]
        [InlineData(12.37, 0.05, RoundingType.RoundUp, 12.40)]
        [InlineData(12.5, 1, RoundingType.Normal, 13)]
        [InlineData(12.37, 0, RoundingType.RoundUp, 12.37)]
        public void RoundOffOfDoubles(double dValue, double dStep, RoundingType eType, double dExpected)
        {
            // The comparison is made to 9 decimal places because the results are doubles and 0.05
            // has no exact binary form.
            Assert.Equal(dExpected, FConvert.RoundOff(dValue, dStep, eType), 9);
        }

        [Fact]
        public void AgeingSlabFieldsTakeTheCallersLabels()
        {
            // Captions and upper days come in pairs. The fields with IDs 30 and 31 take the two
            // captions, ID 32 has no field here, and ID 40 reads "> 60".
            IdNamePair[] arrFields = new TransactionPrintCommon().GetMiscFields(new[] { "0-30", "30", "31-60", "60" });
            Assert.Equal("0-30", Array.Find(arrFields, p => p.ID == 30).Name);
            Assert.Equal("31-60", Array.Find(arrFields, p => p.ID == 31).Name);
            Assert.Null(Array.Find(arrFields, p => p.ID == 32));
            Assert.Equal("> 60", Array.Find(arrFields, p => p.ID == 40).Name);
        }

        [Fact]
        public void AllocationsSortByTheirFirstStart()
        {
            // Each allocation gets one time entry that starts at the given raw FDateTime value, so
            // the sort can only order them by that first start.
            Func<long, AllocationData> alloc = lStart =>
            {
                AllocationData obj = new AllocationData();
                obj.arrTimeData.Add(new TimeData { dtStart = new FDateTime(lStart, CalendarType.Gregorian) });
                return obj;
            };
            AllocationData[] arrData = { alloc(300), alloc(100), alloc(200) };
            Array.Sort(arrData);
            Assert.Equal(new long[] { 100, 200, 300 }, Array.ConvertAll(arrData, p => p.arrTimeData[0].dtStart.Value));
        }

        [Fact]
        public void InsertCommaGroupsOnlyWhenAsked()
        {
            // Both results keep two decimals, and only the flag decides whether thousands commas
            // appear.
            Assert.Equal("1,234,567.50", RDCommon.InsertComma(1234567.5, 2, true));
            Assert.Equal("1234567.50", RDCommon.InsertComma(1234567.5, 2, false));
        }

        // Million groups every three digits; lakhs group the last three, then every two.
        [Fact]
        public void NumericSeparatorPatternsGroupAsTheirNames()
        {
            Assert.Equal("#,###,###.00", CoreMastersDS.NumericSeparator.million.Description());
            Assert.Equal("##,##,###.00", CoreMastersDS.NumericSeparator.Lakhs.Description());
        }

        [Fact]
        public void PreferenceNeverSetReadsAsOff()
        {
            // Preference 12345 in DisplayDate was never set, so it reads 0; once a dictionary maps
            // it to 1, it reads 1.
            CurrentData objData = CurrentData.Get();
            Assert.Equal(0, objData.GetPreferenceValue(PreferenceCategories.DisplayDate, 12345));
            objData.Preferences[PreferenceCategories.DisplayDate] = new Dictionary<int, int> { { 12345, 1 } };
            Assert.Equal(1, objData.GetPreferenceValue(PreferenceCategories.DisplayDate, 12345));
            // Takes the category out again so that later reads of this data do not see the test's
            // value.
            objData.Preferences.Remove(PreferenceCategories.DisplayDate);
        }

        [Fact]
        public void PosObjectSetterRaisesPropertyChanged()
        {
            SchemesDiscountDefMem objMember = new SchemesDiscountDefMem();
            List<string> lstChanged = new List<string>();
            objMember.PropertyChanged += (s, e) => lstChanged.Add(e.PropertyName);
            // One assignment raises exactly one notification, and it carries the property name
            // MemberType.
            objMember.MemberType = 2;
            Assert.Equal(new[] { "MemberType" }, lstChanged);
        }

        /// <summary>
        /// Writes the value to memory with DataContractSerializer and reads it back. Position is
        /// reset to 0 because writing leaves the stream at its end.
        /// </summary>
        private static T DataContractRoundTrip<T>(T objValue)
        {
            DataContractSerializer objSerializer = new DataContractSerializer(typeof(T));
            using (MemoryStream objStream = new MemoryStream())
            {
                objSerializer.WriteObject(objStream, objValue);
                objStream.Position = 0;
                return (T)objSerializer.ReadObject(objStream);
            }
        }

        // A BOM export keeps its details and masters through the data contract serializer.
        [Fact]
        public void BomExportKeepsItsDataThroughTheDataContractSerializer()
        {
            CoreMastersDS.ExportBOM objExport = DataContractRoundTrip(new CoreMastersDS.ExportBOM { BOMDetails = new List<CoreMastersDS.ExportBOMDetails> { new CoreMastersDS.ExportBOMDetails() }, MastersFromBOM = "Items" });
            Assert.Single(objExport.BOMDetails);
            Assert.Equal("Items", objExport.MastersFromBOM);
        }

        // A rate type goes through the data contract serializer.
        [Fact]
        public void RateTypeGoesThroughTheDataContractSerializer()
        {
            Assert.Equal(CoreMastersDS.RateType.PurchasePrice, DataContractRoundTrip(CoreMastersDS.RateType.PurchasePrice));
        }

        // A production order's status goes through the data contract serializer.
        [Fact]
        public void OrderStatusGoesThroughTheDataContractSerializer()
        {
            Assert.Equal(Focus.MRP.DataStructs.OrderStatus.WIP, DataContractRoundTrip(Focus.MRP.DataStructs.OrderStatus.WIP));
        }

        // A budget import keeps its plan, rows and match filter through the services' packing.
        [Fact]
        public void BudgetImportKeepsItsRowsAndFilterThroughTheServicePacking()
        {
            // Compression.Convert packs the object and DeConvert unpacks it as the given type; the
            // plan name, the first row's account and the filter must all survive the trip.
            CoreTransactionDS.BudgetPlanningImportExcel objImport = Compression.DeConvert<CoreTransactionDS.BudgetPlanningImportExcel>(Compression.Convert(new CoreTransactionDS.BudgetPlanningImportExcel
            {
                BPlan = "FY27",
                BPImportData = new[] { new CoreTransactionDS.BudgetPlanningImportData { Account = "Sales", Amount = 1200 } },
                eFilter = CoreTransactionDS.BPImportFilter.code
            }));
            Assert.Equal("FY27", objImport.BPlan);
            Assert.Equal("Sales", objImport.BPImportData[0].Account);
            Assert.Equal(CoreTransactionDS.BPImportFilter.code, objImport.eFilter);
        }

        // A budget import's match filter goes through the data contract serializer.
        [Fact]
        public void BudgetImportFilterGoesThroughTheDataContractSerializer()
        {
            Assert.Equal(CoreTransactionDS.BPImportFilter.code, DataContractRoundTrip(CoreTransactionDS.BPImportFilter.code));
        }

        // An MRP costing price and a routing node pair keep their values through the data
        // contract serializer.
        [Fact]
        public void MrpPriceAndNodePairGoThroughTheDataContractSerializer()
        {
            // 12.5 is exactly representable as a double, so an exact equality check on
            // CategoryWiseCost holds after the trip.
            DetailPricesMaster objPrice = DataContractRoundTrip(new DetailPricesMaster { CostingType = 2, CategoryName = "Labour", CategoryWiseCost = 12.5 });
            Assert.Equal(2, objPrice.CostingType);
            Assert.Equal("Labour", objPrice.CategoryName);
            Assert.Equal(12.5, objPrice.CategoryWiseCost);
            Assert.Equal(3, DataContractRoundTrip(new NodeFromTo { iFrom = 1, iTo = 3, iHeaderid = 7 }).iTo);
        }

        // A scheme set line keeps its received gross and net through the data contract serializer.
        [Fact]
        public void SchemeSetLineKeepsItsAmountsThroughTheDataContractSerializer()
        {
            SchemeSetsBody objBody = new SchemeSetsBody { Rate = 40, Discount = 10, DiscType = 1 };
            // Qty is set after the initializer. After the round trip, Gross is 40*3 = 120, and Net
            // is 108, which is 120 less 10 percent.
            objBody.Qty = 3;
            objBody = DataContractRoundTrip(objBody);
            Assert.Equal(120.0, objBody.Gross);
            Assert.Equal(108.0, objBody.Net);
        }

        // Payment details, a credit note's bonus, the posting vouchers and a search kind go through
        // the data contract serializer.
        [Fact]
        public void PosPaymentAndPreferencesGoThroughTheDataContractSerializer()
        {
            PaymentDetails objPayment = DataContractRoundTrip(new PaymentDetails
            {
                CashPaid = 250m,
                CreditNoteDetails = new List<CreditNote> { new CreditNote { Bonus = new Bonus { EmployeeId = 7 } } }
            });
            Assert.Equal(250m, objPayment.CashPaid);
            Assert.Equal(7, objPayment.CreditNoteDetails[0].Bonus.EmployeeId);
            PreferencesPostingTab objPosting = DataContractRoundTrip(new PreferencesPostingTab { JournalVoucher = 5, CreditNoteVoucher = 9 });
            Assert.Equal(5, objPosting.JournalVoucher);
            Assert.Equal(9, objPosting.CreditNoteVoucher);
            Assert.Equal(SearchType.ByPhone, DataContractRoundTrip(SearchType.ByPhone));
        }

        // Footer defaults are written and read by XmlSerializer; a course keeps its bodies through
        // the services' packing.
        [Fact]
        public void PosLayoutObjectsGoThroughXmlAndBinaryPacking()
        {
            XmlSerializer objXml = new XmlSerializer(typeof(CustFooterWise));
            using (MemoryStream objStream = new MemoryStream())
            {
                // DefaultValue2 is set from the int 7 and reads back as the double 7.0; Position
                // is reset before reading, as in DataContractRoundTrip.
                objXml.Serialize(objStream, new CustFooterWise { DefaultValue1 = 2.5, DefaultValue2 = 7 });
                objStream.Position = 0;
                CustFooterWise objFooter = (CustFooterWise)objXml.Deserialize(objStream);
                Assert.Equal(2.5, objFooter.DefaultValue1);
                Assert.Equal(7.0, objFooter.DefaultValue2);
            }
            // RestCourse goes through the same Compression packing as the budget import, and the
            // first body's MasterId 3 must survive.
            RestCourse objCourse = Compression.DeConvert<RestCourse>(Compression.Convert(new RestCourse { CourseBodyList = new List<RestCourseBody> { new RestCourseBody { MasterId = 3 } } }));
            Assert.Equal(3, objCourse.CourseBodyList[0].MasterId);
        }

        // An afternoon settlement is sent with its 24-hour order time.
        [Fact]
        public void EWardSettlementOrderTimeIsOnTheTwentyFourHourClock()
        {
            // 2:30 pm must be written as 14:30, not 02:30, in the order_time string.
            string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(new transaction { order_time = new DateTime(2024, 3, 5, 14, 30, 0) });
            Assert.Contains("\"order_time\":\"2024-03-05 14:30:00\"", strJson);
        }

        // POS validation: an empty scheme name, non-numeric limits and a decimal default under a
        // comma culture.
        [Fact]
        public void PosValidationReportsEmptyNameAndNonNumericLimitsAndTakesLocalDecimals()
        {
            // The indexer takes a property name and returns its validation message; an empty name
            // returns the scheme-name prompt.
            Assert.Equal("Please enter scheme name", new SchemeHeader { Name = "" }["Name"]);
            SchemesDiscDetails objDetails = new SchemesDiscDetails { MinQty = "abc", MaxQty = "5" };
            // MinQty "abc" gives a message for that field, and Error is not empty either.
            Assert.NotEqual("", objDetails["MinQty"]);
            Assert.NotEqual("", objDetails.Error);
            CultureInfo objCulture = Thread.CurrentThread.CurrentCulture;
            // German culture writes decimals with a comma, yet 12.5 must still pass with an empty
            // message. The earlier culture is put back in finally, even when the assert fails.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("", new CustBodyPanel { PreloadValue = 12.5 }["DefaultValue"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCulture;
            }
        }

        /// <summary>
        /// Derives from CustLineWise only to call its constructor that takes an existing line;
        /// Returned is an extra property of the subclass.
        /// </summary>
        private class ReturnLine : CustLineWise
        {
            public double Returned { get; set; }
            public ReturnLine(CustLineWise objLine) : base(objLine) { }
        }

        // A bin line takes back the quantities saved for its own document, not another
        // document's line on the same bin.
        [Fact]
        public void BinReservationTakesTheQuantitiesOfItsOwnDocument()
        {
            // Builds a type-3 reservation by bin for product 1 over the given bin rows.
            Func<BinReservationDetails[], Reservations> bins = arr => new BinReservationList { ReserveType = 3, ReserveByBin = true, ProductId = 1, BinList = new List<BinReservationDetails>(arr) };
            AutoReservation objAuto = new AutoReservation();
            // The target line is bin 5 of document 2. The saved set holds bin 5 for document 1 (4)
            // and for document 2 (7), so the right answer is 7, not the 4 from the earlier row.
            objAuto.arrReservations = new[] { bins(new[] { new BinReservationDetails { BinId = 5, DocumentId = 2 } }) };
            objAuto.arrRes = new[] { bins(new[] { new BinReservationDetails { BinId = 5, DocumentId = 1, ReserveQty = 4 }, new BinReservationDetails { BinId = 5, DocumentId = 2, ReserveQty = 7 } }) };
            objAuto.AssignBinReservedValue(objAuto.arrReservations, objAuto.arrRes, 0);
            Assert.Equal(7m, ((BinReservationList)objAuto.arrReservations[0]).BinList[0].ReserveQty);
        }

        // With bins and batches switched on, a batch-and-bin row reserves what its bin picks ask for.
        [Fact]
        public void AutoAllocationFollowsTheBinPicksWhenBinsAndBatchesAreOn()
        {
            // A line of 10 with a bin pick of 3 on bin 1, and one batch row on bin 1 with 10
            // available and 10 balance.
            BatchReservationList objLine = new BatchReservationList { ReserveType = 3, ReserveByBatch = true, ReserveByBin = true, Quantity = 10,
                Bins = new[] { new BinsQuantity { BinId = 1, Quantity = 3 } },
                BatchList = new List<BatchWiseReservationDetails> { new BatchWiseReservationDetails { BinId = 1, AvailableForReserveQty = 10, BalanceQty = 10 } } };
            new AutoReservation { arrReservations = new Reservations[] { objLine }, IsBinEnabled = true, IsBatchEnabled = true }.AutoAllocationReservationNew(0);
            // The batch reserves the 3 picked, not the 10 of the line or of the batch's available
            // quantity.
            Assert.Equal(3m, objLine.BatchList[0].ReserveQty);
        }

        /// <summary>
        /// Wraps the given body rows in a new transaction with a default header, to serve as a
        /// mapping source.
        /// </summary>
        private static Transaction MappingSource(params TransBody[] arrBody)
        {
            Transaction objTrans = new Transaction();
            objTrans.BodyData = arrBody;
            return objTrans;
        }

        private static Transaction Map(Transaction objTrans, VWVoucherTriggersFldMap objMap)
        {
            // Maps the source into a document of type 0x0901 with a single field map, and the
            // other arguments are passed as they stand.
            return new TransGeneral().CreateTransactionFromMapping(objTrans, 0x0901, new List<VWVoucherTriggersFldMap> { objMap }, false, 0, 0, 5, 7);
        }

        // A fixed inventory tag reaches the new document when the source also has rows that are
        // not carried over.
        [Fact]
        public void FixedTagMappingSkipsTheRowsNotCarriedOver()
        {
            // The second source row is of RowType Other. A single body coming back with InvTag 9
            // (from sValue "9") shows that this row was left out and the fixed value still reached
            // the kept row.
            Transaction objNew = Map(MappingSource(new TransBody(), new TransBody { RowType = _RowType.Other }), new VWVoucherTriggersFldMap { iNewDocFieldId = 268435456 | 7, sValue = "9", MapType = MapType.FixedMap });
            Assert.Equal(9, objNew.BodyData.Single().InvTag);
        }

        // A footer field mapped to a standard field makes the document even when the source has
        // no footer.
        [Fact]
        public void FooterMappingWithoutASourceFooterStillMakesTheDocument()
        {
            // The source has one body and no footer, and exactly one body must come back.
            Assert.Single(Map(MappingSource(new TransBody()), new VWVoucherTriggersFldMap { iCurrDocFieldId = 134217728 | 1, iNewDocFieldId = 5, MapType = MapType.DirectMap }).BodyData);
        }

        // A body screen field mapped to a header extra field carries its input.
        [Fact]
        public void BodyScreenFieldGoesToTheHeaderExtraField()
        {
            // Screen field 7 holds input 12, so the header extra pair with the mapped new id must
            // carry 12 as its Tag.
            TransBody objBody = new TransBody { Sales = new TransSales { ScreenData = new[] { new ScreenData { FieldId = 7, Input = 12 } } } };
            Transaction objNew = Map(MappingSource(objBody), new VWVoucherTriggersFldMap { iCurrDocFieldId = 33554432 | 7, iNewDocFieldId = 67108864 | 9, MapType = MapType.DirectMap });
            Assert.Equal(12m, objNew.HeaderExtra.Single(p => p.ID == (67108864 | 9)).Tag);
        }

        /// <summary>
        /// Makes a view field whose caption equals its name, placed after the product unless
        /// another position is passed.
        /// </summary>
        private static VWVoucherFields ViewField(int iFieldId, string sName, _SectionFieldPrefs ePosition = _SectionFieldPrefs.AfterProduct)
        {
            return new VWVoucherFields { iFieldId = iFieldId, sFieldName = sName, sCaption = sName, iPosition = (byte)ePosition };
        }

        private static string[] Refreshed(VWVoucherFields[] arrDoc, VWVoucherFields[] arrView)
        {
            // Returns only the names of the refreshed fields, in their order.
            return TransactionDefault.RefreshViewFields(arrDoc, arrView).Select(p => p.sFieldName).ToArray();
        }

        // A document field the view lacks is added even when the view had fields that are gone.
        [Fact]
        public void RefreshedViewGetsTheNewDocumentFieldAfterADroppedOne()
        {
            // The document has A and B, and the view has X (missing from the document) and A. The
            // result drops X, keeps A and adds B.
            Assert.Equal(new[] { "A", "B" }, Refreshed(new[] { ViewField(1, "A"), ViewField(2, "B") }, new[] { ViewField(9, "X"), ViewField(1, "A") }));
        }

        // A multi-row field stays in a layout that has no Quantity, and one already between
        // Quantity and Rate keeps its place.
        [Fact]
        public void MultiRowFieldsStayInTheRefreshedView()
        {
            // A multi-row field stays even when there is no Quantity at all; with Qty, then M
            // placed after quantity unit, then Rate, the order Qty, M, Rate is kept.
            VWVoucherFields[] arrNoQty = { ViewField((int)VTFIELDFLAG.MULTIROW | 1, "M") };
            Assert.Equal(new[] { "M" }, Refreshed(arrNoQty, arrNoQty));
            VWVoucherFields[] arrFields = { ViewField((int)VTFIELDID.QUANTITY, "Qty"), ViewField((int)VTFIELDFLAG.MULTIROW | 1, "M", _SectionFieldPrefs.AfterQuantityUnit), ViewField((int)VTFIELDID.RATE, "Rate") };
            Assert.Equal(new[] { "Qty", "M", "Rate" }, Refreshed(arrFields, arrFields));
        }

        // The main product prints as its id, and a summed bill field prints each row's own total.
        [Fact]
        public void PrintValuesAreThoseOfEachRow()
        {
            TransactionPrintCommon objPrint = new TransactionPrintCommon();
            Transaction objTrans = MappingSource(new TransBody { Sales = new TransSales { Product = 17 } });
            // Product 17 comes back as the string "17".
            Assert.Equal(new object[] { "17" }, objPrint.GetVoucherSpecificValues((int)VOUCHER_FIELD.MAINPRODUCT, objTrans, ModifierPrintOption.PRINT_MODIFIER));
            // Each row has one bill adjustment, of 100 and of 50. The values come back per row as
            // "100" and "50", not as one total of 150.
            Func<decimal, TransBody> billRow = mAmount => new TransBody { BillwiseData = new[] { new BillAdjustment { BillBaseInfo = new BillBaseInfo(), mBAIDInvoiceCurrency = mAmount } } };
            objTrans = MappingSource(billRow(100), billRow(50));
            Assert.Equal(new object[] { "100", "50" }, objPrint.GetReferenceValues((int)BILLWISE_FIELD.BILL_BASE_AMT, objTrans, CalendarType.Gregorian, false));
        }

        // The creator's and modifier's signatures are images whatever the case of their names.
        [Fact]
        public void CreatorSignatureIsAnImageField()
        {
            // No user contacts are given, and field 30 must still be typed BLOB.
            TemplateFields[] arrFields = new TransactionPrintCommon().GetUserSpecificTemplate(new UserContactDetails[0], 1);
            Assert.Equal(MasterDataType.BLOB, arrFields.Single(p => p.FieldId == 30).DataType);
        }

        // A line of a derived kind is built from a plain sale line.
        [Fact]
        public void DerivedLineIsBuiltFromAPlainSaleLine()
        {
            // TransactionId 42 is carried through the base constructor into the derived line.
            Assert.Equal(42L, new ReturnLine(new CustLineWise { TransactionId = 42 }).TransactionId);
        }
    }
}
