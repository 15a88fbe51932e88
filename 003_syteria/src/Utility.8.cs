/*
 * Exports drawing frames and a drawing list. exportFiles walks a list of frame rectangles given by
 * drawingInfo pmin/pmax. It sorts each frame by size against the A0–A4 sheet dimensions, zooms to
 * it and collects the entities crossing it. With Wblock it writes them to a separate DWG in the
 * chosen folder, named from the current drawing plus the size and a per-size counter. Then, if a
 * file path is given, it fills a copy of the template workbook from the same list. The two
 * saveDrawingList helpers write that workbook on their own, and judgeShape tests whether a
 * polyline's first four vertices form an axis-aligned rectangle and returns its side lengths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using acadApp = Autodesk.AutoCAD.Interop.AcadApplication;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace syteria
{
    public partial class Utility
    {
        //矩形框选
        public static void exportFiles(string folderpath, string filepath, List<drawingInfo> lsdi)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            acadApp app = (acadApp)Application.AcadApplication;
            // Each part runs only when its path is not empty. Passing "" for folderpath skips the
            // DWG export, and "" for filepath skips the workbook.
            if (folderpath != "")
            {

                // Counters per sheet size. Each one is incremented before its value goes into a
                // file name, so the first A3 frame gets the suffix _A3_1 and numbering for every
                // size starts at 1.
                int total = 0;
                int druawing1 = 0;
                int druawing2 = 0;
                int druawing3 = 0;
                int druawing4 = 0;
                int druawing5 = 0;
                int druawingother = 0;
                // Relative tolerance: a side matches a nominal size when side/nominal is within 5%
                // of 1. For a 1200 x 840 frame, 1200/1189-1 ≈ 0.009 and 840/841-1 ≈ -0.001, so it
                // counts as A0.
                double diff = 0.05;
                Database dbDoc = HostApplicationServices.WorkingDatabase;

                // One transaction spans the whole loop and is committed after the progress meter
                // stops. The source objects are opened only for reading.
                using (Transaction trans = dbDoc.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(dbDoc.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr =
                        (BlockTableRecord)trans.GetObject(dbDoc.CurrentSpaceId, OpenMode.ForRead);


                    // Reused for every frame and cleared before each selection, so entities of a
                    // previous frame are not written into the next file.
                    ObjectIdCollection tempIds = new ObjectIdCollection();

                    ProgressMeter pm = new ProgressMeter();
                    pm.Start("正在处理，请稍等...");
                    pm.SetLimit(lsdi.Count);

                    for (int i = 0; i < lsdi.Count; i++)
                    {
                        // An AutoCAD runtime error in one frame shows an alert, and the loop then
                        // moves on to the next frame. Other exception types are not caught here.
                        try
                        {
                            pm.MeterProgress();
                            string dringtype = "";
                            // Width and height of the frame in drawing units. The nominal sizes
                            // below are millimetres, so a frame drawn at another scale falls into
                            // the "other" group.
                            double x = lsdi[i].pmax.X - lsdi[i].pmin.X;
                            double y = lsdi[i].pmax.Y - lsdi[i].pmin.Y;
                            // Each test accepts both landscape and portrait orientation, and the
                            // first matching branch wins. A frame that matches none of A0–A4 only
                            // increments the "other" counter and keeps an empty type.
                            if (Math.Abs(x / 1189 - 1) <= diff && Math.Abs(y / 841 - 1) <= diff || Math.Abs(x / 841 - 1) <= diff && Math.Abs(y / 1189 - 1) <= diff)
                            {
                                druawing1++;
                                dringtype = "A0";
                            }
                            else if (Math.Abs(x / 841 - 1) <= diff && Math.Abs(y / 594 - 1) <= diff || Math.Abs(x / 594 - 1) <= diff && Math.Abs(y / 841 - 1) <= diff)
                            {
                                druawing2++;
                                dringtype = "A1";
                            }
                            else if (Math.Abs(x / 594 - 1) <= diff && Math.Abs(y / 420 - 1) <= diff || Math.Abs(x / 420 - 1) <= diff && Math.Abs(y / 594 - 1) <= diff)
                            {
                                druawing3++;
                                dringtype = "A2";
                            }
                            else if (Math.Abs(x / 420 - 1) <= diff && Math.Abs(y / 297 - 1) <= diff || Math.Abs(x / 297 - 1) <= diff && Math.Abs(y / 420 - 1) <= diff)
                            {
                                druawing4++;
                                dringtype = "A3";
                            }
                            else if (Math.Abs(x / 297 - 1) <= diff && Math.Abs(y / 210 - 1) <= diff || Math.Abs(x / 210 - 1) <= diff && Math.Abs(y / 297 - 1) <= diff)
                            {
                                druawing5++;
                                dringtype = "A4";
                            }
                            else
                            {
                                druawingother++;
                            }
                            total++;

                            double[] pmin = lsdi[i].pmin.ToArray();
                            double[] pmax = lsdi[i].pmax.ToArray();
                            // The view is zoomed onto the frame before selecting, because Editor
                            // window selection only picks up entities that are shown on screen.
                            app.ZoomWindow(pmin, pmax);

                            tempIds.Clear();


                            // Selection corners are taken in UCS, so the stored WCS corners are
                            // converted first. If the selection fails or finds nothing, tempIds
                            // stays empty.
                            PromptSelectionResult psr = ed.SelectCrossingWindow(
                                    CoordinateConverter.Wcs2Ucs(lsdi[i].pmin), CoordinateConverter.Wcs2Ucs(lsdi[i].pmax));
                            if (psr.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId id in (psr.Value).GetObjectIds())
                                    tempIds.Add(id);
                            }
 
                            FileInfo fi = new FileInfo(dbDoc.Filename);
                            // Drops the last four characters of the current drawing's file name,
                            // which is the ".dwg" extension: "plan.dwg" becomes "plan".
                            string newFileName = fi.Name.Substring(0, fi.Name.Length - 4);
                            // Builds, for example, "plan_A1_2.dwg" for the second A1 frame. Frames
                            // of no standard size get a name like "plan_3.dwg", using the running
                            // "other" count.
                            switch (dringtype)
                            {
                                case "A0":
                                    newFileName = newFileName + "_" + dringtype + "_" + druawing1 + ".dwg";
                                    break;
                                case "A1":
                                    newFileName = newFileName + "_" + dringtype + "_" + druawing2 + ".dwg";
                                    break;
                                case "A2":
                                    newFileName = newFileName + "_" + dringtype + "_" + druawing3 + ".dwg";
                                    break;
                                case "A3":
                                    newFileName = newFileName + "_" + dringtype + "_" + druawing4 + ".dwg";
                                    break;
                                case "A4":
                                    newFileName = newFileName + "_" + dringtype + "_" + druawing5 + ".dwg";
                                    break;
                                default:
                                    newFileName = newFileName + "_" + druawingother + ".dwg";
                                    break;
                            }
                            newFileName = folderpath + "\\" + newFileName;

                            // A new database with default objects that is not opened as a
                            // document. The using block disposes it once the file has been saved.
                            Database destinationDb = new Database(true, true);
                            using (destinationDb)
                            {
                                IdMapping x_map = new IdMapping();
                                // Copies the selected entities and the records they depend on into
                                // the new database, with the frame's lower-left corner as its base
                                // point. Records that already exist in the target are left as they
                                // are.
                                dbDoc.Wblock(destinationDb, tempIds, lsdi[i].pmin, DuplicateRecordCloning.Ignore);
                                destinationDb.SaveAs(newFileName, DwgVersion.Current);
                            }

                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception e)
                        {
                            Application.ShowAlertDialog(e.ToString());
                        }
                    }
                    pm.Stop();
                    trans.Commit();
                }
            }

            //导出EXC
            if (filepath != "")
            {
                try
                {
                    // The template is read from GlobalV.folderPath and never overwritten. The
                    // filled rows reach filepath only through SaveAs.
                    string pathExcel = GlobalV.folderPath + "\\基础模板.xlsx";
                    FileInfo file1 = new FileInfo(pathExcel);
                    using (ExcelPackage package = new ExcelPackage(file1))
                    {
                        ExcelWorksheet worksheet1 = package.Workbook.Worksheets[1];

                        // Data starts at row 2, so the template's first row stays untouched. List
                        // item n goes to row n+2, and columns 1–6 take dID, drawingNumber,
                        // drawingName, dMaterial, dGravity and dSize.
                        for (int row = 0; row < lsdi.Count; row++)
                        {
                            var td = lsdi[row];
                            worksheet1.Cells[row + 2, 1].Value = td.dID;
                            worksheet1.Cells[row + 2, 2].Value = td.drawingNumber;
                            worksheet1.Cells[row + 2, 3].Value = td.drawingName;
                            worksheet1.Cells[row + 2, 4].Value = td.dMaterial;
                            worksheet1.Cells[row + 2, 5].Value = td.dGravity;
                            worksheet1.Cells[row + 2, 6].Value = td.dSize;
                        }

                        FileInfo file = new FileInfo(filepath);

                        //这里一定要保存为新表，如果是原表，读取的时候，后面会报异常
                        package.SaveAs(file);
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception while reading the template or saving is only reported on the
                    // command line, with a hint to close a file of the same name. Nothing is
                    // rethrown.
                    ed.WriteMessage(e.Message + "图纸信息明细表保存失败！请关闭同名文件后再重试");
                }
            }
        }


        //按模板导出图纸信息明细表
        private static void saveDrawingList(string filepath, List<drawingInfo> lsdi)
        {
            // Same fill as the workbook step in exportFiles, but without a try/catch, so a missing
            // template or a failed save throws to the caller.
            string pathExcel = GlobalV.folderPath + "\\基础模板.xlsx";
            FileInfo file1 = new FileInfo(pathExcel);
            using (ExcelPackage package = new ExcelPackage(file1))
            {
                ExcelWorksheet worksheet1 = package.Workbook.Worksheets[1];

                for (int row = 0; row < lsdi.Count; row++)
                {
                    var td = lsdi[row];
                    worksheet1.Cells[row + 2, 1].Value = td.dID;
                    worksheet1.Cells[row + 2, 2].Value = td.drawingNumber;
                    worksheet1.Cells[row + 2, 3].Value = td.drawingName;
                    worksheet1.Cells[row + 2, 4].Value = td.dMaterial;
                    worksheet1.Cells[row + 2, 5].Value = td.dGravity;
                    worksheet1.Cells[row + 2, 6].Value = td.dSize;
                }

                FileInfo file = new FileInfo(filepath);
                package.SaveAs(file);
            }
        }


        //按模板导出图纸信息明细表（含版本、比例和自定义信息）
        private static void saveDrawingListWithCustomers(string filepath, List<drawingInfo> lsdi)
        {
            string pathExcel = GlobalV.folderPath + "\\基础模板.xlsx";
            FileInfo file1 = new FileInfo(pathExcel);
            using (ExcelPackage package = new ExcelPackage(file1))
            {
                ExcelWorksheet worksheet1 = package.Workbook.Worksheets[1];

                // Columns 1–4 match saveDrawingList. Columns 5 and 6 take version and dscale
                // instead of dGravity and dSize, columns 7 and 8 keep whatever the template holds,
                // and the two customer fields go to columns 9 and 10.
                for (int row = 0; row < lsdi.Count; row++)
                {
                    var td = lsdi[row];
                    worksheet1.Cells[row + 2, 1].Value = td.dID;
                    worksheet1.Cells[row + 2, 2].Value = td.drawingNumber;
                    worksheet1.Cells[row + 2, 3].Value = td.drawingName;
                    worksheet1.Cells[row + 2, 4].Value = td.dMaterial;
                    worksheet1.Cells[row + 2, 5].Value = td.version;
                    worksheet1.Cells[row + 2, 6].Value = td.dscale;

                    worksheet1.Cells[row + 2, 9].Value = td.customer1;
                    worksheet1.Cells[row + 2, 10].Value = td.customer2;
                }

                FileInfo file = new FileInfo(filepath);
                package.SaveAs(file);
            }
        }


        //判断矩形
        private static bool judgeShape(Polyline o, out double a, out double b)
        {
            // A zero-area polyline returns false with a and b left at 0. Only the first four
            // vertices are read, so the polyline needs at least four, and any further vertices are
            // ignored.
            bool result = false;
            a = 0;
            b = 0;
            if (o.Area != 0)
            {
                Point3d p1 = o.GetPoint3dAt(0);
                Point3d p2 = o.GetPoint3dAt(1);
                Point3d p3 = o.GetPoint3dAt(2);
                Point3d p4 = o.GetPoint3dAt(3);

                // Two vertex orders are accepted: starting with a vertical edge or starting with a
                // horizontal one, each within 0.1 unit. A rotated rectangle fails both tests and
                // returns false.
                if (Math.Abs(p1.X - p2.X) < 0.1)
                {
                    if (Math.Abs(p2.Y - p3.Y) < 0.1 && Math.Abs(p3.X - p4.X) < 0.1 && Math.Abs(p4.Y - p1.Y) < 0.1)
                    {
                        result = true;
                        // a is the length of the first edge and b that of the second. For
                        // (0,0),(0,297),(420,297),(420,0) the first edge is vertical, so a = 297
                        // and b = 420.
                        a = Math.Abs(p1.Y - p2.Y);
                        b = Math.Abs(p2.X - p3.X);
                    }
                }
                else if (Math.Abs(p1.Y - p2.Y) < 0.1)
                {
                    if (Math.Abs(p2.X - p3.X) < 0.1 && Math.Abs(p3.Y - p4.Y) < 0.1 && Math.Abs(p4.X - p1.X) < 0.1)
                    {
                        result = true;
                        a = Math.Abs(p1.X - p2.X) ;
                        b = Math.Abs(p2.Y - p3.Y);
                    }
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
