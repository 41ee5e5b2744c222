namespace NorvaRa.Controllers
{
    /// <summary>
    /// An answer the controllers hand to Json(): 6 values in the order given. The views that read
    /// the answer are not part of the code, so the values keep the tuple's names (Item1…).
    /// </summary>
    public class bm<T1, T2, T3, T4, T5, T6> : System.Tuple<T1, T2, T3, T4, T5, T6>
    {
        public bm(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6) : base(item1, item2, item3, item4, item5, item6)
        {
        }
    }
}
