/*
 * Provides an AutoCAD dialog that splits the active drawing into one DWG per drawing frame, or
 * hands the spline and line modes to Utility. In the two frame modes, Run_Click calls
 * ExportFrames. ExportFrames takes the block references returned by Editor.SelectAll and
 * classifies each as an A0–A4 frame, either by block name plus measured size or by the block
 * definitions the user picked through the five Pick handlers. It then zooms to each frame, gathers
 * what crosses it, reads the title-block attributes and writes the objects out with Wblock. The
 * picked definition ids are form state shared between the Pick handlers and ExportFrames, so the
 * picks must happen before Run is pressed. When an Excel path was chosen and at least one title
 * block was read, WriteDrawingList fills a copy of a template workbook with one row per drawing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace syteria
{
    /// <summary>
    /// Holds the export settings between clicks: the five frame block ids last for the life of the
    /// form, while the folder and Excel paths are read from their text boxes each time Run is
    /// pressed.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Block definition (BlockTableRecord) ids chosen in custom-frame mode, one per paper size;
        /// ObjectId.Null means not chosen. ExportFrames compares each insert's BlockTableRecord to
        /// these, so every insert of a picked block counts as that size. The Pick handlers keep the
        /// five distinct by refusing a block already held by another size.
        /// </summary>
        ObjectId a0FrameBlockId = ObjectId.Null;
        ObjectId a1FrameBlockId = ObjectId.Null;
        ObjectId a2FrameBlockId = ObjectId.Null;
        ObjectId a3FrameBlockId = ObjectId.Null;
        ObjectId a4FrameBlockId = ObjectId.Null;

        /// <summary>
        /// Designer-owned container; the tooltip is the only component registered in it, and
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private GroupBox groupBoxMode;
        private GroupBox groupBoxOutput;
        private Button buttonBrowseFolder;
        private TextBox textBoxFolder;
        private Label labelFolder;
        private Button buttonOk;
        private Button buttonClose;
        private GroupBox groupBoxCustomFrames;
        private Button buttonPickA0;
        private Label labelA0;
        private RadioButton radioCustomFrame;
        private Label labelDescription;
        private RadioButton radioAutoFrame;
        private Button buttonPickA4;
        private Label labelA1Status;
        private Button buttonPickA3;
        private Label labelA3;
        private Button buttonPickA2;
        private Label labelA2;
        private Button buttonPickA1;
        private Label labelA1;
        private TableLayoutPanel tableLayoutFrames;
        private Label labelA4;
        private Label labelA0Status;
        private Label labelA2Status;
        private Label labelA3Status;
        private Label labelA4Status;
        private FolderBrowserDialog folderBrowserDialog;
        private Button buttonBrowseExcel;
        private TextBox textBoxExcel;
        private Label labelExcel;
        private SaveFileDialog saveFileDialogExcel;
        private ToolTip toolTip;
        private Button buttonHelp;
        private RadioButton radioLines;
        private RadioButton radioSplines;

        /// <summary>
        /// The moment the syteriaSepDwg command started; the usage log gets the seconds since then.
        /// </summary>
        DateTime startTime;

        /// <summary>
        /// Designer constructor; a form built this way has no FormClosed handler, so closing it
        /// logs no usage time.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before the closed handler
        /// is attached; sdate is the command start time that is read when the form closes.
        /// </summary>
        public Form1(DateTime sdate)
            : this()
        {
            this.startTime = sdate;
            this.FormClosed += new FormClosedEventHandler(this.LogUsage_FormClosed);
        }

        /// <summary>
        /// Reports the whole seconds from startTime to closing; the int cast truncates, so 95.9 s
        /// is sent as 95.
        /// </summary>
        private void LogUsage_FormClosed(object sender, FormClosedEventArgs e)
        {
            new netInterfcae().sendLogTime((int)DateTime.Now.Subtract(this.startTime).TotalSeconds);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BrowseFolder_Click(object sender, EventArgs e)
        {
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // Only a confirmed dialog changes the path; the text box is read-only, so this is
                // the only way it gets filled.
                this.textBoxFolder.Text = this.folderBrowserDialog.SelectedPath;
            }
        }

        private void Run_Click(object sender, EventArgs e)
        {
            // The folder box starts empty and can only be filled by the folder dialog, so an empty
            // string means no folder has been chosen yet.
            if (this.textBoxFolder.Text == "")
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("请先选择要保存图纸的文件夹！");
                return;
            }
            // A folder that was removed after being chosen skips this block and reaches the alert
            // below it.
            if (System.IO.Directory.Exists(this.textBoxFolder.Text))
            {
                List<drawingInfo> drawings = new List<drawingInfo>();
                // Both frame modes share ExportFrames, which tells them apart by reading
                // radioAutoFrame again for each block.
                if (this.radioAutoFrame.Checked || this.radioCustomFrame.Checked)
                {
                    this.ExportFrames(this.textBoxFolder.Text, this.textBoxExcel.Text, out drawings);
                }
                else if (this.radioSplines.Checked)
                {
                    // The spline and line modes pass the Excel path, which may be empty, and the
                    // folder to Utility instead of going through ExportFrames.
                    Utility.syteriaspls(textBoxExcel.Text, textBoxFolder.Text);
                }
                else if (this.radioLines.Checked)
                {
                    Utility.syteriaslns(textBoxExcel.Text, textBoxFolder.Text);
                }
                // Shown after any of the three branches returns, including when no frame was
                // found.
                MessageBox.Show("任务完成！");
                return;
            }
            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("保存图纸文件夹路径不存在！");
        }

        /// <summary>
        /// Runs the frame export on the working database inside one transaction. Phase one sorts
        /// block references into frames and their sizes. Phase two writes one DWG per frame and
        /// collects title-block data into drawings. The out list holds only frames whose crossing
        /// selection contained a known title block, so it can be shorter than the number of files
        /// written.
        /// </summary>
        private void ExportFrames(string folderPath, string excelPath, out List<drawingInfo> drawings)
        {
            drawings = new List<drawingInfo>();
            // Title blocks are recognised by exact block definition name against this list; only
            // the first matching insert found for a frame supplies its attributes.
            List<string> titleBlockNames = new List<string>();
            List<string> blockNames = new List<string>();

            blockNames.Add("AR-Y8");
            titleBlockNames.Add("1# 测室");
            titleBlockNames.Add("1# 检测室");
            titleBlockNames.Add("1#测室");
            titleBlockNames.Add("1#消音室");
            titleBlockNames.Add("1#隧道");

            // The working database and the MDI active document are taken to be the same drawing;
            // the COM application object is used only for zooming.
            Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            Document document = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            AcadApplication acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;
            Editor editor = document.Editor;

            // Document.Name is the drawing's full path; it later supplies the base name of every
            // output file.
            string drawingPath = document.Name;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = database.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTable blockTable =
                    (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(database.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord modelSpace =
                    (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject((Autodesk.AutoCAD.DatabaseServices.ObjectId)blockTable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace]
                    , Autodesk.AutoCAD.DatabaseServices
                    .OpenMode.ForRead);
                System.IO.FileInfo drawingFile = new System.IO.FileInfo(drawingPath);

                // DXF group code 0 (DxfCode.Start) equal to INSERT limits the selection to block
                // references.
                Autodesk.AutoCAD.DatabaseServices.TypedValue[] filterValues = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1]
                {
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                            (int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                            "INSERT")
                };
                Autodesk.AutoCAD.EditorInput.SelectionFilter filter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(filterValues);
                Autodesk.AutoCAD.EditorInput.PromptSelectionResult selection = editor.SelectAll(filter);

                // If the selection fails or is empty, nothing is exported and no Excel file is
                // written, but the transaction still commits.
                if (selection.Status == PromptStatus.OK)
                {
                    // Running counters per size, used in file names; each starts at 1 and goes up
                    // after a frame of that size is named.
                    System.Collections.Generic.SortedList<string, int> sizeCounters = new System.Collections.Generic.SortedList<string, int>();
                    drawings = new System.Collections.Generic.List<drawingInfo>();

                    // frames and frameSizes are parallel lists, so index i of one pairs with index
                    // i of the other.
                    System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.BlockReference> frames = new System.Collections.Generic.List<BlockReference>();
                    System.Collections.Generic.List<string> frameSizes = new System.Collections.Generic.List<string>();


                    sizeCounters.Add("A0", 1);
                    sizeCounters.Add("A1", 1);
                    sizeCounters.Add("A2", 1);
                    sizeCounters.Add("A3", 1);
                    sizeCounters.Add("A4", 1);

                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId blockId in selection.Value.GetObjectIds())
                    {
                        try
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference blockRef = (Autodesk.AutoCAD.DatabaseServices.BlockReference)
                                trans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            // size stays empty unless one of the checks below confirms a frame.
                            string size = "";
                            double width = 0;
                            double height = 0;
                            // Auto mode: the block definition name picks the candidate size, and
                            // the measured size must confirm it. The name tests run in the order
                            // A0, A1, A2, A3, A4, so a name containing both "A0" and "A1" is only
                            // ever tested as A0.
                            if (this.radioAutoFrame.Checked)
                            {
                                string blockName = "";
                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockRecord =
                                    (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(blockRef.BlockTableRecord,
                                    Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                blockName = blockRecord.Name;

                                if (blockName.Contains("A0"))
                                {
                                    // GeometricExtents are in world units and include the insert's
                                    // scale, so dividing by the X and Y scale factors gives the
                                    // block's own size. Example: an A3 frame inserted at scale 2
                                    // has extents 840 by 594, which gives 420 by 297.
                                    width = blockRef.GeometricExtents.MaxPoint.X - blockRef.GeometricExtents.MinPoint.X;
                                    height = blockRef.GeometricExtents.MaxPoint.Y - blockRef.GeometricExtents.MinPoint.Y;
                                    width = width / blockRef.ScaleFactors.X;
                                    height = height / blockRef.ScaleFactors.Y;
                                    // & and | here are non-short-circuit boolean operators, and &
                                    // binds tighter. The test therefore reads landscape match or
                                    // portrait match, each side within 1 unit of 1189 by 841.
                                    if (System.Math.Abs(width - 1189.0) < 1.0 & System.Math.Abs(height - 841.0) < 1.0 |
                                        System.Math.Abs(width - 841.0) < 1.0 & System.Math.Abs(height - 1189.0) < 1.0)
                                    {
                                        size = "A0";
                                    }
                                    else
                                    {
                                        // Fallback when the whole-block extents miss the size, for
                                        // example when text or other non-curve content extends
                                        // past the border: only the curves of the exploded block
                                        // are measured.
                                        this.MeasureCurveExtents(blockRef, out width, out height);
                                        if (System.Math.Abs(width - 1189.0) < 1.0 & System.Math.Abs(height - 841.0) < 1.0 |
                                            System.Math.Abs(width - 841.0) < 1.0 & System.Math.Abs(height - 1189.0) < 1.0)
                                        {
                                            size = "A0";
                                        }
                                    }
                                }
                                else if (blockName.Contains("A1"))
                                {

                                    // Same two-step check as A0, with the A1 size of 841 by 594 in
                                    // either orientation.
                                    width = blockRef.GeometricExtents.MaxPoint.X - blockRef.GeometricExtents.MinPoint.X;
                                    height = blockRef.GeometricExtents.MaxPoint.Y - blockRef.GeometricExtents.MinPoint.Y;
                                    width = width / blockRef.ScaleFactors.X;
                                    height = height / blockRef.ScaleFactors.Y;
                                    if (System.Math.Abs(width - 594.0) < 1.0 & System.Math.Abs(height - 841.0) < 1.0 |
                                        System.Math.Abs(width - 841.0) < 1.0 & System.Math.Abs(height - 594.0) < 1.0)
                                    {
                                        size = "A1";
                                    }
                                    else
                                    {
                                        this.MeasureCurveExtents(blockRef, out width, out height);
                                        if (System.Math.Abs(width - 594.0) < 1.0 & System.Math.Abs(height - 841.0) < 1.0 |
                                            System.Math.Abs(width - 841.0) < 1.0 & System.Math.Abs(height - 594.0) < 1.0)
                                        {
                                            size = "A1";
                                        }
                                    }
                                }
                                else if (blockName.Contains("A2"))
                                {
                                    // A2 check: 594 by 420 in either orientation, then the
                                    // curves-only fallback.
                                    width = blockRef.GeometricExtents.MaxPoint.X - blockRef.GeometricExtents.MinPoint.X;
                                    height = blockRef.GeometricExtents.MaxPoint.Y - blockRef.GeometricExtents.MinPoint.Y;
                                    width = width / blockRef.ScaleFactors.X;
                                    height = height / blockRef.ScaleFactors.Y;
                                    if (System.Math.Abs(width - 594.0) < 1.0 & System.Math.Abs(height - 420.0) < 1.0 |
                                        System.Math.Abs(width - 420.0) < 1.0 & System.Math.Abs(height - 594.0) < 1.0)
                                    {
                                        size = "A2";
                                    }
                                    else
                                    {
                                        this.MeasureCurveExtents(blockRef, out width, out height);
                                        if (System.Math.Abs(width - 594.0) < 1.0 & System.Math.Abs(height - 420.0) < 1.0 |
                                            System.Math.Abs(width - 420.0) < 1.0 & System.Math.Abs(height - 594.0) < 1.0)
                                        {
                                            size = "A2";
                                        }
                                    }
                                }
                                else if (blockName.Contains("A3"))
                                {
                                    // A3 check: 420 by 297 in either orientation, then the
                                    // curves-only fallback.
                                    width = blockRef.GeometricExtents.MaxPoint.X - blockRef.GeometricExtents.MinPoint.X;
                                    height = blockRef.GeometricExtents.MaxPoint.Y - blockRef.GeometricExtents.MinPoint.Y;
                                    width = width / blockRef.ScaleFactors.X;
                                    height = height / blockRef.ScaleFactors.Y;
                                    if (System.Math.Abs(width - 420.0) < 1.0 & System.Math.Abs(height - 297.0) < 1.0 |
                                        System.Math.Abs(width - 297.0) < 1.0 & System.Math.Abs(height - 420.0) < 1.0)
                                    {
                                        size = "A3";
                                    }
                                    else
                                    {
                                        this.MeasureCurveExtents(blockRef, out width, out height);
                                        if (System.Math.Abs(width - 420.0) < 1.0 & System.Math.Abs(height - 297.0) < 1.0 |
                                            System.Math.Abs(width - 297.0) < 1.0 & System.Math.Abs(height - 420.0) < 1.0)
                                        {
                                            size = "A3";
                                        }
                                    }
                                }
                                else if (blockName.Contains("A4"))
                                {

                                    // A4 check: 297 by 210 in either orientation, then the
                                    // curves-only fallback.
                                    width = blockRef.GeometricExtents.MaxPoint.X - blockRef.GeometricExtents.MinPoint.X;
                                    height = blockRef.GeometricExtents.MaxPoint.Y - blockRef.GeometricExtents.MinPoint.Y;
                                    width = width / blockRef.ScaleFactors.X;
                                    height = height / blockRef.ScaleFactors.Y;
                                    if (System.Math.Abs(width - 297.0) < 1.0 & System.Math.Abs(height - 210.0) < 1.0 |
                                        System.Math.Abs(width - 210.0) < 1.0 & System.Math.Abs(height - 297.0) < 1.0)
                                    {
                                        size = "A4";
                                    }
                                    else
                                    {
                                        this.MeasureCurveExtents(blockRef, out width, out height);
                                        if (System.Math.Abs(width - 297.0) < 1.0 & System.Math.Abs(height - 210.0) < 1.0 |
                                            System.Math.Abs(width - 210.0) < 1.0 & System.Math.Abs(height - 297.0) < 1.0)
                                        {
                                            size = "A4";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Custom mode matches by block definition id alone, with no size
                                // check. A definition assigned to one size cannot also match a
                                // later branch, because the Pick handlers keep the five ids
                                // distinct.
                                if (blockRef.BlockTableRecord.Equals(a0FrameBlockId))
                                {
                                    size = "A0";
                                }
                                else if (blockRef.BlockTableRecord.Equals(a1FrameBlockId))
                                {
                                    size = "A1";
                                }
                                else if (blockRef.BlockTableRecord.Equals(a2FrameBlockId))
                                {
                                    size = "A2";
                                }
                                else if (blockRef.BlockTableRecord.Equals(a3FrameBlockId))
                                {
                                    size = "A3";
                                }
                                else if (blockRef.BlockTableRecord.Equals(a4FrameBlockId))
                                {
                                    size = "A4";
                                }
                            }

                            // Blocks that matched no size are skipped. This includes auto-mode
                            // blocks whose name matched but whose measured size did not.
                            if (size == "")
                            {
                                continue;
                            }
                            else
                            {
                                frames.Add(blockRef);
                                frameSizes.Add(size);
                            }
                        }
                        catch
                        {
                            // Any failure while reading or measuring one insert, such as a failed
                            // cast or extents that cannot be computed, drops that insert and moves
                            // on.
                            continue;
                        }
                    }
                    // The meter's limit is the frame count, and it advances once per frame.
                    ProgressMeter progress = new ProgressMeter();
                    progress.Start("开始输出图框...");
                    progress.SetLimit(frames.Count);
                    for (int i = 0; i < frames.Count; i++)
                    {
                        try
                        {
                            drawingInfo info = new drawingInfo();
                            // The id is one more than the number of drawings collected so far.
                            // Frames without a title block are never added, so ids stay
                            // consecutive in the Excel list.
                            info.dID = drawings.Count + 1;
                            info.dSize = frameSizes[i];
                            // Default scale, replaced only when the title block has the scale
                            // attribute.
                            info.dscale = "1:1";
                            progress.MeterProgress();

                            Autodesk.AutoCAD.DatabaseServices.BlockReference frame = frames[i];
                            // The frame itself is always first in the set of objects to export;
                            // crossing results are added after it, skipping the frame's own id.
                            Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection ids = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                            ids.Add(frame.ObjectId);

                            double[] maxPoint = frame.GeometricExtents.MaxPoint.ToArray();
                            double[] minPoint = frame.GeometricExtents.MinPoint.ToArray();
                            // Window selections in the editor only find objects that are visible
                            // on screen, so the view is zoomed to the frame before selecting.
                            // ZoomWindow takes the two corners as plain double arrays.
                            acadApp.ZoomWindow((object)maxPoint, (object)minPoint);//zoom to this block

                            info.pmin = frame.GeometricExtents.MinPoint;
                            info.pmax = frame.GeometricExtents.MaxPoint;

                            // SelectCrossingWindow takes UCS points, so the world extents are
                            // converted first. The window is shrunk by 1 unit on each side, so an
                            // object that only touches the frame's outer edge, such as a
                            // neighbouring frame drawn edge to edge, stays out of this frame's
                            // selection.
                            PromptSelectionResult crossing = editor.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(frame.GeometricExtents.MinPoint).Add(new Vector3d(1, 1, 0)), CoordinateConverter.Wcs2Ucs(frame.GeometricExtents.MaxPoint).Add(new Vector3d(-1, -1, 0)));
                            if (crossing.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId crossId in crossing.Value.GetObjectIds())
                                {
                                    if (crossId != frame.ObjectId)
                                    {
                                        ids.Add(crossId);
                                    }
                                }
                            }
                            //find sheet description
                            foreach (ObjectId id in ids)
                            {
                                // Scans the frame and its crossing objects for the first block
                                // reference whose definition name is in titleBlockNames.
                                Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)trans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                if (ent is BlockReference)
                                {
                                    BlockReference br = (BlockReference)trans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(br.BlockTableRecord, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                    string s = btr.Name;
                                    if (titleBlockNames.Contains(s))
                                    {
                                        AttributeCollection atts = br.AttributeCollection;
                                        foreach (ObjectId attId in atts)
                                        {
                                            AttributeReference attRef = (AttributeReference)trans.GetObject(attId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                            // Y8 and FP are removed from every tag before
                                            // matching, so tags carrying those markers match the
                                            // same plain names. The comparisons then accept
                                            // several spacings of each field name.
                                            string tag = attRef.Tag.Replace("Y8", "").Replace("FP", "");
                                            if (tag == "图号" || tag == "图    号" || tag.StartsWith("图    号"))
                                            {
                                                // When several attributes match the same field, the
                                                // last one read wins.
                                                info.drawingNumber = attRef.TextString;
                                            }
                                            else if (tag == "图名" || tag == "图    名" || tag == "图    名   1行" || tag.StartsWith("图    名   2行") || tag.StartsWith("图    名   1行") || tag.StartsWith("图    名   1行1"))
                                            {
                                                info.drawingName = attRef.TextString;
                                            }
                                            else if (tag == "材料 " || tag == "材料" || tag.StartsWith("材料    "))
                                            {
                                                info.dMaterial = attRef.TextString;
                                            }
                                            else if (tag == "简称   " || tag.StartsWith("简称   "))
                                            {
                                                info.dGravity = attRef.TextString;
                                            }
                                            else if (tag == "比例  1")
                                            {
                                                info.dscale = attRef.TextString;
                                            }
                                        }
                                        // A drawing record is added only when a title block is
                                        // found, and the break stops at the first one, so one
                                        // frame yields at most one record.
                                        drawings.Add(info);
                                        break;
                                    }
                                }
                            }

                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(drawingPath);
                            // Drops the last four characters, the .dwg extension, then appends the
                            // size and counter. Example: the second A3 frame of plant.dwg becomes
                            // plant_A3_2.dwg in the chosen folder.
                            string fileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                            fileName = fileName + "_" + frameSizes[i] + "_" + sizeCounters[frameSizes[i]].ToString() + ".dwg";
                            fileName = textBoxFolder.Text + "\\" + fileName;
                            // The counter advances after the name is built, so the first frame of
                            // each size gets _1.
                            sizeCounters[frameSizes[i]] = sizeCounters[frameSizes[i]] + 1;

                            //save file
                            using (Autodesk.AutoCAD.DatabaseServices.Database target = new Autodesk.AutoCAD.DatabaseServices.Database(true, true))
                            {
                                Autodesk.AutoCAD.DatabaseServices.IdMapping idMapping = new Autodesk.AutoCAD.DatabaseServices.IdMapping();
                                // Wblock copies the frame and its crossing objects into a fresh
                                // database, using the frame's lower-left world corner as the base
                                // point. That corner becomes the origin of the new file.
                                database.Wblock(target, ids, frame.GeometricExtents.MinPoint, Autodesk.AutoCAD.DatabaseServices.DuplicateRecordCloning.Ignore);
                                // Saved in the DWG format of the running AutoCAD.
                                target.SaveAs(fileName, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Only AutoCAD runtime exceptions are caught per frame; the alert
                            // shows the full exception text and the loop goes on with the next
                            // frame. Other exception types leave both the loop and the method.
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(ex.ToString());
                        }
                    }
                    progress.Stop();

                    // The single & evaluates both sides; the Excel list is written only when a
                    // path was chosen and at least one title block was read.
                    if (excelPath.Trim().Length > 0 & drawings.Count > 0)
                    {
                        WriteDrawingList(excelPath, drawings);
                    }
                }
                // Commit ends the transaction; the drawing's objects were only opened for read.
                trans.Commit();
            }
        }

        /// <summary>
        /// Fills a copy of template.xlsx from GlobalV.folderPath with one row per drawing record
        /// and saves it to excelPath; the template file itself is not written. Columns 1 to 6 take
        /// the id, number, name, material, dGravity and size.
        /// </summary>
        private void WriteDrawingList(string excelPath, List<drawingInfo> lsdi)
        {
            string templatePath = GlobalV.folderPath + @"\template.xlsx";

            System.IO.FileInfo templateFile = new System.IO.FileInfo(templatePath);
            using (ExcelPackage package = new ExcelPackage(templateFile))
            {
                // The worksheet at index 1 of the workbook's collection receives the data.
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                for (int i = 0; i < lsdi.Count; i++)
                {
                    drawingInfo dw = lsdi[i];
                    // Record i goes to row i + 2, so the first record lands on row 2 and row 1
                    // stays as the template has it.
                    sheet.Cells[i + 2, 1].Value = dw.dID;
                    sheet.Cells[i + 2, 2].Value = dw.drawingNumber;
                    sheet.Cells[i + 2, 3].Value = dw.drawingName;
                    sheet.Cells[i + 2, 4].Value = dw.dMaterial;
                    sheet.Cells[i + 2, 5].Value = dw.dGravity;
                    sheet.Cells[i + 2, 6].Value = dw.dSize;
                }
                System.IO.FileInfo outputFile = new System.IO.FileInfo(excelPath);
                package.SaveAs(outputFile);
            }
        }

        /// <summary>
        /// Measures a block's unscaled size from its curves alone. Explode yields in-memory copies
        /// already placed in world space, so the union of their extents is divided by the insert's
        /// scale factors, as in ExportFrames. With no curves, the bounds keep their seed values and
        /// width and height come out infinite; any exception gives 0 and 0. Neither result passes
        /// any size check.
        /// </summary>
        private void MeasureCurveExtents(Autodesk.AutoCAD.DatabaseServices.BlockReference blockRef, out double width, out double height)
        {
            try
            {
                Autodesk.AutoCAD.DatabaseServices.DBObjectCollection exploded = new DBObjectCollection();
                blockRef.Explode(exploded);
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                foreach (Autodesk.AutoCAD.DatabaseServices.DBObject obj in exploded)
                {
                    // A non-Entity object would make this cast throw, which the catch turns into 0
                    // and 0.
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)obj;
                    if (ent is Curve)
                    {
                        Extents3d? extents = ent.GeometricExtents;
                        if (minX > extents.Value.MinPoint.X)
                        {
                            minX = extents.Value.MinPoint.X;
                        }
                        if (minY > extents.Value.MinPoint.Y)
                        {
                            minY = extents.Value.MinPoint.Y;
                        }
                        if (maxX < extents.Value.MaxPoint.X)
                        {
                            maxX = extents.Value.MaxPoint.X;
                        }
                        if (maxY < extents.Value.MaxPoint.Y)
                        {
                            maxY = extents.Value.MaxPoint.Y;
                        }
                    }
                    // The exploded copy is in no database, so it is freed here.
                    ent.Dispose();
                }

                width = (maxX - minX) / blockRef.ScaleFactors.X;
                height = (maxY - minY) / blockRef.ScaleFactors.Y;
            }
            catch
            {
                width = 0;
                height = 0;
                return;
            }
        }

        /// <summary>
        /// Hides the dialog so the user can pick in the drawing, then records the picked block's
        /// definition as the A0 frame. A definition already held by another size is refused with an
        /// alert, and the A0 choice stays as it was. Cancelling, or any other non-OK result, clears
        /// the A0 choice. The transaction only reads and ends on dispose without Commit, and the
        /// form is shown again in every case.
        /// </summary>
        private void PickA0Frame_Click(object sender, EventArgs e)
        {
            this.Hide();
            Editor editor =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions entOpt = new PromptEntityOptions("\n请选择属于图框的块");
            entOpt.SetRejectMessage("");
            // Only exact BlockReference objects can be picked, since false excludes derived
            // classes; the reject message is empty.
            entOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per = editor.GetEntity(entOpt);

            if (per.Status == PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    BlockReference blkref = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    // The definition id, not the picked insert's id, is stored, so every insert of
                    // this block is treated as this size.
                    ObjectId blkId = blkref.BlockTableRecord;

                    if (blkId.Equals(a1FrameBlockId) || blkId.Equals(a2FrameBlockId) || blkId.Equals(a3FrameBlockId) || blkId.Equals(a4FrameBlockId))
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("此块已经被用于其他类型图纸，请选择正确的图框块。");
                    }
                    else
                    {
                        a0FrameBlockId = blkId;
                        BlockTableRecord blkTblRcd = (BlockTableRecord)trans.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);
                        labelA0Status.Text = "已经选择图框块： " + blkTblRcd.Name;
                    }
                }
            }
            else
            {
                a0FrameBlockId = ObjectId.Null;
                labelA0Status.Text = "未选择";
            }

            this.Show();
        }

        /// <summary>
        /// Same flow as PickA0Frame_Click for the A1 slot, refusing definitions held by A0, A2, A3
        /// or A4.
        /// </summary>
        private void PickA1Frame_Click(object sender, EventArgs e)
        {
            this.Hide();
            Editor editor =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions entOpt = new PromptEntityOptions("\n请选择A1 图框块");
            entOpt.SetRejectMessage("");
            entOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per = editor.GetEntity(entOpt);

            if (per.Status == PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    BlockReference blkref = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    ObjectId blkId = blkref.BlockTableRecord;

                    if (blkId.Equals(a0FrameBlockId) || blkId.Equals(a2FrameBlockId) || blkId.Equals(a3FrameBlockId) || blkId.Equals(a4FrameBlockId))
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("此块已经被用于其他类型图纸，请选择正确的图框块。");
                    }
                    else
                    {
                        a1FrameBlockId = blkId;
                        BlockTableRecord blkTblRcd = (BlockTableRecord)trans.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);
                        labelA1Status.Text = "已经选择图框块： " + blkTblRcd.Name;
                    }
                }
            }
            else
            {
                a1FrameBlockId = ObjectId.Null;
                labelA1Status.Text = "未选择";
            }

            this.Show();
        }

        /// <summary>
        /// Same flow as PickA0Frame_Click for the A2 slot, refusing definitions held by A0, A1, A3
        /// or A4.
        /// </summary>
        private void PickA2Frame_Click(object sender, EventArgs e)
        {
            this.Hide();
            Editor editor =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions entOpt = new PromptEntityOptions("\n请选择A2 图框块");
            entOpt.SetRejectMessage("");
            entOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per = editor.GetEntity(entOpt);

            if (per.Status == PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    BlockReference blkref = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    ObjectId blkId = blkref.BlockTableRecord;

                    if (blkId.Equals(a0FrameBlockId) || blkId.Equals(a1FrameBlockId) || blkId.Equals(a3FrameBlockId) || blkId.Equals(a4FrameBlockId))
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("此块已经被用于其他类型图纸，请选择正确的图框块。");
                    }
                    else
                    {
                        a2FrameBlockId = blkId;
                        BlockTableRecord blkTblRcd = (BlockTableRecord)trans.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);
                        labelA2Status.Text = "已经选择图框块： " + blkTblRcd.Name;
                    }
                }
            }
            else
            {
                a2FrameBlockId = ObjectId.Null;
                labelA2Status.Text = "未选择";
            }

            this.Show();
        }

        /// <summary>
        /// Same flow as PickA0Frame_Click for the A3 slot, refusing definitions held by A0, A1, A2
        /// or A4.
        /// </summary>
        private void PickA3Frame_Click(object sender, EventArgs e)
        {
            this.Hide();
            Editor editor =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions entOpt = new PromptEntityOptions("\n请选择A3 图框块");
            entOpt.SetRejectMessage("");
            entOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per = editor.GetEntity(entOpt);

            if (per.Status == PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    BlockReference blkref = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    ObjectId blkId = blkref.BlockTableRecord;

                    if (blkId.Equals(a0FrameBlockId) || blkId.Equals(a1FrameBlockId) || blkId.Equals(a2FrameBlockId) || blkId.Equals(a4FrameBlockId))
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("此块已经被用于其他类型图纸，请选择正确的图框块。");
                    }
                    else
                    {
                        a3FrameBlockId = blkId;
                        BlockTableRecord blkTblRcd = (BlockTableRecord)trans.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);
                        labelA3Status.Text = "已经选择图框块： " + blkTblRcd.Name;
                    }
                }
            }
            else
            {
                a3FrameBlockId = ObjectId.Null;
                labelA3Status.Text = "未选择";
            }

            this.Show();
        }

        /// <summary>
        /// Same flow as PickA0Frame_Click for the A4 slot, refusing definitions held by A0 to A3.
        /// </summary>
        private void PickA4Frame_Click(object sender, EventArgs e)
        {
            this.Hide();
            Editor editor =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions entOpt = new PromptEntityOptions("\n请选择其他类型的图框块");
            entOpt.SetRejectMessage("");
            entOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per = editor.GetEntity(entOpt);

            if (per.Status == PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    BlockReference blkref = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    ObjectId blkId = blkref.BlockTableRecord;

                    if (blkId.Equals(a0FrameBlockId) || blkId.Equals(a1FrameBlockId) || blkId.Equals(a2FrameBlockId) || blkId.Equals(a3FrameBlockId))
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("此块已经被用于其他类型图纸，请选择正确的图框块。");
                    }
                    else
                    {
                        // Stores the same definition id that was read into blkId.
                        a4FrameBlockId = blkref.BlockTableRecord;
                        BlockTableRecord blkTblRcd = (BlockTableRecord)trans.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);
                        labelA4Status.Text = "已经选择图框块： " + blkTblRcd.Name;
                    }
                }
            }
            else
            {
                a4FrameBlockId = ObjectId.Null;
                labelA4Status.Text = "未选择";
            }

            this.Show();
        }

        /// <summary>
        /// Fires both when the custom radio becomes checked and when it is unchecked, so the pick
        /// panel is enabled only while custom mode is selected.
        /// </summary>
        private void CustomFrame_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioCustomFrame.Checked)
            {
                this.groupBoxCustomFrames.Enabled = true;
                this.labelDescription.Text = "自定义图框时请输入图框名称的关键词，例如：图框，图纸，A1，图纸外边框";
                return;
            }
            this.groupBoxCustomFrames.Enabled = false;
        }

        /// <summary>
        /// Sets the filter each time before showing the dialog. The chosen path is only a target
        /// name; the file is created later by WriteDrawingList.
        /// </summary>
        private void BrowseExcel_Click(object sender, EventArgs e)
        {
            this.saveFileDialogExcel.Filter = "xlsx Files (*.xlsx)|*.xlsx";
            if (this.saveFileDialogExcel.ShowDialog() == DialogResult.OK)
            {
                this.textBoxExcel.Text = this.saveFileDialogExcel.FileName;
            }
        }

        /// <summary>
        /// Shows the help form modally, so this dialog waits until it closes.
        /// </summary>
        private void Help_Click(object sender, EventArgs e)
        {
            FormHelp helpForm = new FormHelp();
            helpForm.ShowDialog();
        }

        /// <summary>
        /// Only the checked side updates the description; when this radio is unchecked, the newly
        /// checked radio's handler sets the text.
        /// </summary>
        private void AutoFrame_CheckedChanged(object sender, EventArgs e)
        {
            if (radioAutoFrame.Checked)
            {
                labelDescription.Text = "根据Y8/FP图块属性，本软件将自动寻找其为外图纸边框，名称依次为A0、A1、A2、A3、A4，比例默认为 1:1";
            }
        }

        private void Splines_CheckedChanged(object sender, EventArgs e)
        {
            if (radioSplines.Checked)
            {
                labelDescription.Text = "根据选择的图块自动生成图表，名称依次为spl1,spl2,spl3... 比例默认为1:1";
            }
        }

        private void Lines_CheckedChanged(object sender, EventArgs e)
        {
            if (radioLines.Checked)
            {
                labelDescription.Text = "根据选择的图块自动生成图表，名称依次为line1,line2,line3... 比例默认为1:1";
            }
        }

        /// <summary>
        /// Standard designer disposal: the component container is released only when disposing is
        /// true, then the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Defaults that matter to the logic: auto-frame mode starts
        /// checked, the custom-frame panel starts disabled, and both path boxes are read-only, so
        /// paths come only from the dialogs. Equal minimum and maximum sizes fix the form at one
        /// size. The radios, Pick buttons, browse buttons and the Ok, Close and Help buttons are
        /// wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.groupBoxMode = new GroupBox();
            this.radioLines = new RadioButton();
            this.radioSplines = new RadioButton();
            this.groupBoxCustomFrames = new GroupBox();
            this.tableLayoutFrames = new TableLayoutPanel();
            this.labelA4 = new Label();
            this.buttonPickA4 = new Button();
            this.labelA1 = new Label();
            this.buttonPickA3 = new Button();
            this.buttonPickA2 = new Button();
            this.labelA2 = new Label();
            this.buttonPickA1 = new Button();
            this.labelA3 = new Label();
            this.buttonPickA0 = new Button();
            this.labelA0 = new Label();
            this.labelA0Status = new Label();
            this.labelA1Status = new Label();
            this.labelA2Status = new Label();
            this.labelA3Status = new Label();
            this.labelA4Status = new Label();
            this.radioCustomFrame = new RadioButton();
            this.labelDescription = new Label();
            this.radioAutoFrame = new RadioButton();
            this.groupBoxOutput = new GroupBox();
            this.buttonBrowseExcel = new Button();
            this.textBoxExcel = new TextBox();
            this.labelExcel = new Label();
            this.buttonBrowseFolder = new Button();
            this.textBoxFolder = new TextBox();
            this.labelFolder = new Label();
            this.buttonOk = new Button();
            this.buttonClose = new Button();
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.saveFileDialogExcel = new SaveFileDialog();
            this.toolTip = new ToolTip(this.components);
            this.buttonHelp = new Button();
            this.groupBoxMode.SuspendLayout();
            this.groupBoxCustomFrames.SuspendLayout();
            this.tableLayoutFrames.SuspendLayout();
            this.groupBoxOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMode
            // 
            this.groupBoxMode.Controls.Add(this.radioLines);
            this.groupBoxMode.Controls.Add(this.radioSplines);
            this.groupBoxMode.Controls.Add(this.groupBoxCustomFrames);
            this.groupBoxMode.Controls.Add(this.radioCustomFrame);
            this.groupBoxMode.Controls.Add(this.labelDescription);
            this.groupBoxMode.Controls.Add(this.radioAutoFrame);
            this.groupBoxMode.Location = new System.Drawing.Point(7, 1);
            this.groupBoxMode.Name = "groupBoxMode";
            this.groupBoxMode.Size = new System.Drawing.Size(403, 267);
            this.groupBoxMode.TabIndex = 0;
            this.groupBoxMode.TabStop = false;
            this.groupBoxMode.Text = "图框类型";
            // 
            // radioLines
            // 
            this.radioLines.AutoSize = true;
            this.radioLines.Location = new System.Drawing.Point(236, 20);
            this.radioLines.Name = "radioLines";
            this.radioLines.Size = new System.Drawing.Size(119, 16);
            this.radioLines.TabIndex = 7;
            this.radioLines.Text = "按直线生成图表";
            this.radioLines.UseVisualStyleBackColor = true;
            this.radioLines.CheckedChanged += new EventHandler(this.Lines_CheckedChanged);
            // 
            // radioSplines
            // 
            this.radioSplines.AutoSize = true;
            this.radioSplines.Location = new System.Drawing.Point(123, 20);
            this.radioSplines.Name = "radioSplines";
            this.radioSplines.Size = new System.Drawing.Size(107, 16);
            this.radioSplines.TabIndex = 6;
            this.radioSplines.Text = "按样条生成图表";
            this.radioSplines.UseVisualStyleBackColor = true;
            this.radioSplines.CheckedChanged += new EventHandler(this.Splines_CheckedChanged);
            // 
            // groupBoxCustomFrames
            // 
            this.groupBoxCustomFrames.Controls.Add(this.tableLayoutFrames);
            this.groupBoxCustomFrames.Enabled = false;
            this.groupBoxCustomFrames.Location = new System.Drawing.Point(24, 83);
            this.groupBoxCustomFrames.Name = "groupBoxCustomFrames";
            this.groupBoxCustomFrames.Size = new System.Drawing.Size(373, 178);
            this.groupBoxCustomFrames.TabIndex = 5;
            this.groupBoxCustomFrames.TabStop = false;
            this.groupBoxCustomFrames.Text = "自定义图框";
            // 
            // tableLayoutFrames
            // 
            this.tableLayoutFrames.ColumnCount = 3;
            this.tableLayoutFrames.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24.86033F));
            this.tableLayoutFrames.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 21.78771F));
            this.tableLayoutFrames.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 53.07262F));
            this.tableLayoutFrames.Controls.Add(this.labelA4, 0, 4);
            this.tableLayoutFrames.Controls.Add(this.buttonPickA4, 1, 4);
            this.tableLayoutFrames.Controls.Add(this.labelA1, 0, 1);
            this.tableLayoutFrames.Controls.Add(this.buttonPickA3, 1, 3);
            this.tableLayoutFrames.Controls.Add(this.buttonPickA2, 1, 2);
            this.tableLayoutFrames.Controls.Add(this.labelA2, 0, 2);
            this.tableLayoutFrames.Controls.Add(this.buttonPickA1, 1, 1);
            this.tableLayoutFrames.Controls.Add(this.labelA3, 0, 3);
            this.tableLayoutFrames.Controls.Add(this.buttonPickA0, 1, 0);
            this.tableLayoutFrames.Controls.Add(this.labelA0, 0, 0);
            this.tableLayoutFrames.Controls.Add(this.labelA0Status, 2, 0);
            this.tableLayoutFrames.Controls.Add(this.labelA1Status, 2, 1);
            this.tableLayoutFrames.Controls.Add(this.labelA2Status, 2, 2);
            this.tableLayoutFrames.Controls.Add(this.labelA3Status, 2, 3);
            this.tableLayoutFrames.Controls.Add(this.labelA4Status, 2, 4);
            this.tableLayoutFrames.Location = new System.Drawing.Point(15, 20);
            this.tableLayoutFrames.Name = "tableLayoutFrames";
            this.tableLayoutFrames.RowCount = 5;
            this.tableLayoutFrames.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            this.tableLayoutFrames.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            this.tableLayoutFrames.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            this.tableLayoutFrames.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            this.tableLayoutFrames.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            this.tableLayoutFrames.Size = new System.Drawing.Size(358, 140);
            this.tableLayoutFrames.TabIndex = 13;
            // 
            // labelA4
            // 
            this.labelA4.Anchor = AnchorStyles.None;
            this.labelA4.AutoSize = true;
            this.labelA4.Location = new System.Drawing.Point(12, 120);
            this.labelA4.Name = "labelA4";
            this.labelA4.Size = new System.Drawing.Size(65, 12);
            this.labelA4.TabIndex = 17;
            this.labelA4.Text = "A4 图框：";
            // 
            // buttonPickA4
            // 
            this.buttonPickA4.Location = new System.Drawing.Point(92, 115);
            this.buttonPickA4.Name = "buttonPickA4";
            this.buttonPickA4.Size = new System.Drawing.Size(72, 22);
            this.buttonPickA4.TabIndex = 12;
            this.buttonPickA4.Text = "选择";
            this.toolTip.SetToolTip(this.buttonPickA4, "在图纸中选择图框块");
            this.buttonPickA4.UseVisualStyleBackColor = true;
            this.buttonPickA4.Click += new EventHandler(this.PickA4Frame_Click);
            // 
            // labelA1
            // 
            this.labelA1.Anchor = AnchorStyles.None;
            this.labelA1.AutoSize = true;
            this.labelA1.Location = new System.Drawing.Point(12, 36);
            this.labelA1.Name = "labelA1";
            this.labelA1.Size = new System.Drawing.Size(65, 12);
            this.labelA1.TabIndex = 5;
            this.labelA1.Text = "A1 图框：";
            // 
            // buttonPickA3
            // 
            this.buttonPickA3.Location = new System.Drawing.Point(92, 87);
            this.buttonPickA3.Name = "buttonPickA3";
            this.buttonPickA3.Size = new System.Drawing.Size(72, 22);
            this.buttonPickA3.TabIndex = 10;
            this.buttonPickA3.Text = "选择";
            this.toolTip.SetToolTip(this.buttonPickA3, "在图纸中选择图框块");
            this.buttonPickA3.UseVisualStyleBackColor = true;
            this.buttonPickA3.Click += new EventHandler(this.PickA3Frame_Click);
            // 
            // buttonPickA2
            // 
            this.buttonPickA2.Location = new System.Drawing.Point(92, 59);
            this.buttonPickA2.Name = "buttonPickA2";
            this.buttonPickA2.Size = new System.Drawing.Size(72, 22);
            this.buttonPickA2.TabIndex = 8;
            this.buttonPickA2.Text = "选择";
            this.toolTip.SetToolTip(this.buttonPickA2, "在图纸中选择图框块");
            this.buttonPickA2.UseVisualStyleBackColor = true;
            this.buttonPickA2.Click += new EventHandler(this.PickA2Frame_Click);
            // 
            // labelA2
            // 
            this.labelA2.Anchor = AnchorStyles.None;
            this.labelA2.AutoSize = true;
            this.labelA2.Location = new System.Drawing.Point(12, 64);
            this.labelA2.Name = "labelA2";
            this.labelA2.Size = new System.Drawing.Size(65, 12);
            this.labelA2.TabIndex = 7;
            this.labelA2.Text = "A2 图框：";
            // 
            // buttonPickA1
            // 
            this.buttonPickA1.Location = new System.Drawing.Point(92, 31);
            this.buttonPickA1.Name = "buttonPickA1";
            this.buttonPickA1.Size = new System.Drawing.Size(72, 22);
            this.buttonPickA1.TabIndex = 6;
            this.buttonPickA1.Text = "选择";
            this.toolTip.SetToolTip(this.buttonPickA1, "在图纸中选择图框块");
            this.buttonPickA1.UseVisualStyleBackColor = true;
            this.buttonPickA1.Click += new EventHandler(this.PickA1Frame_Click);
            // 
            // labelA3
            // 
            this.labelA3.Anchor = AnchorStyles.None;
            this.labelA3.AutoSize = true;
            this.labelA3.Location = new System.Drawing.Point(12, 92);
            this.labelA3.Name = "labelA3";
            this.labelA3.Size = new System.Drawing.Size(65, 12);
            this.labelA3.TabIndex = 9;
            this.labelA3.Text = "A3 图框：";
            // 
            // buttonPickA0
            // 
            this.buttonPickA0.Location = new System.Drawing.Point(92, 3);
            this.buttonPickA0.Name = "buttonPickA0";
            this.buttonPickA0.Size = new System.Drawing.Size(72, 22);
            this.buttonPickA0.TabIndex = 4;
            this.buttonPickA0.Text = "选择";
            this.toolTip.SetToolTip(this.buttonPickA0, "在图纸中选择图框块");
            this.buttonPickA0.UseVisualStyleBackColor = true;
            this.buttonPickA0.Click += new EventHandler(this.PickA0Frame_Click);
            // 
            // labelA0
            // 
            this.labelA0.Anchor = AnchorStyles.None;
            this.labelA0.AutoSize = true;
            this.labelA0.Location = new System.Drawing.Point(12, 8);
            this.labelA0.Name = "labelA0";
            this.labelA0.Size = new System.Drawing.Size(65, 12);
            this.labelA0.TabIndex = 3;
            this.labelA0.Text = "A0 图框：";
            // 
            // labelA0Status
            // 
            this.labelA0Status.Anchor = AnchorStyles.None;
            this.labelA0Status.AutoSize = true;
            this.labelA0Status.Location = new System.Drawing.Point(242, 8);
            this.labelA0Status.Name = "labelA0Status";
            this.labelA0Status.Size = new System.Drawing.Size(41, 12);
            this.labelA0Status.TabIndex = 13;
            this.labelA0Status.Text = "未选择";
            // 
            // labelA1Status
            // 
            this.labelA1Status.Anchor = AnchorStyles.None;
            this.labelA1Status.AutoSize = true;
            this.labelA1Status.Location = new System.Drawing.Point(242, 36);
            this.labelA1Status.Name = "labelA1Status";
            this.labelA1Status.Size = new System.Drawing.Size(41, 12);
            this.labelA1Status.TabIndex = 11;
            this.labelA1Status.Text = "未选择";
            // 
            // labelA2Status
            // 
            this.labelA2Status.Anchor = AnchorStyles.None;
            this.labelA2Status.AutoSize = true;
            this.labelA2Status.Location = new System.Drawing.Point(242, 64);
            this.labelA2Status.Name = "labelA2Status";
            this.labelA2Status.Size = new System.Drawing.Size(41, 12);
            this.labelA2Status.TabIndex = 14;
            this.labelA2Status.Text = "未选择";
            // 
            // labelA3Status
            // 
            this.labelA3Status.Anchor = AnchorStyles.None;
            this.labelA3Status.AutoSize = true;
            this.labelA3Status.Location = new System.Drawing.Point(242, 92);
            this.labelA3Status.Name = "labelA3Status";
            this.labelA3Status.Size = new System.Drawing.Size(41, 12);
            this.labelA3Status.TabIndex = 15;
            this.labelA3Status.Text = "未选择";
            // 
            // labelA4Status
            // 
            this.labelA4Status.Anchor = AnchorStyles.None;
            this.labelA4Status.AutoSize = true;
            this.labelA4Status.Location = new System.Drawing.Point(242, 120);
            this.labelA4Status.Name = "labelA4Status";
            this.labelA4Status.Size = new System.Drawing.Size(41, 12);
            this.labelA4Status.TabIndex = 16;
            this.labelA4Status.Text = "未选择";
            // 
            // radioCustomFrame
            // 
            this.radioCustomFrame.AutoSize = true;
            this.radioCustomFrame.Location = new System.Drawing.Point(24, 42);
            this.radioCustomFrame.Name = "radioCustomFrame";
            this.radioCustomFrame.Size = new System.Drawing.Size(107, 16);
            this.radioCustomFrame.TabIndex = 2;
            this.radioCustomFrame.Text = "自定义图框";
            this.radioCustomFrame.UseVisualStyleBackColor = true;
            this.radioCustomFrame.CheckedChanged += new EventHandler(this.CustomFrame_CheckedChanged);
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(68, 68);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(329, 12);
            this.labelDescription.TabIndex = 1;
            this.labelDescription.Text = "根据Y8/FP图块属性，本软件将自动寻找其为外图纸边框，名称依次为A0、A1、A2、A3、A4，比例默认为 1:1";
            // 
            // radioAutoFrame
            // 
            this.radioAutoFrame.AutoSize = true;
            this.radioAutoFrame.Checked = true;
            this.radioAutoFrame.Location = new System.Drawing.Point(24, 20);
            this.radioAutoFrame.Name = "radioAutoFrame";
            this.radioAutoFrame.Size = new System.Drawing.Size(95, 16);
            this.radioAutoFrame.TabIndex = 0;
            this.radioAutoFrame.TabStop = true;
            this.radioAutoFrame.Text = "自动识别图框";
            this.radioAutoFrame.UseVisualStyleBackColor = true;
            this.radioAutoFrame.CheckedChanged += new EventHandler(this.AutoFrame_CheckedChanged);
            // 
            // groupBoxOutput
            // 
            this.groupBoxOutput.Controls.Add(this.buttonBrowseExcel);
            this.groupBoxOutput.Controls.Add(this.textBoxExcel);
            this.groupBoxOutput.Controls.Add(this.labelExcel);
            this.groupBoxOutput.Controls.Add(this.buttonBrowseFolder);
            this.groupBoxOutput.Controls.Add(this.textBoxFolder);
            this.groupBoxOutput.Controls.Add(this.labelFolder);
            this.groupBoxOutput.Location = new System.Drawing.Point(7, 268);
            this.groupBoxOutput.Name = "groupBoxOutput";
            this.groupBoxOutput.Size = new System.Drawing.Size(403, 103);
            this.groupBoxOutput.TabIndex = 1;
            this.groupBoxOutput.TabStop = false;
            this.groupBoxOutput.Text = "输出";
            // 
            // buttonBrowseExcel
            // 
            this.buttonBrowseExcel.Location = new System.Drawing.Point(354, 71);
            this.buttonBrowseExcel.Name = "buttonBrowseExcel";
            this.buttonBrowseExcel.Size = new System.Drawing.Size(43, 23);
            this.buttonBrowseExcel.TabIndex = 5;
            this.buttonBrowseExcel.Text = "...";
            this.toolTip.SetToolTip(this.buttonBrowseExcel, "浏览");
            this.buttonBrowseExcel.UseVisualStyleBackColor = true;
            this.buttonBrowseExcel.Click += new EventHandler(this.BrowseExcel_Click);
            // 
            // textBoxExcel
            // 
            this.textBoxExcel.Location = new System.Drawing.Point(24, 73);
            this.textBoxExcel.Name = "textBoxExcel";
            this.textBoxExcel.ReadOnly = true;
            this.textBoxExcel.Size = new System.Drawing.Size(324, 21);
            this.textBoxExcel.TabIndex = 4;
            // 
            // labelExcel
            // 
            this.labelExcel.AutoSize = true;
            this.labelExcel.Location = new System.Drawing.Point(22, 58);
            this.labelExcel.Name = "labelExcel";
            this.labelExcel.Size = new System.Drawing.Size(59, 12);
            this.labelExcel.TabIndex = 3;
            this.labelExcel.Text = "图纸目录：";
            this.toolTip.SetToolTip(this.labelExcel, "可选");
            // 
            // buttonBrowseFolder
            // 
            this.buttonBrowseFolder.Location = new System.Drawing.Point(354, 28);
            this.buttonBrowseFolder.Name = "buttonBrowseFolder";
            this.buttonBrowseFolder.Size = new System.Drawing.Size(43, 23);
            this.buttonBrowseFolder.TabIndex = 2;
            this.buttonBrowseFolder.Text = "...";
            this.toolTip.SetToolTip(this.buttonBrowseFolder, "浏览");
            this.buttonBrowseFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseFolder.Click += new EventHandler(this.BrowseFolder_Click);
            // 
            // textBoxFolder
            // 
            this.textBoxFolder.Location = new System.Drawing.Point(24, 30);
            this.textBoxFolder.Name = "textBoxFolder";
            this.textBoxFolder.ReadOnly = true;
            this.textBoxFolder.Size = new System.Drawing.Size(324, 21);
            this.textBoxFolder.TabIndex = 1;
            // 
            // labelFolder
            // 
            this.labelFolder.AutoSize = true;
            this.labelFolder.Location = new System.Drawing.Point(22, 15);
            this.labelFolder.Name = "labelFolder";
            this.labelFolder.Size = new System.Drawing.Size(53, 12);
            this.labelFolder.TabIndex = 0;
            this.labelFolder.Text = "保存位置：";
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(194, 389);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(68, 28);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "确定";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.Run_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(268, 389);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(68, 28);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "关闭";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.CloseButton_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(342, 389);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(68, 28);
            this.buttonHelp.TabIndex = 4;
            this.buttonHelp.Text = "帮助";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new EventHandler(this.Help_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(422, 423);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupBoxOutput);
            this.Controls.Add(this.groupBoxMode);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximumSize = new System.Drawing.Size(438, 461);
            this.MinimumSize = new System.Drawing.Size(438, 461);
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "批量输出图框";
            this.groupBoxMode.ResumeLayout(false);
            this.groupBoxMode.PerformLayout();
            this.groupBoxCustomFrames.ResumeLayout(false);
            this.tableLayoutFrames.ResumeLayout(false);
            this.tableLayoutFrames.PerformLayout();
            this.groupBoxOutput.ResumeLayout(false);
            this.groupBoxOutput.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
