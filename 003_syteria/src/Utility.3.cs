/*
 * Splits the active AutoCAD drawing into one DWG file per drawing frame and gathers each frame's
 * title data along the way. Closed four-vertex lightweight polylines that pass judgeShape count as
 * frames, any frame lying inside another is dropped, and each remaining frame is sized against
 * A0–A4 with a 5% tolerance. For each frame, the entities crossing its extents are collected, the
 * first listed title-block reference supplies attribute values, and text found in the regions
 * described by lrs fills further fields and builds a comma-joined key. The collected entities are
 * written out with Wblock under a name built from that key or from the source file name, size and
 * count. Each frame also gets a pic element under the loaded XML template. When fpath is not
 * blank, the rows go to saveDrawingListWithCustomers. All reads happen in one transaction on the
 * working database, and a failing frame is reported and skipped.
 */
using syteria;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace syteria
{
    public partial class Utility
    {
        /// <summary>
        /// Runs against whatever drawing is active when called. It zooms the view, highlights
        /// frames and writes files into targetPath, so it has visible and on-disk side effects
        /// beyond its row list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void syteriaspls(string fpath, string targetPath, bool iscustomer, List<recText> lrs)
        {
            //取XML模板文件
            string cfgFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var di = new System.IO.FileInfo(cfgFile);
            // The template is expected next to the executing assembly, as drawings.xml in the same
            // folder.
            cfgFile = di.Directory + "/drawings.xml";
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the template are not
            // fetched.
            doc.XmlResolver = null;
            // Load runs before the try block, so a missing or malformed drawings.xml propagates to
            // the caller instead of appearing in an alert.
            doc.Load(cfgFile);
            // Every frame's pic element is appended under this node later in the loop.
            XmlNode root = doc.SelectSingleNode("/program/iments");
            //获取要统计的块名
            List<string> blockLst = new List<string>(), printFmt = new List<string>();
            printFmt.Add("不计量");
            // A block reference counts as a title block only if its block table record name is
            // exactly one of these names.
            blockLst.Add("标题栏-A0");
            blockLst.Add("标题栏-A1");
            blockLst.Add("标题栏-A2");
            blockLst.Add("标题栏-A3");
            blockLst.Add("标题栏-A4横向");
            blockLst.Add("标题栏-A4竖向");
            //取得活动文件
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            Document doc1 = Application.DocumentManager.MdiActiveDocument;
            AcadApplication app = (AcadApplication)Application.AcadApplication;
            Editor ed = doc1.Editor;
            // The document's file name is used later as the base for output names when not in
            // customer mode.
            String curFileName = doc1.Name;
            try
            {
                // Every object below is opened ForRead inside this single transaction, which stays
                // open until all frames are written.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // 当前图形数据库的模型空间块表记录.
                    BlockTable acBlkTbl;
                    acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    List<drawingInfo> drawings = new List<drawingInfo>();
                    List<Polyline> closePolyLines = new List<Polyline>();

                    //找出符合要求的封闭多段线即图签的边框
                    TypedValue[] TvFilter = { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") };
                    SelectionFilter Sfilter = new SelectionFilter(TvFilter);
                    // A status other than OK, including an empty result, falls back to an empty id
                    // array, so the loop simply does nothing.
                    PromptSelectionResult Psr = ed.SelectAll(Sfilter);
                    foreach (ObjectId obj in Psr.Status == PromptStatus.OK ? Psr.Value.GetObjectIds() : new ObjectId[0])
                    { 
                        // The cast cannot fail on a mismatched type because the filter admits only
                        // LWPOLYLINE entities.
                        Polyline polyLine = (Polyline)acTrans.GetObject(obj, OpenMode.ForRead);
                        // Rectangle candidates must be closed with exactly four vertices and also
                        // pass judgeShape; the width and height it outputs are not used here.
                        if (polyLine.Closed && polyLine.NumberOfVertices == 4)
                        {
                            double w = 0, h = 0;
                            if (judgeShape(polyLine, out w, out h))
                            {
                                closePolyLines.Add(polyLine);
                            }
                        }
                    }
                    // Indices of frames enclosed by another frame. Example: outer (0,0)-(1200,850)
                    // at index 0 and inner (10,10)-(1190,840) at index 1 leads to index 1 being
                    // marked, so only the outer one is processed.
                    List<int> toRemoveIndex = new List<int>();
                    // The last index is never an outer index because it has no later partner, but
                    // it is still tested as j against every earlier frame.
                    for (int i = 0; i < closePolyLines.Count - 1; i++)
                    {
                        if (!toRemoveIndex.Contains(i))
                        {
                            var polyLine1 = closePolyLines[i];
                            var min11 = polyLine1.GeometricExtents.MinPoint;
                            var max11 = polyLine1.GeometricExtents.MaxPoint;
                            for (int j = i + 1; j < closePolyLines.Count; j++)
                            {
                                var polyLine2 = closePolyLines[j];
                                var min22 = polyLine2.GeometricExtents.MinPoint;
                                var max22 = polyLine2.GeometricExtents.MaxPoint;
                                // Frame i lies inside frame j, and equal extents also land here.
                                // So i is dropped, and its remaining comparisons are skipped.
                                if (min11.X >= min22.X && min11.Y >= min22.Y && max11.X <= max22.X && max11.Y <= max22.Y)
                                {
                                    toRemoveIndex.Add(i);
                                    break;
                                }
                                else if (min11.X <= min22.X && min11.Y <= min22.Y && max11.X >= max22.X && max11.Y >= max22.Y)
                                {
                                    // Here frame j lies inside frame i. Marking j also makes it
                                    // skipped when it later comes up as the outer index.
                                    toRemoveIndex.Add(j);
                                }
                            }
                        }
                    }
                    //去除图签的边框中有被他框起来的，实现图框从最外部（相对不同图级的外层）开始从外往里分

                    string drawingDetails = "";
                    int a0 = 0, a1 = 0, a2 = 0, a3 = 0, total = 0, a4s = 0, other = 0;
                    // A relative tolerance: a side matches a sheet length when side/length is
                    // within 1 ± 0.05.
                    double precision = 0.05;
                    ProgressMeter pm = new ProgressMeter();
                    pm.Start("正在计算图纸张数，请稍候... ");
                    // The limit includes frames that will be skipped, because the meter is
                    // advanced before the skip test.
                    pm.SetLimit(closePolyLines.Count);
                    //对于每个符合要求的封闭多段线
                    for (int i = 0; i < closePolyLines.Count; i++)
                    {
                        try
                        {
                            pm.MeterProgress();
                            //如果是之前判断为应该去除的，则跳过
                            if (toRemoveIndex.Contains(i))
                            {
                                continue;
                            }

                            closePolyLines[i].Highlight();
                            string size = "";
                            // Size comes from the axis-aligned extents of the polyline, so only
                            // its bounding box matters, not its vertex order.
                            double width = closePolyLines[i].GeometricExtents.MaxPoint.X - closePolyLines[i].GeometricExtents.MinPoint.X;
                            double height = closePolyLines[i].GeometricExtents.MaxPoint.Y - closePolyLines[i].GeometricExtents.MinPoint.Y;
                            // Each size accepts either orientation. Example: 1200 × 850 gives
                            // 1200/1189−1 ≈ 0.009 and 850/841−1 ≈ 0.011, both within 0.05, so the
                            // frame is A0.
                            if ((Math.Abs(width / 1189 - 1) <= precision && Math.Abs(height / 841 - 1) <= precision) ||
                                (Math.Abs(width / 841 - 1) <= precision && Math.Abs(height / 1189 - 1) <= precision))
                            {
                                a0++;
                                size = "A0";
                            }
                            else if ((Math.Abs(width / 841 - 1) <= precision && Math.Abs(height / 594 - 1) <= precision) ||
                                (Math.Abs(width / 594 - 1) <= precision && Math.Abs(height / 841 - 1) <= precision))
                            {
                                a1++;
                                size = "A1";
                            }
                            else if ((Math.Abs(width / 594 - 1) <= precision && Math.Abs(height / 420 - 1) <= precision) ||
                                (Math.Abs(width / 420 - 1) <= precision && Math.Abs(height / 594 - 1) <= precision))
                            {
                                a2++;
                                size = "A2";
                            }
                            else if ((Math.Abs(width / 420 - 1) <= precision && Math.Abs(height / 297 - 1) <= precision) ||
                                (Math.Abs(width / 297 - 1) <= precision && Math.Abs(height / 420 - 1) <= precision))
                            {
                                a3++;
                                size = "A3";
                            }
                            else if ((Math.Abs(width / 297 - 1) <= precision && Math.Abs(height / 210 - 1) <= precision) ||
                                (Math.Abs(width / 210 - 1) <= precision && Math.Abs(height / 297 - 1) <= precision))

                            {
                                a4s++;
                                size = "A4";
                            }
                            else
                            {
                                // Frames matching no sheet size are still processed and saved;
                                // only their counter differs.
                                other++;
                            }
                            // total counts every non-enclosed frame, including those counted as
                            // other.
                            total++;

                            drawingInfo treatment_w = new drawingInfo();
                            // The row number is one more than the rows added so far, so it depends
                            // on how many earlier frames produced a row.
                            treatment_w.dID = drawings.Count + 1;

                            //真正识别框体内文字的地方
                            //每一个符合要求的封闭多段线内所有文字
                            ObjectIdCollection attColl = new ObjectIdCollection();
                            // The frame itself goes in first so it is written out along with its
                            // contents.
                            attColl.Add(closePolyLines[i].ObjectId);
                            double[] max = closePolyLines[i].GeometricExtents.MaxPoint.ToArray();
                            double[] min = closePolyLines[i].GeometricExtents.MinPoint.ToArray();
                            // Crossing-window selection only finds what is in view, so the view is
                            // zoomed to the frame before selecting.
                            app.ZoomWindow(max, min);
                            // No filter is given, so everything touching the frame box is taken,
                            // including entities that merely cross its edge from outside.
                            PromptSelectionResult result = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(closePolyLines[i].GeometricExtents.MinPoint), CoordinateConverter.Wcs2Ucs(closePolyLines[i].GeometricExtents.MaxPoint));
                            if (result.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId tid in result.Value.GetObjectIds())
                                {
                                    // The crossing selection also returns the frame itself, and
                                    // this check stops it being added twice.
                                    if (!attColl.Contains(tid))
                                    {
                                        attColl.Add(tid);
                                    }
                                }
                            }

                            int postion = 1;
                            XmlElement pic = doc.CreateElement("pic");
                            foreach (ObjectId id in attColl)
                            {

                                Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                                if (ent is BlockReference)
                                {
                                    BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForRead);
                                    //获取图块名称
                                    BlockTableRecord blkRecord = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                                    string realBlockName = blkRecord.Name;
                                    // Only the first matching title block in selection order is
                                    // used, because the loop breaks after reading it.
                                    if (blockLst.Contains(realBlockName))
                                    {
                                        pic.SetAttribute("position", postion.ToString());
                                        postion++;

                                        // The title block fills the frame's own row.
                                        drawingInfo treatment = treatment_w;
                                        // This is the same number set at creation, since no row is
                                        // added between the two points.
                                        treatment.dID = drawings.Count + 1;
                                        treatment.dSize = size;


                                        AttributeCollection attCollection = br.AttributeCollection;
                                        foreach (ObjectId objid in attCollection)
                                        {
                                            AttributeReference attEnt = (AttributeReference)acTrans.GetObject(objid, OpenMode.ForRead);
                                            // Tag markers are stripped so that, for example, a tag
                                            // of 图号（ime） matches the plain 图号 checks below; the
                                            // stripped tag also names the pic attribute.
                                            string keyValue = attEnt.Tag.Replace("（ime）", "").Replace("（compaire）", "");
                                            pic.SetAttribute(keyValue, attEnt.TextString);
                                            // The tag decides which field receives the text:
                                            // 图号-style tags go to drawingNumber, name tags to
                                            // drawingName, 比例-style tags to dMaterial and
                                            // 签署号-style tags to dGravity. Unmatched tags only
                                            // reach the XML.
                                            if (keyValue == "图号" || keyValue == "图纸图号" || keyValue.StartsWith("筑利建图号"))
                                            {
                                                treatment.drawingNumber = attEnt.TextString;
                                            }
                                            else if (keyValue == "图名" || keyValue == "图纸名称" || keyValue == "工程名称" || keyValue.StartsWith("设计总称") || keyValue.StartsWith("筑利建图名") || keyValue.StartsWith("字母编号"))
                                            {
                                                treatment.drawingName = attEnt.TextString;
                                            }
                                            else if (keyValue == "比例" || keyValue == "图纸比例" || keyValue.StartsWith("筑利建比例"))
                                            {
                                                treatment.dMaterial = attEnt.TextString;
                                            }
                                            else if (keyValue == "签署号" || keyValue.StartsWith("筑利建修改"))
                                            {
                                                treatment.dGravity = attEnt.TextString;
                                            }
                                        }
                                        // The row is added as soon as a title block is read,
                                        // before the region text below is processed.
                                        drawings.Add(treatment);
                                        break;
                                    }
                                }
                            }

                            //真正识别框体内文字的地方－结束

                            //根据ini中配置的xml转换关系对数据进行整理，形成xml对象
                            string drawXmlContent = "";
                            // Each recText entry describes one rectangular region of the frame,
                            // given as fractions of its width and height.
                            for (int j = 0; j < lrs.Count; j++)
                            {
                                var treat = lrs[j];
                                // Example: with minScaleX 0.8, maxScaleX 1.0 and a 420-wide frame,
                                // the region runs from min.X+336 to min.X+420; Y works the same
                                // way with height.
                                Point3d start1 = closePolyLines[i].GeometricExtents.MinPoint.Add(new Vector3d(width * treat.minScaleX, height * treat.minScaleY, 0));
                                Point3d end1 = closePolyLines[i].GeometricExtents.MinPoint.Add(new Vector3d(width * treat.maxScaleX, height * treat.maxScaleY, 0));
                                TypedValue[] TvFilter2 = { new TypedValue((int)DxfCode.Start, "TEXT,MTEXT") };
                                SelectionFilter Sfilter2 = new SelectionFilter(TvFilter2);
                                bool containFlag = false;
                                // The crossing test means text only partly inside the region still
                                // counts.
                                PromptSelectionResult psr1 = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(start1), CoordinateConverter.Wcs2Ucs(end1), Sfilter2);
                                if (psr1.Status == PromptStatus.OK)
                                {
                                    foreach (ObjectId objID in psr1.Value.GetObjectIds())
                                    {
                                        Entity entity = (Entity)acTrans.GetObject(objID, OpenMode.ForRead);
                                        string content = "";
                                        if (entity is MText)
                                        {
                                            MText mText = (MText)entity;
                                            drawingDetails = drawingDetails + treat.textContent + "--" + mText.Contents + "--";
                                            // With several texts in one region, each one
                                            // overwrites this attribute, so only the last one
                                            // remains.
                                            pic.SetAttribute(treat.imeName, mText.Contents);
                                            containFlag = true;
                                            // The MText value is passed through GetMTextContents2
                                            // before use, while the pic attribute keeps the raw
                                            // contents.
                                            content = CoordinateConverter.GetMTextContents2(mText.Contents);
                                            drawXmlContent += "," + content;
                                        }
                                        else if (entity is DBText)
                                        {
                                            DBText mText = (DBText)entity;
                                            drawingDetails = drawingDetails + treat.textContent + "--" + mText.TextString + "--";
                                            pic.SetAttribute(treat.imeName, mText.TextString);
                                            containFlag = true;
                                            content = mText.TextString;
                                            drawXmlContent += "," + content;
                                        }
                                        // content holds only the current entity's text, so when a
                                        // region has several texts the last one decides the field.
                                        switch (treat.imeName)//处理置入drawings中的特定值
                                        {
                                            case "图名":
                                            case "工程名称":
                                                treatment_w.drawingName = content;
                                                break;
                                            case "比例":
                                                treatment_w.dscale = content;
                                                break;
                                            case "甲方":
                                                treatment_w.customer1 = content;
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    containFlag = false;
                                }
                                // An empty region still adds a comma, so drawXmlContent keeps one
                                // slot per lrs entry when each region holds at most one text.
                                if (!containFlag)
                                {
                                    drawingDetails = drawingDetails + treat.textContent + "--无--";
                                    drawXmlContent += ",";
                                }
                            }
                            // Example: regions holding a, nothing and c give ",a,,c", which
                            // becomes "a,,c"; an empty first region gives ",,b" and then ",b".
                            drawXmlContent = drawXmlContent.StartsWith(",") ? drawXmlContent.Substring(1) : drawXmlContent;//去掉第一个开始的逗号

                            root.AppendChild(pic);//置入xml对象中

                            System.IO.FileInfo file = new System.IO.FileInfo(curFileName);
                            // The last four characters are dropped, so "plan.dwg" becomes "plan".
                            string filename = file.Name.Substring(0, file.Name.Length - 4);
                            // In customer mode the name is the comma-joined region text, so
                            // "A/B,C" becomes "A_B,C.dwg". Frames with identical region text map
                            // to the same path.
                            if (iscustomer)
                            {
                                // Characters not allowed in file names become '_'.
                                filename = string.Join("_", drawXmlContent.Split(System.IO.Path.GetInvalidFileNameChars())) + ".dwg";
                            }
                            else
                            {
                                // Counters were already incremented for this frame, so the number
                                // is its ordinal within its size. For example, the second A1 frame
                                // becomes "plan_A1_2.dwg" and the third unmatched frame
                                // "plan_3.dwg".
                                switch (size)
                                {
                                    case "A0":
                                        filename = filename + "_" + size + "_" + a0 + ".dwg";
                                        break;
                                    case "A1":
                                        filename = filename + "_" + size + "_" + a1 + ".dwg";
                                        break;
                                    case "A2":
                                        filename = filename + "_" + size + "_" + a2 + ".dwg";
                                        break;
                                    case "A3":
                                        filename = filename + "_" + size + "_" + a3 + ".dwg";
                                        break;
                                    case "A4":
                                        filename = filename + "_" + size + "_" + a4s + ".dwg";
                                        break;
                                    default:
                                        filename = filename + "_" + other + ".dwg";
                                        break;
                                }
                            }

                            //保存文件
                            filename = targetPath + "\\" + filename;
                            // A new default database with no document attached receives the copied
                            // entities and is disposed after saving.
                            using (Database db2 = new Database(true, true))
                            {
                                IdMapping idMap = new IdMapping();
                                // Copies the frame and every entity collected for it, using the
                                // frame's lower-left corner as the base point. Conflicting named
                                // records already present in the target are ignored.
                                db.Wblock(db2, attColl, closePolyLines[i].GeometricExtents.MinPoint, DuplicateRecordCloning.Ignore);
                                db2.SaveAs(filename, DwgVersion.Current);
                            }

                            // A frame with a title block already has its row.
                            if (!drawings.Contains(treatment_w))
                            {
                                // This runs after the save, so a frame whose save throws gets no
                                // row here; it has one only if its title block added it earlier.
                                drawings.Add(treatment_w);
                            }

                        }
                        catch (System.Exception ex)
                        {
                            // Catching per frame lets the loop continue; size counters already
                            // incremented for a failed frame stay counted.
                            Application.ShowAlertDialog(ex.ToString());
                        }
                    }

                    pm.Stop();
                    // The row list is written only when a non-blank path was given and at least
                    // one row was collected.
                    if (fpath.Trim().Length > 0 & drawings.Count > 0)
                    {
                        saveDrawingListWithCustomers(fpath, drawings);
                    }
                    // Frames counted as other appear only in total, so total can exceed the sum of
                    // the listed sizes.
                    string result1 = "A0:" + a0 + ",A1:" + a1 + ",A2:" + a2 + ",A3:" + a3 + ",A4竖:" + a4s + ",共" + total + "个图纸尺寸";
                    ed.WriteMessage(result1);
                    // The commit comes after all files are saved and the summary is shown, ending
                    // the single read transaction.
                    acTrans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // This catches failures outside the per-frame handler, such as the initial
                // selection, the meter or writing the row list.
                Application.ShowAlertDialog(ex.ToString());
            }
        }
    }
}
