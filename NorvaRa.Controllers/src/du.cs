namespace NorvaRa.Controllers
{
    /// <summary>
    /// An answer the controllers hand to Json(): 2 values in the order given. The views that read
    /// the answer are not part of the code, so the values keep the tuple's names (Item1…).
    /// </summary>
    public class du<T1, T2> : System.Tuple<T1, T2>
    {
        public du(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
