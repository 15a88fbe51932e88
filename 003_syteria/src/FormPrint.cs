/*
 * Drives batch plotting of queued AutoCAD drawings from a small dialog. The constructor loads the
 * queue from Config.xml in the user's application-data SyteRia folder into the list view, then
 * attaches to the running AutoCAD session, fills the printer list and restores the saved printer,
 * paper, rotation, copy count and output folder from the same file. Changing the printer reloads
 * the paper list and shows the PDF output-folder controls when the device name contains PDF.
 * Clicking the start button opens each queued drawing read-only and plots it through printWork,
 * marking and deleting it on success, then writes the chosen settings back to Config.xml and
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Xml;
using System.IO;
using System.Threading;
using System.Reflection;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;

namespace syteria
{
    public partial class FormPrint : Form
    {
        /// <summary>
        /// COM handle to the running AutoCAD application, set in initAutoCAD; the printer-change
        /// handler and the print loop both call through it.
        /// </summary>
        private AcadApplication acad;
        /// <summary>
        /// Parsed queue file kept after initConfig; the print loop reads the list view rather than
        /// this document, and the save step reloads the file on its own.
        /// </summary>
        private XmlDocument config;

        /// <summary>
        /// Path of Config.xml, filled by initConfig; initAutoCAD and btnOk_Click build the same
        /// path in locals of the same name instead of reading this field.
        /// </summary>
        private string fileConfig;

        private string configName;
        

        public FormPrint()
        {

            InitializeComponent();

            fileConfig = "";
            configName = "";
            
            // Must be empty before initAutoCAD runs, because selecting the first printer there
            // fires cbxDevice_SelectedIndexChanged, which compares this saved paper name against
            // the freshly loaded list.
            dbxZhi = "";

            // The queue is loaded first; initAutoCAD then touches only the settings controls.
            initConfig();

            initAutoCAD();

        }


        /// <summary>
        /// Any failure here, such as having no plot devices (selecting index 0 then throws) or a
        /// missing attribute in Config.xml, is swallowed, leaving the remaining settings at their
        /// designer defaults.
        /// </summary>
        private void initAutoCAD()
        {

            try
            {
                acad = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;

                AcadLayout layout = acad.ActiveDocument.ActiveLayout;

                String[] names = layout.GetPlotDeviceNames();
                cbxDevice.Items.Clear();
                foreach (String name in names)
                {
                    cbxDevice.Items.Add(name);
                }
                // Setting the index fires the change handler, which fills the paper list for this
                // device before dbxZhi has been read from the file.
                cbxDevice.SelectedIndex = 0;





                string fileConfig = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                fileConfig += "\\SyteRia\\Config.xml";
                if (File.Exists(fileConfig))
                {
                    XmlDocument xlDoc = new XmlDocument();
                    xlDoc.XmlResolver = null;
                    xlDoc.Load(fileConfig);
                    XmlNode node = xlDoc.SelectSingleNode("Config");
                    if (node != null)
                    {
                        string devName = node.Attributes["devName"].Value;
                        // Read before the device match below so that, when the saved device sits
                        // at another index, the change handler fired by that selection can pick
                        // the saved paper.
                        dbxZhi = node.Attributes["canonicalMediaNameZhi"].Value;
                        if (devName != null && !devName.Equals(""))
                        {
                            // Only an exact match against a listed device is taken; an unknown
                            // saved name keeps the first device.
                            for (int i = 0; i < cbxDevice.Items.Count; i++)
                            {

                                if (cbxDevice.Items[i].Equals(devName))
                                {
                                    cbxDevice.SelectedIndex = i;
                                    break;

                                }
                            }
                        }
                        // Any value other than yes, including no, selects the no-rotation option.
                        if (node.Attributes["autoRotation"].Value == "yes")
                        {
                            rbtnAuto.Checked = true;

                        }
                        else
                        {
                            rbtnHeng.Checked = true;

                        }
                        txtCount.Text = node.Attributes["printCopy"].Value;
                        txtFile.Text = node.Attributes["saveFile"].Value;
                    }

                }
            }
            catch
            {

            }




        }


        private void FormPrint_Load(object sender, EventArgs e)
        {
        }





        /// <summary>
        /// Each printFile element becomes one row: index, name and a pending status fill the three
        /// visible columns, while filePath, rect and imageadress ride along as hidden sub-items 3,
        /// 4 and 5 that btnOk_Click reads back. A missing file leaves the list empty; a missing
        /// attribute throws, stops the loop and keeps only the rows added so far.
        /// </summary>
        private void initConfig()
        {
            lstOrder.Items.Clear();
            try
            {
                fileConfig = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                fileConfig += "\\SyteRia\\Config.xml";

                config = new XmlDocument();
                config.XmlResolver = null;

                if (File.Exists(fileConfig))
                {
                    config.Load(fileConfig);
                }
                else
                {
                    return;
                }

                XmlNode node = config.SelectSingleNode("Config");
                XmlNodeList list = config.SelectNodes("Config/printFile");
                // Row numbers start at 1, so the second printFile element shows as 2.
                int index = 1;
                foreach (XmlNode child in list)
                {
                    ListViewItem item = this.lstOrder.Items.Add(index + "");
                    item.SubItems.Add(child.Attributes["name"].Value);
                    item.SubItems.Add("待打印");
                    item.SubItems.Add(child.Attributes["filePath"].Value);
                    item.SubItems.Add(child.Attributes["rect"].Value);
                    item.SubItems.Add(child.Attributes["imageadress"].Value);






                    index++;
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Configures the active layout of an open drawing and plots it, returning AutoCAD's plot
        /// result, or false on any exception. An empty imageDir sends the drawing to the selected
        /// device; a non-empty one sends a PDF-named device to the file imageDir\code.pdf, so
        /// folder D:\out with code 12 gives D:\out\12.pdf.
        /// </summary>
        private bool printWork(AcadDocument doc, string imageDir,int printCopy,string code)
        {
            try
            {
                string fileName = doc.FullName;
               

                bool isRotate = false;
                if (rbtnHeng.Checked==true)
                {
                    isRotate = false;
                }
                else if (rbtnAuto.Checked == true)
                {
                    isRotate = true;
                }

                // Plotting is set up on model space, so a drawing opened in paper space is
                // switched over before zooming to its extents.
                if (doc.ActiveSpace == AcActiveSpace.acPaperSpace)
                {
                    doc.MSpace = true;
                    doc.ActiveSpace = AcActiveSpace.acModelSpace;
                }

                doc.SetVariable("highlight", 0);
                doc.Application.ZoomExtents();
                doc.ActiveLayout.ConfigName = cbxDevice.Text;
                doc.ActiveLayout.CanonicalMediaName = cbxZhi.Text;
                doc.ActiveLayout.CenterPlot = true;
                doc.ActiveLayout.PlotType = AcPlotType.acExtents;
                // Extents plot type with scale-to-fit makes the whole drawing fill the chosen
                // paper, centred.
                doc.ActiveLayout.UseStandardScale = true;

                doc.ActiveLayout.StandardScale = AcPlotScale.acScaleToFit;

                try
                {
                    // If this plot style table cannot be set, the layout keeps its current style
                    // and the plot goes on.
                    doc.ActiveLayout.StyleSheet = "monochrome.ctb";
                }
                catch
                {

                }
                if (isRotate == false)
                {
                    doc.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;


                }
                else
                {
                    doc.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;

                }
              

                // Quiet error mode keeps plot errors from raising AutoCAD dialogs during the
                // batch.
                doc.Plot.QuietErrorMode = true;
                doc.Plot.NumberOfCopies = printCopy;
                doc.ActiveLayout.RefreshPlotDeviceInfo();



                if (imageDir != "")
                {
                    if(cbxDevice.Text.Trim().ToUpper().Contains("PDF"))
                    {
                        FileInfo fileinfo = new FileInfo(fileName);
                        fileName = imageDir + "\\" + code + ".pdf";
               
                        return doc.Plot.PlotToFile(fileName, cbxDevice.Text);
                    }
                    else
                    {
                        return doc.Plot.PlotToDevice(cbxDevice.Text);
                    }

                }
                else
                {
                  return  doc.Plot.PlotToDevice(cbxDevice.Text);
                }
            }
            catch
            {
                return false;
            }

        }
        private void btnDir_Click(object sender, EventArgs e)
        {

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtFile.Text = folderBrowserDialog1.SelectedPath;
            }
        }


        /// <summary>
        /// For PDF devices the output folder is required and the copy count is not parsed, so
        /// printCopy stays 1; for other devices the folder is cleared so printWork plots to the
        /// device, and a non-integer count aborts before anything is printed.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            int printCopy = 1;
            if (cbxDevice.Text.Trim().ToUpper().Contains("PDF"))
            {
                if (txtFile.Text == "")
                {
                    MessageBox.Show("请选择PDF保存路径");
                    return;
                }
            }
            else
            {
                txtFile.Text = "";
                if (!int.TryParse(txtCount.Text, out printCopy))
                {
                    MessageBox.Show("打印份数必须为整数");
                    return;
                }
            }
            string file = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            try
            {
                for (int i = 0; i < lstOrder.Items.Count; i++)
                {
                    ListViewItem item = lstOrder.Items[i];
                    // Hidden sub-item 5 (imageadress) is the folder and sub-item 3 (filePath) the
                    // file name, so C:\q and a.dwg give C:\q\a.dwg; rows whose file no longer
                    // exists are skipped and keep their pending status.
                    string path = item.SubItems[5].Text+"\\"+ item.SubItems[3].Text;
                    string code = "";

                    if (File.Exists(path))
                    {


                        // Opened read-only and closed below without saving, so plotting never
                        // writes changes back to the drawing file.
                        AcadDocument doc = (AcadDocument)acad.Documents.Open(path, true, System.Reflection.Missing.Value);
                        // Sub-item 4 (the rect attribute) becomes the PDF file name inside
                        // printWork.
                        code = item.SubItems[4].Text;
                        bool printed = printWork(doc, txtFile.Text, printCopy, code);
                        if (printed)
                        {
                            item.SubItems[2].Text = "已打印";
                        }
                        doc.Close(false, System.Reflection.Missing.Value);
                        // Only a printed drawing file is deleted; a failed one stays for another run.
                        if (printed)
                        {
                            File.Delete(path);
                        }

                    }
                }

                // Settings are written back only when Config.xml exists and has a Config root;
                // each attribute must already be present or the write throws and the message box
                // shows the error. For a non-PDF device saveFile is stored empty because txtFile
                // was cleared above.
                string fileConfig = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                fileConfig += "\\SyteRia\\Config.xml";
                if (File.Exists(fileConfig))
                {
                    XmlDocument xlDoc = new XmlDocument();
                    xlDoc.XmlResolver = null;
                    xlDoc.Load(fileConfig);
                    XmlNode node = xlDoc.SelectSingleNode("Config");
                    if (node != null)
                    {
                        node.Attributes["devName"].Value = cbxDevice.Items[cbxDevice.SelectedIndex].ToString();
                        node.Attributes["canonicalMediaNameZhi"].Value = cbxZhi.Text;
                        if (rbtnHeng.Checked == true)
                        {
                            node.Attributes["autoRotation"].Value = "no";

                        }
                        else
                        {
                            node.Attributes["autoRotation"].Value = "yes";
                        }
                        node.Attributes["printCopy"].Value = txtCount.Text + "";
                        node.Attributes["saveFile"].Value = txtFile.Text;
                        xlDoc.Save(fileConfig);
                    }

                    tabControl1.SelectedIndex = 1;

                }

                // The completion message goes to the command line of the active AutoCAD document,
                // and the form closes after a one-second pause on the UI thread.
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                ed.WriteMessage("打印完成！\n");
                Thread.Sleep(1000);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Paper name restored from Config.xml; the change handler selects it whenever it appears
        /// in the new device's filtered paper list.
        /// </summary>
        string dbxZhi;
        /// <summary>
        /// Points the active document's layout at the chosen device to query its paper names, keeps
        /// only those containing A0 to A4, selects the first if any, then the saved dbxZhi on an
        /// exact match. With no matching names the list stays empty and nothing is selected. The
        /// PDF check on the device name shows the output-folder controls and disables the copy
        /// count, matching how btnOk_Click treats PDF devices.
        /// </summary>
        private void cbxDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            AcadDocument doc = acad.ActiveDocument;
            
            AcadLayout layout=doc.ActiveLayout;


            layout.ConfigName = cbxDevice.Items[cbxDevice.SelectedIndex].ToString();

            String[] names = layout.GetCanonicalMediaNames();
            cbxZhi.Items.Clear();

            foreach (String name in names)
            {
                if (name.Contains("A4") || name.Contains("A1") || name.Contains("A2") || name.Contains("A3") || name.Contains("A0"))
                {
                    cbxZhi.Items.Add(name);
                }
            }
            if (this.cbxZhi.Items.Count > 0)
            {
                cbxZhi.SelectedIndex = 0;
            }
            if (dbxZhi != "")
            {
                for (int i = 0; i < cbxZhi.Items.Count; i++)
                {

                    if (cbxZhi.Items[i].Equals(dbxZhi))
                    {
                        cbxZhi.SelectedIndex = i;
                        break;

                    }
                }
            }

            if (cbxDevice.Text.Trim().ToUpper().Contains("PDF"))
            {
                lblFile.Visible = true;
                txtFile.Visible = true;
                btnSelFile.Visible = true;
                txtCount.Enabled = false;

            }
            else
            {
                lblFile.Visible = false;
                txtFile.Visible = false;
                btnSelFile.Visible = false;
                txtCount.Enabled = true;
            }
        }
    }
}
