/*
 * Process-wide static state shared by the commands and dialogs. It holds lazily built paths for
 * the plugin folder and the help folder, a cached network adapter address, and two mutable fields
 * passed between the licence dialog and the commands. Each lazy property caches its result in a
 * private field, where an empty string means the value has not been computed yet.
 */
using System;
using System.Reflection;
using System.IO;
using System.Management;

namespace syteria
{
    public class GlobalV
    {
        static string _folderPath = "";
        static string _filePath = "";
        static string _Macc = "";
        public static string folderPath
        {
            get
            {
                if (_folderPath != "")
                {
                    return _folderPath;
                }
                // The running assembly's location is a file path, so its parent directory becomes
                // the cached value.
                _folderPath = Assembly.GetExecutingAssembly().Location;
                FileInfo f = new FileInfo(_folderPath);
                _folderPath = f.Directory.FullName;
                return _folderPath;
            }
        }

        public static string filePath
        {
            get
            {
                if (_filePath != "")
                {
                    return _filePath;
                }
                _filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The help path is built under the roaming profile's ApplicationPlugins folder and
                // is not checked here; imehelp checks that it exists before opening it.
                _filePath += @"\Autodesk\ApplicationPlugins\18.bundle\HELP";
                return _filePath;
            }
        }
        public static string Macc
        {
            get
            {
                // Queries WMI for adapter settings and takes the MAC address of the first
                // IP-enabled adapter. If no adapter matches or the query fails, the empty string
                // remains, and the query runs again on the next read.
                if (_Macc == "")
                {
                    try
                    {
                        ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                        ManagementObjectCollection moc = mc.GetInstances();
                        foreach (ManagementObject mo in moc)
                        {
                            if (mo["IpEnabled"].ToString() == "True")
                            {
                                _Macc = mo["MacAddress"].ToString();
                                break;
                            }
                        }
                    }
                    catch { }
                }
                return _Macc;
            }
        }
        public static string ucId = "";
        /// <summary>
        /// Read and then reset by the split command after the licence dialog closes.
        /// </summary>
        public static bool getPermission = false;
    }
}
