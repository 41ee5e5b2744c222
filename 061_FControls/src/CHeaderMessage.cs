namespace FControls
{
    public class CHeaderMessage
    {
    }
}
