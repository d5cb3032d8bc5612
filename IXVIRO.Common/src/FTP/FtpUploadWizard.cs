/*
 * Uploads local files to FTP directories given as host-relative paths and reports progress after
 * each 1 MB chunk through OnProgressUpdate. Instances must come from Create, which supplies the
 * settings and the directory cache that UploadFile reads. Each upload decrypts the stored
 * password, checks or creates the target directory once per instance through FtpWizard's static
 * helpers, streams the file and then waits for the server response. The static Cancelling flag is
 * shared by all instances and is read between chunks.
 */
using IXVIRO.Models.Setting.FtpServers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace IXVIRO.Common.FTP
{
    public class FtpUploadWizard
    {
        public delegate void ProgressUpdate(int value, string msg);
        public event ProgressUpdate OnProgressUpdate;

        private FtpServerSettings _ftpSettings;
        /// <summary>
        /// Target URLs this instance has already checked or created, so later uploads to the same
        /// directory skip the existence round trip.
        /// </summary>
        private List<string> _directories;

        public static bool Cancelling { get; set; }

        public FtpUploadWizard()
        {

        }

        public static FtpUploadWizard Create(FtpServerSettings ftpSettings)
        {
            return new FtpUploadWizard
            {
                _ftpSettings = ftpSettings,
                _directories = new List<string>()
            };
        }

        public void UploadFile(string sourceFile, string webDir)
        {
            string fileName = Path.GetFileName(sourceFile);
            string ftpTarget = "ftp://" + webDir + "/";

            string password = StringCipher.Decrypt(_ftpSettings.Password, "PASSWORD_PHRASE_PLACEHOLDER");

            if (!_directories.Contains(ftpTarget))
            {
                _directories.Add(ftpTarget);
                
                if (!FtpWizard.DoesFtpDirectoryExist(ftpTarget, _ftpSettings.Username, password))
                {
                    FtpWizard.CreateFolder(ftpTarget, _ftpSettings.Username, password);
                }
            }

			FtpWebRequest request = (FtpWebRequest) WebRequest.Create(ftpTarget + Path.GetFileName(fileName));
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
                        if (Cancelling && OnProgressUpdate != null)
                        {
                            OnProgressUpdate.Invoke(0, "CANCELED");
                            return;
                        }

                        st.Write(buffer, 0, count);
                        total += count;

                        // Percent of bytes sent so far; for a 2.5 MB file the first chunk gives
                        // 1048576 * 100.0 / 2621440 = 40.
                        int percentage = (int)(total * 100.0 / fs.Length);
                        string msg = string.Format(@"Uploading {0} [{1} / {2} - {3}%]", fileName, total, fs.Length, percentage);
                        OnProgressUpdate?.Invoke(percentage, msg);
                    }

                    st.Flush();
                }
            }

            // The server only confirms the upload in this response, and a rejection surfaces here
            // as a WebException.
            FtpWebResponse resp = (FtpWebResponse)request.GetResponse();
            resp.Close();
            resp.Dispose();

            Thread.Sleep(250);
		}
    }
}
