/*
 * Uploads, downloads and deletes files in Google Drive on behalf of a named user. Each public
 * method first calls GetService, which authorizes with the Drive API and builds a DriveService;
 * the methods do not share a client between calls. Uploads report success or failure through the
 * returned string. Downloads fetch the file's metadata for its name, buffer the content in memory,
 * and write it into the web application's GoogleDriveFiles folder, then return the local path.
 * Deletion wraps any API failure in a single exception.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Download;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util.Store;
using System;
using System.IO;
using System.Threading;
using System.Web;
using Google.Apis.Drive.v3.Data;
using System.Web.Configuration;

namespace Focus.Common.BL
{
    public class GoogleDriveFilesRepository
    {
        /// <summary>
        /// Full Drive scope, passed to the authorization request, so the service can create, read
        /// and delete any file the user can reach.
        /// </summary>
        public string[] sScopes = { DriveService.Scope.Drive };
        string sRegisteredDetailJson = "E:\\Google Drive\\client_secret.json";
        string sFileForAuthentication = "E:\\ReturnUserAuthentication\\";
        /// <summary>
        /// Builds a Drive client for one user and blocks on the asynchronous authorization through
        /// .Result. The user name is the key in the FileDataStore, so tokens stored under the
        /// authentication folder for that name are reused on later calls.
        /// </summary>
        private DriveService GetService(string sUserName)
        {
            UserCredential credential;
            using (var stream = new FileStream(sRegisteredDetailJson, FileMode.Open, FileAccess.Read))
            {
                credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                    GoogleClientSecrets.FromStream(stream).Secrets,
                    sScopes,
                    sUserName,
                    CancellationToken.None,
                    new FileDataStore(sFileForAuthentication, true)).Result;
            }

            return new DriveService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "GoogleDriveRestAPI-v3",
            });
        }

        /// <summary>
        /// Returns the new Drive file id on success. It returns an empty string when either
        /// argument is null or empty, or when the upload does not complete with a response body. It
        /// returns "!" followed by the exception message on any exception, so callers must check
        /// for a leading "!" before treating the result as an id.
        /// </summary>
        public string UploadFileToGoogleDrive(string sFileName, string sFullPath, string sUserName)
        {
            string sfileId = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(sFileName) && !string.IsNullOrEmpty(sFullPath))
                {
                    Google.Apis.Drive.v3.Data.File body = new Google.Apis.Drive.v3.Data.File();
                    DriveService service = GetService(sUserName);

                    body.Name = sFileName;
                    // The MIME type comes from the extension of the local path, not from
                    // sFileName; for example, "C:\\tmp\\report.pdf" maps to "application/pdf".
                    body.MimeType = MimeMapping.GetMimeMapping(sFullPath);


                    using (var stream = new System.IO.FileStream(sFullPath,
                     System.IO.FileMode.Open))
                    {
                        FilesResource.CreateMediaUpload request = service.Files.Create(body, stream, body.MimeType);


                        // Upload() runs synchronously. The id is read only after a Completed
                        // status, so a partial upload leaves sfileId empty.
                        if (request.Upload().Status == UploadStatus.Completed && request.ResponseBody != null)
                        {
                            sfileId = request.ResponseBody.Id;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "!" + ex.Message;
            }
            return sfileId;
        }



        /// <summary>
        /// Requires HttpContext.Current, so it must run on a web request thread. Any existing local
        /// file with the same Drive name is overwritten.
        /// </summary>
        public string DownloadFileFromGoogleDrive(string sFileId, string sUserName)
        {

            DriveService service = GetService(sUserName);
            string path = HttpContext.Current.Server.MapPath("/GoogleDriveFiles/");
            var FileRequest = service.Files.Get(sFileId);
            // Execute fetches only the metadata, so the Drive name of the file is known before any
            // content is downloaded.
            var sFileName = FileRequest.Execute().Name;

            string basePath = System.IO.Path.GetFullPath(path);
            // The trailing separator keeps the prefix check below from accepting a sibling folder
            // such as "GoogleDriveFilesOld".
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            String FilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, sFileName));
            // Rejects Drive names that escape the folder. For example, "..\\x.txt" combined with
            // "C:\\site\\GoogleDriveFiles\\" resolves to "C:\\site\\x.txt", which lacks the base
            // prefix, so the method throws before any content is fetched.
            if (!FilePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("File name resolves outside the download folder.");
            }
            // The whole file is held in memory until the download completes.
            MemoryStream stream1 = new System.IO.MemoryStream();
            FileRequest.MediaDownloader.ProgressChanged +=
            (IDownloadProgress progress) =>
            {
                switch (progress.Status)
                {
                    case DownloadStatus.Downloading:
                        {
                            break;
                        }
                    case DownloadStatus.Completed:
                        {
                            // The file is written only once the download reports Completed; on
                            // Failed nothing is saved and the caller receives an exception
                            // instead of the path.
                            SaveStream(stream1, FilePath);
                            break;
                        }
                    case DownloadStatus.Failed:
                        {
                            break;
                        }
                }
            };
            IDownloadProgress downloadProgress = FileRequest.Download(stream1);
            if (downloadProgress.Status != DownloadStatus.Completed)
            {
                throw new Exception("Download failed.", downloadProgress.Exception);
            }

            return FilePath;
        }

        public void DeleteFileFromGoogleDrive(string sFileId, string sUserName)
        {
            // GetService runs outside the try block, so authorization errors reach the caller
            // unwrapped. Only the argument checks and the Delete call are wrapped as "Deletion
            // failed.".
            DriveService service = GetService(sUserName);
            try
            {
                if (service == null)
                {
                    throw new ArgumentNullException("service");
                }
                if (sFileId == null)
                {
                    throw new ArgumentNullException("sFileId");
                }

                service.Files.Delete(sFileId).Execute();
            }
            catch (Exception ex)
            {
                throw new Exception("Deletion failed.", ex);
            }
        }


        /// <summary>
        /// FileMode.Create truncates an existing file. MemoryStream.WriteTo writes the entire
        /// buffer whatever the stream's Position, which after the download sits at the end.
        /// </summary>
        private void SaveStream(MemoryStream stream, string FilePath)
        {

            using (System.IO.FileStream file = new FileStream(FilePath, FileMode.Create, FileAccess.ReadWrite))
            {
                stream.WriteTo(file);

            }

        }
    }
}
