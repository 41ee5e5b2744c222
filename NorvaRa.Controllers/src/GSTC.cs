namespace NorvaRa.Controllers
{
    /// <summary>
    /// Answers the controllers hand to Json() (the company logo and lite preference pages): the values
    /// in the order given. The views that read them are not part of the code, so the values keep the
    /// tuple's names (Item1…).
    /// </summary>
    public static class GSTC
    {
        public class Two<T1, T2> : System.Tuple<T1, T2>
        {
            public Two(T1 item1, T2 item2) : base(item1, item2)
            {
            }
        }

        public class Three<T1> : System.Tuple<T1>
        {
            public Three(T1 item1) : base(item1)
            {
            }
        }
    }
}
