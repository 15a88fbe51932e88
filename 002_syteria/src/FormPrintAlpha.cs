/*
 * Runs a batch plot from a job file under the user's application data folder. The constructor
 * first lists the queued drawings from that file, then fills the plotter and paper choices and
 * restores the saved settings from the same file's root element. On confirm, each listed drawing
 * that still exists is opened read-only and plotted, either to the device or, for devices whose
 * names contain PDF, JPG or PNG, to a named file in the chosen folder; it is then closed and
 * deleted if the plot succeeded. When the file and its root element are present, the settings are
 * written back before the form closes. acadApp must be set before any plotter is selected, because
 * the paper list is read from the plotter.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace syteria
{
    public partial class FormPrintAlpha : Form
    {
        /// <summary>
        /// Set by LoadPrintDevName before the first plotter selection; the plotter handler and the
        /// plot loop both use it, so it must be assigned before either runs.
        /// </summary>
        AcadApplication acadApp;
        /// <summary>
        /// Holds the job file as read by LoadPrintXmlPath; the later save loads a fresh copy
        /// instead of using this one.
        /// </summary>
        XmlDocument doc;
        /// <summary>
        /// Path of the job file once LoadPrintXmlPath runs; the Plotdocument parameter with the
        /// same name hides it there and means the output folder instead.
        /// </summary>
        string filepath = "";
        string sPath;
        /// <summary>
        /// Saved paper name from the root attribute cbPaper_item; while it is empty, the plotter
        /// handler leaves the first filtered paper selected.
        /// </summary>
        string xmlpath;
        /// <summary>
        /// Jobs are loaded first, then devices and saved settings. A missing or unreadable job file
        /// leaves an empty list and default settings, because both loaders swallow their errors.
        /// </summary>
        public FormPrintAlpha()
        {
            InitializeComponent();
            filepath = "";
            sPath = "";
            xmlpath = "";
            LoadPrintXmlPath();
            LoadPrintDevName();
        }

        private void FormPrintAlpha_Load(object sender, EventArgs e)
        {
        }

        private void LoadPrintDevName()
        {
            try
            {
                // Any failure from here on, including an empty plotter list where selecting index
                // 0 throws, is swallowed by the catch below, leaving the controls set as far as
                // loading got.
                acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as Autodesk.AutoCAD.Interop.AcadApplication;
                AcadLayout al = acadApp.ActiveDocument.ActiveLayout;
                // Device names come from the active document's current layout, so the list holds
                // what that document can plot to.
                string[] plotters = (string[])al.GetPlotDeviceNames();
                cbPlotDev.Items.Clear();
                foreach (string plotter in plotters)
                {
                    cbPlotDev.Items.Add(plotter);
                }

                // This raises SelectedIndexChanged before xmlpath is read, so the first paper list
                // ignores the saved paper. The list is filled again once xmlpath is read.
                cbPlotDev.SelectedIndex = 0;

                //显示打印配置数据
                string ppath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                ppath = ppath + "\\ime\\printing-log.dat";
                if (File.Exists(ppath) == true)
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.Load(ppath);
                    XmlNode xNode = xdoc.SelectSingleNode("root");
                    if (xNode != null)
                    {
                        // Each attribute read throws if that attribute is missing, which ends
                        // restoring at that point through the catch.
                        string cbPlotDev_item = xNode.Attributes["cbPlotDev_item"].Value;
                        xmlpath = xNode.Attributes["cbPaper_item"].Value;
                        // Refills the paper list now that xmlpath holds the saved paper. This is
                        // needed when the saved plotter is already index 0: selecting it again
                        // raises no new event.
                        cbPlotDev_SelectedIndexChanged(cbPlotDev, EventArgs.Empty);
                        if ((cbPlotDev_item != null) & (cbPlotDev_item != ""))
                        {
                            for (int i = 0; i < cbPlotDev.Items.Count; i++)
                            {
                                if (cbPlotDev.Items[i].Equals(cbPlotDev_item))
                                {
                                    // If i differs from the current index, this raises
                                    // SelectedIndexChanged again, which rebuilds the paper list
                                    // for the saved plotter with the saved paper preselected.
                                    cbPlotDev.SelectedIndex = i;
                                    break;
                                }
                            }
                        }

                        // Orientation is saved as the radio button's caption, so only the exact
                        // caption 垂直 restores vertical; any other value falls back to horizontal.
                        if (xNode.Attributes["radioButtonTiled"].Value == "垂直")
                        {
                            rbVertical.Checked = true;
                        }
                        else
                        {
                            rbHorizontal.Checked = true;
                        }
                        tbNum.Text = xNode.Attributes["copynum"].Value;

                        // Restored even while the field is hidden; btnOK_Click clears it again for
                        // devices that plot to paper.
                        tbOutFilesPath.Text = xNode.Attributes["sPath"].Value;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Configures the document's active layout and plots it, returning the plot call's result,
        /// or false if any step throws. When filepath is non-empty and the device name contains
        /// PDF, JPG or PNG in any case, output goes to filepath\fileTitle plus that extension:
        /// folder D:\out and title B7 on a device whose name contains pdf give D:\out\B7.pdf.
        /// Otherwise it plots to the device, and plnum sets the copy count.
        /// </summary>
        private bool Plotdocument(AcadDocument document, string filepath, int plnum, string fileTitle)
        {
            bool ret;
            try
            {
                string doc_filepath = document.FullName;
                // Plotting uses model-space extents, so a drawing left in paper space is switched
                // first.
                if (document.ActiveSpace == AcActiveSpace.acPaperSpace)
                {
                    document.MSpace = true;
                    document.ActiveSpace = AcActiveSpace.acModelSpace;
                }

                // 0 turns off background plotting, so the plot call completes before the caller
                // closes and deletes the drawing.
                document.SetVariable("BACKGROUNDPLOT", 0);

                document.Application.ZoomExtents();

                // The device must be set before media names are read, because the list of names
                // depends on the configured device.
                document.ActiveLayout.ConfigName = cbPlotDev.Text;

                string[] paperNames = (string[])document.ActiveLayout.GetCanonicalMediaNames();
                bool ispaper = false;

                // When checked, paper and rotation are chosen here; the paper and orientation
                // controls, which cbIsTimeToNum_CheckedChanged hides, are ignored.
                if (cbIsTimeToNum.Checked == true)
                {
                    // is_hor picks the paper: true tries full-bleed A3 and false tries full-bleed
                    // A4, both at 0°. The first media name containing that text wins.
                    bool is_hor = ClassPrint.IsHorizontal();
                    {
                        document.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                        string papersize = "ISO_full_bleed_A3";
                        if (is_hor == false)
                        {
                            // 垂直打印的话，根据长边判断图纸大小
                            papersize = "ISO_full_bleed_A4";
                        }
                        foreach (string sname in paperNames)
                        {
                            if (sname.Contains(papersize))
                            {
                                document.ActiveLayout.CanonicalMediaName = sname;
                                ispaper = true;
                                break;
                            }
                        }

                        // This fallback applies only when is_hor is true: with no A3 found, the
                        // first full-bleed A4 is used, rotated 270°. If nothing matches, the
                        // layout keeps whatever media it already had.
                        if (ispaper == false)
                        {
                            foreach (string sname in paperNames)
                            {
                                // 如果查找不到图纸，可能旋转270°可以查找到图纸，适合宽度方向小于高度方向的图纸
                                if (sname.Contains("ISO_full_bleed_A4") & is_hor == true)
                                {
                                    document.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                                    document.ActiveLayout.CanonicalMediaName = sname;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Manual mode: the paper name is taken verbatim from the combo box, whose
                    // items the plotter handler filled from this device's canonical names.
                    document.ActiveLayout.CanonicalMediaName = cbPaperSize.Text;
                    if (rbHorizontal.Checked == true)
                    {
                        document.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                    }
                    else
                    {
                        document.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                    }
                }

                document.ActiveLayout.CenterPlot = true;

                // Extents, scale-to-fit and centring together make the whole drawing fill the
                // chosen paper, whatever the drawing's size.
                document.ActiveLayout.PlotType = (AcPlotType.acExtents);
                document.ActiveLayout.UseStandardScale = true;
                document.ActiveLayout.StandardScale = AcPlotScale.acScaleToFit;
                // A failure to set this style sheet is ignored, so the plot still goes ahead with
                // the layout's current one.
                try
                {
                    document.ActiveLayout.StyleSheet = "Additional Plot Spool Options.txt";
                }
                catch
                {
                }

                // Quiet error mode reports plot errors through the return value instead of
                // dialogs, which would stall the batch.
                document.Plot.QuietErrorMode = true;
                document.Plot.NumberOfCopies = plnum;
                document.ActiveLayout.RefreshPlotDeviceInfo();

                // 保存为文件通用方法
                if (filepath != "")
                {
                    // The device type is judged only from its name; PDF is tested first, then JPG,
                    // then PNG, and the first match fixes the extension.
                    if (cbPlotDev.Text.Trim().ToUpper().Contains("PDF"))
                    {
                        new FileInfo(doc_filepath);
                        doc_filepath = filepath + "\\" + fileTitle + ".pdf";
                        ret = ((IAcadPlot)document.Plot).PlotToFile(doc_filepath, cbPlotDev.Text);
                    }
                    else if (cbPlotDev.Text.Trim().ToUpper().Contains("JPG"))
                    {
                        new FileInfo(doc_filepath);
                        doc_filepath = filepath + "\\" + fileTitle + ".jpg";
                        ret = ((IAcadPlot)document.Plot).PlotToFile(doc_filepath, cbPlotDev.Text);
                    }
                    else if (cbPlotDev.Text.Trim().ToUpper().Contains("PNG"))
                    {
                        new FileInfo(doc_filepath);
                        doc_filepath = filepath + "\\" + fileTitle + ".png";
                        ret = ((IAcadPlot)document.Plot).PlotToFile(doc_filepath, cbPlotDev.Text);
                    }
                    else
                    {
                        // A non-empty folder with any other device still plots to the device.
                        ret = ((IAcadPlot)document.Plot).PlotToDevice(cbPlotDev.Text);
                    }
                }
                else
                {
                    ret = ((IAcadPlot)document.Plot).PlotToDevice(cbPlotDev.Text);
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// The chosen folder becomes the output folder that is passed to Plotdocument.
        /// </summary>
        private void btnOpenFolder_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                tbOutFilesPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        //打印
        private void btnOK_Click(object sender, EventArgs e)
        {
            // plnum stays 1 for file devices, whose copy box is disabled; only plots to a device
            // use the typed count.
            int plnum = 1;
            if ((cbPlotDev.Text.Trim().ToUpper().Contains("PDF")) | (cbPlotDev.Text.Trim().ToUpper().Contains("PNG")) | (cbPlotDev.Text.Trim().ToUpper().Contains("JPG")))
            {
                if (tbOutFilesPath.Text == "")
                {
                    MessageBox.Show("请选择保存文件路径！");
                    return;
                }
            }
            else
            {
                // Clearing the folder makes Plotdocument plot to the device, and this empty path
                // is what gets saved for the next session.
                tbOutFilesPath.Text = "";
                if (!Int32.TryParse(tbNum.Text, out plnum))
                {
                    MessageBox.Show("打印份数必须为数字！");
                    return;
                }
            }

            string ppath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Any exception ends the loop, skips saving the settings and leaves the form open,
            // with its message shown.
            try
            {
                for (int i = 0; i < lvShowList.Items.Count; i++)
                {
                    ListViewItem lvItem = lvShowList.Items[i];
                    // The file opened is sFilePath\sBillNo; the sub-items with indices 3 to 5 have
                    // no columns and so are not shown.
                    string fullfilename = lvItem.SubItems[5].Text + "\\" + lvItem.SubItems[3].Text;
                    if (File.Exists(fullfilename) == true)
                    {
                        // The second argument opens the drawing read-only, so nothing is written
                        // back to it before it is deleted.
                        Autodesk.AutoCAD.Interop.AcadDocument document = (Autodesk.AutoCAD.Interop.AcadDocument)acadApp.Documents.Open(fullfilename, true);

                        // sBillType becomes the output file's title.
                        bool plotted = Plotdocument(document, tbOutFilesPath.Text, plnum, lvItem.SubItems[4].Text);
                        if (plotted == true)
                        {
                            // Only the visible status column changes; a failed plot keeps 待输出.
                            lvItem.SubItems[2].Text = "已输出";
                        }

                        document.Close(false);

                        // Only a plotted source is deleted; a failed one stays for another run. The
                        // document is closed without saving first, so the file is no longer open
                        // when it is deleted.
                        if (plotted == true)
                        {
                            File.Delete(fullfilename);
                        }
                    }
                }

                //保存配置数据
                string gpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                gpath = gpath + "\\ime\\printing-log.dat";
                // Settings go into the same file that lists the jobs. Its status nodes are kept,
                // so on a later run, sources already deleted are skipped by the File.Exists check.
                if (File.Exists(gpath) == true)
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.Load(gpath);
                    XmlNode xNode = xdoc.SelectSingleNode("root");
                    if (xNode != null)
                    {
                        // Throws if no plotter is selected or an attribute is missing; the catch
                        // then shows the message and keeps the form open.
                        xNode.Attributes["cbPlotDev_item"].Value = cbPlotDev.Items[cbPlotDev.SelectedIndex].ToString();
                        xNode.Attributes["copynum"].Value = tbNum.Text;
                        xNode.Attributes["sPath"].Value = tbOutFilesPath.Text;
                        xNode.Attributes["cbPaper_item"].Value = cbPaperSize.Text;
                        // The saved caption text is what LoadPrintDevName compares against when it
                        // restores the orientation.
                        xNode.Attributes["radioButtonTiled"].Value = rbVertical.Checked ? rbVertical.Text : rbHorizontal.Text;

                        xdoc.Save(gpath);
                    }
                    // Switches to the batch tab with its updated status column; this happens only
                    // when the settings file exists.
                    tbMain.SelectedIndex = 1;
                }

                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                ed.WriteMessage("\n输出操作完成！");

                // Blocks the UI thread for one second before the form closes.
                System.Threading.Thread.Sleep(1000);

                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets the active document's layout to the selected device to read that device's media
        /// names, so choosing a plotter also changes that drawing's layout device. Throws if
        /// nothing is selected. Keeps only names containing ISO A3, ISO A4 or the full-bleed A3 and
        /// A4 names, selects the first, then the one exactly equal to xmlpath if present. Shows the
        /// folder controls and disables the copy count for PDF, JPG or PNG devices.
        /// </summary>
        private void cbPlotDev_SelectedIndexChanged(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Interop.AcadDocument document = acadApp.ActiveDocument;
            Autodesk.AutoCAD.Interop.Common.AcadLayout layout = document.ActiveLayout;
            layout.ConfigName = cbPlotDev.Items[cbPlotDev.SelectedIndex].ToString();

            string[] paperNames = (string[])layout.GetCanonicalMediaNames();

            cbPaperSize.Items.Clear();

            foreach (string sname in paperNames)
            {
                if (sname.Contains("ISO A3") | sname.Contains("ISO A4") | sname.Contains("ISO A4 Extra") | sname.Contains("ISO_full_bleed_A3") | sname.Contains("ISO_full_bleed_A4"))
                    cbPaperSize.Items.Add(sname);
            }

            if (cbPaperSize.Items.Count > 0)
                cbPaperSize.SelectedIndex = 0;

            if (xmlpath != "")
            {
                for (int i = 0; i < cbPaperSize.Items.Count; i++)
                {
                    if (cbPaperSize.Items[i].Equals(xmlpath))
                    {
                        cbPaperSize.SelectedIndex = i;
                        break;
                    }
                }
            }

            if (cbPlotDev.Text.Trim().ToUpper().Contains("PDF") | cbPlotDev.Text.Trim().ToUpper().Contains("JPG") | cbPlotDev.Text.Trim().ToUpper().Contains("PNG"))
            {
                lbSavePath.Visible = true;
                tbOutFilesPath.Visible = true;
                btnOpenFolder.Visible = true;
                tbNum.Enabled = false;
            }
            else
            {
                lbSavePath.Visible = false;
                tbOutFilesPath.Visible = false;
                btnOpenFolder.Visible = false;
                tbNum.Enabled = true;
            }
        }

        /// <summary>
        /// Hides the paper and orientation controls while Plotdocument picks those itself.
        /// </summary>
        private void cbIsTimeToNum_CheckedChanged(object sender, EventArgs e)
        {
            if (cbIsTimeToNum.Checked==true)
            {
                lbPaperSize.Visible = false;
                cbPaperSize.Visible = false;
                rbHorizontal.Visible = false;
                rbVertical.Visible = false;
            }
            else
            {
                lbPaperSize.Visible = true;
                cbPaperSize.Visible = true;
                rbHorizontal.Visible = true;
                rbVertical.Visible = true;
            }
        }

        //加载输出设备打印清单文件
        private void LoadPrintXmlPath()
        {
            // Cleared first, so the rows mirror the file's status nodes in document order,
            // numbered from 1.
            lvShowList.Items.Clear();
            try
            {
                filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                filepath += "\\ime\\printing-log.dat";
                doc = new XmlDocument();
                doc.XmlResolver = null;
                if (File.Exists(filepath) == true)
                {
                    doc.Load(filepath);
                }
                else
                {
                    // With no job file the list stays empty, and btnOK_Click then plots nothing.
                    return;
                }

                XmlNode root = doc.SelectSingleNode("root");

                XmlNodeList nodeList = doc.SelectNodes("root/status");

                int num = 1;

                foreach (XmlNode node in nodeList)
                {
                    // The sub-item order must match the indices btnOK_Click reads: 1 is the file
                    // name, 2 the status, 3 sBillNo, 4 sBillType, 5 sFilePath.
                    ListViewItem lvItem = lvShowList.Items.Add(num.ToString());

                    // A missing attribute throws here or below; the empty catch keeps the rows
                    // added so far, including the current row, which stays partly filled.
                    lvItem.SubItems.Add(node.Attributes["sFileName"].Value);

                    lvItem.SubItems.Add("待输出");

                    lvItem.SubItems.Add(node.Attributes["sBillNo"].Value);

                    lvItem.SubItems.Add(node.Attributes["sBillType"].Value);

                    lvItem.SubItems.Add(node.Attributes["sFilePath"].Value);

                    num++;
                }
            }
            catch
            {

            }
        }
    }
}
