// Stand-in for Google Drive v3's FilesResource: uploads report Failed, other requests throw, as with no service.
using System;
using System.IO;
using Google.Apis.Download;
using Google.Apis.Upload;

namespace Google.Apis.Drive.v3
{
    public class FilesResource
    {
        private const string NO_SERVICE = "Google Drive can't be reached from this installation.";

        public CreateMediaUpload Create(Data.File body, Stream stream, string contentType)
        {
            return new CreateMediaUpload();
        }

        public GetRequest Get(string fileId)
        {
            return new GetRequest();
        }

        public DeleteRequest Delete(string fileId)
        {
            return new DeleteRequest();
        }

        public class CreateMediaUpload
        {
            public Data.File ResponseBody { get; private set; }

            /// <summary>
            /// Sends nothing, unlike Drive: the progress is always Failed with no bytes sent, and
            /// ResponseBody stays null.
            /// </summary>
            public IUploadProgress Upload()
            {
                return new Progress();
            }

            private class Progress : IUploadProgress
            {
                public UploadStatus Status { get { return UploadStatus.Failed; } }
                public long BytesSent { get { return 0; } }
                public Exception Exception { get { return new InvalidOperationException(NO_SERVICE); } }
            }
        }

        public class GetRequest
        {
            public GetRequest()
            {
                MediaDownloader = new Downloader();
            }

            public Downloader MediaDownloader { get; private set; }

            public Data.File Execute()
            {
                throw new InvalidOperationException(NO_SERVICE);
            }

            /// <summary>
            /// Writes nothing to the stream; ProgressChanged fires once, if anyone subscribed, with
            /// a Failed progress, where Drive downloads the file.
            /// </summary>
            public IDownloadProgress Download(Stream stream)
            {
                return MediaDownloader.Report();
            }

            public class Downloader
            {
                public event Action<IDownloadProgress> ProgressChanged;

                internal IDownloadProgress Report()
                {
                    Progress objProgress = new Progress();
                    if (ProgressChanged != null)
                        ProgressChanged(objProgress);
                    return objProgress;
                }
            }

            private class Progress : IDownloadProgress
            {
                public DownloadStatus Status { get { return DownloadStatus.Failed; } }
                public long BytesDownloaded { get { return 0; } }
                public Exception Exception { get { return new InvalidOperationException(NO_SERVICE); } }
            }
        }

        public class DeleteRequest
        {
            public string Execute()
            {
                throw new InvalidOperationException(NO_SERVICE);
            }
        }
    }
}
