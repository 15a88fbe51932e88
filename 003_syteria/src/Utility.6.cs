/*
 * Splits the active drawing into separate DWG files, one per rectangular frame built from four
 * LINE entities, and reads text from set regions inside each frame. A first pass walks every
 * axis-aligned line and looks for two perpendicular lines of equal length at its ends plus a
 * closing fourth side, storing each rectangle as a lower-left and upper-right point pair. A second
 * pass drops any rectangle that lies inside another, so nested borders do not produce extra files.
 * A third pass sizes each kept frame against the ISO A0 to A4 sheet sizes and collects every
 * entity crossing it. It then reads the text in each region of lrs, adds an article element to the
 * loaded InfoConfig.xml document and writes the entities out as a new drawing. Per-size counters
 * shared across the loop feed the file names, and the title data gathered per frame goes to
 * saveDrawingListWithCustomers at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Reflection;


namespace syteria
{
    public partial class Utility
    {
        /// <summary>
        /// fpath is passed on to saveDrawingListWithCustomers only when it is not blank; targetPath
        /// is the folder the frame files are written to; iscustoermName chooses whether file names
        /// come from the text found in the regions of lrs or from the drawing name, sheet size and
        /// a running count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void syteriaslns(string fpath, string targetPath, bool iscustoermName, List<recText> lrs)
        {
            // InfoConfig.xml is looked up in the folder holding the executing assembly; a missing
            // or malformed file throws at Load, which is before the try below, so the exception
            // reaches the caller.
            string exepath = System.Reflection.Assembly.GetExecutingAssembly().Location;

            FileInfo MyAppInfo = new FileInfo(exepath);
            exepath = MyAppInfo.Directory+@"\InfoConfig.xml";

            XmlDocument doc1 = new XmlDocument();
            doc1.Load(exepath);
            // If the XML has no DrawInfo element, root is null and the AppendChild call further
            // down throws inside the per-frame catch, before that frame's file is written.
            XmlNode root = doc1.SelectSingleNode("/DrawInfo");

            List<string> _numbersftList = new List<string>();
            List<string> _numbersList = new List<string>();
            _numbersList.Add("(1#)");
            _numbersftList.Add("1#");
            _numbersftList.Add("2#");
            _numbersftList.Add("3#");
            _numbersftList.Add("4#");
            _numbersftList.Add("5#");
            _numbersftList.Add("6#");
            Autodesk.AutoCAD.DatabaseServices.Database db = HostApplicationServices.WorkingDatabase;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            AcadApplication acadApp = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // dwgName is the document's name and is the base for the generated file names when
            // iscustoermName is false.
            string dwgName = doc.Name;
            try
            {
                // One transaction wraps every read in the method; nothing in the working database
                // is modified, and the new frame files are written through separate databases.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //db.BlockTableId: Database object id for the block table
                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);

                    //bt[BlockTableRecord.ModelSpace]: Returns a reference to the model space block, ie the block record
                    //bt[BlockTableRecord.ModelSpace]: gives the object id of the model space block, ie the block record
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    List<drawingInfo> _titleList = new List<drawingInfo>();
                    // DXF group code 0 is the entity type, so this filter keeps only LINE
                    // entities; it is reused for the crossing-window searches that look for frame
                    // sides.
                    TypedValue[] tvs = new TypedValue[1] { new TypedValue(0, "LINE") };
                    SelectionFilter sf = new SelectionFilter(tvs);
                    PromptSelectionResult psr = ed.SelectAll(sf);
                    // _selectionojid holds the ids of lines already used as a side of a found
                    // frame; _RecPolylines holds one corner pair per found frame.
                    List<ObjectId> _selectionojid = new List<ObjectId>();
                    List<RecPolyline> _RecPolylines = new List<RecPolyline>();
                    int _lineCount = 0;
                    // _lineCount is incremented but never read anywhere below. A drawing with no
                    // lines has no frames.
                    foreach (ObjectId _id in psr.Status == PromptStatus.OK ? psr.Value.GetObjectIds() : new ObjectId[0])
                    {
                        _lineCount++;
                        // Lines already used as a side are skipped, so a frame is not rebuilt when
                        // the outer loop reaches its other three sides.
                        if (_selectionojid.Contains(_id))
                        {
                            continue;
                        }

                        Line _line = (Line)trans.GetObject(_id, OpenMode.ForRead);

                        // Only horizontal or vertical lines (within 0.1 drawing units) can be
                        // frame sides; a line that differs in both X and Y is skipped.
                        if (Math.Abs(_line.StartPoint.X - _line.EndPoint.X) >= 0.1 && Math.Abs(_line.StartPoint.Y - _line.EndPoint.Y) >= 0.1)
                        {
                            continue;
                        }

                        bool isVerticality = false;//true 垂直
                        if (Math.Abs(_line.StartPoint.X - _line.EndPoint.X) < 0.1)
                        {
                            isVerticality = true;
                        }

                        double[] miniMum2dP = _line.GeometricExtents.MaxPoint.ToArray();
                        double[] maxiMum2dP = _line.GeometricExtents.MinPoint.ToArray();
                        // Crossing-window selection only finds entities inside the current view,
                        // so the view is zoomed to the line before each search; the same reason
                        // applies to the other ZoomWindow calls.
                        acadApp.ZoomWindow(miniMum2dP, maxiMum2dP);


                        Line _L1 = null;
                        Line _L2 = null;
                        // The window is the line's extents grown by one unit on every side; at
                        // least three lines are needed, the line itself plus one candidate side at
                        // each end.
                        if ((psr = ed.SelectCrossingWindow(
                         CoordinateConverter.Wcs2Ucs(_line.GeometricExtents.MinPoint).Add(new Vector3d(-1, -1, 0)),
                         CoordinateConverter.Wcs2Ucs(_line.GeometricExtents.MaxPoint).Add(new Vector3d(1, 1, 0)), sf)).Status == PromptStatus.OK && psr.Value.Count >= 3)
                        {

                            foreach (ObjectId _id2 in psr.Value.GetObjectIds())
                            {
                                if (_id2.Equals(_id))
                                {
                                    continue;
                                }
                                Line _line2 = (Line)trans.GetObject(_id2, OpenMode.ForRead);
                                // A candidate touching the line's start becomes _L1 only if it
                                // runs perpendicular to the line: vertical for a horizontal line,
                                // horizontal for a vertical one. If several qualify, the last one
                                // seen is kept.
                                if (_line.StartPoint.DistanceTo(_line2.StartPoint) < 0.1 || _line.StartPoint.DistanceTo(_line2.EndPoint) < 0.1)
                                {
                                    if (isVerticality == false)
                                    {
                                        if (Math.Abs(_line2.StartPoint.X - _line2.EndPoint.X) >= 0.1) continue;
                                        _L1 = _line2;
                                        continue;
                                    }

                                    if (Math.Abs(_line2.StartPoint.Y - _line2.EndPoint.Y) >= 0.1) continue;
                                    _L1 = _line2;
                                    continue;
                                }


                                // The same perpendicular test applied at the line's end point
                                // picks _L2.
                                if (_line.EndPoint.DistanceTo(_line2.StartPoint) < 0.1 || _line.EndPoint.DistanceTo(_line2.EndPoint) < 0.1)
                                {
                                    if (isVerticality == true)
                                    {
                                        if (Math.Abs(_line2.StartPoint.Y - _line2.EndPoint.Y) >= 0.1) continue;
                                        _L2 = _line2;
                                    }
                                    else
                                    {
                                        if (Math.Abs(_line2.StartPoint.X - _line2.EndPoint.X) >= 0.1) continue;
                                        _L2 = _line2;
                                        continue;
                                    }
                                }
                            }

                            if (_L1 == null || _L2 == null)
                                continue;

                            // The two sides must match in length within 0.1 to be opposite sides
                            // of a rectangle, e.g. a 420-long bottom line with two sides of 297
                            // each.
                            if (Math.Abs(CoordinateConverter.Length(_L1) - CoordinateConverter.Length(_L2)) >= 0.1)
                                continue;

                            Point3d pStart = new Point3d();
                            Point3d pEnd = new Point3d();


                            // The far end of _L1 is the endpoint that does not touch the line's
                            // start: if _L1's start point touches it, the far end is _L1's end
                            // point, otherwise its start point. The same choice is made for _L2 at
                            // the line's end.
                            if ((_line.StartPoint.DistanceTo(_L1.StartPoint)) < 0.1)
                            {
                                pStart = _L1.EndPoint;
                            }
                            else
                            {
                                pStart = _L1.StartPoint;
                            }

                            if ((_line.EndPoint.DistanceTo(_L2.StartPoint)) < 0.1)
                            {
                                pEnd = _L2.EndPoint;
                            }
                            else
                            {
                                pEnd = _L2.StartPoint;
                            }


                            // _line3 is a temporary line between the two far ends, never added to
                            // the database, used only for its extents as the expected position of
                            // the fourth side.
                            Line _line3 = new Line(pStart, pEnd);
                            double[] miniMum2dP2 = _line3.GeometricExtents.MinPoint.ToArray();
                            double[] maxiMum2dP2 = _line3.GeometricExtents.MaxPoint.ToArray();

                            acadApp.ZoomWindow(miniMum2dP2, maxiMum2dP2);
                            if ((psr = ed.SelectCrossingWindow(
                             CoordinateConverter.Wcs2Ucs(_line3.GeometricExtents.MinPoint).Add(new Vector3d(-1, -1, 0)),
                             CoordinateConverter.Wcs2Ucs(_line3.GeometricExtents.MaxPoint).Add(new Vector3d(1, 1, 0)), sf)).Status == PromptStatus.OK)
                            {
                                Line _line4 = null;
                                foreach (ObjectId _id2 in psr.Value.GetObjectIds())
                                {
                                    if (_id2.Equals(_L1.ObjectId) || _id2.Equals(_L2.ObjectId))
                                    {
                                        continue;
                                    }

                                    Line _line2 = (Line)trans.GetObject(_id2, OpenMode.ForRead);
                                    // The fourth side may run in either direction, so both
                                    // endpoint pairings are accepted; the first match ends the
                                    // search.
                                    if (_line2.EndPoint.DistanceTo(pStart) < 0.1 && _line2.StartPoint.DistanceTo(pEnd) < 0.1)
                                    {
                                        _line4 = _line2;
                                        break;
                                    }
                                    if (_line2.StartPoint.DistanceTo(pStart) < 0.1 && _line2.EndPoint.DistanceTo(pEnd) < 0.1)
                                    {
                                        _line4 = _line2;
                                        break;
                                    }
                                }


                                if (_line4 != null)
                                {
                                    _selectionojid.Add(_line.ObjectId);
                                    _selectionojid.Add(_L1.ObjectId);
                                    _selectionojid.Add(_L2.ObjectId);
                                    _selectionojid.Add(_line4.ObjectId);

                                    // pmin and pmax are the lower-left and upper-right corners.
                                    // For a vertical line at x=0 from (0,0) to (0,297) with the
                                    // fourth side at x=420, the line is on the left, so pmin is
                                    // its lower end (0,0) and pmax is the upper end of the fourth
                                    // side (420,297).
                                    RecPolyline _RecPolyline = new RecPolyline();
                                    if (isVerticality == true)
                                    {
                                        if (_line.StartPoint.X < _line4.StartPoint.X)
                                        {
                                            _RecPolyline.pmin = _line.StartPoint.Y < _line.EndPoint.Y ? _line.StartPoint : _line.EndPoint;
                                            _RecPolyline.pmax = _line4.StartPoint.Y > _line4.EndPoint.Y ? _line4.StartPoint : _line4.EndPoint;
                                        }
                                        else
                                        {
                                            _RecPolyline.pmin = _line4.StartPoint.Y < _line4.EndPoint.Y ? _line4.StartPoint : _line4.EndPoint;
                                            _RecPolyline.pmax = _line.StartPoint.Y > _line.EndPoint.Y ? _line.StartPoint : _line.EndPoint;

                                        }
                                    }
                                    else
                                    {
                                        //水平线
                                        if (_line.StartPoint.Y < _line4.StartPoint.Y)
                                        {
                                            // For horizontal sides the lower of the two lines
                                            // gives pmin from its left end and the upper one gives
                                            // pmax from its right end.
                                            _RecPolyline.pmin = _line.StartPoint.X < _line.EndPoint.X ? _line.StartPoint : _line.EndPoint;
                                            _RecPolyline.pmax = _line4.StartPoint.X > _line4.EndPoint.X ? _line4.StartPoint : _line4.EndPoint;
                                        }
                                        else
                                        {
                                            _RecPolyline.pmin = _line4.StartPoint.X < _line4.EndPoint.X ? _line4.StartPoint : _line4.EndPoint;
                                            _RecPolyline.pmax = _line.StartPoint.X > _line.EndPoint.X ? _line.StartPoint : _line.EndPoint;

                                        }
                                    }

                                    _RecPolylines.Add(_RecPolyline);
                                }
                            }
                        }
                    }


                    //去重
                    List<int> _RecPolylinesindex = new List<int>();
                    // Marks rectangles that lie inside another one; marked indexes are skipped on
                    // export. The outer loop stops before the last index, which can still be
                    // marked as the inner one of an earlier pair.
                    for (int i = 0; i < _RecPolylines.Count - 1; i++)
                    {
                        if (_RecPolylinesindex.Contains(i))
                        {
                            continue;
                        }
                        RecPolyline _RecPolyline1 = _RecPolylines[i];
                        Point3d pmin = _RecPolyline1.pmin;
                        Point3d pmax = _RecPolyline1.pmax;
                        TypedValue[] values = new TypedValue[] { new TypedValue(-4, "<and"), new TypedValue(0, "LINE"), new TypedValue(0, "LINE"), new TypedValue(-4, "and>") };
                        SelectionFilter filter = new SelectionFilter(values);
                        for (int y = i + 1; y < _RecPolylines.Count; y++)
                        {
                            RecPolyline _RecPolyline2 = _RecPolylines[y];
                            Point3d pmin1 = _RecPolyline2.pmin;
                            Point3d pmax1 = _RecPolyline2.pmax;
                            // If rectangle i lies within rectangle y, i is marked and its search
                            // stops; equal rectangles also take this branch, so the later copy is
                            // kept. E.g. an inner border (10,10)-(410,287) inside a sheet edge
                            // (0,0)-(420,297) is dropped.
                            if (pmin.X >= pmin1.X && pmin.Y >= pmin1.Y && pmax.X <= pmax1.X && pmax.Y <= pmax1.Y)
                            {
                                _RecPolylinesindex.Add(i);
                                break;
                            }
                            else if (pmin.X <= pmin1.X && pmin.Y <= pmin1.Y && pmax.X >= pmax1.X && pmax.Y >= pmax1.Y)
                            {
                                _RecPolylinesindex.Add(y);
                                continue;
                            }
                        }
                    }

                    // imeNameStr collects "label-text;" pairs for every region of every frame.
                    string imeNameStr = "";
                    int _count = 0;
                    // A0 to A4 count frames per sheet size and A5 counts frames of no listed size;
                    // each counter is raised before the file name is built, so the first A3 frame
                    // gets number 1.
                    int A0 = 0;
                    int A1 = 0;
                    int A2 = 0;
                    int A3 = 0;
                    int A4 = 0;
                    int A5 = 0;
                    // Sheet size tolerance: each side may differ from the nominal size by at most
                    // 5 percent.
                    decimal sc = 0.05M;
                    Autodesk.AutoCAD.Runtime.ProgressMeter pm = new Autodesk.AutoCAD.Runtime.ProgressMeter();
                    pm.Start("处理中....");
                    // The meter limit counts every rectangle, including nested ones, because
                    // MeterProgress runs before the skip check.
                    pm.SetLimit(_RecPolylines.Count);
                    // srlIndex numbers only the exported frames, starting at 1, in the index
                    // attribute of each article element.
                    int srlIndex = 1;

                    for (int i = 0; i < _RecPolylines.Count; i++)
                    {
                        try
                        {
                            pm.MeterProgress();
                            if (_RecPolylinesindex.Contains(i))
                            {
                                continue;
                            }
                            XmlElement itemElement = doc1.CreateElement("article");
                            itemElement.SetAttribute("index", srlIndex.ToString());
                            srlIndex++;

                            string dscale = "";
                            double width = _RecPolylines[i].pmax.X - _RecPolylines[i].pmin.X;
                            double height = _RecPolylines[i].pmax.Y - _RecPolylines[i].pmin.Y;
                            // Width and height are compared with the ISO 216 sizes in millimetres
                            // in both orientations. A 1200 by 850 frame gives 1200/1189-1 ≈ 0.009
                            // and 850/841-1 ≈ 0.011, both within 0.05, so it counts as A0.
                            if (Math.Abs(width / 1189 - 1) <= (double)sc && Math.Abs(height / 841 - 1) <= (double)sc || Math.Abs(width / 841 - 1) <= (double)sc && Math.Abs(height / 1189 - 1) <= (double)sc)
                            {
                                A0++;
                                dscale = "A0";
                            }
                            else if (Math.Abs(width / 841 - 1) <= (double)sc && Math.Abs(height / 594 - 1) <= (double)sc || Math.Abs(width / 594 - 1) <= (double)sc && Math.Abs(height / 841 - 1) <= (double)sc)
                            {
                                A1++;
                                dscale = "A1";
                            }
                            else if (Math.Abs(width / 594 - 1) <= (double)sc && Math.Abs(height / 420 - 1) <= (double)sc || Math.Abs(width / 420 - 1) <= (double)sc && Math.Abs(height / 594 - 1) <= (double)sc)
                            {
                                A2++;
                                dscale = "A2";
                            }
                            else if (Math.Abs(width / 420 - 1) <= (double)sc && Math.Abs(height / 297 - 1) <= (double)sc || Math.Abs(width / 297 - 1) <= (double)sc && Math.Abs(height / 420 - 1) <= (double)sc)
                            {
                                A3++;
                                dscale = "A3";
                            }
                            else if (Math.Abs(width / 297 - 1) <= (double)sc && Math.Abs(height / 210 - 1) <= (double)sc || Math.Abs(width / 210 - 1) <= (double)sc && Math.Abs(height / 297 - 1) <= (double)sc)
                            {
                                A4++;
                                dscale = "A4";
                            }
                            else
                            {
                                A5++;
                            }
                            _count++;
                            drawingInfo _titleEnt = new drawingInfo();
                            // dID follows the count of frames already saved, so it stays
                            // consecutive even when an earlier frame failed.
                            _titleEnt.dID = _titleList.Count + 1;

                            ObjectIdCollection ojids = new ObjectIdCollection();
                            double __width = _RecPolylines[i].pmax.X - _RecPolylines[i].pmin.X;
                            double __height = _RecPolylines[i].pmax.Y - _RecPolylines[i].pmin.Y;

                            double[] miniMum2dP1 = _RecPolylines[i].pmax.ToArray();
                            double[] maxiMum2dP1 = _RecPolylines[i].pmin.ToArray();

                            acadApp.ZoomWindow(miniMum2dP1, maxiMum2dP1);
                            // This window has no filter, so it collects every entity type crossing
                            // the frame, including the frame lines themselves and anything
                            // crossing its border.
                            if ((psr = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(_RecPolylines[i].pmin), CoordinateConverter.Wcs2Ucs(_RecPolylines[i].pmax))).Status == PromptStatus.OK)
                            {
                                foreach (ObjectId _id in psr.Value.GetObjectIds())
                                {
                                    if (!ojids.Contains(_id))
                                    {
                                        ojids.Add(_id);
                                    }
                                }
                            }


                            string sss = "";
                            for (int j = 0; j < lrs.Count; j++)
                            {
                                recText _recText = lrs[j];
                                // Entries of lrs with a null imeName are skipped entirely and add
                                // no field to sss.
                                if (_recText.imeName != null)
                                {
                                    Point3d startP = new Point3d();
                                    // The region is given as fractions of the frame size from its
                                    // lower-left corner. For a 420 by 297 frame with min scales
                                    // (0.8, 0) and max scales (1, 0.1), the window runs from
                                    // pmin+(336,0) to pmin+(420,29.7).
                                    startP = _RecPolylines[i].pmin.Add(new Vector3d(__width * _recText.minScaleX, __height * _recText.minScaleY, 0));
                                    Point3d endP = _RecPolylines[i].pmin.Add(new Vector3d(__width * _recText.maxScaleX, __height * _recText.maxScaleY, 0));

                                    double[] miniMum2dP2 = _RecPolylines[i].pmax.ToArray();
                                    double[] maxiMum2dP2 = _RecPolylines[i].pmin.ToArray();

                                    acadApp.ZoomWindow(miniMum2dP2, maxiMum2dP2);

                                    // A comma-separated type list matches either TEXT or MTEXT
                                    // entities.
                                    TypedValue[] values = new TypedValue[] { new TypedValue(0, "TEXT,MTEXT") };
                                    SelectionFilter filter = new SelectionFilter(values);

                                    bool hsdHas = false;
                                    // The crossing window here is filtered to text entities, and
                                    // MText and DBText each add their text.
                                    if ((psr = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(startP), CoordinateConverter.Wcs2Ucs(endP), filter)).Status == PromptStatus.OK)
                                    {
                                        foreach (ObjectId _id in psr.Value.GetObjectIds())
                                        {
                                            Autodesk.AutoCAD.DatabaseServices.Entity _line1 = (Autodesk.AutoCAD.DatabaseServices.Entity)trans.GetObject(_id, OpenMode.ForRead);
                                            string _text = "";
                                            if (_line1 is MText)
                                            {
                                                MText _mtext = (MText)_line1;
                                                imeNameStr += _recText.textContent + "-" + _mtext.Contents + ";";
                                                // With several texts in one region each SetAttribute
                                                // overwrites the previous value, so the attribute
                                                // keeps the last one while imeNameStr and sss keep
                                                // all of them.
                                                itemElement.SetAttribute(_recText.imeName, _mtext.Contents);
                                                hsdHas = true;

                                                // MText contents go through GetMTextContents2 for
                                                // sss and the title fields, while the XML attribute
                                                // keeps the raw Contents.
                                                _text = CoordinateConverter.GetMTextContents2(_mtext.Contents);

                                                sss = sss + "," + _text;
                                            }
                                            else if (_line1 is DBText)
                                            {
                                                DBText _mtext = (DBText)_line1;
                                                imeNameStr += _recText.textContent + "-" + _mtext.TextString + ";";
                                                itemElement.SetAttribute(_recText.imeName, _mtext.TextString);
                                                hsdHas = true;
                                                _text = _mtext.TextString;
                                                sss = sss + "," + _text;
                                            }
                                            // The four region names listed in this switch fill the
                                            // matching drawingInfo fields; text from any other
                                            // region only feeds the XML, imeNameStr and sss.
                                            switch (_recText.imeName)
                                            {
                                                case "序列号L":
                                                    _titleEnt.drawingNumber = _text; break;
                                                case "图纸名称":
                                                    _titleEnt.drawingName = _text; break;
                                                case "比例":
                                                    _titleEnt.dscale = _text; break;
                                                case "客户1":
                                                    _titleEnt.customer1 = _text; break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    // A region with no text still adds an empty field to sss, so
                                    // the comma-separated fields keep one position per region.
                                    if (!hsdHas)
                                    {
                                        imeNameStr = imeNameStr + _recText.textContent + "-无;";
                                        sss = sss + ",";
                                    }

                                }
                            }

                            // Only the leading comma is removed, e.g. ",1001,Plan" becomes
                            // "1001,Plan".
                            sss = sss.StartsWith(",") ? sss.Substring(1) : sss;
                            root.AppendChild(itemElement);
                            FileInfo info1 = new FileInfo(dwgName);
                            // The last four characters are dropped to remove the extension, e.g.
                            // "plan.dwg" becomes "plan".
                            string name1 = info1.Name.Substring(0, info1.Name.Length - 4);
                            if (iscustoermName == true)
                            {

                                // The custom name is the region text with every character invalid
                                // in a file name replaced by an underscore, e.g. "1001,Plan"
                                // becomes "1001,Plan.dwg"; the drawing name is not used in this
                                // branch.
                                string customName = sss;
                                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                                {
                                    customName = customName.Replace(invalidChar, '_');
                                }
                                name1 = customName + ".dwg";
                            }
                            else
                            {
                                // The generated name is drawing name, sheet size and that size's
                                // running count, e.g. "plan_A3_2.dwg"; a frame of no listed size
                                // gets only the A5 count, e.g. "plan_3.dwg".
                                switch (dscale)
                                {
                                    case "A0":
                                        name1 = name1 + "_" + dscale + "_" + A0 + ".dwg";
                                        break;
                                    case "A1":
                                        name1 = name1 + "_" + dscale + "_" + A1 + ".dwg";
                                        break;
                                    case "A2":
                                        name1 = name1 + "_" + dscale + "_" + A2 + ".dwg";
                                        break;
                                    case "A3":
                                        name1 = name1 + "_" + dscale + "_" + A3 + ".dwg";
                                        break;
                                    case "A4":
                                        name1 = name1 + "_" + dscale + "_" + A4 + ".dwg";
                                        break;
                                    default:
                                        name1 = name1 + "_" + A5 + ".dwg";
                                        break;
                                }
                            }

                            name1 = @targetPath + "\\" + name1;
                            // The new database is created with default contents and no document
                            // attached, and is disposed after the save.
                            using (Database db3 = new Database(true, true))
                            {
                                IdMapping map = new IdMapping();

                                // The entities collected for the frame are copied into the new
                                // database, with the frame's lower-left corner as base point and
                                // duplicate symbol table records left as they are in the target.
                                db.Wblock(db3, ojids, _RecPolylines[i].pmin, DuplicateRecordCloning.Ignore);
                                // The frame file is saved in the AC1021 DWG format under
                                // targetPath.
                                db3.SaveAs(name1, Autodesk.AutoCAD.DatabaseServices.DwgVersion.AC1021);
                            }

                            // A frame reaches the title list only after its file has been saved.
                            _titleList.Add(_titleEnt);
                        }
                        catch (System.Exception e)
                        {
                            // A failing frame is reported and the loop moves on, but its counter
                            // and srlIndex were already raised, so later names and indexes skip a
                            // number.
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(e.ToString());
                        }

                    }

                    pm.Stop();
                    // The non-short-circuit & evaluates both sides; a null fpath throws at Trim
                    // and is reported by the outer catch, after all frame files have been written.
                    if (fpath.Trim().Length > 0 & _titleList.Count > 0)
                    {
                        saveDrawingListWithCustomers(fpath, _titleList);
                    }

                    // The message lists the A0 to A4 counts; frames of no listed size appear only
                    // in the total.
                    string xx = "A0x" + A0 + "A1x" + A1 + "A2x" + A2 + "A3x" + A3 + "A4x" + A4 + "=>总数" + _count;
                    ed.WriteMessage(xx);
                    ed.UpdateScreen();
                    // The transaction only read objects; committing ends it.
                    trans.Commit();



                }
            }
            catch (System.Exception e)
            {
                // Errors outside the per-frame loop, such as during frame detection, end the whole
                // run with an alert.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(e.ToString());
            }
        }
    }
}
