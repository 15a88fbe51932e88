/*
 * Tests the syteriaSepDwg command's licence check and the split dialog Form1 in four modes:
 * automatic frames, chosen frame blocks, polyline rectangles and four-line frames. Split shows
 * Form1 on the UI thread, picks the mode's radio button, fills the folder and sheet list boxes,
 * lets the test click further controls, then presses OK and always closes the form. The checks use
 * the sorted .dwg names in the output folder, the command-line output, Session.Alerts and the
 * sheet list rows read with EPPlus. Rows and Files are also used by RegionSplitTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using AcadHost;
using AcadStandIn;
using OfficeOpenXml;
using Xunit;

namespace syteria.Tests
{
    /// <summary>syteriaSepDwg: the licence dialog, then the split dialog (Form1) in each mode.</summary>
    public class SplitTests
    {
        /// <summary>Runs the split dialog with the given mode, folder and sheet list; returns the closing message.</summary>
        static string Split(string mode, string folder, string excel, Action<Form1> before = null)
        {
            string message = null;
            Ui.Run(() =>
            {
                Form1 form = new Form1();
                form.Show();
                try
                {
                    Ui.Get<RadioButton>(form, mode).Checked = true;
                    Ui.Get<TextBox>(form, "textBoxFolder").Text = folder;
                    Ui.Get<TextBox>(form, "textBoxExcel").Text = excel;
                    before?.Invoke(form);
                    // An empty or missing folder only raises an alert, collected in
                    // Session.Alerts, so no handler is set and the result stays null.
                    if (folder != "" && Directory.Exists(folder))
                    {
                        Ui.WhenMessage(text => message = text);
                    }
                    Ui.Get<Button>(form, "buttonOk").PerformClick();
                }
                finally
                {
                    // The form is closed even when a step throws, so it never stays open into the
                    // next test.
                    form.Close();
                }
            });
            return message;
        }

        internal static object[][] Rows(string xlsx, int columns)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(xlsx)))
            {
                // This EPPlus API numbers worksheets from 1, so this is the first sheet.
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                // Row 1 is the header, so rows 2 to End.Row are read; for an End.Row of 3 that is
                // two rows. Numeric cells come back as double, so the tests expect 1d and 2d.
                return Enumerable.Range(2, sheet.Dimension.End.Row - 1)
                    .Select(r => Enumerable.Range(1, columns).Select(c => sheet.Cells[r, c].Value).ToArray()).ToArray();
            }
        }

        internal static string[] Files(string folder)
        {
            // Names are sorted so that assertions do not depend on the order the directory lists
            // them in.
            return Directory.GetFiles(folder, "*.dwg").Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void CommandShowsTheExpiredLicenceAndDoesNotOpenTheSplitDialog()
        {
            using (Cad cad = new Cad())
            {
                string licence = null;
                Ui.Run(() =>
                {
                    // The handler reads the licence text and closes the form so that Run can
                    // return.
                    Ui.WhenOpen<FormAdvertise>(f => { licence = Ui.Get<Label>(f, "labAdvertisement").Text; f.Close(); });
                    cad.Host.Run("syteriaSepDwg");
                });
                Assert.Equal("您当前使用的版本已过有效期，请尽快联系官方获取新的授权！", licence);
                Assert.False(GlobalV.getPermission);
                Assert.Empty(Application.OpenForms.Cast<Form>().Where(f => f is Form1));
            }
        }

        [Fact]
        public void RunNeedsAnExistingFolder()
        {
            using (Cad cad = new Cad("INSERT A3框 0 0 1 1"))
            {
                Assert.Null(Split("radioAutoFrame", "", ""));
                Assert.Null(Split("radioAutoFrame", Path.Combine(cad.Folder, "missing"), ""));
                Assert.Equal(new[] { "请先选择要保存图纸的文件夹！", "保存图纸文件夹路径不存在！" }, Session.Alerts);
                // Only the session's own plan.dwg remains, so nothing was written after either
                // rejected run.
                Assert.Equal(new[] { "plan.dwg" }, Files(cad.Folder));
            }
        }

        [Fact]
        public void AutomaticFramesAreSplitPerSizeWithTheSheetList()
        {
            // The A2图例 block is a 50 × 50 outline, not a frame size, so it yields no drawing and
            // no list row.
            using (Cad cad = new Cad(
                "BLOCK A2图例", "PLINE 1 0 0 50 0 50 50 0 50", "ENDBLOCK",
                "INSERT A3框 0 0 1 1", "LINE 50 50 300 200",
                "INSERT 1#_测室 230 10 1 1", "ATTRIB 图号 SY-001 235 30 3.5", "ATTRIB 图名 底板 235 15 3.5", "ATTRIB 材料 Q235 330 30 3.5",
                "INSERT A3框 500 0 1 1",
                "INSERT 1#_测室 730 10 1 1", "ATTRIB 图号 SY-002 735 30 3.5", "ATTRIB 简称___ 盖 735 15 3.5",
                "INSERT A2图例 1000 0 1 1"))
            {
                string output = cad.NewFolder("out");
                string template = Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "template.xlsx");
                // The template's bytes are kept so the test can prove the sheet list was written
                // as a separate file and the template was left unchanged.
                byte[] before = File.ReadAllBytes(template);
                string list = Path.Combine(cad.Folder, "list.xlsx");

                Assert.Equal("任务完成！", Split("radioAutoFrame", output, list));

                Assert.Equal(new[] { "plan_A3_1.dwg", "plan_A3_2.dwg" }, Files(output));
                string first = File.ReadAllText(Path.Combine(output, "plan_A3_1.dwg"));
                Assert.Contains("SY-001", first);
                // The loose line inside the first frame's bounds is copied into that frame's
                // drawing.
                Assert.Contains("LINE\t50\t50\t300\t200", first);
                Assert.DoesNotContain("SY-002", first);
                // The columns are index, 图号, 图名, 材料, 简称 and size. The second frame has no 图名, so
                // that cell is null, and its 简称___ attribute fills column 5.
                Assert.Equal(new[]
                {
                    new object[] { 1d, "SY-001", "底板", "Q235", null, "A3" },
                    new object[] { 2d, "SY-002", null, null, "盖", "A3" },
                }, Rows(list, 6));
                Assert.Equal(before, File.ReadAllBytes(template));
            }
        }

        [Fact]
        public void FramesAreMeasuredUnscaledInEitherOrientationAndByTheirCurves()
        {
            // An A3 frame at scale 2, a portrait A4 frame, and an A3 frame whose text sticks out.
            using (Cad cad = new Cad("INSERT A3框 0 0 2 2", "INSERT A4框 1000 0 1 1", "INSERT A3注 2000 0 1 1"))
            {
                string output = cad.NewFolder("out");
                Split("radioAutoFrame", output, "");
                Assert.Equal(new[] { "plan_A3_1.dwg", "plan_A3_2.dwg", "plan_A4_1.dwg" }, Files(output));
                Assert.Contains("A3注", File.ReadAllText(Path.Combine(output, "plan_A3_2.dwg")));
            }
        }

        [Fact]
        public void ChosenFramesArePickedPerSizeAndMatchedByDefinition()
        {
            using (Cad cad = new Cad("INSERT A3框 0 0 1 1", "INSERT A3框 500 0 1 1", "INSERT A4框 1000 0 1 1"))
            {
                string output = cad.NewFolder("out");
                string[] status = null;
                Split("radioCustomFrame", output, "", form =>
                {
                    // Each pick takes one queued point; 0.5,100 lies on the left edge of the first
                    // A3框 insert.
                    cad.Answers.Enqueue("0.5,100");
                    Ui.Get<Button>(form, "buttonPickA3").PerformClick();
                    // The second A3框 insert is picked for A4, and it is rejected because its block
                    // is already used for A3, which is the one alert checked below.
                    cad.Answers.Enqueue("500.5,100");
                    Ui.Get<Button>(form, "buttonPickA4").PerformClick();
                    cad.Answers.Enqueue("1000.5,100");
                    Ui.Get<Button>(form, "buttonPickA1").PerformClick();
                    // The empty answer ends the last A1 pick, and the A1 label reads 未选择
                    // afterwards.
                    cad.Answers.Enqueue("");
                    Ui.Get<Button>(form, "buttonPickA1").PerformClick();
                    status = new[] { "labelA3Status", "labelA4Status", "labelA1Status" }.Select(n => Ui.Get<Label>(form, n).Text).ToArray();
                });
                Assert.Equal(new[] { "已经选择图框块： A3框", "未选择", "未选择" }, status);
                Assert.Equal(new[] { "此块已经被用于其他类型图纸，请选择正确的图框块。" }, Session.Alerts);
                Assert.Contains("请选择A3 图框块", cad.Output);
                // Both A3框 inserts are split because matching is by block definition, while A4框
                // gives no drawing since it was never chosen.
                Assert.Equal(new[] { "plan_A3_1.dwg", "plan_A3_2.dwg" }, Files(output));
            }
        }

        [Fact]
        public void SplineModeSplitsOuterRectanglesWithTheSheetList()
        {
            using (Cad cad = new Cad(
                "BLOCK A-1", "PLINE 1 0 0 200 0 200 60 0 60", "ENDBLOCK",
                "PLINE 1 0 0 1189 0 1189 841 0 841",
                "PLINE 1 100 100 300 100 300 300 100 300",
                "INSERT A-1 900 20 1 1", "ATTRIB 공사명 P-01 905 50 5", "ATTRIB 도면명 배치도 905 30 5", "ATTRIB 재질 SS400 1000 30 5",
                "PLINE 1 2000 0 2420 0 2420 297 2000 297"))
            {
                // The output folder already holds a 추가도면 subfolder, and this mode writes its
                // drawings there instead of into the folder itself.
                string output = Directory.CreateDirectory(Path.Combine(cad.Folder, "out", "추가도면")).Parent.FullName;
                string list = Path.Combine(cad.Folder, "list.xlsx");
                Split("radioSplines", output, list);
                Assert.Equal(new[] { "plan-A1-1.dwg", "plan-A4-1.dwg" }, Files(Path.Combine(output, "추가도면")));
                Assert.Contains("A1: 1\nA2: 0\nA3: 0\nA4: 1\nA5: 0\n전체: 2\n", cad.Output);
                // Only the rectangle with the A-1 title block gives a list row; the one without a
                // title block produces a drawing but no row.
                Assert.Equal(new[] { new object[] { 1d, "P-01", "배치도", "SS400", null, "A1" } }, Rows(list, 6));
            }
        }

        [Fact]
        public void SplineAndLineModesCountNoFramesInAnEmptyDrawingAndReportASheetListThatCannotBeWritten()
        {
            using (Cad cad = new Cad())
            {
                string output = cad.NewFolder("out");
                Split("radioSplines", output, "");
                Split("radioLines", output, "");
                Assert.Contains("전체: 0\n", cad.Output);
                Assert.Contains("总共有0张", cad.Output);
            }
            using (Cad cad = new Cad("BLOCK A-1", "PLINE 1 0 0 200 0 200 60 0 60", "ENDBLOCK", "PLINE 1 0 0 420 0 420 297 0 297", "INSERT A-1 200 20 1 1"))
            {
                string output = Directory.CreateDirectory(Path.Combine(cad.Folder, "out", "추가도면")).Parent.FullName;
                Split("radioSplines", output, Path.Combine(cad.Folder, "missing", "list.xlsx"));
                Assert.Contains("list.xlsx", Assert.Single(Session.Alerts));
            }
        }

        [Fact]
        public void LineModeFindsFramesDrawnAsFourLines()
        {
            using (Cad cad = new Cad(
                "BLOCK PC-TK-A3-TZW", "PLINE 1 0 0 160 0 160 50 0 50", "ENDBLOCK",
                "LINE 0 0 0 297", "LINE 0 297 420 297", "LINE 420 297 420 0", "LINE 420 0 0 0",
                "INSERT PC-TK-A3-TZW 250 10 1 1", "ATTRIB 图号 L-01 255 40 3", "ATTRIB 图名 支架 255 30 3",
                "ATTRIB 材料 Q345 255 20 3", "ATTRIB 重量 12kg 255 12 3",
                "LINE 600 0 700 50"))
            {
                string output = cad.NewFolder("out");
                string list = Path.Combine(cad.Folder, "list.xlsx");
                // The lone diagonal line is not a frame, so only the four joined lines make one.
                Split("radioLines", output, list);
                Assert.Equal(new[] { "plan-A4-1.dwg" }, Files(output));
                Assert.Contains("A1共有0张,A2共有0张,A3共有0张,A4共有1张,A4L共有0张,总共有1张", cad.Output);
                Assert.Equal(new[] { new object[] { 1d, "L-01", "支架", "Q345", "12kg", "A4" } }, Rows(list, 6));
            }
        }

        [Fact]
        public void HelpShowsBothPictures()
        {
            using (Cad cad = new Cad())
            {
                System.Drawing.Image[] pictures = null;
                Ui.Run(() =>
                {
                    Form1 form = new Form1();
                    form.Show();
                    Ui.WhenOpen<FormHelp>(help =>
                    {
                        PictureBox box = Ui.Get<PictureBox>(help, "pbIns");
                        System.Drawing.Image first = box.Image;
                        // Switching to index 1 must swap in a different picture, which NotSame
                        // checks.
                        Ui.Get<ComboBox>(help, "cbImage").SelectedIndex = 1;
                        pictures = new[] { first, box.Image };
                        help.Close();
                    });
                    Ui.Get<Button>(form, "buttonHelp").PerformClick();
                    form.Close();
                });
                Assert.NotNull(pictures[0]);
                Assert.NotNull(pictures[1]);
                Assert.NotSame(pictures[0], pictures[1]);
            }
        }

        [Fact]
        public void ClosingTheSplitDialogLogsTheSecondsSinceTheCommandStarted()
        {
            using (Cad cad = new Cad())
            using (LogServer log = new LogServer(0))
            {
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                // The proxy sends the dialog's web request to the local LogServer. The previous
                // proxy is restored in finally so later tests are unaffected.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + log.Port);
                try
                {
                    Ui.Run(() =>
                    {
                        // The command started 7.5 s earlier, and the entry logs 7, so the seconds
                        // are recorded as a whole number.
                        Form1 form = new Form1(DateTime.Now.AddSeconds(-7.5));
                        form.Show();
                        Ui.Get<Button>(form, "buttonClose").PerformClick();
                    });
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
                Assert.Equal(new[] { new System.Collections.Generic.KeyValuePair<string, int>("", 7) }, log.Entries);
            }
        }
    }
}
