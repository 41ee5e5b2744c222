// Stand-in for Google Drive v3's File resource: the fields this program sets and reads.
namespace Google.Apis.Drive.v3.Data
{
    public class File
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string MimeType { get; set; }
    }
}
