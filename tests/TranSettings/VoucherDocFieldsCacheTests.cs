/*
 * Seeds the static document-field cache of VoucherWiz with one empty entry per language for a
 * company. It then updates one language through UpdateCache and reads both languages back through
 * GetAllDocFields to show that only the requested entry changed.
 */
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Xunit;

namespace Focus.Tests.TranSettings
{
    /// <summary>
    /// The cached document fields of a company, kept per language (VoucherWiz.UpdateCache, GetAllDocFields).
    /// </summary>
    public class VoucherDocFieldsCacheTests
    {
        [Fact]
        public void UpdateGoesToTheEntryOfTheRequestedLanguage()
        {
            const int iComp = 9071;
            // Each entry is keyed by company in ID and by language, as text, in Name. Tag holds
            // that entry's list.
            VoucherWiz.m_lstAllDocFlds.Add(new IdNamePair { ID = iComp, Name = "1", Tag = new List<IdNamePair>() });
            VoucherWiz.m_lstAllDocFlds.Add(new IdNamePair { ID = iComp, Name = "2", Tag = new List<IdNamePair>() });
            try
            {
                VWVoucherFields[] arrFields = { new VWVoucherFields { iFieldId = 1, sFieldName = "DocNo" } };
                VoucherWiz objWiz = new VoucherWiz();

                objWiz.UpdateCache(arrFields, 0x1234, 2, iComp);

                Assert.Empty(objWiz.GetAllDocFields(iComp, 1, 1));
                // Assert.Same shows the entry holds the very array passed to UpdateCache, under an
                // item whose ID is the 0x1234 given there.
                Assert.Same(arrFields, objWiz.GetAllDocFields(iComp, 1, 2).Single(p => p.ID == 0x1234).Tag);
            }
            finally
            {
                // m_lstAllDocFlds is static, so entries left behind would stay visible to other
                // tests in the same process.
                VoucherWiz.m_lstAllDocFlds.RemoveAll(p => p.ID == iComp);
            }
        }
    }
}
