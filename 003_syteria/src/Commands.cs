/*
 * Registers the plugin's AutoCAD commands: splitting drawings behind a licence dialog, batch
 * printing gated by an XML file in the roaming profile, opening the help folder, and showing the
 * about dialog. The licence dialog and the split command communicate through shared static fields
 * in GlobalV. The dialog is expected to leave getPermission true, and the command reads the flag
 * and then clears it.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.ComponentModel;
using System.Windows.Media;
using System.Resources;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using ThoughtWorks.QRCode.Codec;
using Autodesk.AutoCAD.Geometry;

namespace syteria
{
    public class Commands
    {
        [CommandMethod("syteriaSepDwg")]
        public void fentu()
        {
            // Clears the shared ucId before the dialogs run, so a value from an earlier run is not
            // carried over.
            GlobalV.ucId = "";
            // The time is taken before the modal licence dialog, so the split dialog receives the
            // moment the command started, including time spent in the licence dialog.
            DateTime sdate = DateTime.Now;
            FormAdvertise f1 = new FormAdvertise(Main.GetStartDate());
            f1.ShowDialog();
            // The split dialog opens only if the licence dialog left GlobalV.getPermission true.
            if (GlobalV.getPermission)
            {
                Form1 f3 = new Form1(sdate);
                f3.Show();
            }
            // Reset after every run, so each new invocation must pass the licence dialog again.
            // Form1 is shown modelessly, so this line runs while that form is still open.
            GlobalV.getPermission = false;
        }
        /// <summary>
        /// The Session flag runs the command in application context rather than inside a single
        /// document's context.
        /// </summary>
        [CommandMethod("imebatchprint", CommandFlags.Session)]
        public void imeprint()
        {
            // Printing is allowed only if info.xml exists and its user node has Accept equal to
            // OK. A missing data node or attribute throws into the empty catch and leaves isIME
            // false.
            bool isIME = false;
            string typeFuture = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                folder += @"\IME\SYTERIA\info.xml";
                if (File.Exists(folder))
                {
                    xmlDoc.Load(folder);
                    XmlNode acceptNode = xmlDoc.SelectSingleNode("//IME//data");
                    typeFuture = acceptNode.Attributes["future"].Value;
                    //check user
                    XmlNode userNode = xmlDoc.SelectSingleNode("//IME//user");
                    if (userNode != null)
                    {
                        if (userNode.Attributes["Accept"].Value.Equals("OK"))
                        {
                            isIME = true;
                        }
                    }
                }
            }
            catch { }
            if (isIME)
            {
                // A future value of BLOCK opens FormPrint. Any other value, including the empty
                // default, opens FormTPFPrint.
                if (typeFuture == "BLOCK")
                {
                    FormPrint f = new FormPrint();
                    f.ShowDialog();
                }
                else
                {
                    FormTPFPrint f = new FormTPFPrint();
                    f.ShowDialog();
                }
            }
            else
            {
                // Writes an empty message, so a refused user sees nothing on the command line.
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("");
            }
        }
        [CommandMethod("imehelp")]
        public void imehelp()
        {
            // The help folder is opened in the shell only when it exists; otherwise the command
            // does nothing.
            if (Directory.Exists(GlobalV.filePath))
            {
                Process.Start(GlobalV.filePath);
            }
        }
        [CommandMethod("imeabout", CommandFlags.NoHistory)]
        public void showabout()
        {
            FormAdvertise f = new FormAdvertise(Main.GetStartDate());
            f.ShowDialog();
        }
        /// <summary>
        /// Encodes the bitmap as PNG into memory for use by WPF. The stream is not disposed here
        /// because the returned image uses it as its source.
        /// </summary>
        private BitmapImage convertBitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {

            MemoryStream memory = new MemoryStream();
            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
            // The image reads the stream from its current position, so it is rewound first.
            memory.Position = 0;
            BitmapImage bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            bitmapimage.StreamSource = memory;
            bitmapimage.EndInit();
            return bitmapimage;
        }
    }
}
