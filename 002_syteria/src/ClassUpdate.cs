/*
 * Checks a remote service for a newer release of the installed plugin, lets the user download it,
 * and throttles how often the check runs. checkUpdate builds a request URL from the installed
 * DLL's file version, parses the JSON reply, shows an alert dialog, and downloads the chosen
 * package through downloadFile. updatealertDate stores an encoded date three days ahead in
 * updatealert.ini. getUpdate reads that date back, and checkUpdateDate compares it with now to
 * decide whether a check is due.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using syteria.General;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace syteria
{
    /// <summary>
    /// class update
    /// </summary>
    public class ClassUpdate
    {
        private string verison = "";
        /// <summary>
        /// get current verison
        /// </summary>
        /// <returns></returns>
        private string getCurrentVerison()
        {
            // The version is read from disk only on the first call and cached in the field; later
            // calls return the cached string.
            if (verison == "")
            {
                string filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Autodesk/ApplicationPlugins/SyteRia.bundle/Contents/SyteRia.dll";//dll path
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(filepath);
                verison = info.FileVersion;
            }
            return verison;
        }

        /// <summary>
        /// check version
        /// </summary>
        /// <returns></returns>
        public void checkUpdate()
        {
            try
            {
                string checkApi = GlobalV.CheckUpdateUrlroot + "syteria_checkupdate/update/";//http communication address
                checkApi += getCurrentVerison();
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(checkApi);
                // The timeout is 1000 ms, so a slow server makes GetResponse throw; the catch
                // below swallows it and no update is offered.
                request.Timeout = 1000;
                request.Method = "GET";
                request.ContentType = "application/x-www-form-urlencoded";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream resStream = response.GetResponseStream();
                string result = string.Empty;
                var encode = System.Text.Encoding.GetEncoding("utf-8");
                using (var reader = response.GetResponseStream())
                {
                    StreamReader sr = new StreamReader(reader, encode);
                    result = sr.ReadToEnd();
                    JObject jResult = JObject.Parse(result);
                    // JSON booleans stringify as "True"/"False", so the value is lowercased before
                    // it is compared with "true".
                    if (jResult["success"].ToString().ToLower() == "true")
                    {
                        JToken res = jResult["result"];
                        string hasNew = res["is_new"].ToString();
                        // Stops when progress is not "100" and is_new is "False"; e.g. progress
                        // "50" with is_new false returns, while progress "100" or is_new true goes
                        // on.
                        if (res["update_progress"].ToString() != "100" & hasNew == "False")
                            return;
                        if (res["update_progress"].ToString() == "False")
                            return;
                        General.FormUpdateAlert f = new FormUpdateAlert(res);
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            //get file path and url
                            string filename = res["filename"].ToString();
                            string url = res["url"].ToString();
                            SaveFileDialog save = new SaveFileDialog();
                            save.FileName = filename + ".bundle";
                            // The save name defaults to the server's filename plus ".bundle", and
                            // the dialog filter lists *.pkg files.
                            save.Filter = "安装程序(.pkg)|*.pkg";
                            if (save.ShowDialog() == DialogResult.OK)
                            {
                                this.downloadFile(url, save.FileName);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any network, parse or missing-key failure ends the check silently.
                return;
            }
        }

        /// <summary>
        /// file down load ,指定文件下载位置
        /// </summary>
        /// <param name="URL">addresss</param>
        /// <param name="filename">path</param>
        /// <returns></returns>
        private bool downloadFile(string URL, string filename)
        {
            // The download goes to a temp folder beside the target first; e.g. C:\x\a.pkg is
            // written to C:\x/temp//a.pkg.temp and then moved.
            string dir= Path.GetDirectoryName(filename)+"/temp/";
            if (!Directory.Exists(dir))
            { Directory.CreateDirectory(dir); }
            string tempfile = dir + "/" + Path.GetFileName(filename) + ".temp";//temple file
            if (File.Exists(tempfile))
            {
                // The stream below opens in Append mode, so a leftover temp file must be removed
                // or new bytes would be added after old ones.
                File.Delete(tempfile);    //存在则删除
            }

            try
            {
                FileStream fs = new FileStream(tempfile, System.IO.FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(URL);
                HttpWebResponse myRep = (HttpWebResponse)myReq.GetResponse();
                Stream stream = myRep.GetResponseStream();
                byte[] bArr = new byte[1024];
                int size = stream.Read(bArr, 0, (int)bArr.Length);
                // Copies in 1024-byte chunks until Read returns 0 at end of stream.
                while (size > 0)
                {
                    fs.Write(bArr, 0, size);
                    size = stream.Read(bArr, 0, (int)bArr.Length);
                }
                // The file stream is closed before the move so the handle is released and the
                // bytes are written out.
                fs.Close();
                stream.Close();
                // File.Move throws if the destination exists, so an older file at that path is
                // deleted first.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                File.Move(tempfile, filename);//临时文件改为文件名
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// 检查更新频率
        /// </summary>
        /// <returns></returns>
        public bool checkUpdateDate()
        {
            DateTime currentDate = System.DateTime.Now;
            DateTime saveDate = System.DateTime.Now;
            // On a failed parse TryParse sets saveDate to DateTime.MinValue, which gives a
            // negative span and so allows a check.
            DateTime.TryParse(this.getUpdate(), out saveDate);
            TimeSpan span = saveDate.Subtract(currentDate);
            // TimeSpan.Days truncates, so with 2.5 days left Days is 2 and the check is skipped,
            // but with 0.9 days left Days is 0 and the method returns true.
            if (span.Days > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置更新日期
        /// </summary>
        /// <returns></returns>
        public void updatealertDate()
        {
            try
            {
                string alertPath = GlobalV.appPath + "updatealert.ini";
                DateTime now = System.DateTime.Now;
                // The date is written with the current culture's format, which matches the
                // culture-dependent TryParse in checkUpdateDate.
                String data = now.AddDays(3).ToString();
                WeltaLix.StaticFun f = new WeltaLix.StaticFun();
                FileStream fs;
                // FileMode.Create overwrites any earlier date.
                fs = new FileStream(alertPath, System.IO.FileMode.Create);
                data = f.Encrypt(data);
                // Encoding.Default is used here and by the reader in getUpdate, so the encoded
                // text round-trips.
                byte[] bytes = System.Text.Encoding.Default.GetBytes(data);
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                fs.Close();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// 得到更新日期
        /// </summary>
        /// <returns></returns>
        public string getUpdate()
        {
            string updated = "";
            try
            {
                string alertPath = GlobalV.appPath + "updatealert.ini";
                if (File.Exists(alertPath))
                {
                    StreamReader r = new StreamReader(alertPath, System.Text.Encoding.Default);
                    // Only the first line is read; the writer adds no newline, so it holds all the
                    // stored text.
                    updated = r.ReadLine();
                    WeltaLix.StaticFun fun = new WeltaLix.StaticFun();
                    updated = fun.Decrypt(updated);
                    r.Dispose();
                }
                else
                {
                    DateTime now = System.DateTime.Now;
                    // With no file the current time is returned, so checkUpdateDate gets a span of
                    // about zero days and returns true.
                    updated = now.ToString();
                }

            }
            catch
            {
                // On an exception the method returns whatever updated held at that point: empty,
                // or the raw line if decoding failed.
                return updated;
            }
            return updated;
        }
    }
}
