/*
 * Tests Utility.syteriaspls and syteriaslns, which find frames drawn as closed polylines or as
 * four lines, write each one into a drawing named by its size, and read the texts lying in regions
 * given as fractions of the frame. Split runs a splitter twice on the UI thread. The first run
 * writes the sized drawings and the sheet list, and the second sets the flag so file names are
 * built from the naming regions. The assertions check file names, the per-size counts written to
 * the command line and the sheet list rows, read with SplitTests.Rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace syteria.Tests
{
    /// <summary>The public splitters that read text regions (recText): syteriaspls (closed polylines) and syteriaslns (four lines).</summary>
    public class RegionSplitTests
    {
        /// <summary>Text regions in a frame's lower right, as fractions of its width and height: two columns, two rows.</summary>
        static List<recText> Regions(params string[] names)
        {
            // The index picks the cell. Index 0 spans x 0.5–0.7 and y 0.05–0.1, index 1 spans x
            // 0.7–0.95 on the same row, and index 2 moves up to y 0.1–0.15. In a 420 × 297 frame
            // index 0 is x 210–294, y 14.85–29.7, so TEXT at 220,18 falls in it.
            return names.Select((n, i) => new recText
            {
                textContent = n, imeName = n, minScaleX = i % 2 == 0 ? 0.5 : 0.7, maxScaleX = i % 2 == 0 ? 0.7 : 0.95,
                minScaleY = 0.05 + 0.05 * (i / 2), maxScaleY = 0.1 + 0.05 * (i / 2),
            }).ToList();
        }

        /// <summary>
        /// Splits into "sized" with the sheet list, then into "named" with file names from the naming regions; gives both
        /// folders' files and the first sized file's text.
        /// </summary>
        static (string[] sized, string[] named, string first) Split(Cad cad, Action<string, string, bool, List<recText>> split, List<recText> regions, List<recText> naming, string list)
        {
            string sized = cad.NewFolder("sized");
            string named = cad.NewFolder("named");
            // The first run passes the list path with the flag off; the second passes an empty
            // path with the flag on, so only names are produced.
            Ui.Run(() => split(list, sized, false, regions));
            Ui.Run(() => split("", named, true, naming));
            string[] files = SplitTests.Files(sized);
            // files[0] is the first name in sorted order, the sized drawing of the first frame.
            return (files, SplitTests.Files(named), File.ReadAllText(Path.Combine(sized, files[0])));
        }

        [Fact]
        public void PolylineFramesAreSplitWithTheirTitleBlocksAndTextRegions()
        {
            // An A3 frame with a nested rectangle, a title block and texts in its regions; a portrait A4 frame; an open outline.
            using (Cad cad = new Cad(
                "BLOCK 标题栏-A3", "PLINE 1 0 0 180 0 180 40 0 40", "ENDBLOCK",
                "PLINE 1 0 0 420 0 420 297 0 297", "PLINE 1 5 5 415 5 415 292 5 292",
                "INSERT 标题栏-A3 230 240 1 1", "ATTRIB 图号（ime） T-01 235 270 3", "ATTRIB 图名 总图 235 260 3",
                "ATTRIB 比例 1:50 235 250 3", "ATTRIB 签署号 S1 330 250 3",
                "TEXT 220 18 5 A-101", @"MTEXT 300 18 5 一号\P楼", "TEXT 220 33 5 1/100", "TEXT 300 33 5 甲公司",
                "PLINE 1 1000 0 1210 0 1210 297 1000 297", "TEXT 1110 18 3 B-201",
                "PLINE 0 2000 0 2210 0 2210 297 2000 297"))
            {
                string list = Path.Combine(cad.Folder, "list.xlsx");
                // The naming regions drop the fourth region, so its text is left out of the names.
                // The slash in 1/100 becomes an underscore, and MTEXT's \P break is joined as 一号楼.
                var files = Split(cad, Utility.syteriaspls, Regions("图名", "工程名称", "比例", "甲方"), Regions("图名", "工程名称", "比例"), list);

                // The nested rectangle and the open outline (flag 0) are not counted as frames;
                // the portrait 210 × 297 outline counts as A4.
                Assert.Equal(new[] { "plan_A3_1.dwg", "plan_A4_1.dwg" }, files.sized);
                Assert.Equal(new[] { "A-101,一号楼,1_100.dwg", "B-201,,.dwg" }, files.named);
                // The first sized drawing carries its own title block's attributes but no text
                // from the other frame.
                Assert.Contains("T-01", files.first);
                Assert.DoesNotContain("B-201", files.first);
                Assert.Contains("A0:0,A1:0,A2:0,A3:1,A4竖:1,共2个图纸尺寸", cad.Output);
                Assert.Equal(new[]
                {
                    new object[] { 1d, "T-01", "一号楼", "1:50", null, "1/100", null, null, "甲公司" },
                    new object[] { 2d, null, "B-201", null, null, null, null, null, null },
                }, SplitTests.Rows(list, 9));
            }
        }

        [Fact]
        public void BothSplittersCountNoFramesInAnEmptyDrawingAndReportASheetListThatCannotBeWritten()
        {
            using (Cad cad = new Cad())
            {
                Ui.Run(() => Utility.syteriaspls("", cad.Folder, false, Regions()));
                Ui.Run(() => Utility.syteriaslns("", cad.Folder, false, Regions()));
                Assert.Contains("共0个图纸尺寸", cad.Output);
                Assert.Contains("=>总数0", cad.Output);
            }
            using (Cad cad = new Cad("PLINE 1 0 0 420 0 420 297 0 297", "LINE 1000 0 1420 0", "LINE 1420 0 1420 297", "LINE 1420 297 1000 297", "LINE 1000 297 1000 0"))
            {
                string list = Path.Combine(cad.Folder, "missing", "list.xlsx");
                Ui.Run(() => Utility.syteriaspls(list, cad.Folder, false, Regions()));
                Ui.Run(() => Utility.syteriaslns(list, cad.Folder, false, Regions()));
                // Each splitter reports the unwritable sheet list once, giving two alerts.
                Assert.Equal(2, AcadStandIn.Session.Alerts.Count(a => a.Contains("list.xlsx")));
            }
        }

        [Fact]
        public void LineFramesReadTheTextInTheirRegions()
        {
            // An A3 and a landscape A4 frame drawn as four lines each, with texts in their regions.
            using (Cad cad = new Cad(
                "LINE 0 0 420 0", "LINE 420 0 420 297", "LINE 420 297 0 297", "LINE 0 297 0 0",
                "TEXT 220 18 5 L-7", @"MTEXT 300 18 5 支架\P总成", "TEXT 220 33 5 1/20",
                "LINE 1000 0 1297 0", "LINE 1297 0 1297 210", "LINE 1297 210 1000 210", "LINE 1000 210 1000 0",
                "TEXT 1150 12 3 L-8"))
            {
                string list = Path.Combine(cad.Folder, "list.xlsx");
                List<recText> regions = Regions("序列号L", "图纸名称", "比例", "客户1");
                // Here the same four regions name the files, so each name has four comma-separated
                // parts, even when they are empty.
                var files = Split(cad, Utility.syteriaslns, regions, regions, list);

                // The landscape 297 × 210 frame counts as A4, and its text at 1150,12 falls in
                // region 0 (x 148.5–207.9, y 10.5–21 from its corner).
                Assert.Equal(new[] { "plan_A3_1.dwg", "plan_A4_1.dwg" }, files.sized);
                Assert.Equal(new[] { "L-7,支架总成,1_20,.dwg", "L-8,,,.dwg" }, files.named);
                Assert.DoesNotContain("L-8", files.first);
                Assert.Contains("A0x0A1x0A2x0A3x1A4x1=>总数2", cad.Output);
                Assert.Equal(new[]
                {
                    new object[] { 1d, "L-7", "支架总成", null, null, "1/20", null, null, null },
                    new object[] { 2d, "L-8", null, null, null, null, null, null, null },
                }, SplitTests.Rows(list, 9));
            }
        }
    }
}
