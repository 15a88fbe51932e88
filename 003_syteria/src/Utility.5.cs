/*
 * Splits the active drawing into separate DWG files, one per drawing frame found in model space,
 * and records the title block data of each frame. The method first searches for rectangles built
 * from four axis-aligned LINE entities, drops any rectangle that lies inside another, and sizes
 * each remaining one against fixed width and height pairs. It then crossing-selects everything
 * inside each frame and writes those entities out with Wblock under targetPath. From the first
 * listed title-block reference in a frame it copies the attributes into a new element under the
 * loaded XML root and into a drawingInfo list, which goes to saveDrawingList when fpath is not
 * blank. A running count per size names the files and feeds the closing summary message.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;
using System.IO;
using System.Reflection;
using System.Xml;
using Autodesk.AutoCAD.Runtime;

namespace syteria
{
    public partial class Utility
    {
        /// <summary>
        /// 批量从图纸抽取加工单图纸
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void syteriaslns(string fpath, string targetPath)
        {
            // The XML file is looked up in the folder that holds the running assembly, not in the
            // drawing's folder. Load runs before the try block, so a missing or malformed file
            // escapes this method instead of raising an alert.
            string file = Assembly.GetExecutingAssembly().Location;
            FileInfo fileInfo = new FileInfo(file);
            file = fileInfo.Directory + "\\imefutures.xml";

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched
            // during Load.
            doc.XmlResolver = null;
            doc.Load(file);
            // Each frame's title-block element is appended under this node. If the document
            // element is not named bb this is null, and appending then throws inside the per-frame
            // catch.
            XmlNode root = doc.SelectSingleNode("bb");
            List<string> blockNames = new List<string>();
            List<string> textnames = new List<string>();
            textnames.Add("SYTERIAFRAMECODE");
            // Only block references whose definition has one of these exact names count as a title
            // block when a frame's contents are scanned; List.Contains compares with ordinal,
            // case-sensitive string equality.
            blockNames.Add("PC-TK-A1-TZW");
            blockNames.Add("PC-TK-A2-TZW");
            blockNames.Add("PC-TK-A3-TZW");
            blockNames.Add("PC-TK-A4-TZW");
            blockNames.Add("PC-TK-A3L-TZW");

            Database dataBase = HostApplicationServices.WorkingDatabase;
            ; Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // The COM application object is used only for ZoomWindow. Each selection window below
            // is zoomed into first, because AutoCAD window and crossing selections pick only
            // entities visible on screen.
            Autodesk.AutoCAD.Interop.AcadApplication acad = (Autodesk.AutoCAD.Interop.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            Editor edt = doc1.Editor;
            // The active document's file name becomes the stem of every output file name.
            string fullname = doc1.Name;
            try
            {
                using (Transaction transaction = dataBase.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)transaction.GetObject(dataBase.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btrRCd = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    List<drawingInfo> drawings = new List<drawingInfo>();
                    TypedValue[] fltlist = new TypedValue[1];
                    // DXF group code 0 is the entity type, so this filter keeps only LINE
                    // entities. The same filter is reused for the smaller searches for adjoining
                    // sides.
                    fltlist[0] = new TypedValue(0, "LINE");
                    SelectionFilter filter = new SelectionFilter(fltlist);
                    // Starts from every LINE in the drawing; a frame made from polylines is never
                    // found, and a drawing with no lines has none.
                    PromptSelectionResult psr = edt.SelectAll(filter);
                    // selids holds lines already used by a found rectangle or rejected as
                    // isolated, so they neither start a new search nor serve as a side of another
                    // rectangle.
                    List<ObjectId> selids = new List<ObjectId>();
                    // Each rectangle found is stored as its lower-left (pmin) and upper-right
                    // (pmax) corners.
                    List<RecPolyline> datas = new List<RecPolyline>();
                    foreach (ObjectId objid in psr.Status == PromptStatus.OK ? psr.Value.GetObjectIds() : new ObjectId[0])
                    {
                        if (selids.Contains(objid))
                            continue;

                        Line xline = (Line)transaction.GetObject(objid, OpenMode.ForRead);
                        // Only lines that are vertical or horizontal within 0.1 drawing units can
                        // start a rectangle; a slanted line is skipped without being added to
                        // selids.
                        if (!(Math.Abs(xline.StartPoint.X - xline.EndPoint.X) < 0.1) && !(Math.Abs(xline.StartPoint.Y - xline.EndPoint.Y) < 0.1))
                        {
                            continue;
                        }
                        Line xlinen = null;
                        Line xliney = null;
                        bool is1row = false;
                        // is1row marks a vertical starting line. The two adjoining sides must then
                        // be horizontal, and the opposite side vertical.
                        if (Math.Abs(xline.StartPoint.X - xline.EndPoint.X) < 0.1)
                        {
                            is1row = true;
                        }

                        double[] mymax = xline.GeometricExtents.MaxPoint.ToArray();
                        double[] mymin = xline.GeometricExtents.MinPoint.ToArray();
                        acad.ZoomWindow(mymax, mymin);
                        // Crossing with the line's own bounding box returns every LINE touching
                        // it, including the line itself.
                        PromptSelectionResult p = edt.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(xline.GeometricExtents.MinPoint), CoordinateConverter.Wcs2Ucs(xline.GeometricExtents.MaxPoint), filter);
                        if (p.Status == PromptStatus.OK)
                        {
                            // Fewer than three hits means the line touches at most one other line,
                            // so it cannot have a neighbour at each end; it is set aside for good.
                            if (p.Value.Count < 3)
                            {
                                selids.Add(objid);
                                continue;
                            }
                            // Among the touching lines, a perpendicular one sharing the start
                            // point within 0.1 becomes xlinen, and one sharing the end point
                            // becomes xliney. The loop does not stop early, so when several
                            // qualify the last one in selection order is kept.
                            foreach (ObjectId objside in p.Value.GetObjectIds())
                            {
                                if (objside.Equals(objid) || selids.Contains(objside))
                                    continue;

                                Line xline1 = (Line)transaction.GetObject(objside, OpenMode.ForRead);
                                if (xline.StartPoint.DistanceTo(xline1.StartPoint) < 0.1 || xline.StartPoint.DistanceTo(xline1.EndPoint) < 0.1)
                                {
                                    if (is1row)
                                    {
                                        if (Math.Abs(xline1.StartPoint.Y - xline1.EndPoint.Y) < 0.1)
                                        {
                                            xlinen = xline1;
                                        }
                                    }
                                    else
                                    {
                                        if (Math.Abs(xline1.StartPoint.X - xline1.EndPoint.X) < 0.1)
                                        {
                                            xlinen = xline1;
                                        }
                                    }
                                }
                                else if (xline.EndPoint.DistanceTo(xline1.StartPoint) < 0.1 || xline.EndPoint.DistanceTo(xline1.EndPoint) < 0.1)
                                {
                                    if (is1row)
                                    {
                                        if (Math.Abs(xline1.StartPoint.Y - xline1.EndPoint.Y) < 0.1)
                                        {
                                            xliney = xline1;
                                        }
                                    }
                                    else
                                    {
                                        if (Math.Abs(xline1.StartPoint.X - xline1.EndPoint.X) < 0.1)
                                        {
                                            xliney = xline1;
                                        }
                                    }
                                }
                            }
                            // Both adjoining sides must be found and their
                            // CoordinateConverter.Length values must agree within 0.1. A line that
                            // fails here is not added to selids.
                            if (xlinen == null || xliney == null)
                                continue;
                            if (Math.Abs(CoordinateConverter.Length(xlinen) - CoordinateConverter.Length(xliney)) > 0.1)
                                continue;

                            Autodesk.AutoCAD.Geometry.Point3d pminn = new Point3d();
                            Autodesk.AutoCAD.Geometry.Point3d pmaxn = new Point3d();

                            // pminn and pmaxn are the far ends of xlinen and xliney, the two
                            // corners the fourth side must join. Example: xline (0,0)-(0,297) with
                            // xlinen (0,0)-(420,0) and xliney (420,297)-(0,297) gives pminn
                            // (420,0) and pmaxn (420,297).
                            if (xline.StartPoint.DistanceTo(xlinen.StartPoint) < 0.1)
                            {
                                pminn = xlinen.EndPoint;
                            }
                            else
                            {
                                pminn = xlinen.StartPoint;
                            }
                            if (xline.EndPoint.DistanceTo(xliney.StartPoint) < 0.1)
                            {
                                pmaxn = xliney.EndPoint;
                            }
                            else
                            {
                                pmaxn = xliney.StartPoint;
                            }
                            // This Line is never added to the database; it only supplies the
                            // bounding box of the expected fourth side.
                            Line xline2 = new Line(pminn, pmaxn);
                            double[] mymin1 = xline2.GeometricExtents.MinPoint.ToArray();
                            double[] mymax1 = xline2.GeometricExtents.MaxPoint.ToArray();
                            acad.ZoomWindow(mymin1, mymax1);

                            // The window is widened by one unit on each side, which gives an
                            // exactly vertical or horizontal expected side a window with some
                            // area.
                            PromptSelectionResult p1 = edt.SelectCrossingWindow(
                          CoordinateConverter.Wcs2Ucs(xline2.GeometricExtents.MinPoint) + new Vector3d(-1, -1, 0), CoordinateConverter.Wcs2Ucs(xline2.GeometricExtents.MaxPoint) + new Vector3d(1, 1, 0), filter);
                            if (p1.Status == PromptStatus.OK)
                            {
                                Line xlinex = null;
                                // The fourth side must join pminn and pmaxn within 0.1, in either
                                // direction; the first such line ends the search.
                                foreach (ObjectId objside in p1.Value.GetObjectIds())
                                {
                                    if (objside.Equals(xlinen.ObjectId) || objside.Equals(xliney.ObjectId) || selids.Contains(objside))
                                        continue;
                                    Line xline3 = (Line)transaction.GetObject(objside, OpenMode.ForRead);
                                    if (xline3.EndPoint.DistanceTo(pminn) < 0.1 && xline3.StartPoint.DistanceTo(pmaxn) < 0.1)
                                    {
                                        xlinex = xline3;
                                        break;
                                    }
                                    else
                                    {
                                        if (xline3.StartPoint.DistanceTo(pminn) < 0.1 && xline3.EndPoint.DistanceTo(pmaxn) < 0.1)
                                        {
                                            xlinex = xline3;
                                            break;
                                        }
                                    }
                                }
                                if (xlinex != null)
                                {
                                    // All four sides are used up here, so none of them can start
                                    // or join another rectangle later.
                                    selids.Add(xline.ObjectId);
                                    selids.Add(xlinen.ObjectId);
                                    selids.Add(xliney.ObjectId);
                                    selids.Add(xlinex.ObjectId);
                                    RecPolyline data = new RecPolyline();
                                    // For a vertical xline, the side with the smaller X supplies
                                    // the lower-left corner and the other side the upper-right;
                                    // horizontal lines compare Y instead. Continuing the example,
                                    // xline at X 0 and xlinex at X 420 give pmin (0,0) and pmax
                                    // (420,297).
                                    if (is1row)
                                    {
                                        if (xline.StartPoint.X < xlinex.StartPoint.X)
                                        {
                                            data.pmin = xline.StartPoint.Y < xline.EndPoint.Y ? xline.StartPoint : xline.EndPoint;
                                            data.pmax = xlinex.StartPoint.Y > xlinex.EndPoint.Y ? xlinex.StartPoint : xlinex.EndPoint;
                                        }
                                        else
                                        {

                                            data.pmin = xlinex.StartPoint.Y < xlinex.EndPoint.Y ? xlinex.StartPoint : xlinex.EndPoint;
                                            data.pmax = xline.StartPoint.Y > xline.EndPoint.Y ? xline.StartPoint : xline.EndPoint;
                                        }
                                    }
                                    else
                                    {
                                        if (xline.StartPoint.Y < xlinex.StartPoint.Y)
                                        {
                                            data.pmin = xline.StartPoint.X < xline.EndPoint.X ? xline.StartPoint : xline.EndPoint;
                                            data.pmax = xlinex.StartPoint.X > xlinex.EndPoint.X ? xlinex.StartPoint : xlinex.EndPoint;
                                        }
                                        else
                                        {

                                            data.pmin = xlinex.StartPoint.X < xlinex.EndPoint.X ? xlinex.StartPoint : xlinex.EndPoint;
                                            data.pmax = xline.StartPoint.X > xline.EndPoint.X ? xline.StartPoint : xline.EndPoint;
                                        }
                                    }
                                    datas.Add(data);
                                }
                            }
                        }
                        else
                        {
                            // A failed crossing selection also retires the line.
                            selids.Add(objid);
                        }
                    }
                    List<RecPolyline> dataall = new List<RecPolyline>();
                    // Nested rectangles are removed. For each pair, the one whose corners lie
                    // inside the other's is marked in delFrame. For identical rectangles the first
                    // test holds, so the earlier index is dropped and the later one kept.
                    List<int> delFrame = new List<int>();
                    // The outer loop stops one short because each frame is compared only with
                    // later ones. A frame already marked is skipped as the outer frame but can be
                    // marked again, which Contains tolerates.
                    for (int xindex = 0; xindex < datas.Count - 1; xindex++)
                    {
                        if (delFrame.Contains(xindex))
                            continue;
                        RecPolyline data1 = datas[xindex];
                        Autodesk.AutoCAD.Geometry.Point3d ptemin = data1.pmin;
                        Autodesk.AutoCAD.Geometry.Point3d ptemax = data1.pmax;
                        for (int xindex1 = xindex + 1; xindex1 < datas.Count; xindex1++)
                        {
                            RecPolyline data2 = datas[xindex1];
                            Autodesk.AutoCAD.Geometry.Point3d pmin = data2.pmin;
                            Autodesk.AutoCAD.Geometry.Point3d pmax = data2.pmax;
                            if (ptemin.X >= pmin.X && ptemin.Y >= pmin.Y && ptemax.X <= pmax.X && ptemax.Y <= pmax.Y)
                            {
                                // Once the current frame is known to be inside another, it is
                                // already marked, so the inner loop stops.
                                delFrame.Add(xindex);
                                break;
                            }
                            else if (ptemin.X <= pmin.X && ptemin.Y <= pmin.Y && ptemax.X >= pmax.X && ptemax.Y >= pmax.Y)
                            {
                                delFrame.Add(xindex1);
                                continue;
                            }
                        }
                    }
                    // Surviving frames keep their original order, which fixes the numbering of the
                    // output files.
                    for (int xindex2 = 0; xindex2 < datas.Count; xindex2++)
                    {
                        if (!delFrame.Contains(xindex2))
                            dataall.Add(datas[xindex2]);
                    }
                    // Each counter is incremented before the file name is built, so it also serves
                    // as the 1-based sequence number in that size's file names. s210 counts frames
                    // matching no listed size, and twospan counts all frames.
                    int s1 = 0;
                    int s841 = 0;
                    int s594 = 0;
                    int s420 = 0;
                    int s297 = 0;
                    int s210 = 0;
                    int twospan = 0;
                    ProgressMeter pm = new ProgressMeter();
                    pm.Start("drawing...");
                    pm.SetLimit(dataall.Count);
                    // dcdiff is a relative tolerance: each side may differ from its nominal length
                    // by up to 5 percent, in either orientation. Example: a 600 by 420 frame gives
                    // 600/594-1 ≈ 0.010 and 420/420-1 = 0, so it is labelled A3 after failing the
                    // two larger tests; an unmatched frame keeps an empty label.
                    double dcdiff = 0.05;
                    for (int xindex = 0; xindex < dataall.Count; xindex++)
                    {
                        // Errors are caught per frame, so a failing frame shows an alert and the
                        // loop moves on. Counters already incremented for that frame stay
                        // incremented.
                        try
                        {
                            pm.MeterProgress();
                            string fze = "";
                            double dx = dataall[xindex].pmax.X - dataall[xindex].pmin.X;
                            double dy = dataall[xindex].pmax.Y - dataall[xindex].pmin.Y;
                            if ((Math.Abs(dx / 1189.0 - 1) <= dcdiff && Math.Abs(dy / 841.0 - 1) <= dcdiff) || (Math.Abs(dx / 841.0 - 1) <= dcdiff && Math.Abs(dy / 1189.0 - 1) <= dcdiff))
                            {
                                s1++;
                                fze = "A1";
                            }
                            else if ((Math.Abs(dx / 841.0 - 1) <= dcdiff && Math.Abs(dy / 594.0 - 1) <= dcdiff) || (Math.Abs(dx / 594.0 - 1) <= dcdiff && Math.Abs(dy / 841.0 - 1) <= dcdiff))
                            {
                                s841++;
                                fze = "A2";
                            }
                            else if ((Math.Abs(dx / 594.0 - 1) <= dcdiff && Math.Abs(dy / 420.0 - 1) <= dcdiff) || (Math.Abs(dx / 420.0 - 1) <= dcdiff && Math.Abs(dy / 594.0 - 1) <= dcdiff))
                            {
                                s594++;
                                fze = "A3";
                            }
                            else if ((Math.Abs(dx / 420.0 - 1) <= dcdiff && Math.Abs(dy / 297.0 - 1) <= dcdiff) || (Math.Abs(dx / 297.0 - 1) <= dcdiff && Math.Abs(dy / 420.0 - 1) <= dcdiff))
                            {
                                s420++;
                                fze = "A4";
                            }
                            else if ((Math.Abs(dx / 297.0 - 1) <= dcdiff && Math.Abs(dy / 210.0 - 1) <= dcdiff) || (Math.Abs(dx / 210.0 - 1) <= dcdiff && Math.Abs(dy / 297.0 - 1) <= dcdiff))
                            {
                                s297++;
                                fze = "A4L";
                            }
                            else
                            {
                                s210++;
                            }
                            twospan++;

                            ObjectIdCollection collection = new ObjectIdCollection();
                            double[] mymax = dataall[xindex].pmax.ToArray();
                            double[] mymin = dataall[xindex].pmin.ToArray();
                            acad.ZoomWindow(mymax, mymin);
                            // No filter is used here: every entity of any type that lies inside
                            // the frame or crosses it is taken, including the frame lines
                            // themselves and anything overlapping its edges.
                            PromptSelectionResult s = edt.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(dataall[xindex].pmin), CoordinateConverter.Wcs2Ucs(dataall[xindex].pmax));
                            if (s.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId id in s.Value.GetObjectIds())
                                {
                                    if (!collection.Contains(id))
                                    {
                                        collection.Add(id);
                                    }
                                }
                            }
                            // bh is reset for every frame, and the scan below stops at the first
                            // title block, so the 开始 attribute is always written as 1.
                            int bh = 1;
                            XmlElement itemselect = doc.CreateElement("gbtfile");
                            bool addoldsol = false;
                            foreach (ObjectId objid in collection)
                            {
                                Entity ent = (Entity)transaction.GetObject(objid, OpenMode.ForRead);
                                if (ent is BlockReference)       //判断是否是块参照
                                {
                                    BlockReference br = (BlockReference)transaction.GetObject(objid, OpenMode.ForRead);
                                    BlockTableRecord btr = (BlockTableRecord)transaction.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                                    string blockName = btr.Name;
                                    // Only the first reference to a listed title block in the
                                    // selection is read. Its drawingInfo gets the next sequence
                                    // number (drawings.Count + 1) and the size label, which is
                                    // empty for an unmatched size.
                                    if (blockNames.Contains(blockName))
                                    {
                                        itemselect.SetAttribute("开始", bh.ToString());
                                        bh++;
                                        drawingInfo info = new drawingInfo();
                                        info.dID = drawings.Count + 1;
                                        info.dSize = fze;
                                        AttributeCollection attributeCollection = br.AttributeCollection;
                                        foreach (ObjectId attId in attributeCollection)
                                        {
                                            AttributeReference attribute = (AttributeReference)transaction.GetObject(attId, OpenMode.ForRead);
                                            // Literal \P and \p sequences are removed from the
                                            // tag, and the cleaned tag is used as an XML attribute
                                            // name. Every attribute is copied, not only the ones
                                            // recognised below.
                                            string tagName = attribute.Tag.Replace("\\P", "").Replace("\\p", "");
                                            itemselect.SetAttribute(tagName, attribute.TextString);
                                            // Tags are matched against several spellings, some
                                            // containing runs of spaces, to fill number, name,
                                            // material and weight. When more than one tag matches
                                            // a field, the later attribute overwrites the earlier
                                            // one.
                                            if (tagName == "图纸编号" || tagName == "图  号" || tagName.StartsWith("图号"))
                                            {
                                                info.drawingNumber = attribute.TextString;
                                            }
                                            else if (tagName == "图名" || tagName == "图  名" || tagName == "名        称" || tagName.StartsWith("零件图号") || tagName.StartsWith("零件图名") || tagName.StartsWith("名称"))
                                            {
                                                info.drawingName = attribute.TextString;
                                            }
                                            else if (tagName == "材料" || tagName == "材   料" || tagName.StartsWith("材    料"))
                                            {
                                                info.dMaterial = attribute.TextString;
                                            }
                                            else if (tagName == "重量" || tagName.StartsWith("重    量"))
                                            {
                                                info.dGravity = attribute.TextString;
                                            }
                                        }
                                        drawings.Add(info);
                                        addoldsol = true;
                                        break;
                                    }
                                }
                            }
                            // The element joins the XML root only when a title block was found. A
                            // frame without one is still exported but adds nothing to drawings.
                            if (addoldsol)
                                root.AppendChild(itemselect);

                            FileInfo fInfo = new FileInfo(fullname);
                            // The last four characters of the document's file name are dropped as
                            // its extension. Example: plan.dwg as the third A3 frame becomes
                            // plan-A3-3.dwg, and the second unmatched frame becomes plan-2.dwg.
                            string sname = fInfo.Name.Substring(0, fInfo.Name.Length - 4);
                            switch (fze)
                            {
                                case "A1":
                                    sname += "-" + fze + "-" + s1 + ".dwg";
                                    break;
                                case "A2":
                                    sname += "-" + fze + "-" + s841 + ".dwg";
                                    break;
                                case "A3":
                                    sname += "-" + fze + "-" + s594 + ".dwg";
                                    break;
                                case "A4":
                                    sname += "-" + fze + "-" + s420 + ".dwg";
                                    break;
                                case "A4L":
                                    sname += "-" + fze + "-" + s297 + ".dwg";
                                    break;
                                default:
                                    sname += "-" + s210 + ".dwg";
                                    break;
                            }
                            sname = targetPath + "\\" + sname;
                            // A new database with default drawing contents and no document
                            // receives the selected entities through Wblock, with the frame's
                            // lower-left corner as the base point. DuplicateRecordCloning.Ignore
                            // keeps records that already exist in the target. If SaveAs fails, the
                            // per-frame catch reports the error.
                            using (Database newdatabase = new Database(true, true))
                            {
                                IdMapping iMap = new IdMapping();
                                dataBase.Wblock(newdatabase, collection, dataall[xindex].pmin, DuplicateRecordCloning.Ignore);
                                newdatabase.SaveAs(sname, DwgVersion.AC1021);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Application.ShowAlertDialog(ex.ToString());
                        }
                    }
                    pm.Stop();
                    // saveDrawingList gets the list only when fpath is not blank and at least one
                    // title block was read.
                    if (fpath.Trim().Length > 0 & drawings.Count > 0)
                    {
                        saveDrawingList(fpath, drawings);
                    }
                    // The summary gives the count for each size label and the overall total, and
                    // the total also includes frames that matched no size.
                    string message = "A1共有" + s1 + "张," + "A2共有" + s841 + "张," + "A3共有" + s594 + "张," + "A4共有" + s420 + "张," + "A4L共有" + s297 + "张," + "总共有" + twospan + "张";
                    edt.WriteMessage(message);
                    edt.UpdateScreen();
                    // Every object in this transaction was opened for read, so committing only
                    // ends it and changes nothing.
                    transaction.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // Failures outside the per-frame loop, such as in the first line search or the
                // nesting pass, show an alert and end the method.
                Application.ShowAlertDialog(ex.ToString());
            }
        }
    }
}
