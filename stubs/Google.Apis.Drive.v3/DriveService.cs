// Stand-in for Google Drive v3's DriveService: the Drive service can't be reached here, so every request fails.
using Google.Apis.Services;

namespace Google.Apis.Drive.v3
{
    public class DriveService
    {
        public DriveService(BaseClientService.Initializer initializer)
        {
            Files = new FilesResource();
        }

        public FilesResource Files { get; private set; }

        public static class Scope
        {
            public const string Drive = "https://www.googleapis.com/auth/drive";
        }
    }
}
