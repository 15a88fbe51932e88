/*
 * Splits the active drawing into one DWG file per drawing frame and collects a list of the
 * drawings. It finds closed four-vertex polylines that IsFrame accepts as frames, drops any frame
 * that sits inside another, and sorts the rest into A0–A4 sizes by their extents. For each
 * remaining frame it selects the objects inside it, reads the attributes of the first known title
 * block it finds, and reads texts from the sub-areas described by the caller's recText list. Each
 * frame's objects are written to a new file under targetPath, and the collected drawingInfo
 * entries are passed to ExportDrawingList when fpath is not blank.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.PlottingServices;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
namespace syteria
{
    //工程图明细表
    public partial class Utility
    {
        /// <summary>
        /// fpath is the list file for ExportDrawingList, targetPath is the folder for the split DWG
        /// files, iscustomer switches file naming to the texts read from the lrs areas, and lrs
        /// gives those areas as fractions of a frame's width and height. All database reads go
        /// through one transaction, which is committed only after every frame has been handled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void syteriaspls(string fpath, string targetPath, bool iscustomer, List<recText> lrs)
        {
            //设置加载配置文件
            string ss = Assembly.GetExecutingAssembly().Location;
            FileInfo assdir = new FileInfo(ss);
            ss = assdir.Directory + "\\config.xml";
            XmlDocument doc1 = new XmlDocument();
            doc1.Load(ss);
            XmlNode root1 = doc1.SelectSingleNode("Drawings");
            //设置图框
            List<String> strBlocks = new List<String>();
            List<String> strLayers = new List<String>();
            strLayers.Add("autosizeframe");
            strBlocks.Add("SyteRia-4A0N00-01");
            strBlocks.Add("SyteRia-4A0N00-02");
            strBlocks.Add("SyteRia-4A0N00-03");
            strBlocks.Add("SyteRia-4A0N00-04");
            strBlocks.Add("SyteRia-4A0N00-05");
            strBlocks.Add("SyteRia-4A0N00-06");
            // The working database and the active document's editor must belong to the same
            // drawing, because ids from editor selections are opened in a transaction on dwg.
            Database dwg = HostApplicationServices.WorkingDatabase;				//得到当前图形数据库 
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; 				//得到当前文档对象

            // The COM application object is used only for ZoomWindow, so that each frame is on
            // screen before its window selections run.
            AcadApplication acadApp = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;

            Editor ed = doc.Editor;
            //获取当前文档文件名
            String docName = doc.Name;
            try
            {
                using (Transaction trans = dwg.TransactionManager.StartTransaction())		//启动事务
                {
                    BlockTable bt = (BlockTable)trans.GetObject(dwg.BlockTableId, OpenMode.ForRead);		//以读方式打开块表
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);		//以读方式打开块表中的模型空间记录
                    //定义一个保存图框信息的集合
                    List<drawingInfo> lobj = new List<drawingInfo>();
                    //集合保存所有图框范围
                    List<Polyline> polylines = new List<Polyline>();
                    //遍历获取模型空间中的图框的范围
                    TypedValue[] tv = new TypedValue[1] {
                        new TypedValue((int)DxfCode.Start,"LWPOLYLINE")
                    };
                    SelectionFilter sf = new SelectionFilter(tv);
                    PromptSelectionResult psr = ed.SelectAll(sf);
                    // Only polylines are selected, and a drawing without any has no frames. Only
                    // closed four-vertex ones that pass IsFrame are kept as frames.
                    foreach (ObjectId oid in psr.Status == PromptStatus.OK ? psr.Value.GetObjectIds() : new ObjectId[0])
                    {
                        // Entities are opened for read only. The drawing itself is never changed,
                        // apart from the zoom and the highlight.
                        Polyline polyline = (Polyline)trans.GetObject(oid, OpenMode.ForRead);
                        if (polyline.Closed)
                        {
                            if (polyline.NumberOfVertices == 4)
                            {
                                double a = 0, b = 0;
                                if (IsFrame(polyline, out a, out b))
                                {
                                    polylines.Add(polyline);
                                }
                            }
                        }
                    }
                    //处理图框嵌套的情况
                    List<int> indexs = new List<int>();
                    // Drops frames that lie inside another frame. Only index i can be skipped, and
                    // j always runs over the later frames. For example, if frame 0 lies inside
                    // frame 1, index 0 is marked and the inner loop stops. If frame 1 lies inside
                    // frame 0, index 1 is marked and the scan goes on, so frame 0 can still
                    // swallow other frames.
                    for (int i = 0; i < polylines.Count - 1; i++)
                    {
                        if (!indexs.Contains(i))
                        {
                            Polyline polyline1 = polylines[i];
                            Point3d ptmin1 = polyline1.GeometricExtents.MinPoint;
                            Point3d ptmax1 = polyline1.GeometricExtents.MaxPoint;
                            for (int j = i + 1; j < polylines.Count; j++)
                            {
                                Polyline polyline2 = polylines[j];
                                Point3d ptmin2 = polyline2.GeometricExtents.MinPoint;
                                Point3d ptmax2 = polyline2.GeometricExtents.MaxPoint;
                                if (ptmin1.X >= ptmin2.X && ptmin1.Y >= ptmin2.Y
                                    && ptmax1.X <= ptmax2.X && ptmax1.Y <= ptmax2.Y)
                                {
                                    // When two frames have identical extents, both tests hold. The
                                    // first test wins, so the earlier index is dropped and the
                                    // later one is kept.
                                    indexs.Add(i);
                                    break;
                                }
                                else if (ptmin1.X <= ptmin2.X && ptmin1.Y <= ptmin2.Y
                                    && ptmax1.X >= ptmax2.X && ptmax1.Y >= ptmax2.Y)
                                {
                                    // A marked j is still visited later as i. The Contains check
                                    // at its loop head then skips it.
                                    indexs.Add(j);
                                }
                            }
                        }
                    }
                    //保存图纸的尺寸范围
                    string indexName = "";
                    // i1 to i5 count A0 to A4 frames, and i6 counts frames of any other size. Each
                    // count also serves as the running number in the file name for its size. iAll
                    // counts every frame that is not nested.
                    int iAll = 0, i1 = 0, i2 = 0, i3 = 0, i4 = 0, i5 = 0, i6 = 0;
                    // This is a relative tolerance of 5% on each side. For example, 1200 x 850
                    // gives |1200/1189−1| ≈ 0.009 and |850/841−1| ≈ 0.011, so the frame counts as
                    // A0.
                    double errant = 0.05;
                    ProgressMeter pm = new ProgressMeter();
                    pm.Start("Processing...");
                    // The limit includes nested frames, and the meter also advances for them
                    // before they are skipped, so the bar still reaches its end.
                    pm.SetLimit(polylines.Count);
                    for (int i = 0; i < polylines.Count; i++)//遍历所有图框轮廓
                    {
                        try
                        {
                            //获取当前遍历的Polyline以及包围框
                            pm.MeterProgress();
                            if (indexs.Contains(i))
                            {
                                continue;
                            }
                            // The frame stays highlighted after processing, because nothing in
                            // this method unhighlights it.
                            polylines[i].Highlight();
                            //图纸类型不同则需要通过范围来判断
                            string iType = "";
                            #region iType
                            // isH records whether the frame is landscape. A square frame counts as
                            // horizontal.
                            bool isH = true;
                            double dWidth = polylines[i].GeometricExtents.MaxPoint.X - polylines[i].GeometricExtents.MinPoint.X;
                            double dHeight = polylines[i].GeometricExtents.MaxPoint.Y - polylines[i].GeometricExtents.MinPoint.Y;
                            if (dWidth < dHeight)
                            {
                                isH = false;
                            }
                            // Each size test accepts either orientation, using the ISO 216 sheet
                            // sizes in millimetres. The tests run from A0 down, and the first
                            // match wins. A frame of 600 x 420 fails the A0 and A1 tests, then
                            // matches A2, since 600/594 is about 1.010 and 420/420 is 1.
                            if (Math.Abs(dWidth / 1189 - 1) <= errant && Math.Abs(dHeight / 841 - 1) <= errant
                                || Math.Abs(dWidth / 841 - 1) <= errant && Math.Abs(dHeight / 1189 - 1) <= errant)
                            {
                                i1++;
                                iType = "A0";
                            }
                            else if (Math.Abs(dWidth / 841 - 1) <= errant && Math.Abs(dHeight / 594 - 1) <= errant
                                || Math.Abs(dWidth / 594 - 1) <= errant && Math.Abs(dHeight / 841 - 1) <= errant)
                            {
                                i2++;
                                iType = "A1";
                            }
                            else if (Math.Abs(dWidth / 594 - 1) <= errant && Math.Abs(dHeight / 420 - 1) <= errant
                                || Math.Abs(dWidth / 420 - 1) <= errant && Math.Abs(dHeight / 594 - 1) <= errant)
                            {
                                i3++;
                                iType = "A2";
                            }
                            else if (Math.Abs(dWidth / 420 - 1) <= errant && Math.Abs(dHeight / 297 - 1) <= errant
                                || Math.Abs(dWidth / 297 - 1) <= errant && Math.Abs(dHeight / 420 - 1) <= errant)
                            {
                                i4++;
                                iType = "A3";
                            }
                            else if (Math.Abs(dWidth / 297 - 1) <= errant && Math.Abs(dHeight / 210 - 1) <= errant
                                || Math.Abs(dWidth / 210 - 1) <= errant && Math.Abs(dHeight / 297 - 1) <= errant)
                            {
                                i5++;
                                iType = "A4";
                            }
                            else
                            {
                                // An unrecognised size leaves iType empty. The frame is still
                                // split, and its file gets only a running number.
                                i6++;
                            }
                            iAll++;
                            #endregion
                            //创建一个drawingInfo用于保存一张图框的信息
                            drawingInfo d = new drawingInfo();
                            // d holds the values read from the lrs text areas. A title block found
                            // below creates a separate entry, d1, which gets the same dID, because
                            // lobj has not grown between the two assignments.
                            d.dID = lobj.Count + 1;
                            //设置图框包括的范围
                            ObjectIdCollection cir = new ObjectIdCollection();
                            //加入自己
                            cir.Add(polylines[i].ObjectId);
                            //二次加入框内的对象（主要是为了方便识别）
                            acadApp.ZoomWindow(polylines[i].GeometricExtents.MaxPoint.ToArray(), polylines[i].GeometricExtents.MinPoint.ToArray());
                            // The zoom just before this line puts the frame on screen, because
                            // editor window selections only see entities in the current view. The
                            // corners pass through uTl.Wcs2Ucs before they reach the editor. The
                            // crossing window also takes in objects that only partly overlap the
                            // frame.
                            PromptSelectionResult psrs = ed.SelectCrossingWindow(uTl.Wcs2Ucs(polylines[i].GeometricExtents.MinPoint),
                                uTl.Wcs2Ucs(polylines[i].GeometricExtents.MaxPoint));
                            if (psrs.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId oid in psrs.Value.GetObjectIds())
                                {
                                    if (!cir.Contains(oid))
                                    {
                                        cir.Add(oid);
                                    }
                                }
                            }
                            // ocnt starts at 1 for each frame. Because the loop breaks after the
                            // first matching title block, the sheet attribute is always written as
                            // "1".
                            int ocnt = 1;
                            XmlElement eleBlock = doc1.CreateElement("page");
                            foreach (ObjectId oid in cir)
                            {
                                // The class is compared before the object is opened, so only block
                                // references are opened.
                                if (oid.ObjectClass.Equals(RXObject.GetClass(typeof(BlockReference))))
                                {
                                    BlockReference br = (BlockReference)trans.GetObject(oid, OpenMode.ForRead);
                                    //获取块名
                                    string name = br.Name;
                                    //根据块名判断采取什么操作才能找到本次自己的属性块
                                    if (strBlocks.Contains(name))
                                    {
                                        //有就获取块的信息（信息是所有块的所有信息）
                                        //为当前图框设置其基础数据
                                        eleBlock.SetAttribute("sheet", ocnt.ToString());
                                        ocnt++;

                                        // A title block adds its own entry to lobj right away,
                                        // ahead of the frame's d entry. So lobj can hold two
                                        // entries per frame.
                                        drawingInfo d1 = new drawingInfo();
                                        d1.dID = lobj.Count + 1;
                                        d1.dSize = iType;
                                        //得到属性集合
                                        AttributeCollection attCol = br.AttributeCollection;
                                        foreach (ObjectId arId in attCol)			//获取属性对象集合
                                        {
                                            AttributeReference attRef = (AttributeReference)trans.GetObject(arId, OpenMode.ForRead);		//获取属性对象引用
                                            // Line breaks are removed from the tag, so a tag
                                            // entered on several lines still matches the names
                                            // below and becomes a single XML attribute name.
                                            string t = attRef.Tag.Replace("\n", "").Replace("\r", "");
                                            //设置XML
                                            eleBlock.SetAttribute(t, attRef.TextString);
                                            // Tags are matched in order, and the first branch that
                                            // fits decides the field. Every tag is still written
                                            // to the XML element, whatever the branch.
                                            if (t == "制图编号" || t == "图样名称1" || t.StartsWith("图样名称1"))
                                            {
                                                d1.drawingNumber = attRef.TextString;
                                            }
                                            else if (t == "图样编号" || t == "图样名称" || t == "图样名称2" || t.StartsWith("图样名称2") ||
                                                t.StartsWith("名称") || t.StartsWith("图样名称3"))
                                            {
                                                d1.drawingName = attRef.TextString;
                                            }
                                            else if (t == "设计阶段" || t == "里程碑" || t.StartsWith("图样状态"))
                                            {
                                                d1.dMaterial = attRef.TextString;
                                            }
                                            else if (t == "版本" || t.StartsWith("版本"))
                                            {
                                                d1.dGravity = attRef.TextString;
                                            }
                                        }
                                        //添加到保存图框明细的集合当中去
                                        lobj.Add(d1);
                                        // Only the first title block found in the selection is
                                        // read. Other matching blocks inside the same frame are
                                        // ignored.
                                        break;
                                    }
                                }
                            }
                            //为当前的图框遍历@Format 类型的文本或者多段文本
                            string cusstr = "";
                            for (int j = 0; j < lrs.Count; j++)
                            {
                                // Each recText gives its area as fractions of the frame. For
                                // example, min (0.8, 0) and max (1, 0.1) on a 420 x 297 frame give
                                // a window from MinPoint+(336, 0) to MinPoint+(420, 29.7).
                                recText rt = lrs[j];
                                //查找当前图框明细表是否存在
                                Point3d ptMin = polylines[i].GeometricExtents.MinPoint.Add(new Vector3d(dWidth * rt.minScaleX, dHeight * rt.minScaleY, 0));
                                Point3d ptMax = polylines[i].GeometricExtents.MinPoint.Add(new Vector3d(dWidth * rt.maxScaleX, dHeight * rt.maxScaleY, 0));
                                //创建过滤器，过滤器可以保存查询文字的条件
                                TypedValue[] tvs = new TypedValue[1] {
                                    new TypedValue((int)DxfCode.Start,"TEXT,MTEXT")
                                };
                                SelectionFilter filter = new SelectionFilter(tvs);
                                //保存是否有结果
                                bool isGood = false;
                                // If an area holds several texts, each one is handled in turn.
                                // Later texts overwrite the XML attribute and the d field, but
                                // every text is appended to indexName and cusstr.
                                PromptSelectionResult psr1 = ed.SelectCrossingWindow(uTl.Wcs2Ucs(ptMin), uTl.Wcs2Ucs(ptMax), filter);
                                if (psr1.Status == PromptStatus.OK)
                                {
                                    foreach (ObjectId oid in psr1.Value.GetObjectIds())
                                    {
                                        Entity temp = (Entity)trans.GetObject(oid, OpenMode.ForRead);
                                        string tempStr = "";
                                        //判断是哪种类型的文本
                                        if (temp is MText)
                                        {
                                            MText mt = (MText)temp;
                                            // indexName is never cleared, so it grows across all
                                            // frames in the form textContent&value#. MText.Text
                                            // gives the plain text without formatting codes.
                                            indexName = indexName + rt.textContent + "&" + mt.Text + "#";
                                            eleBlock.SetAttribute(rt.imeName, mt.Text);
                                            isGood = true;
                                            tempStr = mt.Text;
                                            cusstr = cusstr + "#" + tempStr;
                                        }
                                        else if (temp is DBText)
                                        {
                                            DBText dBText = (DBText)temp;
                                            indexName = indexName + rt.textContent + "&" + dBText.TextString + "#";
                                            eleBlock.SetAttribute(rt.imeName, dBText.TextString);
                                            isGood = true;
                                            tempStr = dBText.TextString;
                                            cusstr = cusstr + "#" + tempStr;
                                        }
                                        // tempStr stays empty for a selected entity that is
                                        // neither MText nor DBText, and that empty value is still
                                        // stored for the matching imeName.
                                        switch (rt.imeName)
                                        {
                                            case "图样编号":
                                                d.drawingNumber = tempStr;
                                                break;
                                            case "图样名称":
                                                d.drawingName = tempStr;
                                                break;
                                            case "图样类型":
                                                d.dMaterial = tempStr;
                                                break;
                                            case "版本":
                                                d.version = tempStr;
                                                break;
                                            case "比例":
                                                d.dscale = tempStr;
                                                break;
                                            case "设计":
                                                d.drawer = tempStr;
                                                break;
                                            case "设计日期":
                                                d.drawdate = tempStr;
                                                break;
                                            case "customer1":
                                                d.customer1 = tempStr;
                                                break;
                                            case "customer2":
                                                d.customer2 = tempStr;
                                                break;
                                            case "customer3":
                                                d.customer3 = tempStr;
                                                break;
                                            case "customer4":
                                                d.customer4 = tempStr;
                                                break;
                                            case "customer5":
                                                d.customer5 = tempStr;
                                                break;
                                            case "customer6":
                                                d.customer6 = tempStr;
                                                break;
                                            case "customer7":
                                                d.customer7 = tempStr;
                                                break;
                                            case "customer8":
                                                d.customer8 = tempStr;
                                                break;
                                            case "customer9":
                                                d.customer9 = tempStr;
                                                break;
                                            case "customer10":
                                                d.customer10 = tempStr;
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    isGood = false;
                                }
                                //没有则注释@Format设置上去未来方便统计
                                if (!isGood)
                                {
                                    // Each area without text still adds a '#' to cusstr, which
                                    // keeps positions fixed. For example, areas yielding "A",
                                    // nothing and "B" build "#A##B", which becomes "A##B" once the
                                    // leading '#' is stripped.
                                    indexName = indexName + rt.textContent + "&" + "#";
                                    cusstr = cusstr + "#"; //未能识别的部分
                                }
                            }
                            //去掉字段开头的#
                            cusstr = cusstr.StartsWith("#") ? cusstr.Substring(1) : cusstr;
                            //添加临时对象到XML元素
                            root1.AppendChild(eleBlock);
                            //保存块引用和自己为图纸副本
                            string iName = new FileInfo(docName).Name.Substring(0, new FileInfo(docName).Name.Length - 4);
                            // In customer mode, the file name is the joined area texts, with any
                            // character that is not valid in a file name replaced by '_'. Frames
                            // with identical texts give the same path.
                            if (iscustomer)
                            {
                                iName = cusstr;
                                foreach (char c in Path.GetInvalidFileNameChars())
                                {
                                    iName = iName.Replace(c, '_');
                                }
                            }
                            else
                            {
                                // The base name is the document file name without its last four
                                // characters. The counter was already incremented, so for plan.dwg
                                // the third A3 frame becomes plan-A3-3.
                                switch (iType)
                                {
                                    case "A0":
                                        iName = iName + "-" + "A0" + "-" + i1;
                                        break;
                                    case "A1":
                                        iName = iName + "-" + "A1" + "-" + i2;
                                        break;
                                    case "A2":
                                        iName = iName + "-" + "A2" + "-" + i3;
                                        break;
                                    case "A3":
                                        iName = iName + "-" + "A3" + "-" + i4;
                                        break;
                                    case "A4":
                                        iName = iName + "-" + "A4" + "-" + i5;
                                        break;
                                    default:
                                        iName = iName + "-" + i6;
                                        break;
                                }
                            }

                            // Both orientations produce the same path under targetPath.
                            if (isH)
                            {
                                iName = targetPath + "\\" + iName + ".dwg";
                            }
                            else
                            {
                                iName = targetPath + "\\" + iName + ".dwg";
                            }
                            // The new database is created with default content, so that Wblock has
                            // a target. It is disposed after the save.
                            using (Database db = new Database(true, true))
                            {
                                IdMapping map = new IdMapping();
                                // Wblock copies the frame and everything selected with it, using
                                // the frame's lower-left corner as the base point. Records that
                                // already exist in the target are ignored.
                                dwg.Wblock(db, cir, polylines[i].GeometricExtents.MinPoint, DuplicateRecordCloning.Ignore);
                                db.SaveAs(iName, DwgVersion.Current);
                            }
                            // d is added only after a successful save. If anything earlier for
                            // this frame throws, the catch skips it, but any title block entry
                            // already added for this frame stays in lobj.
                            lobj.Add(d);
                        }
                        catch (System.Exception ex)
                        {
                            // The alert is shown and processing continues with the next frame.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.ToString());
                        }
                    }
                    // The meter is stopped only on the normal path. An exception outside the
                    // per-frame catch leaves it running.
                    pm.Stop();
                    //保存图框明细表
                    if (fpath.Trim().Length > 0 && lobj.Count > 0)
                    {
                        // The list is written only when a path is given and at least one entry was
                        // collected.
                        ExportDrawingList(fpath, lobj);
                    }
                    String strInfo;
                    // The summary counts frames that are not nested by size. Frames of other sizes
                    // are included only in the total.
                    strInfo = "A0：" + i1.ToString()
                         + " A1：" + i2.ToString()
                         + " A2：" + i3.ToString()
                         + " A3：" + i4.ToString()
                         + " A4：" + i5.ToString()
                         + " 总计：" + iAll.ToString()
                         + "\n";
                    ed.WriteMessage(strInfo);
                    // The commit comes after the files are saved and the list is exported. Any
                    // failure before this point goes to the outer catch instead.
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // Failures outside a single frame, such as a missing config.xml, end the whole run
                // with one alert.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.ToString());
            }
        }
    }
}
