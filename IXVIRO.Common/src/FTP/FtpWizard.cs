/*
 * Wraps FTP and HTTP file operations against the server described by FtpServerSettings: deleting
 * files, creating, listing and checking directories, uploading with progress and downloading over
 * HTTP. Instance methods need an object from Create, which supplies the settings. Each call
 * decrypts the stored password and builds a fresh passive, binary request without keep-alive, so
 * no connection state is shared between calls. The static overloads take a full URL and
 * credentials instead, and FtpUploadWizard calls them. Most failures are logged and turned into
 * false, while ListFiles, UploadFile and the WebClient DownloadFile overload let exceptions reach
 * the caller.
 */
using MMUtil;
using IXVIRO.Models.Setting.FtpServers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace IXVIRO.Common.FTP
{
    public class FtpWizard
    {
        private FtpServerSettings _ftpSettings = null;

		public FtpWizard()
        {

        }

        public static FtpWizard Create(FtpServerSettings ftpSettings)
        {
            return new FtpWizard
            {
                _ftpSettings = ftpSettings
            };
        }

        /// <summary>
        /// Returns true once the server answers the delete and false after logging any exception,
        /// such as a missing file or a refused login. The address is built from FtpServer, with no
        /// scheme added here.
        /// </summary>
        public bool DeleteFile(string relativePath)
        {
            string uriFTP = _ftpSettings.FtpServer + "/" + relativePath;
            string password = StringCipher.Decrypt(_ftpSettings.Password, "PASSWORD_PHRASE_PLACEHOLDER");

            try
            {
                // WebRequest.Create throws on a malformed address, and the catch below turns that
                // into false as well.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uriFTP);

                request.Credentials = new NetworkCredential(_ftpSettings.Username, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.DeleteFile;

                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream);
                    Console.WriteLine(reader.ReadToEnd());
                    return true;
                }
            }
            catch (Exception x)
            {
                Echo.Error(x.ToString());
                return false;
            }
        }

        /// <summary>
        /// Creates one directory level under Server. Returns false after logging if the request
        /// fails.
        /// </summary>
        public bool CreateDir(string relativeDir)
        {
            string uri = @"ftp://" + _ftpSettings.Server + "/" + relativeDir;
            string password = StringCipher.Decrypt(_ftpSettings.Password, "PASSWORD_PHRASE_PLACEHOLDER");

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);

                request.Credentials = new NetworkCredential(_ftpSettings.Username, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.MakeDirectory;

                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream);
                    Console.WriteLine(reader.ReadToEnd());
                    return true;
                }
            }
            catch (Exception x)
            {
                Echo.Error(x.ToString());
                return false;
            }
        }

        public void EnsureFtpDirectoryExists(string relativeDir)
        {
            // CreateDir is sent only when the listing check reports the directory missing.
            if (!DoesFtpDirectoryExists(relativeDir))
            {
                CreateDir(relativeDir);
            }
        }

        /// <summary>
        /// A directory counts as existing when a name listing of it succeeds. Any WebException,
        /// such as a not-found or permission-denied reply, yields false, while other exceptions
        /// propagate.
        /// </summary>
        public bool DoesFtpDirectoryExists(string relativeDir)
        {
            string uri = "ftp://" + _ftpSettings.Server + "/" + relativeDir;
            string password = StringCipher.Decrypt(_ftpSettings.Password, "PASSWORD_PHRASE_PLACEHOLDER");

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);

                request.Credentials = new NetworkCredential(_ftpSettings.Username, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the names from a name-only listing, split on CRLF with empty entries dropped, so
        /// a trailing line break adds no blank name. Errors are logged and then rethrown.
        /// </summary>
        public List<string> ListFiles(string relativeDir)
        {
            string uri = "ftp://" + _ftpSettings.Server + "/" + relativeDir;
            string password = StringCipher.Decrypt(_ftpSettings.Password, "PASSWORD_PHRASE_PLACEHOLDER");

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);

                request.Credentials = new NetworkCredential(_ftpSettings.Username, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream);
                    return reader.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
            }
            catch (Exception x)
            {
                Echo.Error(x.ToString());
                throw;
            }
        }

        /// <summary>
        /// Same listing test as DoesFtpDirectoryExists, but for a complete URL and explicit
        /// credentials, so it needs no instance.
        /// </summary>
        public static bool DoesFtpDirectoryExist(string url, string username, string password)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);

                request.Credentials = new NetworkCredential(username, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Static counterpart of CreateDir for a complete URL. Returns false after logging any
        /// failure.
        /// </summary>
        public static bool CreateFolder(string url, string username, string password)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);

                request.Credentials = new NetworkCredential(username, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.MakeDirectory;

                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream);
                    Console.WriteLine(reader.ReadToEnd());
                    return true;
                }
            }
            catch (Exception x)
            {
                Echo.Error(x.ToString());
                return false;
            }
        }

        /// <summary>
        /// Copies src to tar, removing any existing tar first. Only a src starting with "http:" is
        /// fetched through the supplied WebClient; any other value is treated as a file path.
        /// </summary>
        public static void DownloadFile(WebClient client, string src, string tar)
        {
            if (File.Exists(tar))
            {
                File.Delete(tar);
            }
            if (src.StartsWith("http:"))
            {
                client.DownloadFile(src, tar);
            }
            else
            {
                // Overwrites tar if it exists, and a missing source throws to the caller.
                File.Copy(src, tar, true);
            }
        }

        /// <summary>
        /// Fetches HttpServer/relativeDir/fileName into targetPath. The target is deleted before
        /// the fetch, so a failed download leaves no old copy behind. Any exception is reported on
        /// the console as a missing file and yields false.
        /// </summary>
        public static bool DownloadFile(FtpServerSettings ftp, string fileName, string relativeDir, string targetPath)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string url = ftp.HttpServer + "/" + relativeDir + "/" + fileName;
                    DownloadFile(client, url, targetPath);
                }
            }
            catch
            {
                Console.WriteLine($@"Web server is missing file: {fileName}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Streams sourceFile to Server/relativeDir/&lt;name&gt; in 1 MB chunks and reports
        /// progress after each one. progress must not be null. The directory is not created here,
        /// so callers may need EnsureFtpDirectoryExists first.
        /// </summary>
        public void UploadFile(string sourceFile, string relativeDir, IProgress<decimal> progress)
        {
            string fileName = Path.GetFileName(sourceFile);
            string ftpTarget = "ftp://" + _ftpSettings.Server + "/" + relativeDir + "/" + Path.GetFileName(fileName);
            
            string password = StringCipher.Decrypt(_ftpSettings.Password, "PASSWORD_PHRASE_PLACEHOLDER");
            
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpTarget);
            request.Credentials = new NetworkCredential(_ftpSettings.Username, password);
            request.UsePassive = true;
            request.UseBinary = true;
            request.KeepAlive = false;
            request.Method = WebRequestMethods.Ftp.UploadFile;

            using (FileStream fs = File.OpenRead(sourceFile))
            {                
                using (Stream st = request.GetRequestStream())
                {
                    byte[] buffer = new byte[1024 * 1024];
                    int total = 0;

                    int count;
                    while ((count = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        st.Write(buffer, 0, count);
                        total += count;

                        // Reports 0 to 100 after each 1 MB chunk. There is no cancel check
                        // inside the loop.
                        decimal percentage = (decimal)(total * 100.0 / fs.Length);
                        progress.Report(percentage);
                    }
                }

                // Reading the response completes the exchange, and a server rejection is raised
                // here as a WebException that is not caught.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                }
            }
        }
    }
}
