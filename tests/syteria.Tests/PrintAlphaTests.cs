/*
 * Each test writes a printing-log.dat through UserFile from Log and Status, shows a FormPrintAlpha
 * through Show and clicks its OK button. It then checks the form's restored state, the plot
 * records and which listed drawings remain. File devices leave one file per plotted drawing in the
 * output folder, with the plot record as its first line. A printer adds the record to
 * Session.Spool instead. A drawing that was plotted is gone afterwards, so drawings are rebuilt
 * before each show.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AcadStandIn;
using Xunit;

namespace syteria.Tests
{
    /// <summary>FormPrintAlpha (002): its list and settings in ApplicationData/ime/printing-log.dat, file devices, a printer, its messages and the automatic paper.</summary>
    public class PrintAlphaTests
    {
        /// <summary>
        /// Pdf, Png and Jpg are file devices that each write a file per drawing; Printer sends its
        /// record to Session.Spool instead.
        /// </summary>
        const string Pdf = "DWG To PDF.pc3", Png = "PublishToWeb PNG.pc3", Jpg = "PublishToWeb JPG.pc3", Printer = "Office Printer";
        /// <summary>
        /// The form's paper list holds just these two media names, A3 first.
        /// </summary>
        const string A3 = "ISO_full_bleed_A3_(420.00_x_297.00_MM)", A4 = "ISO_full_bleed_A4_(297.00_x_210.00_MM)";
        /// <summary>
        /// One-line drawings: the automatic-paper test plots the A3框 drawing as wide and the A4框
        /// drawing as tall.
        /// </summary>
        const string Wide = "INSERT A3框 0 0 1 1", Tall = "INSERT A4框 0 0 1 1";

        [Fact]
        public void FormPrintAlphaRestoresItsSettingsAndPlotsEachListedDrawingToItsTitleOnEveryFileDevice()
        {
            using (Cad cad = new Cad())
            {
                string output = cad.NewFolder("out"), shown = null;
                foreach (string device in new[] { Pdf, Png, Jpg })
                {
                    string sheet = Cad.Drawing(cad.Folder, "s1.dwg", Wide);
                    // Saved settings are A4, 垂直, 3 copies and the output folder; Sheet 2 names
                    // gone.dwg, which does not exist, so only Sheet 1 yields plot files.
                    using (new UserFile(Log(device, A4, "垂直", "3", output, Status("Sheet 1", "s1.dwg", "B12", cad.Folder), Status("Sheet 2", "gone.dwg", "B13", cad.Folder)), "ime", "printing-log.dat"))
                    {
                        Show(form =>
                        {
                            ListView list = Ui.Get<ListView>(form, "lvShowList");
                            // Captures both combo lists, the restored settings and the rows before
                            // OK, then the rows after it; only the first device's capture is kept,
                            // because shown is set once.
                            string before = string.Join("|", Ui.Get<ComboBox>(form, "cbPlotDev").Items.Cast<string>()) + "\n"
                                + string.Join("|", Ui.Get<ComboBox>(form, "cbPaperSize").Items.Cast<string>()) + "\n"
                                + Ui.Get<ComboBox>(form, "cbPlotDev").Text + "|" + Ui.Get<ComboBox>(form, "cbPaperSize").Text + "|"
                                + Ui.Get<RadioButton>(form, "rbVertical").Checked + "|" + Ui.Get<TextBox>(form, "tbNum").Text + "|"
                                + Ui.Get<TextBox>(form, "tbNum").Enabled + "|" + Ui.Get<TextBox>(form, "tbOutFilesPath").Text + "\n" + Rows(list);
                            Ui.Get<Button>(form, "btnOK").PerformClick();
                            shown = shown ?? before + "\n" + Rows(list);
                        });
                    }
                    // Plotting removes the drawing, which is why it is rebuilt for the next
                    // device.
                    Assert.False(File.Exists(sheet));
                }
                string rows = "1 Sheet 1 {0} s1.dwg B12 " + cad.Folder + "|2 Sheet 2 待输出 gone.dwg B13 " + cad.Folder;
                // Restored from the log: PDF, A4, the vertical radio button, 3 copies, the copies
                // box disabled for a file device, and the folder; after OK the first row changes
                // from 待输出 to 已输出, while the missing drawing's row keeps 待输出.
                Assert.Equal("None|" + Pdf + "|PublishToWeb BMP.pc3|" + Png + "|" + Jpg + "|" + Printer + "\n" + A3 + "|" + A4 + "\n"
                    + Pdf + "|" + A4 + "|True|3|False|" + output + "\n" + string.Format(rows, "待输出") + "\n" + string.Format(rows, "已输出"), shown);
                // Each file is named after the title column (B12) with the device's extension; in
                // its record, A4 on the wide drawing with 垂直 gives ac270degrees, and copies come
                // out as 1 though 3 were saved.
                Assert.Equal(new[] { "B12.jpg PLOT\t" + Jpg, "B12.pdf PLOT\t" + Pdf, "B12.png PLOT\t" + Png }.Select(f => f + "\t" + A4 + "\tac270degrees\t1\t" + cad.Folder + "\\s1.dwg"),
                    Directory.GetFiles(output).OrderBy(f => f).Select(f => Path.GetFileName(f) + " " + File.ReadLines(f).First()));
                Assert.Contains("输出操作完成！", cad.Output);
            }
        }

        [Fact]
        public void FormPrintAlphaSendsTheListToAPrinterWithItsCopiesAndSavesItsSettingsWithAnEmptyPath()
        {
            using (Cad cad = new Cad())
            {
                string sheet = Cad.Drawing(cad.Folder, "s1.dwg", Wide);
                using (UserFile log = new UserFile(Log(Pdf, A4, "垂直", "1", cad.NewFolder("out"), Status("Sheet 1", "s1.dwg", "B12", cad.Folder)), "ime", "printing-log.dat"))
                {
                    Show(form =>
                    {
                        Ui.Get<ComboBox>(form, "cbPlotDev").SelectedItem = Printer;
                        Ui.Get<ComboBox>(form, "cbPaperSize").SelectedItem = A3;
                        Ui.Get<RadioButton>(form, "rbHorizontal").Checked = true;
                        Ui.Get<TextBox>(form, "tbNum").Text = "2";
                        Ui.Get<Button>(form, "btnOK").PerformClick();
                    });
                    // For the printer, A3 with the horizontal setting gives ac0degrees on the wide
                    // drawing, and the 2 copies are kept, unlike with the file devices.
                    Assert.Equal(new[] { string.Join("\t", "PLOT", Printer, A3, "ac0degrees", "2", cad.Folder + "\\s1.dwg") }, Session.Spool);
                    Assert.False(File.Exists(sheet));
                    XElement saved = XElement.Parse(log.Text);
                    // The settings are written back to the log with the folder left empty, though
                    // the log began with one.
                    Assert.Equal(new[] { Printer, A3, "横向", "2", "" }, new[] { "cbPlotDev_item", "cbPaper_item", "radioButtonTiled", "copynum", "sPath" }.Select(a => (string)saved.Attribute(a)));
                }
            }
        }

        [Fact]
        public void FormPrintAlphaAsksForAFolderAndANumberOfCopiesAndKeepsADrawingThatFailedToPlot()
        {
            using (Cad cad = new Cad())
            {
                string sheet = Cad.Drawing(cad.Folder, "s1.dwg", Wide);
                // The saved folder is empty, so the first OK has no folder to write to.
                using (new UserFile(Log(Png, A4, "横向", "1", "", Status("Sheet 1", "s1.dwg", "B12", cad.Folder)), "ime", "printing-log.dat"))
                {
                    string[] messages = new string[2];
                    Show(form =>
                    {
                        // Each WhenMessage is set just before the click whose message box it
                        // captures, into its own slot.
                        Ui.WhenMessage(m => messages[0] = m);
                        Ui.Get<Button>(form, "btnOK").PerformClick();
                        Ui.Get<ComboBox>(form, "cbPlotDev").SelectedItem = Printer;
                        Ui.Get<TextBox>(form, "tbNum").Text = "two";
                        Ui.WhenMessage(m => messages[1] = m);
                        Ui.Get<Button>(form, "btnOK").PerformClick();
                        // Third try: a file device with a folder that does not exist.
                        Ui.Get<ComboBox>(form, "cbPlotDev").SelectedItem = Png;
                        Ui.Get<TextBox>(form, "tbOutFilesPath").Text = Path.Combine(cad.Folder, "missing");
                        Ui.Get<Button>(form, "btnOK").PerformClick();
                    });
                    // First the message for the missing folder, then the one for the non-numeric
                    // copies; the third click is checked only through the kept drawing and the
                    // empty spool.
                    Assert.Equal(new[] { "请选择保存文件路径！", "打印份数必须为数字！" }, messages);
                    Assert.True(File.Exists(sheet));
                    Assert.Empty(Session.Spool);
                }
            }
        }

        [Fact]
        public void TheAutomaticPaperIsA3ForAWideDrawingA4ForATallOneAndA4At270WhenTheDeviceHasNoA3()
        {
            using (Cad cad = new Cad())
            {
                string output = cad.NewFolder("out");
                // Both drawings are rebuilt for each device, since plotting removes them.
                foreach (string device in new[] { Pdf, Jpg })
                {
                    Cad.Drawing(cad.Folder, "w.dwg", Wide);
                    Cad.Drawing(cad.Folder, "t.dwg", Tall);
                    using (new UserFile(Log(device, A4, "垂直", "1", output, Status("W", "w.dwg", "wide", cad.Folder), Status("T", "t.dwg", "tall", cad.Folder)), "ime", "printing-log.dat"))
                    {
                        Show(form =>
                        {
                            // With cbIsTimeToNum checked, the saved A4 and 垂直 no longer decide the
                            // paper, as the records below show.
                            Ui.Get<CheckBox>(form, "cbIsTimeToNum").Checked = true;
                            Ui.Get<Button>(form, "btnOK").PerformClick();
                        });
                    }
                }
                // Fields 3 and 4 of each record are paper and rotation: PDF plots the wide drawing
                // on A3 at 0 degrees, JPG plots it on A4 at 270, and the tall drawing is A4 at 0
                // on both.
                Assert.Equal(new[] { "tall.jpg " + A4 + " ac0degrees", "tall.pdf " + A4 + " ac0degrees", "wide.jpg " + A4 + " ac270degrees", "wide.pdf " + A3 + " ac0degrees" },
                    Directory.GetFiles(output).OrderBy(f => f).Select(f => Path.GetFileName(f) + " " + string.Join(" ", File.ReadLines(f).First().Split('\t').Skip(2).Take(2))));
            }
        }

        /// <summary>Shows a new FormPrintAlpha (modeless: nothing calls it, so no caller decides) and acts on it.</summary>
        static void Show(Action<FormPrintAlpha> act)
        {
            Ui.Run(() =>
            {
                FormPrintAlpha form = new FormPrintAlpha();
                form.Show();
                act(form);
            });
        }

        /// <summary>Every column of the list: number, name, status, file, title, folder.</summary>
        static string Rows(ListView list)
        {
            return string.Join("|", list.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
        }

        /// <summary>printing-log.dat: the saved settings on the root and one status row per listed drawing.</summary>
        static string Log(string device, string paper, string tiled, string copies, string folder, params XElement[] rows)
        {
            // The attribute names are the ones the form reads and writes back; radioButtonTiled
            // holds 垂直 or 横向, and sPath holds the output folder.
            return new XElement("root", new XAttribute("cbPlotDev_item", device), new XAttribute("cbPaper_item", paper), new XAttribute("radioButtonTiled", tiled),
                new XAttribute("copynum", copies), new XAttribute("sPath", folder), rows).ToString();
        }

        static XElement Status(string name, string file, string title, string folder)
        {
            // sBillNo is the drawing's file name, sBillType the title that names its plot file,
            // and sFilePath the folder the drawing is in.
            return new XElement("status", new XAttribute("sFileName", name), new XAttribute("sBillNo", file), new XAttribute("sBillType", title), new XAttribute("sFilePath", folder));
        }
    }
}
