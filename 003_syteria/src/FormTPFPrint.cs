/*
 * Runs as a Windows Forms dialog inside AutoCAD that stamps a QR code into each drawing listed in
 * IaMe_PrintConfig.xml, found in the roaming application-data folder, and then plots each drawing
 * to a device or a BMP file. On construction it reads the list rows from that file, takes the plot
 * devices from the active layout, and restores the last device, paper size, rotation, placement
 * mode, copy count and save path from the same file. Choosing a device refills the paper sizes
 * through the active document's layout. On Print it handles each row whose drawing exists: the QR
 * bitmap is written beside the drawing, the drawing is opened, the image is inserted into model
 * space, the drawing is plotted and then closed unsaved. The settings are then written back.
 * Closing the form deletes the folders collected from the rows' file paths.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using System.Drawing;
using System.Threading;
using RasterImageJigs;

namespace syteria
{
    public class FormTPFPrint : Form
    {
        /// <summary>
        /// Assigned at the start of initPrinters, and read by the device handler and by
        /// btnPrint_Click, so it must be set before any SelectedIndexChanged event reaches
        /// comboBox_printers_SelectedIndexChanged.
        /// </summary>
        AcadApplication acadApp;
        XmlDocument xmldoc;
        string path = "";
        /// <summary>
        /// Paper-size name restored from the clientid attribute. While it is non-empty, each refill
        /// of comboBox_Layouts selects it if the filtered list contains it.
        /// </summary>
        string curSelClientId = "";

        /// <summary>
        /// Distinct folder paths taken from the filepath attributes of the list rows.
        /// FormPrint_FormClosing deletes each of them along with its contents.
        /// </summary>
        List<string> tmpPaths = new List<string>();
        string strTmpBasePath = "";

        /// <summary>
        /// initListData runs before initPrinters, so the list is filled even when the printer setup
        /// throws. Both run after InitializeComponent because they fill its controls.
        /// </summary>
        public FormTPFPrint()
        {
            InitializeComponent();
            strTmpBasePath = "";
            initListData();
            initPrinters();
        }

        private void FormPrint_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills the device list and restores the saved settings. Any exception, including a
        /// missing attribute on Printer_LastUse, ends the method silently and keeps whatever was
        /// restored before it.
        /// </summary>
        private void initPrinters()
        {
            try
            {
                acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;
                AcadLayout curLayout = acadApp.ActiveDocument.ActiveLayout;
                string[] strDvs = (string[])curLayout.GetPlotDeviceNames();
                comboBox_printers.Items.Clear();
                foreach (string strdv in strDvs)
                {
                    comboBox_printers.Items.Add(strdv);
                }
                // Setting the index fires comboBox_printers_SelectedIndexChanged, which refills
                // the paper sizes. curSelClientId is still empty here, so the first paper size is
                // chosen. With no plot devices this line throws, and the catch skips restoring the
                // saved settings. The list is filled again once curSelClientId is read.
                comboBox_printers.SelectedIndex = 0;

                // Same file that initListData reads.
                string XmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                XmlPath += @"\IaMe_PrintConfig.xml";
                if (File.Exists(XmlPath))
                {
                    XmlDocument xmld = new XmlDocument();
                    // With XmlResolver set to null, external resources referenced by the file are
                    // not resolved while loading.
                    xmld.XmlResolver = null;
                    xmld.Load(XmlPath);
                    XmlNode nd_sel = xmld.SelectSingleNode("/Printers/Printer_LastUse");
                    if (nd_sel != null)
                    {
                        string prExist = nd_sel.Attributes["devicename"].Value;
                        curSelClientId = nd_sel.Attributes["clientid"].Value;
                        // The handler is called directly because the selection loop below fires
                        // the event only when the index changes. If the saved device is already at
                        // index 0, this call is the only refill that sees curSelClientId.
                        comboBox_printers_SelectedIndexChanged(comboBox_printers, EventArgs.Empty);
                        if (prExist != null && prExist != "")
                        {
                            for (int i = 0; i < comboBox_printers.Items.Count; i++)
                            {
                                if (comboBox_printers.Items[i].Equals(prExist))
                                {
                                    comboBox_printers.SelectedIndex = i;
                                    break;
                                }
                            }
                        }

                        // Any PrintType other than NormalPrint checks rbFramePrint, matching the
                        // ClientPrint value that btnPrint_Click writes for that button.
                        if (nd_sel.Attributes["PrintType"].Value == "NormalPrint")
                            rbNormalPrint.Checked = true;
                        else
                            rbFramePrint.Checked = true;

                        if (nd_sel.Attributes["PrintCopyType"].Value == "ClientPrint")
                            rb_ClientPrint.Checked = true;
                        else
                            rb_AllPrint.Checked = true;
                        // The count and path are restored as plain text. The count is validated
                        // only when Print is clicked.
                        textBox_Copy.Text = nd_sel.Attributes["PrintCount"].Value;
                        textBox_savePath.Text = nd_sel.Attributes["SavePath"].Value;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds listView1 from the /Root/Item nodes and numbers rows from 1. With no file it
        /// returns with the list empty. An exception, such as a missing attribute, stops it at the
        /// row reached.
        /// </summary>
        private void initListData()
        {
            listView1.Items.Clear();
            try
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path += @"\IaMe_PrintConfig.xml";

                xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                if (File.Exists(path))
                {
                    xmldoc.Load(path);
                }
                else
                {
                    return;
                }
                XmlNode xn = xmldoc.SelectSingleNode("/Printers/Printer_LastUse");
                XmlNodeList xnlList = xmldoc.SelectNodes("/Root/Item");
                int i = 1;
                foreach (XmlNode xnn in xnlList)
                {
                    // btnPrint_Click reads sub-items by index, so this order is fixed: 1 itemno, 2
                    // status text, 3 drawno, 4 name, 5 qrcode, 6 filepath.
                    ListViewItem lv = listView1.Items.Add(i.ToString());
                    lv.SubItems.Add(xnn.Attributes["itemno"].Value);
                    lv.SubItems.Add("НЃЮДДђгЁ");
                    lv.SubItems.Add(xnn.Attributes["drawno"].Value);
                    lv.SubItems.Add(xnn.Attributes["name"].Value);
                    lv.SubItems.Add(xnn.Attributes["qrcode"].Value);
                    lv.SubItems.Add(xnn.Attributes["filepath"].Value);
                    // Rows sharing a folder add it once. For example, three items in C:\a leave a
                    // single C:\a entry.
                    if (!tmpPaths.Contains(xnn.Attributes["filepath"].Value))
                    {
                        tmpPaths.Add(xnn.Attributes["filepath"].Value);
                    }
                    i++;
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Configures the document's active layout and plots it. Returns the result of the plot
        /// call, or false on any exception, which btnPrint_Click uses to decide whether to update
        /// the row status.
        /// </summary>
        private bool jbPrint(Autodesk.AutoCAD.Interop.AcadDocument posaAcad, string strSaveImgBasePath, int intCopyCount, string strImgName, string strRealPathName)
        {
            try
            {
                string fileName = posaAcad.FullName;
                bool bRotated = false;
                // rbFramePrint gives 0 degrees and rbNormalPrint gives 270. If neither is checked,
                // bRotated stays false and the plot is not rotated.
                if (rbFramePrint.Checked == true)
                    bRotated = false;
                else if (rbNormalPrint.Checked == true)
                    bRotated = true;

                // A drawing left in paper space is switched to model space, so the extents plot
                // covers the model geometry that holds the inserted QR image.
                if (posaAcad.ActiveSpace == Autodesk.AutoCAD.Interop.Common.AcActiveSpace.acPaperSpace)
                {
                    posaAcad.MSpace = true;
                    posaAcad.ActiveSpace = Autodesk.AutoCAD.Interop.Common.AcActiveSpace.acModelSpace;
                }
                posaAcad.SetVariable("PSLTSCALE", 0);

                posaAcad.Application.ZoomExtents();
                // Device and paper size come straight from the combo box texts. The paper name
                // must therefore be a canonical media name of that device, which is why the paper
                // list is filled from GetCanonicalMediaNames.
                posaAcad.ActiveLayout.ConfigName = comboBox_printers.Text;

                posaAcad.ActiveLayout.CanonicalMediaName = comboBox_Layouts.Text;
                posaAcad.ActiveLayout.CenterPlot = true;
                posaAcad.ActiveLayout.PlotType = AcPlotType.acExtents;
                posaAcad.ActiveLayout.UseStandardScale = true;
                posaAcad.ActiveLayout.StandardScale = AcPlotScale.acScaleToFit;
                // If the style sheet assignment fails, the error is swallowed and the plot uses
                // the layout's current style sheet.
                try
                {
                    posaAcad.ActiveLayout.StyleSheet = @"monochrome.ctb";
                }
                catch
                {
                }

                if (bRotated == true)
                {
                    posaAcad.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                }
                else
                {
                    posaAcad.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                }

                // QuietErrorMode keeps plot errors from opening dialogs during the batch. For BMP
                // devices the copy count is always 1.
                posaAcad.Plot.QuietErrorMode = true;
                posaAcad.Plot.NumberOfCopies = intCopyCount;
                posaAcad.ActiveLayout.RefreshPlotDeviceInfo();
                bool print = false;

                // A file is written only when a save path is given and the device name contains
                // BMP; every other case plots to the device. Example: path D:\out, name Pump and
                // QR text X1 give D:\out\Pump_X1.bmp.
                if (strSaveImgBasePath != "")
                {
                    if (comboBox_printers.Text.Trim().ToUpper().Contains("BMP"))
                    {
                        FileInfo asdf = new FileInfo(fileName);
                        fileName = strSaveImgBasePath + @"\" + strImgName + "_" + strRealPathName + ".bmp";
                        print = posaAcad.Plot.PlotToFile(fileName, comboBox_printers.Text);
                    }
                    else
                    {
                        print = posaAcad.Plot.PlotToDevice(comboBox_printers.Text);
                    }
                }
                else
                {
                    print = posaAcad.Plot.PlotToDevice(comboBox_printers.Text);
                }

                return print;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Encodes the text as a QR symbol in byte mode, version 7, error correction level M, with
        /// each module 4 pixels wide. Returns null when encoding throws, for example on text too
        /// long for version 7, and the caller then skips that row.
        /// </summary>
        private Bitmap CreateDimensionalCode(String Code)
        {
            Bitmap Image = null;
            try
            {
                ThoughtWorks.QRCode.Codec.QRCodeEncoder qrCodeEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
                qrCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                qrCodeEncoder.QRCodeScale = 4;
                qrCodeEncoder.QRCodeVersion = 7;
                qrCodeEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
                Image = qrCodeEncoder.Encode(Code);
            }
            catch (System.Exception)
            {

            }
            return Image;
        }

        private void button_ChangeSavePath_Click(object sender, EventArgs e)
        {
            // Only a confirmed folder choice replaces the save path; cancelling leaves it
            // unchanged.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textBox_savePath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Validates input, stamps and plots each row's drawing, saves the settings and closes the
        /// form. The form stays hidden while AutoCAD works. A validation error or any exception
        /// shows a message and shows the form again.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            this.Hide();
            this.TopMost = false;
            int iCopyCount = 1;
            // For BMP devices the copy count stays 1 and a save path is required. For other
            // devices the save path is cleared so jbPrint plots to the device, and the copy text
            // must parse as an int.
            if (comboBox_printers.Text.Trim().ToUpper().Contains("BMP"))
            {
                if (textBox_savePath.Text == "")
                {
                    MessageBox.Show("ЧыбЁдёBMPБЃДцТЗОЖ");
                    this.Show();
                    return;
                }
            }
            else
            {
                textBox_savePath.Text = "";
                if (!int.TryParse(textBox_Copy.Text, out iCopyCount))
                {
                    MessageBox.Show("ДђгЁЗжЪ§биЪНДэЮѓ");
                    this.Show();
                    return;
                }
            }

            string XmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            try
            {
                int curRow = 0;
                string strCodeText = "";
                // Rows are processed in list order, and a row's status text changes only when
                // jbPrint returns true.
                for (curRow = 0; curRow < listView1.Items.Count; curRow++)
                {
                    ListViewItem lv = listView1.Items[curRow];
                    strCodeText = lv.SubItems[5].Text;
                    Bitmap bitmap = CreateDimensionalCode(strCodeText);
                    string strFilePath = lv.SubItems[6].Text + @"\" + lv.SubItems[3].Text;
                    // Rows whose QR code cannot be made or whose drawing file does not exist are
                    // skipped without changing their status.
                    if (bitmap != null && System.IO.File.Exists(strFilePath))
                    {
                        // Drops the last four characters and writes the bitmap beside the drawing.
                        // Example: C:\d\A1.dwg gives C:\d\A1_QrCode.Bmp.
                        string strNewFilePath = strFilePath.Substring(0, strFilePath.Length - 4) + "_QrCode.Bmp";
                        bitmap.Save(strNewFilePath, System.Drawing.Imaging.ImageFormat.Bmp);

                        // The drawing opens read-only and is closed without saving below, also
                        // when stamping throws, so the inserted QR code reaches only the plot or
                        // BMP and the .dwg file on disk is left unchanged. InsertImgInMs works on
                        // MdiActiveDocument, so it relies on this drawing having become the active
                        // document.
                        Autodesk.AutoCAD.Interop.AcadDocument acadDoc = acadApp.Documents.Open(strFilePath, true);
                        try
                        {
                            acadApp.ZoomExtents();
                            InsertImgInMs(strNewFilePath);
                            // The QR text also becomes the second part of the BMP file name built
                            // in jbPrint.
                            if (jbPrint(acadDoc, textBox_savePath.Text, iCopyCount, lv.SubItems[4].Text, strCodeText) == true)
                            {
                                lv.SubItems[2].Text = "вбДђ";
                            }
                        }
                        finally
                        {
                            acadDoc.Close(false, Type.Missing);
                        }
                    }
                    // The bitmap is disposed for every row where one was made, including rows
                    // whose drawing did not exist.
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                }
                // Settings are saved only if the file and its Printer_LastUse node exist. Each
                // attribute written must already exist and both combo boxes need a selection, or
                // the exception goes to the catch below.
                string path2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path2 += @"\IaMe_PrintConfig.xml";
                if (File.Exists(path2))
                {
                    XmlDocument xmld = new XmlDocument();
                    xmld.XmlResolver = null;
                    xmld.Load(path2);
                    XmlNode nd_sel = xmld.SelectSingleNode("/Printers/Printer_LastUse");
                    if (nd_sel != null)
                    {
                        nd_sel.Attributes["devicename"].Value = comboBox_printers.Items[comboBox_printers.SelectedIndex].ToString();
                        // clientid holds the paper-size name, which initPrinters reads back into
                        // curSelClientId.
                        nd_sel.Attributes["clientid"].Value = comboBox_Layouts.Items[comboBox_Layouts.SelectedIndex].ToString();
                        if (rbNormalPrint.Checked == true)
                            nd_sel.Attributes["PrintType"].Value = "NormalPrint";
                        else
                            nd_sel.Attributes["PrintType"].Value = "ClientPrint";

                        nd_sel.Attributes["PrintCount"].Value = textBox_Copy.Text;
                        nd_sel.Attributes["SavePath"].Value = textBox_savePath.Text;

                        nd_sel.Attributes["PrintCopyType"].Value = rb_ClientPrint.Checked ? "ClientPrint" : "NormalPrint";

                        xmld.Save(path2);
                    }
                    tabControl1.SelectedIndex = 1;
                }
                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                ed.WriteMessage("nFINSH");

                // The thread pauses for one second before Close, which runs FormPrint_FormClosing
                // and its folder deletion.
                Thread.Sleep(1000);
                this.Close();
                return;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            this.Show();
        }

        /// <summary>
        /// Applies the chosen device to the active document's active layout. It then lists that
        /// device's paper sizes whose names contain A3, A4, A5, Tabloid or Letter, with a
        /// case-sensitive match. The first match is selected unless curSelClientId names one in the
        /// list. BMP devices show the save-path controls and disable the copy count.
        /// </summary>
        private void comboBox_printers_SelectedIndexChanged(object sender, EventArgs e)
        {
            AcadDocument acadDocIndex = acadApp.ActiveDocument;
            AcadLayout combinaLayout = acadDocIndex.ActiveLayout;

            // This changes the ConfigName of whichever drawing is active when the selection
            // changes.
            combinaLayout.ConfigName = comboBox_printers.Items[comboBox_printers.SelectedIndex].ToString();
            string[] strLayouts = (string[])combinaLayout.GetCanonicalMediaNames();
            comboBox_Layouts.Items.Clear();
            foreach (string strlay in strLayouts)
            {
                if (strlay.Contains("A3") || strlay.Contains("A4") || strlay.Contains("A5") || strlay.Contains("Tabloid") || strlay.Contains("Letter"))
                {
                    comboBox_Layouts.Items.Add(strlay);
                }
            }
            if (comboBox_Layouts.Items.Count > 0)
            {
                comboBox_Layouts.SelectedIndex = 0;
            }
            if (curSelClientId != "")
            {
                for (int i = 0; i < comboBox_Layouts.Items.Count; i++)
                {
                    if (comboBox_Layouts.Items[i].Equals(curSelClientId))
                    {
                        comboBox_Layouts.SelectedIndex = i;
                        break;
                    }
                }
            }
            if (comboBox_printers.Text.Trim().ToUpper().Contains("BMP"))
            {
                label_sv.Visible = true;
                textBox_savePath.Visible = true;
                button_ChangeSavePath.Visible = true;
                textBox_Copy.Enabled = false;
            }
            else
            {
                label_sv.Visible = false;
                textBox_savePath.Visible = false;
                button_ChangeSavePath.Visible = false;
                textBox_Copy.Enabled = true;
            }
        }

        /// <summary>
        /// Adds the bitmap at intPath as a raster image in model space of MdiActiveDocument, inside
        /// a document lock and a single transaction, so the definition and the image are committed
        /// together. rb_AllPrint chooses between placement picked by the user and placement
        /// computed from the drawing's extents.
        /// </summary>
        private void InsertImgInMs(string intPath)
        {
            // Get the current document and database
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // Start a transaction
            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // A drawing without an image dictionary gets one, so the definition always has
                    // somewhere to be stored.
                    ObjectId imgDictId = RasterImageDef.GetImageDictionary(acCurDb);
                    if (imgDictId.IsNull)
                        imgDictId = RasterImageDef.CreateImageDictionary(acCurDb);
                    DBDictionary imgDict = (DBDictionary)acTrans.GetObject(imgDictId, OpenMode.ForRead);

                    // Probes iame_img0, iame_img1 and so on for the first unused key. If iame_img0
                    // and iame_img1 exist, the definition is stored as iame_img2.
                    int curImgNum = 0;
                    string imgDefKey = "iame_img" + curImgNum.ToString();
                    while (imgDict.Contains(imgDefKey))
                    {
                        curImgNum++;
                        imgDefKey = "iame_img" + curImgNum.ToString();
                    }

                    // We need an ImageDefinition to be added to the ImageDictionary
                    RasterImageDef imgDef = new RasterImageDef();

                    // in our case we need to specify the file-system location of the image
                    imgDef.SourceFileName = intPath;

                    // Load makes the image available in-memory, allowing an INSERT.
                    imgDef.Load();

                    imgDict.UpgradeOpen();
                    ObjectId defId = imgDict.SetAt(imgDefKey, imgDef);
                    acTrans.AddNewlyCreatedDBObject(imgDef, true);

                    if (rb_AllPrint.Checked == true)
                    {
                        this.Hide();
                        PromptPointResult p_result = acEd.GetPoint("лжы");
                        // The prompt repeats for any status other than OK or Cancel. On Cancel the
                        // method returns before Commit, so disposing the transaction also discards
                        // the new definition.
                        while ((p_result.Status != PromptStatus.OK) && (p_result.Status != PromptStatus.Cancel))
                        {
                            p_result = acEd.GetPoint("лжы");
                        }

                        if (p_result.Status != PromptStatus.OK)
                        {
                            return;
                        }

                        // Create our jig
                        RasterImageJig ex = new RasterImageJig(defId, acEd.CurrentUserCoordinateSystem, p_result.Value);
                        // The jig is built on the new definition, the current UCS and the picked
                        // point. Its entity is added to the drawing only if the drag ends with OK.
                        PromptResult ret = acEd.Drag(ex);

                        // Erasing the definition and returning without Commit leave the drawing
                        // without any image.
                        if (ret.Status != PromptStatus.OK)
                        {
                            imgDef.Erase();

                            return;
                        }

                        RasterImage acRasterImageNew = (RasterImage)ex.GetEntity();

                        BlockTable acBlkTbl;
                        acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                        BlockTableRecord acBlkTblRec;
                        acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        // Add the new object to the block table record and the transaction
                        acBlkTblRec.AppendEntity(acRasterImageNew);
                        acTrans.AddNewlyCreatedDBObject(acRasterImageNew, true);

                        RasterImage.EnableReactors(true);

                        acRasterImageNew.AssociateRasterDef(imgDef);

                        this.Show();
                    }
                    else
                    {
                        // Measures minX, minY and maxY over model space. Erased and invisible
                        // entities, dimensions and leaders are skipped. Block references go to
                        // getBrBoundary.getBoun with the bounds passed by reference. Curves
                        // contribute their geometric extents, and no other entity type counts.
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxY = double.MinValue;
                        BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                        BlockTableRecord acBlkTblRec;
                        acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId Ids in acBlkTblRec)
                        {
                            Autodesk.AutoCAD.DatabaseServices.Entity eacAllEntity = (Autodesk.AutoCAD.DatabaseServices.Entity)acTrans.GetObject(Ids, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            if (eacAllEntity.IsErased == true || eacAllEntity.Visible == false || eacAllEntity is Dimension || eacAllEntity is Leader)
                            {
                                continue;
                            }
                            if (eacAllEntity is BlockReference)
                            {
                                getBrBoundary.getBoun((BlockReference)eacAllEntity, Point3d.Origin, ref minX, ref minY, ref maxY);
                            }
                            else if(eacAllEntity is Curve)
                            {
                                if (minX > eacAllEntity.GeometricExtents.MinPoint.X)
                                    minX = eacAllEntity.GeometricExtents.MinPoint.X;
                                if (minY > eacAllEntity.GeometricExtents.MinPoint.Y)
                                    minY = eacAllEntity.GeometricExtents.MinPoint.Y;
                                if (maxY < eacAllEntity.GeometricExtents.MaxPoint.Y)
                                    maxY = eacAllEntity.GeometricExtents.MaxPoint.Y;
                            }
                        }
                        // The image is a square one fifteenth of the measured height, with its
                        // top-left corner at (minX, maxY). Example: minX 10, minY 0 and maxY 300
                        // give a size of 20 and a lower-left origin at (10, 280).
                        double offset = (maxY - minY) / 15;
                        // Create our image, attach it to the model space
                        RasterImage acRasterImageNew = new RasterImage();
                        acRasterImageNew.ImageDefId = defId;
                        double size = offset;
                        acRasterImageNew.Orientation = new CoordinateSystem3d(new Point3d(minX, maxY - size, 0),
                                                                    new Vector3d(size, 0, 0), new Vector3d(0, size, 0));
                        acBlkTblRec.AppendEntity(acRasterImageNew);
                        acTrans.AddNewlyCreatedDBObject(acRasterImageNew, true);

                        // As in the manual branch, the image is linked to its definition once it
                        // is in model space.
                        RasterImage.EnableReactors(true);

                        acRasterImageNew.AssociateRasterDef(imgDef);

                    }

                    // Save the new object to the database
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Adds a registered application record if it does not exist yet.
        /// </summary>
        /// <param name="regAppName"></param>
        private static void AddRegAppTableRecord(string regAppName)
        {
            // Works on MdiActiveDocument. The table is opened for write only when the name is
            // missing, and the transaction commits in both cases.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;
            Database db = doc.Database;
            Transaction tr = doc.TransactionManager.StartTransaction();
            using (tr)
            {
                RegAppTable regAppTbl =
                    (RegAppTable)tr.GetObject(db.RegAppTableId,
                                              OpenMode.ForRead, false);

                if (!regAppTbl.Has(regAppName))
                {
                    regAppTbl.UpgradeOpen();

                    RegAppTableRecord regAppTblRcd = new RegAppTableRecord();
                    regAppTblRcd.Name = regAppName;

                    regAppTbl.Add(regAppTblRcd);
                    tr.AddNewlyCreatedDBObject(regAppTblRcd, true);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Recursively deletes each existing folder in tmpPaths, with every file in it, whenever
        /// the form closes. These are the folders holding the listed drawings and the _QrCode.Bmp
        /// files written beside them.
        /// </summary>
        private void FormPrint_FormClosing(object sender, FormClosingEventArgs e)
        {
            for (int i = 0; i < tmpPaths.Count; i++)
            {
                if (Directory.Exists(tmpPaths[i]))
                {
                    Directory.Delete(tmpPaths[i], true);
                }
            }
        }

        /// <summary>
        /// Disposes designer components only when disposing is true, then disposes the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. rbFramePrint, captioned ClientPrint, and rb_ClientPrint start checked,
        /// the save-path controls start hidden, and the form starts TopMost. listView1 has three
        /// columns, so only the row number, item number and status sub-items are visible.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTPFPrint));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rb_AllPrint = new System.Windows.Forms.RadioButton();
            this.rb_ClientPrint = new System.Windows.Forms.RadioButton();
            this.btnPrint = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBox_Copy = new System.Windows.Forms.TextBox();
            this.label_copy = new System.Windows.Forms.Label();
            this.button_ChangeSavePath = new System.Windows.Forms.Button();
            this.rbNormalPrint = new System.Windows.Forms.RadioButton();
            this.rbFramePrint = new System.Windows.Forms.RadioButton();
            this.textBox_savePath = new System.Windows.Forms.TextBox();
            this.label_sv = new System.Windows.Forms.Label();
            this.comboBox_Layouts = new System.Windows.Forms.ComboBox();
            this.label_layout = new System.Windows.Forms.Label();
            this.comboBox_printers = new System.Windows.Forms.ComboBox();
            this.label_printer = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(500, 325);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.btnPrint);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(492, 299);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rb_AllPrint);
            this.groupBox2.Controls.Add(this.rb_ClientPrint);
            this.groupBox2.Location = new System.Drawing.Point(4, 175);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(481, 74);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            // 
            // rb_AllPrint
            // 
            this.rb_AllPrint.AutoSize = true;
            this.rb_AllPrint.Location = new System.Drawing.Point(20, 52);
            this.rb_AllPrint.Name = "rb_AllPrint";
            this.rb_AllPrint.Size = new System.Drawing.Size(179, 16);
            this.rb_AllPrint.TabIndex = 1;
            this.rb_AllPrint.Text = "Place QR code manually";
            this.rb_AllPrint.UseVisualStyleBackColor = true;
            // 
            // rb_ClientPrint
            // 
            this.rb_ClientPrint.AutoSize = true;
            this.rb_ClientPrint.Checked = true;
            this.rb_ClientPrint.Location = new System.Drawing.Point(20, 20);
            this.rb_ClientPrint.Name = "rb_ClientPrint";
            this.rb_ClientPrint.Size = new System.Drawing.Size(179, 16);
            this.rb_ClientPrint.TabIndex = 0;
            this.rb_ClientPrint.TabStop = true;
            this.rb_ClientPrint.Text = "Place QR code automatically";
            this.rb_ClientPrint.UseVisualStyleBackColor = true;
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(173, 264);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(86, 27);
            this.btnPrint.TabIndex = 2;
            this.btnPrint.Text = "Print";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBox_Copy);
            this.groupBox1.Controls.Add(this.label_copy);
            this.groupBox1.Controls.Add(this.button_ChangeSavePath);
            this.groupBox1.Controls.Add(this.rbNormalPrint);
            this.groupBox1.Controls.Add(this.rbFramePrint);
            this.groupBox1.Controls.Add(this.textBox_savePath);
            this.groupBox1.Controls.Add(this.label_sv);
            this.groupBox1.Controls.Add(this.comboBox_Layouts);
            this.groupBox1.Controls.Add(this.label_layout);
            this.groupBox1.Controls.Add(this.comboBox_printers);
            this.groupBox1.Controls.Add(this.label_printer);
            this.groupBox1.Location = new System.Drawing.Point(3, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(483, 162);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // textBox_Copy
            // 
            this.textBox_Copy.Location = new System.Drawing.Point(262, 130);
            this.textBox_Copy.Name = "textBox_Copy";
            this.textBox_Copy.Size = new System.Drawing.Size(29, 21);
            this.textBox_Copy.TabIndex = 10;
            this.textBox_Copy.Text = "1";
            // 
            // label_copy
            // 
            this.label_copy.AutoSize = true;
            this.label_copy.Location = new System.Drawing.Point(197, 135);
            this.label_copy.Name = "label_copy";
            this.label_copy.Size = new System.Drawing.Size(59, 12);
            this.label_copy.TabIndex = 9;
            this.label_copy.Text = "Copies:";
            // 
            // button_ChangeSavePath
            // 
            this.button_ChangeSavePath.Location = new System.Drawing.Point(433, 96);
            this.button_ChangeSavePath.Name = "button_ChangeSavePath";
            this.button_ChangeSavePath.Size = new System.Drawing.Size(41, 23);
            this.button_ChangeSavePath.TabIndex = 8;
            this.button_ChangeSavePath.Text = "...";
            this.button_ChangeSavePath.UseVisualStyleBackColor = true;
            this.button_ChangeSavePath.Visible = false;
            this.button_ChangeSavePath.Click += new System.EventHandler(this.button_ChangeSavePath_Click);
            // 
            // rbNormalPrint
            // 
            this.rbNormalPrint.AutoSize = true;
            this.rbNormalPrint.Location = new System.Drawing.Point(77, 131);
            this.rbNormalPrint.Name = "rbNormalPrint";
            this.rbNormalPrint.Size = new System.Drawing.Size(47, 16);
            this.rbNormalPrint.TabIndex = 7;
            this.rbNormalPrint.Text = "NormalPrint";
            this.rbNormalPrint.UseVisualStyleBackColor = true;
            // 
            // rbFramePrint
            // 
            this.rbFramePrint.AutoSize = true;
            this.rbFramePrint.Checked = true;
            this.rbFramePrint.Location = new System.Drawing.Point(24, 131);
            this.rbFramePrint.Name = "rbFramePrint";
            this.rbFramePrint.Size = new System.Drawing.Size(47, 16);
            this.rbFramePrint.TabIndex = 6;
            this.rbFramePrint.TabStop = true;
            this.rbFramePrint.Text = "ClientPrint";
            this.rbFramePrint.UseVisualStyleBackColor = true;
            // 
            // textBox_savePath
            // 
            this.textBox_savePath.Location = new System.Drawing.Point(103, 99);
            this.textBox_savePath.Name = "textBox_savePath";
            this.textBox_savePath.ReadOnly = true;
            this.textBox_savePath.Size = new System.Drawing.Size(318, 21);
            this.textBox_savePath.TabIndex = 5;
            this.textBox_savePath.Visible = false;
            // 
            // label_sv
            // 
            this.label_sv.AutoSize = true;
            this.label_sv.Location = new System.Drawing.Point(19, 104);
            this.label_sv.Name = "label_sv";
            this.label_sv.Size = new System.Drawing.Size(77, 12);
            this.label_sv.TabIndex = 4;
            this.label_sv.Text = "Save path:";
            this.label_sv.Visible = false;
            // 
            // comboBox_Layouts
            // 
            this.comboBox_Layouts.FormattingEnabled = true;
            this.comboBox_Layouts.Location = new System.Drawing.Point(103, 60);
            this.comboBox_Layouts.Name = "comboBox_Layouts";
            this.comboBox_Layouts.Size = new System.Drawing.Size(354, 20);
            this.comboBox_Layouts.TabIndex = 3;
            // 
            // label_layout
            // 
            this.label_layout.AutoSize = true;
            this.label_layout.Location = new System.Drawing.Point(20, 63);
            this.label_layout.Name = "label_layout";
            this.label_layout.Size = new System.Drawing.Size(77, 12);
            this.label_layout.TabIndex = 2;
            this.label_layout.Text = "Paper size:";
            // 
            // comboBox_printers
            // 
            this.comboBox_printers.FormattingEnabled = true;
            this.comboBox_printers.Location = new System.Drawing.Point(103, 25);
            this.comboBox_printers.Name = "comboBox_printers";
            this.comboBox_printers.Size = new System.Drawing.Size(247, 20);
            this.comboBox_printers.TabIndex = 1;
            this.comboBox_printers.SelectedIndexChanged += new System.EventHandler(this.comboBox_printers_SelectedIndexChanged);
            // 
            // label_printer
            // 
            this.label_printer.AutoSize = true;
            this.label_printer.Location = new System.Drawing.Point(32, 28);
            this.label_printer.Name = "label_printer";
            this.label_printer.Size = new System.Drawing.Size(65, 12);
            this.label_printer.TabIndex = 0;
            this.label_printer.Text = "Printer:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.listView1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(492, 299);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Drawings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Location = new System.Drawing.Point(3, 3);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(486, 293);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "No.";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Item";
            this.columnHeader2.Width = 285;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Status";
            this.columnHeader3.Width = 74;
            // 
            // FormTPFPrint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 325);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormTPFPrint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Print";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormPrint_FormClosing);
            this.Load += new System.EventHandler(this.FormPrint_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stays null in the code shown, so Dispose passes straight to the base form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBox_Copy;
        private System.Windows.Forms.Label label_copy;
        private System.Windows.Forms.Button button_ChangeSavePath;
        private System.Windows.Forms.RadioButton rbNormalPrint;
        private System.Windows.Forms.RadioButton rbFramePrint;
        private System.Windows.Forms.TextBox textBox_savePath;
        private System.Windows.Forms.Label label_sv;
        private System.Windows.Forms.ComboBox comboBox_Layouts;
        private System.Windows.Forms.Label label_layout;
        private System.Windows.Forms.ComboBox comboBox_printers;
        private System.Windows.Forms.Label label_printer;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rb_AllPrint;
        private System.Windows.Forms.RadioButton rb_ClientPrint;
    }
}
