/*
 * Second screen content kind: Image is 0 and Video 1.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum SecondScreenDisplayType
    {
        Image = 0,
        Video = 1
    }
}
