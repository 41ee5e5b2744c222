namespace NorvaRa.Controllers
{
    /// <summary>
    /// An answer the controllers hand to Json(): 5 values in the order given. The views that read
    /// the answer are not part of the code, so the values keep the tuple's names (Item1…).
    /// </summary>
    public class Result2<T1, T2, T3, T4, T5> : System.Tuple<T1, T2, T3, T4, T5>
    {
        public Result2(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5) : base(item1, item2, item3, item4, item5)
        {
        }
    }
}
