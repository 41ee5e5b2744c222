namespace FControls
{
    public class CCalRect
    {
    }
}
