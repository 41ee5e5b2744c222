/*
 * Checks how VoucherWiz.RefreshViewFields merges a saved layout with the document's current
 * fields. The layout's order is kept, fields gone from the document are dropped, and new document
 * fields are inserted. Each field's behaviour comes from the document's hidden and read-only
 * flags, with hidden taking precedence. Field builds the inputs and sets the caption to the name
 * unless a test clears it.
 */
using System.Linq;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Xunit;

namespace Focus.Tests.TranSettings
{
    /// <summary>
    /// A saved voucher layout brought up to date with the document's fields (VoucherWiz.RefreshViewFields).
    /// </summary>
    public class VoucherLayoutRefreshTests
    {
        private static VWVoucherFields Field(int iFieldId, string sName, bool bHidden = false, bool bReadOnly = false)
        {
            return new VWVoucherFields { iFieldId = iFieldId, sFieldName = sName, sCaption = sName, bHidden = bHidden, bReadOnly = bReadOnly };
        }

        [Fact]
        public void LayoutKeepsItsOrderDropsRemovedFieldsAndPlacesNewOnesAfterTheLastMatch()
        {
            // With ADDMASTERMASK set on an id that is not in the document, the field M stays in
            // the result, while X, also absent from the document, is dropped.
            int iAddMaster = (int)VTFIELDFLAG.ADDMASTERMASK | 5;
            VWVoucherFields[] arrDoc = { Field(1, "A"), Field(2, "B", bHidden: true), Field(3, "C") };
            VWVoucherFields[] arrView = { Field(2, "B"), Field(9, "X"), Field(iAddMaster, "M"), Field(1, "A") };

            VWVoucherFields[] arrResult = VoucherWiz.RefreshViewFields(arrDoc, arrView);

            // C is new and lands straight after B, the document field before it; M and A keep
            // their places behind it.
            Assert.Equal(new[] { "B", "C", "M", "A" }, arrResult.Select(f => f.sFieldName).ToArray());
            Assert.Equal((int)VDFBEHAVIOUR.VDF_HIDDEN, arrResult[0].iFieldBehaviour);
            Assert.Equal((int)VDFBEHAVIOUR.VDF_NORMAL, arrResult[1].iFieldBehaviour);
        }

        [Fact]
        public void DuplicatesGoAndHiddenWinsOverReadOnly()
        {
            VWVoucherFields[] arrDoc = { Field(1, "A", bHidden: true, bReadOnly: true), Field(2, "B", bReadOnly: true) };
            // The second A is dropped. The A that is both hidden and read-only becomes hidden,
            // while B becomes read-only.
            VWVoucherFields[] arrView = { Field(1, "A"), Field(2, "B"), Field(1, "A") };

            VWVoucherFields[] arrResult = VoucherWiz.RefreshViewFields(arrDoc, arrView);

            Assert.Equal(new[] { "A", "B" }, arrResult.Select(f => f.sFieldName).ToArray());
            Assert.Equal((int)VDFBEHAVIOUR.VDF_HIDDEN, arrResult[0].iFieldBehaviour);
            Assert.Equal((int)VDFBEHAVIOUR.VDF_READONLY, arrResult[1].iFieldBehaviour);
        }

        [Fact]
        public void NewFieldWithoutCaptionIsAddedBesideAnotherFieldWithoutCaption()
        {
            VWVoucherFields[] arrDoc = { Field(1, "A"), Field(2, "B") };
            VWVoucherFields[] arrView = { Field(1, "A") };
            // With every caption empty, B is still inserted after A rather than skipped.
            arrDoc[0].sCaption = arrDoc[1].sCaption = arrView[0].sCaption = "";

            VWVoucherFields[] arrResult = VoucherWiz.RefreshViewFields(arrDoc, arrView);

            Assert.Equal(new[] { "A", "B" }, arrResult.Select(f => f.sFieldName).ToArray());
        }
    }
}
