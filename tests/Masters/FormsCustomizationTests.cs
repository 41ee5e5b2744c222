/*
 * Exercises two parts of the forms and info panel logic. The private dependency walk is given a
 * form list through one private field, and its result is read back through another. The public
 * variable query needs no setup beyond its arguments.
 */
using System.Collections.Generic;
using System.Reflection;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The forms export (FormsCustomization.GetFormsExport): the walk that adds every form a
    /// selected form uses, through chains of dependencies, once each, ending on a cycle; and the
    /// info panel's variables (IPVariables.GetVariableData): one row holding a value per variable.
    /// </summary>
    public class FormsCustomizationTests
    {
        /// <summary>
        /// Builds a form with the given type id whose Used dependencies carry the given ids as
        /// MasterId values.
        /// </summary>
        private static FormDetail Form(int iId, params int[] arrUsed)
        {
            Dependencies[] arrDeps = new Dependencies[arrUsed.Length];
            for (int i = 0; i < arrUsed.Length; i++)
                arrDeps[i] = new Dependencies { MasterId = arrUsed[i] };
            return new FormDetail { FormTypeId = iId, Dependencies = new FormDependencies { Used = arrDeps } };
        }

        [Fact]
        public void ExportWalkCollectsChainedDependenciesOnceAndStopsOnACycle()
        {
            FormsCustomization objForms = new FormsCustomization();
            // Form 1 uses 2, form 2 uses 3 and 1, form 3 uses 2, and form 4 stands apart. From
            // form 1 the walk must list 2, then 3, then 1, and stop, because every further use is
            // already listed. Form 4 is never reached, and 1 appears only because form 2 uses it.
            FormDetail[] arrForms = { Form(1, 2), Form(2, 3, 1), Form(3, 2), Form(4) };
            BindingFlags eFlags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(FormsCustomization).GetField("arrAllFormDetails", eFlags).SetValue(objForms, arrForms);
            typeof(FormsCustomization).GetMethod("CheckAllDepFormTest", eFlags).Invoke(objForms, new object[] { arrForms[0] });
            List<int> lstIds = (List<int>)typeof(FormsCustomization).GetField("arrAllDepFormId", eFlags).GetValue(objForms);
            Assert.Equal(new[] { 2, 3, 1 }, lstIds.ToArray());
        }

        [Fact]
        public void InfoPanelVariablesComeBackAsOneRowOfValues()
        {
            string strError = "";
            VariableDtls[] arrVariables = { new VariableDtls { Caption = "Balance", Code = "BAL" }, new VariableDtls { Caption = "Limit", Code = "LIM" } };
            // Two variables are asked for, so the single row must hold exactly two values, one per
            // variable in the given order.
            object[][] arrRows = new IPVariables().GetVariableData(arrVariables, new VariableFilter { MasterId = 7 }, 1, ref strError);
            Assert.NotNull(arrRows);
            Assert.Single(arrRows);
            Assert.Equal(2, arrRows[0].Length);
        }
    }
}
