/*
 * Splits the active drawing into one DWG file per drawing frame and collects title-block
 * attributes for each frame. syterias finds frame block references in one of two ways: by block
 * name plus a size measured with get_size and TryMatchPaperSize, or by matching five given block
 * definition ids. For each frame it zooms to it, selects what lies inside, reads the named title
 * block's attributes into a drawingInfo, and writes the frame and its contents to a new database
 * saved under folderpath. All reads run in one transaction on the working database, and the
 * gathered list goes to saveDrawingListWithCustomers when an output path is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Acad =Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
  




using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD;


using System.Collections;
using Newtonsoft.Json;
using System.Windows;






using OfficeOpenXml;

using System.Windows.Ink;
namespace syteria
{
    public partial class Utility
    {
        /// <summary>
        /// Exports every recognised frame to its own file and returns, through lsd, one drawingInfo
        /// per frame in which a block named blockname was found inside. When isRegular is true,
        /// frames are found by the frame name in the definition name, and they must measure a
        /// standard size. When it is false, frames are found by matching definition ids ob0 to ob4,
        /// in order A0 to A4. sstAttrsMatch maps raw attribute tags to field keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void syterias(string fpath, bool isRegular, ObjectId ob0, ObjectId ob1, ObjectId ob2, ObjectId ob3, ObjectId ob4, string blockname, SortedList<string, string> sstAttrsMatch, string folderpath, out List<drawingInfo> lsd)
        {
            // The out parameter must be assigned before any return, so it is set here even when
            // the selection below fails and the method ends with an empty list.
            lsd = new List<drawingInfo>();
            
             
                // The title-block name is held in a one-item list, so the check further down is an
                // exact, case-sensitive name comparison.
                List<string> lsblock = new List<string> { blockname };
                List<string> lstmsgTip = new List<string>();
                lstmsgTip.Add("版本：2022-12-17");

                // The working database and the active document's editor are used together, so they
                // are assumed to refer to the same drawing.
                Database db = HostApplicationServices.WorkingDatabase;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // The COM application object is used only for ZoomWindow, which brings each frame
                // into view before a window selection.
                Acad.AcadApplication app = (Acad.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                Editor ed = doc.Editor;
                // The document name is later used to build output file names, with its last four
                // characters removed.
                string dwgName = doc.Name;


                // One transaction covers the scan and every export, and it is committed only after
                // all frames are processed.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {

                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord ms = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);


                    FileInfo FI = new FileInfo(dwgName);
                    // DXF group code 0 with "Insert" restricts the selection to block references.
                    TypedValue[] tvs = new TypedValue[1] { new TypedValue(0, "Insert") };
                    SelectionFilter sf = new SelectionFilter(tvs);
                    PromptSelectionResult psr = ed.SelectAll(sf);
                    if (psr.Status == PromptStatus.OK)
                    {
                        // Holds a running sequence number per frame name, so that several frames
                        // of the same size in one drawing get distinct file names. Each number
                        // starts at 1.
                        SortedList<string, int> patDrNumb = new SortedList<string, int>();
                        lsd = new List<drawingInfo>();
                        List<BlockReference> obidDwgs = new List<BlockReference>();
                        List<string> blknamePapers = new List<string>();

                        patDrNumb.Add("幅面框(A0幅面框)", 1);
                        patDrNumb.Add("幅面框(A1幅面框)", 1);
                        patDrNumb.Add("幅面框(A2幅面框)", 1);
                        patDrNumb.Add("幅面框(A3幅面框)", 1);
                        patDrNumb.Add("幅面框(A4幅面框)", 1);

                        // First pass: classify each block reference as a frame of some size, or
                        // skip it. Frames are kept in two parallel lists, obidDwgs and
                        // blknamePapers, which share an index.
                        foreach (ObjectId id in psr.Value.GetObjectIds())
                        {
                            // Any exception while reading a reference, including an invalid cast,
                            // skips just that reference without notice.
                            try
                            {
                                BlockReference blockRef = (BlockReference)trans.GetObject(id, OpenMode.ForRead);

                                string dwgsize = "";
                                double w1 = 0;
                                double h1 = 0;
                                // In regular mode a name match alone is not enough. The exploded
                                // outline must also measure a standard sheet size within 1 unit,
                                // so a renamed or scaled-out frame block is rejected.
                                if (isRegular)
                                {
                                    BlockTableRecord blockRecord = (BlockTableRecord)trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead);
                                    string dwgname = blockRecord.Name;
                                    // The branches are tested in order A0 to A4 with Contains. A
                                    // definition name holding more than one frame name takes the
                                    // first one that matches.
                                    if ((dwgname.Contains("幅面框(A0幅面框)")))
                                    {
                                        get_size(blockRef, out w1, out h1);
                                        string strdwgsize = "";
                                        // Only the boolean result is used here. The frame name
                                        // comes from the branch, so an A0-named block that
                                        // measures 420 by 297 is still accepted and recorded as
                                        // A0.
                                        if (TryMatchPaperSize(w1, h1,ref strdwgsize))
                                        {
                                            dwgsize = "幅面框(A0幅面框)";
                                        }
                                    }
                                    else if (dwgname.Contains("幅面框(A1幅面框)"))
                                    {
                                        get_size(blockRef, out w1, out h1);
                                        string strdwgsize = "";
                                        if (TryMatchPaperSize(w1, h1, ref strdwgsize))
                                        {
                                            dwgsize = "幅面框(A1幅面框)";
                                        }
                                    }
                                    else if (dwgname.Contains("幅面框(A2幅面框)"))
                                    {
                                        get_size(blockRef, out w1, out h1);
                                        string strdwgsize = "";
                                        if (TryMatchPaperSize(w1, h1, ref strdwgsize))
                                        {
                                            dwgsize = "幅面框(A2幅面框)";
                                        }
                                    }
                                    else if (dwgname.Contains("幅面框(A3幅面框)"))
                                    {
                                        get_size(blockRef, out w1, out h1);
                                        string strdwgsize = "";
                                        if (TryMatchPaperSize(w1, h1, ref strdwgsize))
                                        {
                                            dwgsize = "幅面框(A3幅面框)";
                                        }
                                    }
                                    else if (dwgname.Contains("幅面框(A4幅面框)"))
                                    {
                                        get_size(blockRef, out w1, out h1);
                                        string strdwgsize = "";
                                        if (TryMatchPaperSize(w1, h1, ref strdwgsize))
                                        {
                                            dwgsize = "幅面框(A4幅面框)";
                                        }
                                    }
                                }
                                else
                                {
                                    // In id mode the reference's definition id is compared against
                                    // the five given ids. No size check is made, so any insert of
                                    // those definitions counts as a frame.
                                    if (blockRef.BlockTableRecord == ob0)
                                    {
                                        dwgsize ="幅面框(A0幅面框)";

                                    }
                                    else if (blockRef.BlockTableRecord == ob1)
                                    {
                                        dwgsize = "幅面框(A1幅面框)";
                                    }
                                    else if (blockRef.BlockTableRecord == ob2)
                                    {
                                        dwgsize = "幅面框(A2幅面框)";

                                    }
                                    else if (blockRef.BlockTableRecord == ob3)
                                    {
                                        dwgsize = "幅面框(A3幅面框)";
                                    }
                                    else if (blockRef.BlockTableRecord == ob4)
                                    {
                                        dwgsize = "幅面框(A4幅面框)";
                                    }
                                }
                                // An empty size means the reference matched no frame rule, and it
                                // is left out of both parallel lists.
                                if (dwgsize == "")
                                {
                                    continue;
                                }
                                obidDwgs.Add(blockRef);
                                blknamePapers.Add(dwgsize);
                            }
                            catch
                            {

                            }
                        }

                        // Second pass: one export per frame, in selection order. A failure in one
                        // frame does not stop the others, as long as it is an AutoCAD runtime
                        // exception.
                        for (int w = 0; w < obidDwgs.Count; w++)
                        {
                            try
                            {

                                // True while the frame's extents are at least as wide as they are
                                // tall. False adds the 横放 suffix to the file name below.
                                bool huanxiang = true;
                                drawingInfo d300 = new drawingInfo();
                                // IDs count only frames whose title block was found, because the
                                // item is appended to lsd only in that case. The IDs are therefore
                                // 1, 2, 3… with no gaps.
                                d300.dID = lsd.Count + 1;
                                d300.dSize = blknamePapers[w];
                                // Default scale, kept unless a title-block attribute overrides it.
                                d300.dscale = "1:1";
                                BlockReference mainDwgRef = obidDwgs[w];
                                // The frame itself goes in first. The entities found inside it are
                                // added after it, and this collection is both searched for the
                                // title block and written out.
                                ObjectIdCollection idss = new ObjectIdCollection();
                                idss.Add(mainDwgRef.ObjectId);

                                double[] xyz1 = mainDwgRef.GeometricExtents.MaxPoint.ToArray();
                                double[] xyz2 = mainDwgRef.GeometricExtents.MinPoint.ToArray();
                                // Window selection in the editor only finds objects shown in the
                                // current view, so the frame is zoomed into view before
                                // SelectCrossingWindow runs.
                                app.ZoomWindow(xyz1, xyz2);


                                d300.pmin = mainDwgRef.GeometricExtents.MinPoint;
                                d300.pmax = mainDwgRef.GeometricExtents.MaxPoint;
                                Point3d pt0 = d300.pmax;
                                double dsLong = pt0.X - d300.pmin.X; //图形横向长度
                                double dsTall = d300.pmax.Y - d300.pmin.Y; //图形纵向长度
                                // Example: extents of 297 wide and 420 tall give dsLong 297 <
                                // dsTall 420, so huanxiang becomes false.
                                if ((dsLong < dsTall))
                                {
                                    huanxiang = false;
                                }

                                // The crossing window is shrunk by 1 unit on every side, so that
                                // objects which only touch the frame's outer edge from outside are
                                // less likely to be caught. The frame itself still crosses the
                                // window and is skipped below.
                                PromptSelectionResult prSelRes = ed.SelectCrossingWindow(mainDwgRef.GeometricExtents.MinPoint.Add(new Vector3d(1, 1, 0)), mainDwgRef.GeometricExtents.MaxPoint.Add(new Vector3d(-1, -1, 0)));
                                if (prSelRes.Status == PromptStatus.OK)
                                {
                                    foreach (ObjectId id2 in prSelRes.Value.GetObjectIds())
                                    {
                                        if (id2 == mainDwgRef.ObjectId)
                                        {
                                            continue;
                                        }
                                        idss.Add(id2);
                                    }
                                }


                                // Scans the collected entities for the first block reference whose
                                // definition is named blockname, then reads that one's attributes.
                                foreach (ObjectId id in idss)
                                {
                                    DBObject dbobj = (DBObject)trans.GetObject(id, OpenMode.ForRead);
                                    if (dbobj is Autodesk.AutoCAD.DatabaseServices.Entity)
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)dbobj;
                                        if (ent is BlockReference)
                                        {
                                            BlockReference br = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                                            BlockTableRecord blockRecord = (BlockTableRecord)trans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                                            string strblockname = blockRecord.Name;
                                            if (lsblock.Contains(strblockname))
                                            {
                                                // Attribute references are reached through their ids
                                                // and opened in the same transaction.
                                                AttributeCollection attributeIds = br.AttributeCollection;
                                                foreach (ObjectId attributeId in attributeIds)
                                                {
                                                    AttributeReference attributeReference = (AttributeReference)trans.GetObject(attributeId, OpenMode.ForRead);
                                                    // Removes both ASCII spaces and full-width spaces,
                                                    // but only for the tag comparisons in the second
                                                    // chain. The sstAttrsMatch lookup uses the raw tag.
                                                    string tag = attributeReference.Tag.Replace(" ", "").Replace("　", "");

                                                    // Both mappings below run only for tags that are
                                                    // keys of sstAttrsMatch. A tag missing from that
                                                    // list is ignored, even if its name matches the
                                                    // fixed patterns.
                                                    if (sstAttrsMatch.ContainsKey(attributeReference.Tag))
                                                    {
                                                        // Copies the attribute text into the field named by
                                                        // the mapped key. Unknown keys fall through to
                                                        // default and change nothing.
                                                        switch (sstAttrsMatch[attributeReference.Tag])
                                                        {
                                                            case "图号":
                                                                d300.drawingNumber = attributeReference.TextString;
                                                                break;
                                                            case "图名":
                                                                d300.drawingName = attributeReference.TextString;
                                                                break;
                                                            case "物料":
                                                                d300.dMaterial = attributeReference.TextString;
                                                                break;
                                                            case "版次":
                                                                d300.version = attributeReference.TextString;
                                                                break;
                                                            case "使用比例":
                                                                d300.dscale = attributeReference.TextString;
                                                                break;
                                                            case "绘制":
                                                                d300.drawer = attributeReference.TextString;
                                                                break;
                                                            case "日期":
                                                                d300.drawdate = attributeReference.TextString;
                                                                break;
                                                            case "客户1":
                                                                d300.customer1 = attributeReference.TextString;
                                                                break;
                                                            case "客户2":
                                                                d300.customer2 = attributeReference.TextString;
                                                                break;
                                                            case "客户3":
                                                                d300.customer3 = attributeReference.TextString;
                                                                break;
                                                            case "客户4":
                                                                d300.customer4 = attributeReference.TextString;
                                                                break;
                                                            case "客户5":
                                                                d300.customer5 = attributeReference.TextString;
                                                                break;
                                                            case "客户6":
                                                                d300.customer6 = attributeReference.TextString;
                                                                break;
                                                            case "客户7":
                                                                d300.customer7 = attributeReference.TextString;
                                                                break;
                                                            case "客户8":
                                                                d300.customer8 = attributeReference.TextString;
                                                                break;
                                                            case "客户9":
                                                                d300.customer9 = attributeReference.TextString;
                                                                break;
                                                            case "客户10":
                                                                d300.customer10 = attributeReference.TextString;
                                                                break;
                                                            default:
                                                                break;
                                                        }

                                                        // A second, fixed mapping on the whitespace-stripped
                                                        // tag runs after the switch. It can overwrite a
                                                        // field the switch just set, and it is the only path
                                                        // that fills dGravity.
                                                        if (tag == "图" || tag == "图号" || tag.StartsWith("D01"))
                                                        {
                                                            d300.drawingNumber = attributeReference.TextString;
                                                        }
                                                        else if (tag == "名" || tag == "图纸名" || tag == "图名" || tag.StartsWith("d{绘图人}") || tag.StartsWith("ounit") || tag.StartsWith("౷ᏅḂŜ"))
                                                        {
                                                            d300.drawingName = attributeReference.TextString;
                                                        }
                                                        else if (tag == "物料" || tag == "材料" || tag.StartsWith("D09"))
                                                        {
                                                            d300.dMaterial = attributeReference.TextString;
                                                        }
                                                        else if (tag == "材料X" || tag.StartsWith("dur"))
                                                        {
                                                            d300.dGravity = attributeReference.TextString;
                                                        }
                                                        else if (tag == "比例")
                                                        {
                                                            d300.dscale = attributeReference.TextString;
                                                        }
                                                    }
                                                }
                                                // The drawingInfo is added once, at the first
                                                // matching title block, and break stops the scan.
                                                // Later title blocks in the same frame are not read,
                                                // and a frame with no title block adds nothing to
                                                // lsd but is still exported below.
                                                lsd.Add(d300);
                                                break;
                                            }

                                        }
                                    }

                                }

                                FileInfo FInew = new FileInfo(dwgName);
                                // Removes the last four characters of the drawing's file name,
                                // which for "Plan.dwg" leaves "Plan".
                                string folderpath2 = folderpath + "\\" + FInew.Name.Substring(0, FInew.Name.Length - 4);
                                if (huanxiang)
                                {
                                    // Example: folderpath "exp", drawing "Plan.dwg", the second A3
                                    // frame found gives exp\Plan_幅面框(A3幅面框)_2.dwg.
                                    folderpath2 = folderpath2 + "_" + blknamePapers[w] + "_" + patDrNumb[blknamePapers[w]] + ".dwg";

                                }
                                else
                                {

                                    folderpath2 = folderpath2 + "_" + blknamePapers[w] + "_" + patDrNumb[blknamePapers[w]] + "横放.dwg";

                                }
                                // The counter advances after the name is built and before the
                                // save, so a failed save still uses up its number.
                                patDrNumb[blknamePapers[w]] = patDrNumb[blknamePapers[w]] + 1;
                                // A new empty database, created with default objects, receives the
                                // frame and its contents. It is disposed when the block ends.
                                using (Database db2 = new Database(true, true))
                                {

                                    IdMapping iMap = new IdMapping();

                                    // Copies the frame and everything selected inside it into db2,
                                    // with the frame's lower-left extents corner as the base
                                    // point. Ignore keeps any records already present in db2
                                    // instead of replacing them.
                                    db.Wblock(db2, idss, mainDwgRef.GeometricExtents.MinPoint, DuplicateRecordCloning.Ignore);

                                    // Saves in AC1021 format. An existing file of the same name
                                    // would be overwritten, or the save would throw, depending on
                                    // the host.
                                    db2.SaveAs(folderpath2, DwgVersion.AC1021);




                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ff)
                            {

                                // Only AutoCAD runtime exceptions are caught and shown. Any other
                                // exception leaves the method, and the transaction is disposed
                                // without Commit.
                                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(ff.ToString());
                            };

                        }
                        // The list is written only when fpath holds non-blank text and at least
                        // one title block was read. The non-short-circuit & evaluates both sides.
                        if (fpath.Trim().Length > 0 & lsd.Count > 0)
                        {
                            saveDrawingListWithCustomers(fpath, lsd);
                        }
                    }
                    // Every object above was opened for read, so committing changes nothing in the
                    // drawing.
                    trans.Commit();
                }

        }





        /// <summary>
        /// Measures a block reference's unscaled size from the bounding box of the curves in its
        /// exploded copy. Non-curve entities such as text are ignored. Any failure yields 0 by 0,
        /// which no paper size matches.
        /// </summary>
        private static void get_size(BlockReference br, out double w0, out double h0)
        {
            try
            {
                DBObjectCollection objs = new DBObjectCollection();
                br.Explode(objs);
                // The bounds start inverted, so the first curve sets them. If no curve is found,
                // x2 - x1 overflows to negative infinity and no size can match.
                double x1 = Double.MaxValue;
                double y1 = Double.MaxValue;
                double x2 = Double.MinValue;
                double y2 = Double.MinValue;
                foreach (DBObject obj in objs)
                {
                    // A direct cast is used here, so a non-entity result of Explode would throw
                    // and give the 0 by 0 result.
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)obj;
                    if (ent is Autodesk.AutoCAD.DatabaseServices.Curve)
                    {
                        Extents3d? extents = ent.GeometricExtents;
                        if (x1 > extents.Value.MinPoint.X)
                        {
                            x1 = extents.Value.MinPoint.X;
                        }
                        if (y1 > extents.Value.MinPoint.Y)
                        {
                            y1 = extents.Value.MinPoint.Y;
                        }
                        if (x2 < extents.Value.MaxPoint.X)
                        {
                            x2 = extents.Value.MaxPoint.X;
                        }
                        if (y2 < extents.Value.MaxPoint.Y)
                        {
                            y2 = extents.Value.MaxPoint.Y;
                        }

                    }
                    // The exploded copy is in no database, so it is freed here.
                    obj.Dispose();
                }
                // Dividing by the insertion scale recovers the size as defined in the block.
                // Example: an outline drawn 420 by 297 and inserted at scale 2 has extents 840 by
                // 594, which divide back to 420 by 297 and match A3.
                w0 = (x2 - x1) / br.ScaleFactors.X;
                h0 = (y2 - y1) / br.ScaleFactors.Y;
            }
            catch
            {
                w0 = 0;
                h0 = 0;
            }
        }


        /// <summary>
        /// Reports whether a width and height match an ISO A-series sheet (A4 to A0, in the
        /// drawing's units) within 1 unit, in either orientation. It writes the matching frame name
        /// to sx and leaves sx unchanged when nothing matches.
        /// </summary>
        private static bool TryMatchPaperSize(double a2, double b2,ref string sx)
        {
            // & binds tighter than |, so this reads as (width ≈ 297 and height ≈ 210) or (width ≈
            // 210 and height ≈ 297). Example: 296.5 by 210.4 matches A4.
            if (System.Math.Abs(a2 - 297) < 1 & System.Math.Abs(b2 - 210) < 1 | System.Math.Abs(a2 - 210) < 1 & System.Math.Abs(b2 - 297) < 1)
            {
                sx = "幅面框(A4幅面框)";
                return true;
            }
            else if (System.Math.Abs(a2 - 420) < 1 & System.Math.Abs(b2 - 297) < 1 | System.Math.Abs(a2 - 297) < 1 & System.Math.Abs(b2 - 420) < 1)
            {
                sx = "幅面框(A3幅面框)";
                return true;
            }
            else if (System.Math.Abs(a2 - 594) < 1 & System.Math.Abs(b2 - 420) < 1 | System.Math.Abs(a2 - 420) < 1 & System.Math.Abs(b2 - 594) < 1)
            {
                sx = "幅面框(A2幅面框)";
                return true;
            }
            else if (System.Math.Abs(a2 - 594) < 1 & System.Math.Abs(b2 - 841) < 1 | System.Math.Abs(a2 - 841) < 1 & System.Math.Abs(b2 - 594) < 1)
            {
                sx = "幅面框(A1幅面框)";
                return true;
            }
            else if (System.Math.Abs(a2 - 1189) < 1 & System.Math.Abs(b2 - 841) < 1 | System.Math.Abs(a2 - 841) < 1 & System.Math.Abs(b2 - 1189) < 1)
            {
                sx = "幅面框(A0幅面框)";
                return true;
            }
            // Sizes outside every tolerance box, including negative or infinite ones, fall through
            // to false.
            return false;
        }
    }
}
