namespace NorvaRa.Controllers
{
    /// <summary>
    /// The download server's version file (Version.txt, one JSON object), as the update checks
    /// read it: the web part's version (dotted), the setup's version (a whole number) and whether
    /// the newer web version is a critical update. The updater (033) reads the same object.
    /// </summary>
    public class ServerResponse
    {
        public string NorvaRa { get; set; }
        public string ValreNixSetup { get; set; }
        public int CriticalUpdate { get; set; }
    }
}
