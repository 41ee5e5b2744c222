/*
 * Checks the ToDescription extension. FilterOperator values map to their display text, such as
 * "Less than or equal to". A plain enum value such as CharacterClasses.Digit falls back to its
 * member name.
 */
using FControls;
using Xunit;

namespace Focus.Tests.Controls
{
    public class FControlsTests
    {
        [Fact]
        public void FilterOperatorsShowTheirDescriptionAndPlainEnumsTheirName()
        {
            Assert.Equal("Less than or equal to", FilterOperator.Lessthanorequalto.ToDescription());
            Assert.Equal("Does Not Begin With", FilterOperator.DoesNotBeginWith.ToDescription());
            Assert.Equal("Digit", CharacterClasses.Digit.ToDescription());
        }
    }
}
