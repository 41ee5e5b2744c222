using Focus.Masters.BL;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// A master's external module hook (an add-in's "Class.Method" called on save): an add-in
    /// that can't be called makes the hook report false instead of failing the save.
    /// </summary>
    public class MasterGenerationTests
    {
        [Fact]
        public void ExternalModuleThatCannotBeCalledReportsFalse()
        {
            var objMasterGeneration = new MasterGeneration();
            Assert.False(objMasterGeneration.DynamicDllFunctionInvoke("NoSuchAddIn.dll", "Hooks.OnSave", 2, 5));
            Assert.False(objMasterGeneration.DynamicDllFunctionInvoke("NoSuchAddIn.dll", "OnSaveWithoutClass", 2, 5));
        }
    }
}
