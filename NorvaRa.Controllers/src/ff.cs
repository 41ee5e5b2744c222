namespace NorvaRa.Controllers
{
    /// <summary>
    /// An answer the controllers hand to Json(): 1 value in the order given. The views that read
    /// the answer are not part of the code, so the values keep the tuple's names (Item1…).
    /// </summary>
    public class ff<T1> : System.Tuple<T1>
    {
        public ff(T1 item1) : base(item1)
        {
        }
    }
}
