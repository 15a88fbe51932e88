/*
 * Splits the active AutoCAD drawing into one DWG per rectangular frame and gathers title-block
 * data for a spreadsheet. syteriaslns first tests each LINE as one edge of a rectangle closed by
 * three more lines, and stores each rectangle found as a RecPolyline with its lower-left and
 * upper-right corners. It then drops any rectangle lying inside another. For each rectangle left,
 * it sorts the size into A0 to A4 or other, selects what crosses the rectangle, reads the
 * attributes of the first block named blockname among them, and writes the selection to a new file
 * under targetPath. The rows go to WriteToExcel when fpath is not blank, and the count per size is
 * printed; the view is zoomed before every window selection, and one read transaction spans the
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using System.Collections;
using System.Runtime.CompilerServices;
namespace syteria
{
    /// <summary>
    /// cad工具类
    /// </summary>
    public partial class Utility
    {
        /// <summary>
        /// 拆图
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void syteriaslns(string fpath, string targetPath, string blockname, SortedList<string, string> sstAttrsMatch)
        {
            //获取配置文件路径
            String strPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The configuration file is looked for beside the running assembly, under the name
            // held in Constants.ConfigFileName.
            FileInfo file = new FileInfo(strPath);
            strPath = file.Directory + "\\" + Constants.ConfigFileName;

            XmlDocument xmlDoc = new XmlDocument();
            // Load runs before the try block, so a missing or malformed configuration file throws
            // out of this method instead of reaching its alert dialog, and no frame is searched.
            xmlDoc.Load(strPath);
            XmlElement xeRoot = (XmlElement)xmlDoc.SelectSingleNode(Constants.ParentNodeName);
            List<String> blockMap = new List<string>();
            List<String> blockMap1 = new List<string>();
            blockMap1.Add(Constants.FramTag);
            // blockMap holds only blockname, so a block reference is read as a title block only
            // when its definition name equals blockname exactly.
            blockMap.Add(blockname);
            Database db = HostApplicationServices.WorkingDatabase;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // The COM application object serves only for ZoomWindow. Editor window selections work
            // on what is shown on screen, so each search below zooms to its area first.
            AcadApplication _AcadApp = (AcadApplication)Application.AcadApplication;
            Editor ed = doc.Editor;
            // The document name is the base of every output file name built further down.
            string fileName = doc.Name;
            try
            {
                // One transaction opens every entity read during the run and is committed after
                // the summary message. An exception outside the per-frame catch leaves it
                // uncommitted when the using block disposes it.
                using (Transaction trnSave = db.TransactionManager.StartTransaction())
                {
                    BlockTable btSave = (BlockTable)trnSave.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btrSave = (BlockTableRecord)trnSave.GetObject(btSave[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    // dList collects one drawingInfo row per exported frame, in export order;
                    // Count + 1 supplies each new row's dID.
                    List<drawingInfo> dList = new List<drawingInfo>();

                    //查询中所有直线
                    TypedValue[] values = new TypedValue[1] { new TypedValue(0, "LINE") };
                    SelectionFilter lineFilter = new SelectionFilter(values);
                    PromptSelectionResult psrLine = ed.SelectAll(lineFilter);
                    // isUsePolyline holds the ids of lines already assigned to a found rectangle,
                    // so they are not tried again as a first edge. Such a line can still be picked
                    // up as a side while another line is being tested.
                    List<ObjectId> isUsePolyline = new List<ObjectId>();
                    // pls collects the rectangles found, each as its pmin and pmax corners;
                    // indexes into it are used by willDeletePList below.
                    List<RecPolyline> pls = new List<RecPolyline>();
                    int lineTotal = 0;
                    // Every LINE in the drawing is a candidate first edge for a rectangular frame.
                    // Frames drawn as polylines are not found here, nor any in a drawing without
                    // lines.
                    foreach (ObjectId oIdLineOne in psrLine.Status == PromptStatus.OK ? psrLine.Value.GetObjectIds() : new ObjectId[0])
                    {
                        lineTotal++;
                        if (!isUsePolyline.Contains(oIdLineOne))
                        {
                            Line oneLine = trnSave.GetObject(oIdLineOne, OpenMode.ForRead) as Line;
                            // A line is kept only if it is axis-aligned within 0.1. When both its
                            // X span and its Y span are 0.1 or more, it is diagonal and skipped:
                            // (0,0)-(5,0.05) passes, (0,0)-(5,0.2) does not.
                            if (Math.Abs(oneLine.StartPoint.X - oneLine.EndPoint.X) >= 0.1 && Math.Abs(oneLine.StartPoint.Y - oneLine.EndPoint.Y) >= 0.1)
                            {

                                continue;
                            }
                            bool isHorizontal = false;//true : 水平线,false : 垂直线
                            // isHorizontal is set when the two X coordinates match within 0.1, so
                            // the line runs along Y. The neighbour tests then accept only lines
                            // whose Y coordinates match, which are perpendicular to it, and the
                            // same flag later picks the axis that orders the two parallel sides.
                            if (Math.Abs(oneLine.StartPoint.X - oneLine.EndPoint.X) < 0.1)
                            {
                                isHorizontal = true;
                            }
                            double[] corner1 = oneLine.GeometricExtents.MaxPoint.ToArray();
                            double[] corner2 = oneLine.GeometricExtents.MinPoint.ToArray();
                            // Zoom to this line so the crossing selection below can see it and the
                            // lines at its ends.
                            _AcadApp.ZoomWindow(corner1, corner2);
                            //查询邻近的直线
                            Line anotherLineOne = null;
                            Line anotherLineTwo = null;
                            // The crossing window is the line's extents grown by 1 unit each way
                            // in X and Y. It is converted to UCS because editor selection takes
                            // UCS points, so lines touching either end are caught.
                            PromptSelectionResult psr1 = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(oneLine.GeometricExtents.MinPoint).Add(new Vector3d(-1, -1, 0)), CoordinateConverter.Wcs2Ucs(oneLine.GeometricExtents.MaxPoint).Add(new Vector3d(1, 1, 0)), lineFilter);
                            // At least three lines must be in the window: this line plus one at
                            // each end.
                            if (psr1.Status == PromptStatus.OK && psr1.Value.Count >= 3)
                            {
                                // Every other line in the window is tested, including lines that
                                // merely cross the padded area; only those with an end within 0.1
                                // of this line's start or end count.
                                foreach (ObjectId oIdLineTwo in psr1.Value.GetObjectIds())
                                {
                                    if (!oIdLineTwo.Equals(oIdLineOne))
                                    {
                                        Line twoLine = trnSave.GetObject(oIdLineTwo, OpenMode.ForRead) as Line;
                                        // A neighbour touches the start when either of its ends
                                        // lies within 0.1 of this line's start point. If several
                                        // perpendicular lines qualify, the last one seen is kept
                                        // in anotherLineOne.
                                        if (oneLine.StartPoint.DistanceTo(twoLine.StartPoint) < 0.1 || oneLine.StartPoint.DistanceTo(twoLine.EndPoint) < 0.1)
                                        {
                                            if (isHorizontal)
                                            {
                                                //水平线检查fa
                                                if (Math.Abs(twoLine.StartPoint.Y - twoLine.EndPoint.Y) < 0.1)
                                                {
                                                    anotherLineOne = twoLine;
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                //竖线检查fa
                                                if (Math.Abs(twoLine.StartPoint.X - twoLine.EndPoint.X) < 0.1)
                                                {
                                                    anotherLineOne = twoLine;
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            // A line that touches the start is never also tested
                                            // against the end, so one line cannot fill both slots.
                                            continue;
                                        }
                                        // The same test at the end point fills anotherLineTwo; a
                                        // line touching the end that is not perpendicular leaves
                                        // it unchanged.
                                        if (oneLine.EndPoint.DistanceTo(twoLine.StartPoint) < 0.1 || oneLine.EndPoint.DistanceTo(twoLine.EndPoint) < 0.1)
                                        {
                                            if (isHorizontal)
                                            {
                                                //水平线检查fa
                                                if (Math.Abs(twoLine.StartPoint.Y - twoLine.EndPoint.Y) < 0.1)
                                                {
                                                    anotherLineTwo = twoLine;
                                                }
                                            }
                                            else
                                            {
                                                //竖线检查fa
                                                if (Math.Abs(twoLine.StartPoint.X - twoLine.EndPoint.X) < 0.1)
                                                {
                                                    anotherLineTwo = twoLine;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Both sides must exist, and the values CoordinateConverter.Length
                                // gives for them must agree within 0.1. Otherwise this line starts
                                // no rectangle and the scan goes on.
                                if (anotherLineOne != null && anotherLineTwo != null && Math.Abs(CoordinateConverter.Length(anotherLineOne) - CoordinateConverter.Length(anotherLineTwo)) < 0.1)
                                {

                                    //获取相对的边
                                    Point3d aPoint = new Point3d();
                                    Point3d bPoint = new Point3d();
                                    // Each side's far corner is found by checking only its start
                                    // point: if that start lies within 0.1 of the matching end of
                                    // this line, the side's end is far; otherwise its start is.
                                    // With this line (0,0)-(0,10), side one (0,0)-(20,0) and side
                                    // two (20,10)-(0,10), aPoint is (20,0) and bPoint (20,10).
                                    if (oneLine.StartPoint.DistanceTo(anotherLineOne.StartPoint) < 0.1)
                                    {
                                        aPoint = anotherLineOne.EndPoint;
                                    }
                                    else
                                    {
                                        aPoint = anotherLineOne.StartPoint;
                                    }
                                    if (oneLine.EndPoint.DistanceTo(anotherLineTwo.StartPoint) < 0.1)
                                    {
                                        bPoint = anotherLineTwo.EndPoint;
                                    }
                                    else
                                    {
                                        bPoint = anotherLineTwo.StartPoint;
                                    }
                                    // lineSearch is a temporary Line that is never added to the
                                    // database. Only its extents are used, to frame the search for
                                    // the fourth side.
                                    Line lineSearch = new Line(aPoint, bPoint);
                                    double[] corner1S = lineSearch.GeometricExtents.MinPoint.ToArray();
                                    double[] corner2S = lineSearch.GeometricExtents.MaxPoint.ToArray();
                                    _AcadApp.ZoomWindow(corner1S, corner2S);
                                    // The same padded crossing window is used, this time around
                                    // the expected fourth side from aPoint to bPoint.
                                    PromptSelectionResult psr1S = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(lineSearch.GeometricExtents.MinPoint).Add(new Vector3d(-1, -1, 0)), CoordinateConverter.Wcs2Ucs(lineSearch.GeometricExtents.MaxPoint).Add(new Vector3d(1, 1, 0)), lineFilter);
                                    if (psr1S.Status == PromptStatus.OK)
                                    {
                                        Line lineSearchFount = null;
                                        foreach (ObjectId oIdLineTwo in psr1S.Value.GetObjectIds())
                                        {
                                            // The two sides are excluded. The fourth side must
                                            // join aPoint and bPoint within 0.1, in either
                                            // direction, and the first such line found is taken.
                                            if (!oIdLineTwo.Equals(anotherLineOne.ObjectId) && !oIdLineTwo.Equals(anotherLineTwo.ObjectId))
                                            {
                                                Line oneLineS = trnSave.GetObject(oIdLineTwo, OpenMode.ForRead) as Line;
                                                //判断此边是否是边的一条线
                                                if (oneLineS.EndPoint.DistanceTo(aPoint) < 0.1 && oneLineS.StartPoint.DistanceTo(bPoint) < 0.1
                                                    || oneLineS.StartPoint.DistanceTo(aPoint) < 0.1 && oneLineS.EndPoint.DistanceTo(bPoint) < 0.1)
                                                {
                                                    lineSearchFount = oneLineS;
                                                    break;
                                                }
                                            }
                                        }
                                        // Without a fourth side nothing is recorded and no line is
                                        // marked, so all three lines can still start or join
                                        // another search.
                                        if (lineSearchFount != null)
                                        {
                                            // All four lines are marked as used so none of them
                                            // starts another search.
                                            isUsePolyline.Add(oneLine.ObjectId);
                                            isUsePolyline.Add(anotherLineOne.ObjectId);
                                            isUsePolyline.Add(anotherLineTwo.ObjectId);
                                            isUsePolyline.Add(lineSearchFount.ObjectId);
                                            // For a line along Y, the side with the smaller start
                                            // X is the left one: pmin is its lower end and pmax is
                                            // the upper end of the other side. With this line
                                            // (0,0)-(0,10) and fourth side (20,0)-(20,10), pmin is
                                            // (0,0) and pmax (20,10). For a line along X the roles
                                            // of X and Y swap, and the lower side gives pmin.
                                            RecPolyline rpl = new RecPolyline();
                                            //计算最大边和最小边,用于绘制上空间或.矩形
                                            if (isHorizontal)
                                            {
                                                //水平线
                                                if (oneLine.StartPoint.X < lineSearchFount.StartPoint.X)
                                                {
                                                    rpl.pmin = oneLine.StartPoint.Y < oneLine.EndPoint.Y ? oneLine.StartPoint : oneLine.EndPoint;
                                                    rpl.pmax = lineSearchFount.StartPoint.Y > lineSearchFount.EndPoint.Y ? lineSearchFount.StartPoint : lineSearchFount.EndPoint;
                                                }
                                                else
                                                {
                                                    rpl.pmin = lineSearchFount.StartPoint.Y < lineSearchFount.EndPoint.Y ? lineSearchFount.StartPoint : lineSearchFount.EndPoint;
                                                    rpl.pmax = oneLine.StartPoint.Y > oneLine.EndPoint.Y ? oneLine.StartPoint : oneLine.EndPoint;
                                                }
                                            }
                                            else
                                            {
                                                //垂直线
                                                if (oneLine.StartPoint.Y < lineSearchFount.StartPoint.Y)
                                                {
                                                    rpl.pmin = oneLine.StartPoint.X < oneLine.EndPoint.X ? oneLine.StartPoint : oneLine.EndPoint;
                                                    rpl.pmax = lineSearchFount.StartPoint.X > lineSearchFount.EndPoint.X ? lineSearchFount.StartPoint : lineSearchFount.EndPoint;
                                                }
                                                else
                                                {
                                                    rpl.pmin = lineSearchFount.StartPoint.X < lineSearchFount.EndPoint.X ? lineSearchFount.StartPoint : lineSearchFount.EndPoint;
                                                    rpl.pmax = oneLine.StartPoint.X > oneLine.EndPoint.X ? oneLine.StartPoint : oneLine.EndPoint;
                                                }
                                            }
                                            pls.Add(rpl);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // willDeletePList holds indexes of rectangles lying inside another, which the
                    // export loop skips. An index may be added more than once; the Contains checks
                    // tolerate that.
                    List<int> willDeletePList = new List<int>();
                    // Each pair is compared once, i before j, with shared edges allowed. If i lies
                    // inside j, i is marked and its remaining pairs are skipped; if j lies inside
                    // i, j is marked and the scan goes on. Two rectangles with equal corners
                    // therefore keep the later one. An already marked index is not used as i but
                    // is still compared as j.
                    for (int i = 0; i < pls.Count - 1; i++)
                    {
                        if (!willDeletePList.Contains(i))
                        {
                            RecPolyline rpOne = pls[i];
                            Point3d pminOne = rpOne.pmin;
                            Point3d pmaxOne = rpOne.pmax;
                            //创建查询此多段线多内部线段
                            TypedValue[] valuesx = new TypedValue[4] { new TypedValue(-4, "<NOT"),
                         new TypedValue(0, "POLYLINE"), new TypedValue(0, "VERTEX"), new TypedValue(-4, "NOT>") };
                            SelectionFilter lineFilterx = new SelectionFilter(valuesx);
                            for (int j = i + 1; j < pls.Count; j++)
                            {
                                RecPolyline rpTwo = pls[j];
                                Point3d pminTwo = rpTwo.pmin;
                                Point3d pmaxTwo = rpTwo.pmax;
                                //优先针对,这种包含情况移除此多段线
                                if (pminOne.X >= pminTwo.X && pminOne.Y >= pminTwo.Y && pmaxOne.X <= pmaxTwo.X && pmaxOne.Y <= pmaxTwo.Y)
                                {
                                    willDeletePList.Add(i);
                                    break;
                                }
                                else if (pminOne.X <= pminTwo.X && pminOne.Y <= pminTwo.Y && pmaxOne.X >= pmaxTwo.X && pmaxOne.Y >= pmaxTwo.Y)
                                {
                                    //针对这种移除被包含的多段线
                                    willDeletePList.Add(j);
                                    continue;
                                }
                            }
                        }
                    }
                    // i_compareError is a relative tolerance: a side matches a nominal length L
                    // when |side / L − 1| ≤ 0.05, so the A3 long side of 420 accepts 399 to 441.
                    double i_compareError = 0.05;
                    Int32 a0_num = 0;
                    Int32 a1_num = 0;
                    Int32 a2_num = 0;
                    Int32 a3_num = 0;
                    Int32 a4_num = 0;
                    Int32 an_num = 0;
                    Int32 number = 0;
                    // The meter limit is the rectangle count, and MeterProgress runs at the top of
                    // every iteration, skipped rectangles included, so the meter reaches its
                    // limit.
                    ProgressMeter oProgressMeter = new ProgressMeter();
                    oProgressMeter.Start("正在截取图框矩形图纸...");
                    oProgressMeter.SetLimit(pls.Count);

                    // g_iDrawCounter goes up once per exported frame and again when that frame's
                    // title block is found. Its value is written only into xeChild's attribute.
                    Int32 g_iDrawCounter = 1;
                    for (Int32 i = 0; i < pls.Count; i++)
                    {
                        // Each rectangle has its own try block, so an exception while exporting
                        // one shows an alert and the loop moves on to the next.
                        try
                        {
                            oProgressMeter.MeterProgress();
                            if (willDeletePList.Contains(i))
                            {
                                continue;
                            }

                            XmlElement xeChild = xmlDoc.CreateElement(Constants.NodeName);
                            xeChild.SetAttribute(Constants.AttributeName, g_iDrawCounter.ToString());
                            g_iDrawCounter++;
                            string paper = "";
                            int zq = 1;
                            // zq stays 1 for landscape or square rectangles and becomes 0 when the
                            // width is less than the height; it picks the file suffix below.
                            if (pls[i].pmax.X - pls[i].pmin.X < pls[i].pmax.Y - pls[i].pmin.Y)
                            {
                                zq = 0;
                            }
                            // Sizes are tested from A0 down to A4 against the ISO 216 dimensions
                            // in drawing units, each in either orientation, and the first match
                            // wins. A 1200 by 850 rectangle gives 1200/1189 ≈ 1.009 and 850/841 ≈
                            // 1.011, both within 0.05, so it counts as A0. A rectangle matching
                            // none leaves paper empty and counts as other.
                            if (Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 1189 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 841 - 1) <= i_compareError ||
                                Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 841 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 1189 - 1) <= i_compareError)
                            {
                                a0_num++;
                                paper = Constants.a0;
                            }
                            else if (Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 841 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 594 - 1) <= i_compareError ||
                                    Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 594 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 841 - 1) <= i_compareError)
                            {
                                a1_num++;
                                paper = Constants.a1;
                            }
                            else if (Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 594 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 420 - 1) <= i_compareError ||
                                    Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 420 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 594 - 1) <= i_compareError)
                            {
                                a2_num++;
                                paper = Constants.a2;
                            }
                            else if (Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 420 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 297 - 1) <= i_compareError ||
                                    Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 297 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 420 - 1) <= i_compareError)
                            {
                                a3_num++;
                                paper = Constants.a3;
                            }
                            else if (Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 297 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 210 - 1) <= i_compareError ||
                                    Math.Abs((pls[i].pmax.X - pls[i].pmin.X) / 210 - 1) <= i_compareError && Math.Abs((pls[i].pmax.Y - pls[i].pmin.Y) / 297 - 1) <= i_compareError)
                            {
                                a4_num++;
                                paper = Constants.a4;
                            }
                            else
                            {
                                an_num++;
                            }
                            number++;
                            // dOne is the plain row kept when no title block is found; it carries
                            // the next row number but no paper size.
                            drawingInfo dOne = new drawingInfo()
                            {
                                dID = dList.Count + 1
                            };
                            ObjectIdCollection p_objCol = new ObjectIdCollection();

                            double x_e = pls[i].pmax.X;
                            double x = pls[i].pmin.X;
                            double y_e = pls[i].pmax.Y;
                            double y = pls[i].pmin.Y;
                            // Zoom to the whole rectangle so the selection below can reach
                            // everything drawn in it.
                            _AcadApp.ZoomWindow(pls[i].pmax.ToArray(), pls[i].pmin.ToArray());

                            // The window is exactly the rectangle, without padding, and crossing,
                            // so the frame's own lines and any entity touching or straddling its
                            // border are taken too.
                            PromptSelectionResult psr3 = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(pls[i].pmin), CoordinateConverter.Wcs2Ucs(pls[i].pmax));
                            if (psr3.Status == PromptStatus.OK)
                            {
                                //将获取的实体加入块对象中
                                foreach (ObjectId objId in psr3.Value.GetObjectIds())
                                {
                                    // p_objCol drops duplicate ids; it is also the exact set of
                                    // entities written to the new drawing.
                                    if (!p_objCol.Contains(objId))
                                    {
                                        p_objCol.Add(objId);
                                    }
                                }
                            }
                            foreach (ObjectId objId in p_objCol)
                            {
                                Entity ent = trnSave.GetObject(objId, OpenMode.ForRead) as Entity;
                                // Only block references are checked for the title block; every
                                // selected entity is exported either way.
                                if (ent is BlockReference)
                                {
                                    BlockReference bRef = (BlockReference)ent;
                                    BlockTableRecord btrR = trnSave.GetObject(bRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                    string bName = btrR.Name;

                                    // The first matching reference ends the search through break
                                    // after its row is added, so each frame yields at most one
                                    // title-block row.
                                    if (blockMap.Contains(bName))
                                    {
                                        xeChild.SetAttribute(Constants.AttributeName, g_iDrawCounter.ToString());
                                        g_iDrawCounter++;
                                        // dTwo takes the same next row number as dOne and also
                                        // records the paper size. Adding it makes dList.Count
                                        // reach that number.
                                        drawingInfo dTwo = new drawingInfo()
                                        {
                                            dID = dList.Count + 1,
                                            dSize = paper
                                        };
                                        // Attributes are read in the order of the reference's
                                        // collection. When two of them fill the same field, the
                                        // later one's text is kept.
                                        AttributeCollection attCol = bRef.AttributeCollection;
                                        foreach (ObjectId objIdd in attCol)
                                        {

                                            AttributeReference oEnt = trnSave.GetObject(objIdd, OpenMode.ForRead) as AttributeReference;
                                            // The tag is stripped of the configured separator
                                            // characters before the prefix matching below. The
                                            // sstAttrsMatch lookups use the raw tag instead, and
                                            // a tag that is not in the map is skipped.
                                            string attributeTag = oEnt.Tag.Replace(Constants.TagNumberSplit, "").Replace(Constants.TagCnSplit, "");
                                            if (!sstAttrsMatch.ContainsKey(oEnt.Tag))
                                            {
                                                continue;
                                            }
                                            // The value mapped to the raw tag names the field to
                                            // fill, and each attribute fills at most one field in
                                            // this chain.
                                            if (sstAttrsMatch[oEnt.Tag] == Constants.DrawingNumberKey)
                                            {
                                                dTwo.drawingNumber = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.DrawingNameKey)
                                            {
                                                dTwo.drawingName = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.DMaterialKey)
                                            {
                                                dTwo.dMaterial = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.VersionKey)
                                            {
                                                dTwo.version = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.DscaleKey)
                                            {
                                                dTwo.dscale = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.DrawerKey)
                                            {
                                                dTwo.drawer = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.DrawdateKey)
                                            {
                                                dTwo.drawdate = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer1Key)
                                            {
                                                dTwo.customer1 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer2Key)
                                            {
                                                dTwo.customer2 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer3Key)
                                            {
                                                dTwo.customer3 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer4Key)
                                            {
                                                dTwo.customer4 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer5Key)
                                            {
                                                dTwo.customer5 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer6Key)
                                            {
                                                dTwo.customer6 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer7Key)
                                            {
                                                dTwo.customer7 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer8Key)
                                            {
                                                dTwo.customer8 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer9Key)
                                            {
                                                dTwo.customer9 = oEnt.TextString;
                                            }
                                            else if (sstAttrsMatch[oEnt.Tag] == Constants.Customer10Key)
                                            {
                                                dTwo.customer10 = oEnt.TextString;
                                            }

                                            // This second pass matches the stripped tag against
                                            // fixed tag constants, exactly or by prefix. It runs
                                            // after the mapped pass, so when both hit, the value
                                            // set here stays. dGravity is filled only by this
                                            // pass.
                                            if (attributeTag == Constants.AttributeTagNumber1
                                            || attributeTag == Constants.AttributeTagNumber2
                                            || attributeTag.StartsWith(Constants.AttributeTagNumber3))
                                            {
                                                dTwo.drawingNumber = oEnt.TextString;
                                            }
                                            else if (attributeTag == Constants.AttributeTagName1
                                            || attributeTag == Constants.AttributeTagName2
                                            || attributeTag == Constants.DrawingNameKey
                                            || attributeTag.StartsWith(Constants.AttributeTagName3)
                                            || attributeTag.StartsWith(Constants.AttributeTagName4)
                                            || attributeTag.StartsWith(Constants.AttributeTagName5))
                                            {
                                                dTwo.drawingName = oEnt.TextString;
                                            }
                                            else if (attributeTag == Constants.AttributeTagMeterial1
                                            || attributeTag == Constants.AttributeTagMeterial2
                                            || attributeTag.StartsWith(Constants.AttributeTagMeterial3))
                                            {
                                                dTwo.dMaterial = oEnt.TextString;
                                            }
                                            else if (attributeTag == Constants.AttributeTagGravity1
                                          || attributeTag.StartsWith(Constants.AttributeTagGravity2))
                                            {
                                                dTwo.dGravity = oEnt.TextString;
                                            }
                                            else if (attributeTag == Constants.AttributeTagDScale1)
                                            {
                                                dTwo.dscale = oEnt.TextString;
                                            }
                                        }
                                        dList.Add(dTwo);
                                        break;
                                    }
                                }
                            }
                            // The output name starts from the drawing's file name with its last
                            // four characters removed, so "plan.dwg" gives "plan". A name shorter
                            // than four characters makes Substring throw into the per-frame catch.
                            FileInfo dFile = new FileInfo(fileName);
                            string newFileName = dFile.Name.Substring(0, dFile.Name.Length - 4);
                            // Known sizes append the paper constant and that size's running count,
                            // already incremented, so the first A3 frame gets 1. Other sizes
                            // append only the count of others.
                            switch (paper)
                            {
                                case Constants.a0:
                                    newFileName = newFileName + Constants.IdentifySplit + paper + Constants.IdentifySplit + a0_num;
                                    break;
                                case Constants.a1:
                                    newFileName = newFileName + Constants.IdentifySplit + paper + Constants.IdentifySplit + a1_num;
                                    break;
                                case Constants.a2:
                                    newFileName = newFileName + Constants.IdentifySplit + paper + Constants.IdentifySplit + a2_num;
                                    break;
                                case Constants.a3:
                                    newFileName = newFileName + Constants.IdentifySplit + paper + Constants.IdentifySplit + a3_num;
                                    break;
                                case Constants.a4:
                                    newFileName = newFileName + Constants.IdentifySplit + paper + Constants.IdentifySplit + a4_num;
                                    break;
                                default:
                                    newFileName = newFileName + Constants.IdentifySplit + an_num;
                                    break;
                            }
                            // Landscape and square frames take DwgFileSuffix and portrait frames
                            // DwgFileSuffixVertical; the path is targetPath, PathSplitFlag and
                            // then the name.
                            if (zq == 1)
                            {
                                newFileName = targetPath + Constants.PathSplitFlag + newFileName + Constants.DwgFileSuffix;
                            }
                            else
                            {
                                newFileName = targetPath + Constants.PathSplitFlag + newFileName + Constants.DwgFileSuffixVertical;
                            }
                            //获取图纸范围
                            using (Database destDb = new Database(true, true))
                            {
                                IdMapping iMap = new IdMapping();
                                db.Wblock(destDb, p_objCol, pls[i].pmin, DuplicateRecordCloning.Ignore);
                                destDb.SaveAs(newFileName, DwgVersion.Current);
                            }
                            // A frame whose title block was read already has its row.
                            if (dList.Count < dOne.dID)
                            {
                                dList.Add(dOne);
                            }
                        }
                        catch (System.Exception exp)
                        {
                            // The alert shows the full exception text. Size counters already
                            // raised for a failed frame stay raised, so that frame still shows in
                            // the summary.
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(exp.ToString());
                        }
                    }
                    oProgressMeter.Stop();
                    //保存Excel文件
                    if (fpath.Trim().Length > 0 & dList.Count > 0)
                    {
                        // The spreadsheet is written only when fpath is not blank and at least one
                        // row was gathered. The single & evaluates both sides, so the Trim call
                        // always runs.
                        WriteToExcel(fpath, dList);
                    }
                    string exMsg = "";
                    // The summary counts classified frames, including any whose export failed
                    // after the size check.
                    exMsg = "\n图幅: A0 数量: " + a0_num + " A1 数量: " + a1_num + " A2 数量: " + a2_num + " A3 数量: " + a3_num + " A4 数量: " + a4_num + " 其他数量: " + an_num + "\n";
                    ed.WriteMessage(exMsg);
                    ed.UpdateScreen();
                    // Every object in this transaction was opened for read, so the commit ends it
                    // without changing the drawing.
                    trnSave.Commit();
                }
            }
            catch (System.Exception exp)
            {
                // Failures outside the per-frame catch, such as during the line scan or the
                // nesting check, end the whole run with this alert.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(exp.ToString());
            }

        }

    }
}
