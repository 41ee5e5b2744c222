/*
 * Reports whether an app session is valid, with an error message.
 */
namespace Focus.Pos.BusinessObjects
{
    public class AppSessionResult
    {
        public bool IsValid { get; set; }
        public string ErrorMsg { get; set; }
    }
}
