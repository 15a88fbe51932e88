using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcadStandIn;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace syteria.Tests
{
    /// <summary>Utility.syterias (frames by name and size, or by definition) and Utility.exportFiles, which no screen calls.</summary>
    public class FrameExportTests
    {
        /// <summary>
        /// Looks the name up in the working database's block table inside a transaction that is
        /// only read from; the returned ObjectId stays usable after the transaction ends.
        /// </summary>
        static ObjectId Definition(string name)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                return ((BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead))[name];
            }
        }

        [Fact]
        public void RegularFramesGoByNameAndSizeAndTheirTitleBlocksFillTheDetailedList()
        {
            // Frames: an A3 at x 0 with a filled title block, an A4 at 1000 whose title block
            // holds only 物料, a block named A2 but drawn 300 × 300 at 2000, and a second A3 at 3000
            // with no title block.
            using (Cad cad = new Cad(
                "BLOCK 幅面框(A3幅面框)", "PLINE 1 0 0 420 0 420 297 0 297", "ENDBLOCK",
                "BLOCK 幅面框(A4幅面框)", "PLINE 1 0 0 210 0 210 297 0 297", "ENDBLOCK",
                "BLOCK 幅面框(A2幅面框)", "PLINE 1 0 0 300 0 300 300 0 300", "ENDBLOCK",
                "INSERT 幅面框(A3幅面框) 0 0 1 1",
                "INSERT 1#_测室 230 10 1 1", "ATTRIB _图_号_ SY-01 235 30 3.5", "ATTRIB 图名 底板 235 15 3.5",
                "ATTRIB 比例 1:50 330 30 3.5", "ATTRIB 甲方 华东 330 15 3.5",
                "INSERT 幅面框(A4幅面框) 1000 0 1 1",
                "INSERT 1#_测室 1010 10 1 1", "ATTRIB 物料 Q235 1015 30 3.5",
                "INSERT 幅面框(A2幅面框) 2000 0 1 1",
                "INSERT 幅面框(A3幅面框) 3000 0 1 1"))
            {
                string output = cad.NewFolder("out");
                string list = Path.Combine(cad.Folder, "list.xlsx");
                // The padded tag maps as stored, and only a mapped tag reaches the built-in names (图名 does not).
                SortedList<string, string> map = new SortedList<string, string>
                {
                    { " 图 号 ", "客户1" }, { "比例", "使用比例" }, { "甲方", "客户2" }, { "物料", "物料" },
                };
                List<drawingInfo> lsd;
                // The title block is inserted as 1#_测室 but named here with a space, and its
                // attributes still reach the files and rows below; all five ObjectId slots are
                // null.
                Utility.syterias(list, true, ObjectId.Null, ObjectId.Null, ObjectId.Null, ObjectId.Null, ObjectId.Null, "1# 测室", map, output, out lsd);

                // Each A3 frame gets its own numbered file, including the one at 3000 with no
                // title block; the portrait A4 frame (210 wide, 297 high) gets the 横放 suffix; the
                // 300 × 300 block named A2 gives no file.
                Assert.Equal(new[] { "plan_幅面框(A3幅面框)_1.dwg", "plan_幅面框(A3幅面框)_2.dwg", "plan_幅面框(A4幅面框)_1横放.dwg" }, SplitTests.Files(output));
                Assert.Contains("SY-01", File.ReadAllText(Path.Combine(output, "plan_幅面框(A3幅面框)_1.dwg")));
                Assert.Contains("Q235", File.ReadAllText(Path.Combine(output, "plan_幅面框(A4幅面框)_1横放.dwg")));
                // The returned list holds only the two frames that have a title block, each with
                // its block name and corners; for example, the A4 at 1000 spans 1000 to 1210 by 0
                // to 297.
                Assert.Equal(new[] { "幅面框(A3幅面框) 0 0 420 297", "幅面框(A4幅面框) 1000 0 1210 297" },
                    lsd.Select(d => d.dSize + " " + d.pmin.X + " " + d.pmin.Y + " " + d.pmax.X + " " + d.pmax.Y));
                // One row per listed frame, numbered from 1 and read back as doubles; SY-01 fills
                // two columns, and the A4 row, which has no 比例 attribute, gets the scale 1:1.
                Assert.Equal(new[]
                {
                    new object[] { 1d, "SY-01", null, null, null, "1:50", null, null, "SY-01", "华东" },
                    new object[] { 2d, null, null, "Q235", null, "1:1", null, null, null, null },
                }, SplitTests.Rows(list, 10));
                // No alert is raised on the way.
                Assert.Empty(Session.Alerts);
            }
        }

        [Fact]
        public void FramesPickedByDefinitionAreExportedAgainBySizeWithTheSheetList()
        {
            // Only 图框 is defined here, at 500 × 300; A3框 and A4框 are inserted without a BLOCK in
            // this drawing, and A4框 is not passed to syterias, so it yields no file.
            using (Cad cad = new Cad(
                "BLOCK 图框", "PLINE 1 0 0 500 0 500 300 0 300", "ENDBLOCK",
                "INSERT A3框 0 0 1 1", "INSERT 1#_测室 230 10 1 1", "ATTRIB 图号 E-01 235 30 3.5",
                "INSERT A3框 1000 0 1 1", "INSERT 1#_测室 1230 10 1 1", "ATTRIB 图号 E-02 1235 30 3.5",
                "INSERT 图框 2000 0 1 1", "INSERT 1#_测室 2310 10 1 1", "ATTRIB 图号 E-03 2315 30 3.5",
                "INSERT A4框 3000 0 1 1"))
            {
                string split = cad.NewFolder("split");
                string output = cad.NewFolder("out");
                string list = Path.Combine(cad.Folder, "list.xlsx");
                List<drawingInfo> lsd;
                // An empty sheet path writes no sheet; 图框 goes in the third ObjectId slot and A3框
                // in the sixth, and the files below carry the A0 and A3 frame names for them.
                Utility.syterias("", false, Definition("图框"), ObjectId.Null, ObjectId.Null, Definition("A3框"), ObjectId.Null,
                    "1# 测室", new SortedList<string, string> { { "图号", "图号" } }, split, out lsd);
                Assert.Equal(new[] { "plan_幅面框(A0幅面框)_1.dwg", "plan_幅面框(A3幅面框)_1.dwg", "plan_幅面框(A3幅面框)_2.dwg" }, SplitTests.Files(split));

                // Each phase alone: the frames (500 × 300 is no standard size), then the sheet list.
                Utility.exportFiles(output, "", lsd);
                // exportFiles names files by size: the two A3框 frames become plan_A3_1 and
                // plan_A3_2, while the 500 × 300 frame, despite its A0 name in the list, gets only
                // a number.
                Assert.Equal(new[] { "plan_1.dwg", "plan_A3_1.dwg", "plan_A3_2.dwg" }, SplitTests.Files(output));
                Assert.Contains("E-03", File.ReadAllText(Path.Combine(output, "plan_1.dwg")));
                // With an empty sheet path, no list is written this time either.
                Assert.False(File.Exists(list));
                // An empty folder writes no drawings, so the folder still holds only the three
                // earlier files.
                Utility.exportFiles("", list, lsd);
                Assert.Equal(3, SplitTests.Files(output).Length);
                // The sixth column is the frame name kept in the list, so the row for 图框 reads A0.
                Assert.Equal(new[]
                {
                    new object[] { 1d, "E-01", null, null, null, "幅面框(A3幅面框)" },
                    new object[] { 2d, "E-02", null, null, null, "幅面框(A3幅面框)" },
                    new object[] { 3d, "E-03", null, null, null, "幅面框(A0幅面框)" },
                }, SplitTests.Rows(list, 6));

                // Passing the output folder as the sheet path makes the save fail; the message,
                // prefixed by that path, goes to the command line and not to an alert.
                Utility.exportFiles("", output, lsd);
                Assert.Contains(output + "图纸信息明细表保存失败！请关闭同名文件后再重试", cad.Output);
                Assert.Empty(Session.Alerts);
            }
        }
    }
}
