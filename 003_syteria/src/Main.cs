/*
 * AutoCAD loads this extension class with the plugin. Initialize adds a SyteRia pull-down menu
 * through COM interop and prints a hint on the command line. GetStartDate reads a start-date
 * string from the machine registry for the licence and about dialogs, falling back to a date one
 * year back. Two counters in the same registry key, noBuild and NoRun, are each incremented per
 * call up to a fixed limit.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using AcadApplication = Autodesk.AutoCAD.Interop.AcadApplication;
using AcadPopupMenu = Autodesk.AutoCAD.Interop.AcadPopupMenu;
using Microsoft.Win32;
using System.Windows.Forms;

namespace syteria
{
    public class Main : IExtensionApplication
    {
        /// <summary>
        /// Menu errors are swallowed, so a menu failure does not stop the hint from printing or the
        /// plugin from loading.
        /// </summary>
        public void Initialize()
        {
            bool supportVersion = false;
            supportVersion = true;

            if (supportVersion)
            {
                try
                {
                    AddMenu();
                }
                catch { }
                // With no drawing open there is no command line to write to.
                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Editor;
                // Points the user to the IMEABOUT command for more information.
                ed?.WriteMessage("\nDung lenh IMEABOUT de biet thong tin them ve chuong trinh");
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Phần mềm này chỉ hoạt động trên phiên bản AutoCAD 2013 trở lên!");
                string a = "12.5";
                Convert.ToDouble(a);
            }
        }
        /// <summary>
        /// Reads the noBuild counter, adds one and writes it back. A stored 0 becomes 1 and returns
        /// true, and a stored 1 becomes 2 and returns true. A stored 2 becomes 3, which passes the
        /// limit, so the method returns false without writing. A missing key or a non-numeric value
        /// also returns false.
        /// </summary>
        private bool CheckNoBuild()
        {
            Microsoft.Win32.RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IME\SYTERIA", true);
            if (key == null)
            {
                return false;
            }
            else
            {
                int countBuild = 0;
                string new_key = key.GetValue("noBuild").ToString();
                if (int.TryParse(new_key, out countBuild))
                {
                    countBuild++;
                    if (countBuild > 2)
                    {
                        return false;
                    }
                    else
                    {
                        // The counter is stored as a DWORD, so later reads return an int whose
                        // text TryParse reads back.
                        key.SetValue("noBuild", countBuild.ToString(), Microsoft.Win32.RegistryValueKind.DWord);
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Same scheme as CheckNoBuild, using the NoRun value and a limit of 100. A stored 99
        /// becomes 100 and returns true, while a stored 100 returns false and is left unchanged.
        /// </summary>
        private bool CheckNoRun()
        {
            Microsoft.Win32.RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IME\SYTERIA", true);
            if (key == null)
            {
                return false;
            }
            else
            {
                int countBuild = 0;
                string new_key = key.GetValue("NoRun").ToString();
                if (int.TryParse(new_key, out countBuild))
                {
                    countBuild++;
                    if (countBuild > 100)
                    {
                        return false;
                    }
                    else
                    {
                        key.SetValue("NoRun", countBuild.ToString(), Microsoft.Win32.RegistryValueKind.DWord);
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns the StartDate text exactly as stored. With no registry key, it returns the
        /// current time minus one year, formatted with the current culture.
        /// </summary>
        internal static string GetStartDate()
        {
            Microsoft.Win32.RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IME\SYTERIA", true);
            if (key == null)
            {
                DateTime d = DateTime.Now;
                return d.AddYears(-1).ToString();
            }
            else
            {
                string getdate = key.GetValue("StartDate").ToString();
                return getdate;
            }
        }
        /// <summary>
        /// Nothing is released when AutoCAD unloads the extension.
        /// </summary>
        public void Terminate()
        {

        }

        // for interop menus
        public static void AddMenu()
        {
            #region interop one menu at a time
            try
            {
                // Casts the managed application's COM object to the interop type. The new menu
                // goes into the first menu group and is appended after the last menu-bar entry.
                AcadApplication acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;

                AcadPopupMenu popupMenu1 = acadApp.MenuGroups.Item(0).Menus.Add("SyteRia");
                // Each item is placed at Count + 1, after the current last entry. The trailing
                // spaces in the macros act as Enter when AutoCAD runs them.
                popupMenu1.AddMenuItem(popupMenu1.Count + 1, "Tolve", "_.T _S ");
                popupMenu1.AddSeparator(popupMenu1.Count + 11);//tachk ra
                popupMenu1.AddMenuItem(popupMenu1.Count + 1, "Chay file Txt", "_.SCRIPT  ");
                popupMenu1.AddSeparator(popupMenu1.Count + 11);//tachk ra
                popupMenu1.AddMenuItem(popupMenu1.Count + 1, "Congcu", "CONGCU  ");

                popupMenu1.InsertInMenuBar(acadApp.MenuBar.Count + 1);

                // Dropping the references and forcing a collection lets the runtime release the
                // COM wrappers sooner.
                acadApp = null;
                popupMenu1 = null;
                GC.Collect();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                // Only AutoCAD runtime exceptions are shown here; any other error falls through to
                // the empty catch in Initialize.
                MessageBox.Show(e.ToString());
            }
            #endregion
        }
    }

}
