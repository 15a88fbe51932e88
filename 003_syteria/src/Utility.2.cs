/*
 * Splits the active drawing's model space into separate DWG files, one per rectangular frame. It
 * collects closed four-vertex polylines that judgeShape accepts and drops any whose extents lie
 * inside another candidate's. It then classifies each remaining frame against A1–A5 sheet sizes
 * with a 5% tolerance. For each frame it zooms to it, crossing-selects what lies inside, reads the
 * attributes of the first title-block reference it finds, and writes the selection to its own file
 * under the target folder's 추가도면 subfolder. Title-block data goes both into an in-memory XML tree,
 * loaded from a file beside the assembly, and into a list handed to saveDrawingList, and the
 * per-size counts are printed on the command line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace syteria
{
    public partial class Utility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Splits each drawing frame in model space into its own drawing file.
        /// </summary>
        public static void syteriaspls(string fpath, string targetPath)
        {
            // The XML file is looked up in the folder of the running assembly, not the drawing's
            // folder; a missing or malformed file throws from Load before the try below begins, so
            // the error reaches the caller instead of an alert.
            string s = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileInfo fi = new FileInfo(s);
            s = fi.Directory + "/SyteRiaPreviewSplitter.xml";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(s);
            // Each frame that has a title block gets a PreviewPaperData element appended under
            // this node; SelectSingleNode returns null when the path is absent from the file.
            XmlNode datas = xmlDoc.SelectSingleNode("/PreviewPaper/PreviewPaperDatas");
            List<string> drawingType = new List<string>();
            List<string> drawingName = new List<string>();
            drawingName.Add("야드");
            // A block reference counts as a title block only when its block definition's name
            // exactly equals one of these entries.
            drawingType.Add("A-1");
            drawingType.Add("A-2");
            drawingType.Add("A-3");
            drawingType.Add("A-4");
            drawingType.Add("A-5");
            Database database = HostApplicationServices.WorkingDatabase;
            Document document = Application.DocumentManager.MdiActiveDocument;
            AcadApplication app = (AcadApplication)Application.AcadApplication;
            Editor ed = document.Editor;
            // The active document's name is used only to build the output file names.
            string drawingFilePath = document.Name;
            try
            {
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    List<drawingInfo> drawings = new List<drawingInfo>();

                    List<Polyline> list = new List<Polyline>();
                    TypedValue[] filterlist = new TypedValue[] {
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE")
                    };
                    SelectionFilter filter = new SelectionFilter(filterlist);
                    // The DXF start filter limits the editor's selection to lightweight polylines;
                    // any status other than OK leaves the candidate list empty through the
                    // conditional in the loop header.
                    PromptSelectionResult discission = ed.SelectAll(filter);
                    // Only closed four-vertex polylines that form a rectangle are treated as
                    // candidate frames. A drawing with no polylines has none.
                    foreach (ObjectId entIds in discission.Status == PromptStatus.OK ? discission.Value.GetObjectIds() : new ObjectId[0])
                    {
                        Polyline line = transaction.GetObject(entIds, OpenMode.ForRead) as Polyline;
                        if (line.Closed)
                        {
                            if (line.NumberOfVertices == 4)
                            {
                                double pw = 0.0;
                                double ph = 0.0;
                                // Only the boolean result matters here; the width and height
                                // returned through pw and ph are not used.
                                if (judgeShape(line, out pw, out ph))
                                {
                                    list.Add(line);
                                }
                            }
                        }
                    }

                    // Holds indices into list of frames that are nested inside another frame;
                    // those indices are skipped during export.
                    List<int> excludes = new List<int>();

                    for (int i = 0; i < list.Count - 1; i++)
                    {
                        if (!excludes.Contains(i))
                        {
                            Polyline polyCurve1 = list[i];
                            Point3d p1 = polyCurve1.GeometricExtents.MinPoint;
                            Point3d p2 = polyCurve1.GeometricExtents.MaxPoint;
                            for (int j = i + 1; j < list.Count; j++)
                            {
                                Polyline polyCurve2 = list[j];
                                Point3d p3 = polyCurve2.GeometricExtents.MinPoint;
                                Point3d p4 = polyCurve2.GeometricExtents.MaxPoint;

                                // If frame i spans (100,100)-(400,300) and frame j spans
                                // (0,0)-(1189,841), i lies inside j, so i is excluded and the
                                // break stops further checks. In the reverse case j is excluded
                                // and the scan goes on to find more frames inside i. Equal extents
                                // pass the first test, so the earlier of two identical rectangles
                                // is dropped.
                                if ((p1.X >= p3.X && p1.Y >= p3.Y) && (p2.X <= p4.X && p2.Y <= p4.Y))
                                {
                                    excludes.Add(i);
                                    break;
                                }
                                else if ((p1.X <= p3.X && p1.Y <= p3.Y) && (p2.X >= p4.X && p2.Y >= p4.Y))
                                {
                                    excludes.Add(j);
                                    continue;
                                }
                            }
                        }
                    }

                    int totalCnt = 0;
                    int paperA1Cnt = 0;
                    int paperA2Cnt = 0;
                    int paperA3Cnt = 0;
                    int paperA4Cnt = 0;
                    int paperA5Cnt = 0;
                    int paperOtherCnt = 0;
                    // Relative tolerance: a side matches a sheet dimension when it is within 5% of
                    // it.
                    double tol = 0.05;

                    // PaperIndex numbers the title blocks across all frames.
                    int attributeCount = 1;
                    ProgressMeter progressMeter = new ProgressMeter();
                    progressMeter.Start("processing");
                    // The limit includes excluded frames; MeterProgress is called before the
                    // exclusion check so the meter still reaches its limit.
                    progressMeter.SetLimit(list.Count);

                    for (int i = 0; i < list.Count; i++)
                    {

                        try
                        {
                            progressMeter.MeterProgress();
                            if (excludes.Contains(i))
                                continue;
                            list[i].Highlight();
                            string sDrawingType = "";
                            double width = list[i].GeometricExtents.MaxPoint.X - list[i].GeometricExtents.MinPoint.X;
                            double height = list[i].GeometricExtents.MaxPoint.Y - list[i].GeometricExtents.MinPoint.Y;
                            // Extents are compared with the A-series sheet sizes in either
                            // orientation, from A1 down, and the first match wins. For a 1200 x
                            // 845 frame, |1200/1189-1| ≈ 0.0093 and |845/841-1| ≈ 0.0048 are both
                            // within 0.05, so it is A1.
                            if (Math.Abs(width / 1189 - 1) <= tol && Math.Abs(height / 841 - 1) <= tol || Math.Abs(width / 841 - 1) <= tol && Math.Abs(height / 1189 - 1) <= tol)
                            {
                                paperA1Cnt++;
                                sDrawingType = "A1";
                            }
                            else if (Math.Abs(width / 841 - 1) <= tol && Math.Abs(height / 594 - 1) <= tol || Math.Abs(width / 594 - 1) <= tol && Math.Abs(height / 841 - 1) <= tol)
                            {
                                paperA2Cnt++;
                                sDrawingType = "A2";
                            }
                            else if (Math.Abs(width / 594 - 1) <= tol && Math.Abs(height / 420 - 1) <= tol || Math.Abs(width / 420 - 1) <= tol && Math.Abs(height / 594 - 1) <= tol)
                            {
                                paperA3Cnt++;
                                sDrawingType = "A3";
                            }
                            else if (Math.Abs(width / 420 - 1) <= tol && Math.Abs(height / 297 - 1) <= tol || Math.Abs(width / 297 - 1) <= tol && Math.Abs(height / 420 - 1) <= tol)
                            {
                                paperA4Cnt++;
                                sDrawingType = "A4";
                            }
                            else if (Math.Abs(width / 297 - 1) <= tol && Math.Abs(height / 210 - 1) <= tol || Math.Abs(width / 210 - 1) <= tol && Math.Abs(height / 297 - 1) <= tol)
                            {
                                paperA5Cnt++;
                                sDrawingType = "A5";
                            }
                            else
                            {
                                // Frames that match no size keep an empty sDrawingType but are
                                // still exported. They are numbered by their own counter.
                                paperOtherCnt++;
                            }
                            totalCnt++;

                            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
                            // The frame polyline is added first so it is exported even if the
                            // window selection misses it; the Contains check below keeps it from
                            // being added twice.
                            objectIdCollection.Add(list[i].ObjectId);
                            double[] point1 = list[i].GeometricExtents.MaxPoint.ToArray();
                            double[] point2 = list[i].GeometricExtents.MinPoint.ToArray();
                            // The view is zoomed to the frame first because a window selection
                            // through the editor only finds objects that are visible on screen.
                            app.ZoomWindow(point1, point2);
                            // A crossing selection also takes entities that only partly overlap
                            // the frame, so an object that straddles two frames goes into both
                            // files.
                            PromptSelectionResult discission2 = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(list[i].GeometricExtents.MinPoint), CoordinateConverter.Wcs2Ucs(list[i].GeometricExtents.MaxPoint));

                            if (discission2.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId id in discission2.Value.GetObjectIds())
                                {
                                    if (!objectIdCollection.Contains(id))
                                    {
                                        objectIdCollection.Add(id);
                                    }
                                }
                            }

                            // An element is created for every frame but appended only when a title
                            // block is found in that frame.
                            XmlElement data = xmlDoc.CreateElement("PreviewPaperData");
                            bool hasData = false;
                            foreach (ObjectId id in objectIdCollection)
                            {
                                Entity ent = (Entity)transaction.GetObject(id, OpenMode.ForRead);
                                if (ent is BlockReference)
                                {
                                    BlockReference blockReference = (BlockReference)transaction.GetObject(id, OpenMode.ForRead);
                                    BlockTableRecord blockTableRecord2 = (BlockTableRecord)transaction.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead);
                                    string blockName = blockTableRecord2.Name;
                                    // The break further down means only the first matching
                                    // reference in selection order is read for each frame.
                                    if (drawingType.Contains(blockName))
                                    {
                                        // PaperIndex counts title blocks found so far rather than
                                        // frame positions, so frames without a title block do not
                                        // use up a number.
                                        data.SetAttribute("PaperIndex", attributeCount + "");
                                        attributeCount++;

                                        drawingInfo info = new drawingInfo();
                                        // dID runs 1, 2, 3… in the order title blocks are found;
                                        // dSize stays empty for unclassified frames.
                                        info.dID = drawings.Count + 1;
                                        info.dSize = sDrawingType;
                                        AttributeCollection atts = blockReference.AttributeCollection;
                                        foreach (ObjectId attRefId in atts)
                                        {
                                            AttributeReference attRef = (AttributeReference)transaction.GetObject(attRefId, OpenMode.ForRead);
                                            // The two prefixes are stripped before the tag is used
                                            // both as the XML attribute name and for the matching
                                            // below. Every attribute reaches the XML, whether or
                                            // not it matches a drawingInfo field.
                                            string tag = attRef.Tag.Replace("사업명_", "").Replace("IME(FT0)_", "");
                                            data.SetAttribute(tag, attRef.TextString);

                                            // The branches are tested in order and the first that
                                            // fits wins. Fields whose tags never appear stay unset
                                            // in info.
                                            if (tag == "공사명" || tag == "사업명" || tag.StartsWith("사업명_"))
                                            {
                                                info.drawingNumber = attRef.TextString;
                                            }
                                            else if (tag == "도면명" || tag == "도면이름" || tag == "도면명_" || tag.StartsWith("도면명") || tag.StartsWith("도면이름") || tag.StartsWith("도면명3"))
                                            {
                                                info.drawingName = attRef.TextString;
                                            }
                                            else if (tag == "재질" || tag == "재료" || tag.StartsWith("재료명"))
                                            {
                                                info.dMaterial = attRef.TextString;
                                            }
                                            else if (tag == "비중" || tag.StartsWith("비중이"))
                                            {
                                                info.dGravity = attRef.TextString;
                                            }
                                        }
                                        drawings.Add(info);

                                        hasData = true;
                                        break;
                                    }
                                }
                            }
                            if (hasData)
                            {
                                datas.AppendChild(data);
                            }
                            FileInfo fileInfo = new FileInfo(drawingFilePath);
                            // Drops the last four characters, meaning the extension, so "plan.dwg"
                            // becomes "plan".
                            string fileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                            // The counter was already incremented for this frame, so the third A3
                            // frame in "plan.dwg" becomes "plan-A3-3.dwg". The second unclassified
                            // frame becomes "plan-2.dwg", with no size part.
                            switch (sDrawingType)
                            {
                                case "A1":
                                    fileName = fileName + "-" + sDrawingType + "-" + paperA1Cnt + ".dwg";
                                    break;
                                case "A2":
                                    fileName = fileName + "-" + sDrawingType + "-" + paperA2Cnt + ".dwg";
                                    break;
                                case "A3":
                                    fileName = fileName + "-" + sDrawingType + "-" + paperA3Cnt + ".dwg";
                                    break;
                                case "A4":
                                    fileName = fileName + "-" + sDrawingType + "-" + paperA4Cnt + ".dwg";
                                    break;
                                case "A5":
                                    fileName = fileName + "-" + sDrawingType + "-" + paperA5Cnt + ".dwg";
                                    break;
                                default:
                                    fileName = fileName + "-" + paperOtherCnt + ".dwg";
                                    break;
                            }
                            // Every output file goes into the 추가도면 subfolder of targetPath.
                            fileName = targetPath + "/추가도면" + "/" + fileName;

                            using (var objIdMap = new IdMapping())
                            using (Database database2 = new Database(true, true))
                            {
                                // Copies the collected objects into the new database, with the
                                // frame's lower-left extent as the base point.
                                // DuplicateRecordCloning.Ignore keeps a record that already exists
                                // in the target and skips the incoming one.
                                database.Wblock(database2, objectIdCollection, list[i].GeometricExtents.MinPoint, DuplicateRecordCloning.Ignore);
                                // Written in the AC1021 DWG format.
                                database2.SaveAs(fileName, DwgVersion.AC1021);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A failure in one frame shows an alert and the loop moves on to the
                            // next frame. Counters already incremented for the failed frame keep
                            // their values, so later file numbers stay unique.
                            Application.ShowAlertDialog(ex.ToString());
                        }
                    }
                    progressMeter.Stop();
                    // The drawing list is written only when a non-blank path was given and at
                    // least one title block was read.
                    if (fpath.Trim().Length > 0 & drawings.Count > 0)
                    {
                        saveDrawingList(fpath, drawings);
                    }

                    // totalCnt also includes frames of no recognised size, so the total can exceed
                    // the sum of the listed sizes.
                    string message = "A1: " + paperA1Cnt + "\nA2: " + paperA2Cnt + "\nA3: " + paperA3Cnt + "\nA4: " + paperA4Cnt + "\nA5: " + paperA5Cnt + "\n전체: " + totalCnt + "\n";
                    ed.WriteMessage(message);
                    // All objects were opened for read only; if an exception escapes before this
                    // line, the transaction is disposed without a commit and the outer catch shows
                    // the alert.
                    transaction.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // 도면틀 분리 작업이 실패하였습니다.
                Application.ShowAlertDialog(ex.ToString());
            }
        }
    }
}
