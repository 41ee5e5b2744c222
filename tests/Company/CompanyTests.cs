/*
 * Covers three company-side helpers. EncryptDecrypt must round-trip a remembered password.
 * Scheduler.DynamicDllFunctionInvoke loads a type by name from an assembly file and calls one of
 * its methods. RDCommon.arrangeFormula must report where column formulas land after the columns
 * move. SignInHook in Focus.Tests is the target that the Scheduler test loads from this test
 * assembly.
 */
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Synchronization.DataStructs;
using Xunit;

namespace Focus.Tests.Company
{
    public class CompanyTests
    {
        [Fact]
        public void RememberedPasswordIsKeptEncryptedAndReadBackWithItsKey()
        {
            string strKept = EncryptDecrypt.EncryptString("pa55word", "");
            // The stored text must differ from the plain password.
            Assert.NotEqual("pa55word", strKept);
            Assert.Equal("pa55word", EncryptDecrypt.DecryptString(strKept, ""));
            // Decrypting with a different key must throw a CryptographicException rather than
            // return some other text.
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => EncryptDecrypt.DecryptString(strKept, "other"));
        }

        [Fact]
        public void SignInModuleRunsFromItsAssemblyAndAMissingOneGivesNull()
        {
            // "SignInHook.Run" is resolved inside the namespace that matches the Focus.Tests.dll
            // file name, and the method's return value comes back unchanged.
            Assert.Equal("signed in", new Scheduler().DynamicDllFunctionInvoke("Focus.Tests.dll", "SignInHook.Run", null));
            // An assembly file that does not exist gives null instead of an exception.
            Assert.Null(new Scheduler().DynamicDllFunctionInvoke("Missing.dll", "SignInHook.Run", null));
        }

        [Fact]
        public void ColumnInsertedInFrontShiftsTheFormulaByOne()
        {
            _Column[] arrOld = { new _Column { ColumnName = "Qty" }, new _Column { ColumnName = "Rate" }, new _Column { ColumnName = "Value", Formula = "C1*C2" } };
            // Code is inserted in front of Qty, so Qty, Rate and Value each move one place to the
            // right.
            _Column[] arrNew = { new _Column { ColumnName = "Code" }, arrOld[0], arrOld[1], arrOld[2] };
            // Only columns that carry a formula produce an entry, so the single Value column gives
            // exactly one.
            IdNamePair[] arrFormulas = RDCommon.arrangeFormula(arrOld, arrNew);
            Assert.Single(arrFormulas);
            // ID is 1, which is the one-place shift named in the test; the formula text in Name is
            // returned as it was, and Tag names the column.
            Assert.Equal(1, arrFormulas[0].ID);
            Assert.Equal("C1*C2", arrFormulas[0].Name);
            Assert.Equal("Value", arrFormulas[0].Tag);
        }
    }
}

namespace Focus.Tests
{
    /// <summary>
    /// An external module hooked to sign-in, as the Scheduler finds it: in the namespace named
    /// after its assembly file.
    /// </summary>
    public class SignInHook
    {
        /// <summary>
        /// Run is a parameterless instance method, so the Scheduler is given null arguments; its
        /// fixed text proves that this method was the one that ran.
        /// </summary>
        public string Run()
        {
            return "signed in";
        }
    }
}
