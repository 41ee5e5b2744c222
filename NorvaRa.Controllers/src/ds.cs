namespace NorvaRa.Controllers
{
    /// <summary>
    /// An answer the controllers hand to Json(): 3 values in the order given. The views that read
    /// the answer are not part of the code, so the values keep the tuple's names (Item1…).
    /// </summary>
    public class ds<T1, T2, T3> : System.Tuple<T1, T2, T3>
    {
        public ds(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3)
        {
        }
    }
}
