namespace FControls
{
    public class ComboTreeViewModel
    {
    }
}
