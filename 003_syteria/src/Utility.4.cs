/*
 * Splits the active drawing into one DWG file per sheet frame and can also list the sheets in a
 * spreadsheet. Closed four-vertex lightweight polylines that GetWidthAndHeightR17 accepts are
 * taken as frames, and any frame lying inside another frame is dropped. Each remaining frame is
 * matched against the A0–A4 sheet sizes. The view is zoomed to the frame, everything crossing it
 * is written to a new file under targetPath, and the first insert of the named title block inside
 * it gives a drawingInfo row through the sstAttrsMatch tag map. After the last frame, the rows go
 * to WriteToExcelDataR17 when fpath is given, and the per-size counts are printed on the command
 * line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using OfficeOpenXml;
using ThoughtWorks.QRCode;
using Newtonsoft.Json;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = Autodesk.AutoCAD.Colors.Color;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace syteria
{
    public partial class Utility
    {
        /// <summary>
        /// fpath is the spreadsheet path, and a blank value skips the spreadsheet. targetPath is
        /// the folder for the output DWGs, and blockname is the title block definition to read.
        /// sstAttrsMatch maps attribute tags, exactly as stored on the reference, to field keys
        /// such as "dno". Errors are shown in alert dialogs and are not passed to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void syteriaspls(string fpath, string targetPath, string blockname, SortedList<string, string> sstAttrsMatch)
        {
            // The XML file is loaded from the ext folder beside the executing assembly. If it is
            // missing, Load throws and the outer catch reports it before any frame is processed.
            string strExeFilePath = Assembly.GetExecutingAssembly().Location;
            FileInfo fileInfo = new FileInfo(strExeFilePath);
            strExeFilePath = fileInfo.Directory + "\\ext\\drawingsetspls.xml";
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(strExeFilePath);
            XmlNode prnode = xmlDocument.SelectSingleNode("Root");
            
            List<string> slblocks = new List<string>();
            List<string> rblocks = new List<string>();
            rblocks.Add("plhxx_1_1");
            // slblocks holds only blockname, so only references to that one block definition are
            // read as title blocks.
            slblocks.Add(blockname);
            Database db = HostApplicationServices.WorkingDatabase;
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            AcadApplication acadApplication = (AcadApplication)(Application.AcadApplication);
            Editor ed = adoc.Editor;
            // target is the active document's file path; its file name is the base for every
            // output file name.
            string target = adoc.Name;

            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    List<drawingInfo> drawings = new List<drawingInfo>();
                    List<Polyline> plys = new List<Polyline>();
                    TypedValue[] filterlist = new TypedValue[] { new TypedValue(0, "LWPOLYLINE")};
                    SelectionFilter filter = new SelectionFilter(filterlist);
                    PromptSelectionResult selres = ed.SelectAll(filter);
                    // When SelectAll finds nothing, Value is null and there are no candidates.
                    foreach (ObjectId iddocand in selres.Status == PromptStatus.OK ? selres.Value.GetObjectIds() : new ObjectId[0])
                    {
                        Polyline py = (Polyline)trans.GetObject(iddocand, OpenMode.ForRead);
                        // Only closed outlines with four vertices can be sheet frames.
                        // GetWidthAndHeightR17 does a further check, and the width and height it
                        // returns are not used here.
                        if (py.Closed == true && py.NumberOfVertices == 4)
                        {
                            double width = 0;double height = 0;
                            if (GetWidthAndHeightR17(py, out width, out height))
                            {
                                plys.Add(py);
                            }
                        }
                    }

                    // rmids holds indexes into plys of frames that lie inside another frame and
                    // are skipped later.
                    List<int> rmids = new List<int>();

                    // Each pair is compared once, with j > i, using bounding-box extents, so i
                    // stops one short of the end. If frame i is inside frame j, i is dropped and
                    // the inner loop stops. If j is inside i, j is dropped and the scan goes on.
                    // For example, A at (0,0)-(420,297) inside B at (-10,-10)-(600,430) drops A,
                    // so only outermost frames stay.
                    for (int i = 0; i < plys.Count - 1; i++)
                    {
                        if (rmids.Contains(i))
                        {
                            continue;
                        }
                        Polyline pyi = plys[i];
                        Point3d minpoint1 = pyi.GeometricExtents.MinPoint;
                        Point3d maxpoint1 = pyi.GeometricExtents.MaxPoint;
                        for (int j = i + 1; j < plys.Count; j++)
                        {
                            Polyline pyj = plys[j];
                            Point3d minpoint2 = pyj.GeometricExtents.MinPoint;
                            Point3d maxpoint2 = pyj.GeometricExtents.MaxPoint;
                            // Coincident extents meet this first test, so of two identical frames
                            // the earlier one is dropped.
                            if (minpoint1.X>= minpoint2.X && minpoint1.Y >= minpoint2.Y && maxpoint1.X <= maxpoint2.X && maxpoint1.Y <= maxpoint2.Y)
                            {
                                rmids.Add(i);
                                break;
                            }
                            if (minpoint1.X <= minpoint2.X && minpoint1.Y <= minpoint2.Y && maxpoint1.X >= maxpoint2.X && maxpoint1.Y >= maxpoint2.Y)
                            {
                                rmids.Add(j);
                            }
                        }
                    }
                    
                    
                    // plyscount counts every frame processed, including frames that match no sheet
                    // size.
                    int plyscount = 0;
                    // The counters are shifted by one against the sheet names: ct_size_a1 counts
                    // A0 frames and ct_size_a5 counts A4 frames. other counts frames that match no
                    // size.
                    int ct_size_a1=0,ct_size_a2 = 0, ct_size_a3 = 0, ct_size_a4 = 0, ct_size_a5 = 0,other=0;
                    // diff is a relative tolerance: each measured side divided by the nominal side
                    // must lie between 0.95 and 1.05.
                    double diff = 0.05d;
                    ProgressMeter meter = new ProgressMeter();
                    meter.Start(PublicMethod.LoadStringResourceFromDll(4342));
                    meter.SetLimit(plys.Count);
                    for (int k = 0; k < plys.Count; k++)
                    {
                        // A failure while handling one frame is shown in an alert and the loop
                        // moves on. Counters already increased for that frame stay increased.
                        try
                        {
                            // The meter advances before the nested-frame skip, so dropped frames
                            // also move it toward its limit of plys.Count.
                            meter.MeterProgress();
                            if(rmids.Contains(k))
                            {
                                continue;
                            }
                            plys[k].Highlight();
                            string filasize = "";
                            bool isHeng = true;
                            /*每一个多义线都是图纸外边框，根据多义线长度获取宽度和高度，以及判断哪一种尺寸标准，如A1.A2等*/
                            drawingInfo bw = new drawingInfo();
                            // Width and height come from the frame's extents. isHeng stays true
                            // when width >= height, so a square frame counts as landscape.
                            double width = plys[k].GeometricExtents.MaxPoint.X - plys[k].GeometricExtents.MinPoint.X;
                            double height1 = plys[k].GeometricExtents.MaxPoint.Y - plys[k].GeometricExtents.MinPoint.Y;
                            if (width < height1)
                            {
                                isHeng = false;
                            }
                            // Either orientation is accepted. For example, a 1200 x 850 frame
                            // gives |1200/1189-1| ≈ 0.0093 and |850/841-1| ≈ 0.0107, both within
                            // 0.05, so it is A0. The sizes are tested from largest to smallest.
                            if ((Math.Abs(width / 1189 - 1) <= diff && Math.Abs(height1 / 841 - 1) <= diff) || (Math.Abs(width / (double)841 - 1) <= diff && Math.Abs(height1 / (double)1189 - 1) <= diff))
                            {
                                /*判断取值范围尺寸类型为A0*/
                                ct_size_a1 = ct_size_a1 + 1;
                                filasize = "A0";
                            }
                            else if ((Math.Abs(width / (double)841 - 1) <= diff && Math.Abs(height1 / (double)594 - 1) <= diff) || (Math.Abs(width / (double)594 - 1) <= diff && Math.Abs(height1 / (double)841 - 1) <= diff))
                            {
                                /*判断取值范围尺寸类型为A1*/
                                ct_size_a2 = ct_size_a2 + 1;
                                filasize = "A1";
                            }
                            else if ((Math.Abs(width / (double)594 - 1) <= diff && Math.Abs(height1 / (double)420 - 1) <= diff) || (Math.Abs(width / (double)420 - 1) <= diff && Math.Abs(height1 / (double)594 - 1) <= diff))
                            {
                                /*判断取值范围尺寸类型为A2*/
                                ct_size_a3 = ct_size_a3 + 1;
                                filasize = "A2";
                            }
                            else if ((Math.Abs(width / (double)420 - 1) <= diff && Math.Abs(height1 / (double)297 - 1) <= diff) || (Math.Abs(width / (double)297 - 1) <= diff && Math.Abs(height1 / (double)420 - 1) <= diff))
                            {
                                /*判断取值范围尺寸类型为A3*/
                                ct_size_a4 = ct_size_a4 + 1;
                                filasize = "A3";
                            }
                            else if ((Math.Abs(width / (double)297 - 1) <= diff && Math.Abs(height1 / (double)210 - 1) <= diff) || (Math.Abs(width / (double)210 - 1) <= diff && Math.Abs(height1 / (double)297 - 1) <= diff))
                            {
                                /*判断取值范围尺寸类型为A4*/
                                ct_size_a5 = ct_size_a5 + 1;
                                filasize = "A4";
                            }
                            else
                            {
                                // A frame matching no size keeps filasize as "", so its row has an
                                // empty size and its file uses the "other" count.
                                other = other + 1;
                            }
                            plyscount = plyscount + 1;
                            
                            // bw takes the next number before the title-block entry is added, so
                            // the two share a dID and bw is listed only when no entry was added.
                            bw.dID = drawings.Count + 1;
                            // The collection starts with the frame itself, so the frame outline is
                            // written into the new file along with its contents.
                            ObjectIdCollection collection = new ObjectIdCollection();
                            /*选择多义线*/
                            collection.Add(plys[k].ObjectId);
                            // ZoomWindow is called with the frame's corners to bring it on screen,
                            // since on-screen window selection only finds objects in the current
                            // view. The extents are in WCS, so they are converted to UCS for the
                            // editor's crossing selection.
                            double[] toppoint = plys[k].GeometricExtents.MaxPoint.ToArray();
                            double[] leftpoint = plys[k].GeometricExtents.MinPoint.ToArray();
                            /*视口最大最小值范围*/
                            acadApplication.ZoomWindow(toppoint, leftpoint);
                            /*选择视口范围内的图纸外围块等*/
                            PromptSelectionResult result = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(plys[k].GeometricExtents.MinPoint), CoordinateConverter.Wcs2Ucs(plys[k].GeometricExtents.MaxPoint));
                            // A crossing selection also picks objects that only partly overlap the
                            // frame, so content crossing its edge goes into the file. Objects
                            // already in the collection are not added twice.
                            if (result.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId id in result.Value.GetObjectIds())
                                {
                                    if (!collection.Contains(id))
                                    {
                                        collection.Add(id);
                                    }
                                }
                            }
                            int id_ = 1;
                            XmlElement r_ = xmlDocument.CreateElement("r");
                            /*选择属性块，并获取块属性标签和值*/
                            foreach (ObjectId id in collection)
                            {
                                Entity nobj = (Entity)trans.GetObject(id, OpenMode.ForRead);
                                // Only block references are checked for a title block; all other
                                // collected entities are just written out.
                                if (nobj is BlockReference)
                                {
                                    /*保存图纸号及其他图纸属性数据到sst数中*/
                                    BlockReference br = (BlockReference)nobj;
                                    BlockTableRecord bt2 = (BlockTableRecord)trans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                                    string btName = bt2.Name;
                                    if (slblocks.Contains(btName))
                                    {
                                        r_.SetAttribute("id", id_.ToString());
                                        id_++;
                                        drawingInfo drawing = new drawingInfo();
                                        // drawings has not changed since bw took its number, so
                                        // this row gets the same dID as bw.
                                        drawing.dID = drawings.Count + 1;
                                        drawing.dSize = filasize;
                                        AttributeCollection theAttCollection = br.AttributeCollection;
                                        foreach (ObjectId theAttId in theAttCollection)
                                        {
                                            AttributeReference theAttRef = (AttributeReference)trans.GetObject(theAttId, OpenMode.ForRead);
                                            // The map lookup uses the raw tag. The
                                            // angle-bracket-stripped tag is used only by the fixed
                                            // tag rules below.
                                            string tag = theAttRef.Tag.Replace("<", "").Replace(">", "");
                                            // A tag with no entry in sstAttrsMatch is skipped, as
                                            // the indexer would throw for it.
                                            if (!sstAttrsMatch.ContainsKey(theAttRef.Tag))
                                            {
                                                continue;
                                            }
                                            // Each map value selects one field, and values not
                                            // listed here are ignored. If several attributes map
                                            // to the same key, the last one in the collection
                                            // wins.
                                            if (sstAttrsMatch[theAttRef.Tag] == "dno")
                                            {
                                                drawing.drawingNumber = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "dname")
                                            {
                                                drawing.drawingName = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "dm")
                                            {
                                                drawing.dMaterial = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "bn")
                                            {
                                                drawing.version = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "dscale")
                                            {
                                                drawing.dscale = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "dm1")
                                            {
                                                drawing.drawer = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "dm2")
                                            {
                                                drawing.drawdate = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer1")
                                            {
                                                drawing.customer1 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer2")
                                            {
                                                drawing.customer2 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer3")
                                            {
                                                drawing.customer3 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer4")
                                            {
                                                drawing.customer4 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer5")
                                            {
                                                drawing.customer5 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer6")
                                            {
                                                drawing.customer6 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer7")
                                            {
                                                drawing.customer7 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer8")
                                            {
                                                drawing.customer8 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer9")
                                            {
                                                drawing.customer9 = theAttRef.TextString;
                                            }
                                            else if (sstAttrsMatch[theAttRef.Tag] == "customer10")
                                            {
                                                drawing.customer10 = theAttRef.TextString;
                                            }
                                            // The fixed tag rules run after the map for the same
                                            // attribute and can overwrite it. They only apply to
                                            // tags present in the map, because of the continue
                                            // above. For example, tag DNO mapped to "dno" sets
                                            // drawingNumber and then also sets drawingName.
                                            // dGravity is set only here.
                                            if (tag == "DTITLE2" || tag == "DTITLE2/1" || tag.StartsWith("DT2"))
                                            {
                                                drawing.drawingNumber = theAttRef.TextString;
                                            }
                                            else if (tag == "DNO" || tag == "DNO/1"|| tag == "DNO5" || tag.StartsWith("D5") || tag.StartsWith("DNO6") || tag.StartsWith("DT2NO"))
                                            {
                                                drawing.drawingName = theAttRef.TextString;
                                            }
                                            else if (tag == "DM1" || tag == "DM1/1" || tag.StartsWith("DTITLE1DPA"))
                                            {
                                                drawing.dMaterial = theAttRef.TextString;
                                            }
                                            else if (tag == "DM4" || tag.StartsWith("DM11"))
                                            {
                                                drawing.dGravity = theAttRef.TextString;
                                            }
                                            else if (tag == "DT3")
                                            {
                                                drawing.dscale = theAttRef.TextString;
                                            }
                                        }
                                        // Only the first matching title block inside a frame gives
                                        // a row; the break leaves the collection loop.
                                        drawings.Add(drawing);
                                        break;
                                    }
                                }
                            }
                            // The last four characters of the file name are removed, so "plan.dwg"
                            // becomes "plan".
                            FileInfo f1 = new FileInfo(target);
                            string sourceDBName = f1.Name.Substring(0, f1.Name.Length - 4);
                            // The suffix uses the running count for that size, including this
                            // frame. The third A1 frame gives "plan_A1_3", and the second frame
                            // with no size gives "plan_2".
                            switch (filasize)
                            {
                                case "A0":
                                    sourceDBName = sourceDBName + "_" + filasize + "_" + ct_size_a1;
                                    break;
                                case "A1":
                                    sourceDBName = sourceDBName + "_" + filasize + "_" + ct_size_a2;
                                    break;
                                case "A2":
                                    sourceDBName = sourceDBName + "_" + filasize + "_" + ct_size_a3;
                                    break;
                                case "A3":
                                    sourceDBName = sourceDBName + "_" + filasize + "_" + ct_size_a4;
                                    break;
                                case "A4":
                                    sourceDBName = sourceDBName + "_" + filasize + "_" + ct_size_a5;
                                    break;
                                default:
                                    sourceDBName = sourceDBName + "_" + other;
                                    break;
                            }

                            // Orientation adds H or S, giving for example
                            // targetPath\plan_A1_3_H.dwg.
                            if (isHeng)
                            {
                                /*根据横竖图纸保存文件*/
                                sourceDBName = targetPath + "\\" + sourceDBName + "_" + "H" + ".dwg";
                            }
                            else
                            {
                                /*根据横竖图纸保存文件*/
                                sourceDBName = targetPath + "\\" + sourceDBName + "_" + "S" + ".dwg";
                            }
                            /*生成新图*/
                            Database newdb = new Database(true, true);
                            // The finally block disposes newdb even when Wblock or SaveAs throws;
                            // that error then reaches the per-frame catch.
                            try
                            {
                                IdMapping mapping = new IdMapping();
                                // The collected objects are copied into newdb with the frame's
                                // lower-left corner as base point. Ignore keeps newdb's own record
                                // when a symbol name clashes.
                                db.Wblock(newdb, collection, plys[k].GeometricExtents.MinPoint, DuplicateRecordCloning.Ignore);
                                newdb.SaveAs(sourceDBName, DwgVersion.Current);
                            }
                            finally
                            {
                                if (newdb != null)
                                {
                                    newdb.Dispose();
                                }
                            }
                            // A sheet whose title block was read already has its row.
                            if (drawings.Count < bw.dID)
                            {
                                drawings.Add(bw);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // The alert shows the full exception text, and the next frame is
                            // processed.
                            Application.ShowAlertDialog(e.ToString());
                            
                        }
                    }
                    // The meter is stopped only after every frame has been handled.
                    meter.Stop();
                    // A blank or whitespace-only fpath skips the spreadsheet, and so does an empty
                    // drawings list.
                    if (fpath.Trim().Length > 0)
                    {
                        if (drawings.Count > 0)
                        {
                            // Rows are in frame processing order, with dID values 1, 2, 3 and so
                            // on with no gaps.
                            Utility.WriteToExcelDataR17(fpath, drawings);
                        }
                    }
                    // The total is plyscount, which includes frames matching no size, though those
                    // are not listed separately.
                    string strInfo = " A0:" + ct_size_a1.ToString() + " A1:" + ct_size_a2.ToString() + " A2:" + ct_size_a3.ToString() + " A3:" + ct_size_a4.ToString() + " A4:" + ct_size_a5.ToString() + " 总计：" + plyscount.ToString();
                    ed.WriteMessage(strInfo);
                    // The commit comes only after all frames and the spreadsheet. An exception
                    // before it skips the commit and reaches the outer catch.
                    trans.Commit();

                }
                    
            }
            catch (System.Exception e)
            {
                // This catch also covers loading the XML file and the setup before the
                // transaction.
                Application.ShowAlertDialog(e.ToString());
            }
        }
    }
}
