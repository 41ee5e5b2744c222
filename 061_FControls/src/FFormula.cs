namespace FControls
{
    public class FFormula
    {
    }
}
