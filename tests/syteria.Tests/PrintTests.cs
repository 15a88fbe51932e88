/*
 * Drives the imebatchprint command and its two print dialogs, FormPrint and FormTPFPrint, by
 * setting their controls on the UI thread, then checks the files, list rows, saved settings and
 * plot records they leave behind. Each test opens a Cad session, writes the XML the dialog reads
 * through UserFile and builds drawings with Cad.Drawing. ShowDialog then runs the test's steps
 * once the dialog is visible. Plot records are tab-separated lines, read either from the file
 * written into the output folder or from Session.Spool when plotting to a device. Config, Row,
 * PrintList and Item build that XML, Rows flattens a list view to one string, and Decode reads a
 * QR code image back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AcadStandIn;
using Acad = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using RasterImageJigs;
using Xunit;
using ZXing;

namespace syteria.Tests
{
    /// <summary>imebatchprint: the user check, FormPrint, FormTPFPrint with its QR code stamp, and the jig.</summary>
    public class PrintTests
    {
        /// <summary>
        /// Pdf and Bmp plots end up as files in the chosen folder, while Printer plots end up in
        /// Session.Spool, as the jig test shows.
        /// </summary>
        const string Pdf = "DWG To PDF.pc3", Bmp = "PublishToWeb BMP.pc3", Printer = "Office Printer";
        /// <summary>
        /// Canonical media names as the dialogs list them; A3 is the media each Config starts with
        /// and the media FormTPFPrint plots with.
        /// </summary>
        const string A3 = "ISO_full_bleed_A3_(420.00_x_297.00_MM)", A4 = "ISO_full_bleed_A4_(297.00_x_210.00_MM)";
        /// <summary>
        /// Status texts of FormTPFPrint's list, compared exactly as the dialog shows them;
        /// FormPrint's list uses the other status texts seen in its tests.
        /// </summary>
        const string Pending = "НЃЮДДђгЁ", Printed = "вбДђ";

        [Fact]
        public void ImebatchprintTypedAtTheHostOpensTheDialogOnlyForAnAcceptedUser()
        {
            using (Cad cad = new Cad())
            {
                // With Accept="NO" no dialog opens and nothing reaches the command line, so the
                // combined string is empty. With "OK" only FormPrint's name comes back, so that
                // path writes no output either.
                Assert.Equal("", Imebatchprint(cad, "NO"));
                Assert.Equal("FormPrint", Imebatchprint(cad, "OK"));
            }
        }

        [Fact]
        public void FormPrintRestoresItsSettingsPlotsTheListedDrawingsToPdfAndSavesTheSettings()
        {
            using (Cad cad = new Cad())
            {
                string dw = cad.NewFolder("dw"), pdf = cad.NewFolder("pdf");
                // The returned path is kept so the test can check below that a successfully
                // plotted source drawing is deleted.
                string sheet = Cad.Drawing(dw, "s1.dwg", "INSERT A3框 0 0 1 1");
                // The second row names gone.dwg, which is never created, so it must stay pending
                // without stopping the batch. Copies "3" and autoRotation "yes" should reappear in
                // txtCount and rbtnAuto.
                using (UserFile config = new UserFile(Config(Pdf, A3, "yes", "3", pdf, Row("Sheet 1", "s1.dwg", "R1", dw), Row("Sheet 2", "gone.dwg", "R2", dw)), "SyteRia", "Config.xml"))
                {
                    string shown = null;
                    FormPrint form = null;
                    Ui.Run(() =>
                    {
                        form = new FormPrint();
                        ShowDialog(form, () =>
                        {
                            // This is captured before anything is changed, so it proves the
                            // combos, radio button, count, folder and list were restored from
                            // Config.xml.
                            shown = string.Join("|", Ui.Get<ComboBox>(form, "cbxDevice").Items.Cast<string>()) + "\n"
                                + string.Join("|", Ui.Get<ComboBox>(form, "cbxZhi").Items.Cast<string>()) + "\n"
                                + Ui.Get<ComboBox>(form, "cbxDevice").Text + "|" + Ui.Get<ComboBox>(form, "cbxZhi").Text + "|"
                                + Ui.Get<RadioButton>(form, "rbtnAuto").Checked + "|" + Ui.Get<TextBox>(form, "txtCount").Text + "|"
                                + Ui.Get<TextBox>(form, "txtFile").Text + "\n" + Rows(Ui.Get<ListView>(form, "lstOrder"));
                            // Choosing rbtnHeng and A4 before OK is what makes the plot use A4 and
                            // the saved autoRotation become "no".
                            Ui.Get<RadioButton>(form, "rbtnHeng").Checked = true;
                            Ui.Get<ComboBox>(form, "cbxZhi").SelectedItem = A4;
                            Ui.Get<Button>(form, "btnOk").PerformClick();
                        });
                    });
                    Assert.Equal("None|DWG To PDF.pc3|PublishToWeb BMP.pc3|PublishToWeb PNG.pc3|PublishToWeb JPG.pc3|Office Printer\n"
                        + "ISO_full_bleed_A0_(841.00_x_1189.00_MM)|ISO_full_bleed_A1_(841.00_x_594.00_MM)|ISO_full_bleed_A2_(594.00_x_420.00_MM)|" + A3 + "|" + A4 + "\n"
                        + Pdf + "|" + A3 + "|True|3|" + pdf + "\n1 Sheet 1 待打印|2 Sheet 2 待打印", shown);
                    // Only the row whose drawing exists turns printed; the gone.dwg row stays
                    // pending.
                    Assert.Equal("1 Sheet 1 已打印|2 Sheet 2 待打印", Ui.Run(() => Rows(Ui.Get<ListView>(form, "lstOrder"))));
                    // The PDF takes its name from the row's rect value (R1) and not from the
                    // drawing's file name.
                    Assert.Equal(new[] { "R1.pdf" }, Directory.GetFiles(pdf).Select(Path.GetFileName));
                    string[] plot = File.ReadAllLines(Path.Combine(pdf, "R1.pdf"));
                    // Fields are PLOT, device, media, rotation and copies, and the PDF records one
                    // copy although txtCount holds 3. The trailing empty element only adds the
                    // last tab, so the final field, the document name, is left unchecked.
                    Assert.StartsWith(string.Join("\t", "PLOT", Pdf, A4, "ac0degrees", "1", ""), plot[0]);
                    Assert.Contains("INSERT\tA3框\t0\t0\t1\t1", plot);
                    // The source drawing is removed once it has been plotted.
                    Assert.False(File.Exists(sheet));
                    XElement saved = XElement.Parse(config.Text);
                    // The saved attributes mirror the dialog's final state: the device is
                    // unchanged, A4 and "no" come from the edits, and the copies and folder stay
                    // as loaded.
                    Assert.Equal(new[] { Pdf, A4, "no", "3", pdf }, new[] { "devName", "canonicalMediaNameZhi", "autoRotation", "printCopy", "saveFile" }.Select(a => (string)saved.Attribute(a)));
                    Assert.Contains("打印完成！", cad.Output);
                }
            }
        }

        [Fact]
        public void FormPrintAsksForAPdfFolderAndAWholeCopyCountKeepsADrawingThatFailedToPlotAndReportsOneThatDoesNotOpen()
        {
            using (Cad cad = new Cad())
            {
                string dw = cad.NewFolder("dw");
                string sheet = Cad.Drawing(dw, "s1.dwg", "INSERT A3框 0 0 1 1");
                File.WriteAllText(Path.Combine(dw, "bad.dwg"), "not a drawing");
                // saveFile is empty, so the first OK with the PDF device has no folder to write
                // to.
                using (new UserFile(Config(Pdf, A3, "no", "1", "", Row("Sheet 1", "s1.dwg", "R1", dw), Row("Sheet 2", "bad.dwg", "R2", dw)), "SyteRia", "Config.xml"))
                {
                    List<string> messages = new List<string>();
                    Ui.Run(() =>
                    {
                        FormPrint form = new FormPrint();
                        ShowDialog(form, () =>
                        {
                            // A message handler is set before each click that is expected to raise
                            // a message box; the three messages are collected in order.
                            Ui.WhenMessage(messages.Add);
                            Ui.Get<Button>(form, "btnOk").PerformClick();
                            // On Printer no folder is needed, so the next check to fail is the
                            // copy count "two".
                            Ui.Get<ComboBox>(form, "cbxDevice").SelectedItem = Printer;
                            Ui.Get<TextBox>(form, "txtCount").Text = "two";
                            Ui.WhenMessage(messages.Add);
                            Ui.Get<Button>(form, "btnOk").PerformClick();
                            // Back on PDF the non-numeric count raises no message, and the folder
                            // does not exist. s1.dwg is left in place and nothing is spooled,
                            // while bad.dwg fails to open and reports its load error.
                            Ui.Get<ComboBox>(form, "cbxDevice").SelectedItem = Pdf;
                            Ui.Get<TextBox>(form, "txtFile").Text = Path.Combine(cad.Folder, "missing");
                            Ui.WhenMessage(messages.Add);
                            Ui.Get<Button>(form, "btnOk").PerformClick();
                            // No successful run closed the dialog, so it is closed here to let
                            // ShowDialog return.
                            form.Close();
                        });
                    });
                    // The load error names the file and the line that failed to parse, here its
                    // first line.
                    Assert.Equal(new[] { "请选择PDF保存路径", "打印份数必须为整数", "eBadDwgFile: " + dw + "\\bad.dwg line 1: the first line must be \"SYTERIA-DRAWING 1\"" }, messages);
                    Assert.True(File.Exists(sheet));
                    Assert.Empty(Session.Spool);
                }
            }
        }

        [Fact]
        public void FormTPFPrintStampsTheQrCodeAtTheTopLeftCornerPlotsToBmpAndDeletesTheListedFolder()
        {
            using (Cad cad = new Cad())
            {
                string dw = cad.NewFolder("dw"), bmp = cad.NewFolder("bmp");
                // An existing IMAGEDEF named iame_img0 makes the stamp pick the next free name,
                // iame_img1.
                File.AppendAllText(Cad.Drawing(dw, "d1.dwg", "INSERT A3框 10 0 5 5"), "IMAGEDEF\tiame_img0\told.bmp\n");
                using (new UserFile(PrintList(dw, Item("I-1", "d1.dwg", "Pump", "QR-0001"), Item("I-2", "gone.dwg", "Valve", "QR-0002")), "IaMe_PrintConfig.xml"))
                {
                    string shown = null;
                    FormTPFPrint form = null;
                    Ui.Run(() =>
                    {
                        form = new FormTPFPrint();
                        ShowDialog(form, () =>
                        {
                            Ui.Get<ComboBox>(form, "comboBox_printers").SelectedItem = Bmp;
                            shown = string.Join("|", Ui.Get<ComboBox>(form, "comboBox_printers").Items.Cast<string>()) + "\n"
                                + string.Join("|", Ui.Get<ComboBox>(form, "comboBox_Layouts").Items.Cast<string>()) + "\n" + Rows(Ui.Get<ListView>(form, "listView1"));
                            Ui.Get<TextBox>(form, "textBox_savePath").Text = bmp;
                            Ui.Get<Button>(form, "btnPrint").PerformClick();
                        });
                    });
                    Assert.Equal("None|DWG To PDF.pc3|PublishToWeb BMP.pc3|PublishToWeb PNG.pc3|PublishToWeb JPG.pc3|Office Printer\n"
                        + A3 + "|" + A4 + "|ISO_A5_(210.00_x_148.00_MM)|Tabloid_(11.00_x_17.00_Inches)|Letter_(8.50_x_11.00_Inches)\n"
                        + "1 I-1 " + Pending + "|2 I-2 " + Pending, shown);
                    Assert.Equal("1 I-1 " + Printed + "|2 I-2 " + Pending, Ui.Run(() => Rows(Ui.Get<ListView>(form, "listView1"))));
                    // BMP output is named from the item's name and qrcode, joined with an
                    // underscore.
                    Assert.Equal(new[] { "Pump_QR-0001.bmp" }, Directory.GetFiles(bmp).Select(Path.GetFileName));
                    string[] plot = File.ReadAllLines(Path.Combine(bmp, "Pump_QR-0001.bmp"));
                    Assert.StartsWith(string.Join("\t", "PLOT", Bmp, A3, "ac0degrees", "1", ""), plot[0]);
                    // The QR image is written beside the drawing as d1_QrCode.Bmp and inserted as
                    // a 99-unit square. Its origin is at the frame's x of 10, and its top edge is
                    // at 1386 + 99 = 1485, or 297 × 5, the top of the frame scaled by 5.
                    Assert.Equal(new[] { "IMAGEDEF\tiame_img0\told.bmp", "IMAGEDEF\tiame_img1\t" + dw + "\\d1_QrCode.Bmp", "IMAGE\tiame_img1\t10\t1386\t99\t0\t0\t99" },
                        plot.Where(l => l.StartsWith("IMAGE")));
                    // After the run the folder named in the print list is deleted, along with its
                    // drawings and QR images.
                    Assert.False(Directory.Exists(dw));
                }
            }
        }

        [Fact]
        public void FormTPFPrintSkipsARowWithTooLongAQrCodeStampsADrawingWithAnEmptyBlockAndClosesWhenDone()
        {
            using (Cad cad = new Cad())
            {
                string dw = cad.NewFolder("dw"), bmp = cad.NewFolder("bmp");
                Cad.Drawing(dw, "d1.dwg", "INSERT A3框 0 0 1 1");
                // d2 also inserts an empty block, which must not stop the stamp or the plot.
                Cad.Drawing(dw, "d2.dwg", "BLOCK 空", "ENDBLOCK", "INSERT 空 0 0 1 1", "INSERT A3框 0 0 1 1");
                // A 200-character qrcode makes its row be skipped, so I-1 stays pending while I-2
                // is printed.
                using (new UserFile(PrintList(dw, Item("I-1", "d1.dwg", "Pump", new string('Q', 200)), Item("I-2", "d2.dwg", "Valve", "QR-0002")), "IaMe_PrintConfig.xml"))
                {
                    FormTPFPrint form = null;
                    Ui.Run(() =>
                    {
                        form = new FormTPFPrint();
                        ShowDialog(form, () =>
                        {
                            Ui.Get<ComboBox>(form, "comboBox_printers").SelectedItem = Bmp;
                            Ui.Get<TextBox>(form, "textBox_savePath").Text = bmp;
                            Ui.Get<Button>(form, "btnPrint").PerformClick();
                        });
                    });
                    Assert.Equal("1 I-1 " + Pending + "|2 I-2 " + Printed, Ui.Run(() => Rows(Ui.Get<ListView>(form, "listView1"))));
                    Assert.Equal(new[] { "Valve_QR-0002.bmp" }, Directory.GetFiles(bmp).Select(Path.GetFileName));
                    // The dialog is hidden once the batch has finished.
                    Assert.False(Ui.Run(() => form.Visible));
                }
            }
        }

        [Fact]
        public void FormTPFPrintLetsTheUserPlaceTheQrCodeWithTheJigAndPlotsToTheDevice()
        {
            using (Cad cad = new Cad())
            {
                string dw = cad.NewFolder("dw");
                Cad.Drawing(dw, "d1.dwg", "INSERT A3框 0 0 1 1");
                // Non-ASCII text with a slash and spaces checks that the encoded image decodes
                // back unchanged.
                string qr = "泵 P-101/A 图号 0001";
                using (new UserFile(PrintList(dw, Item("I-1", "d1.dwg", "Pump", qr)), "IaMe_PrintConfig.xml"))
                {
                    // The user answers the two prompts; before the first, the QR code image lies beside the opened drawing.
                    string decoded = null;
                    Acad.Document stamped = null;
                    // These are the two jig points: the base corner and then the opposite corner.
                    cad.Answers.Enqueue("50,50");
                    cad.Answers.Enqueue("80,70");
                    // The original input is wrapped so the first prompt can record the active
                    // document and decode the image before the user places it, then it still
                    // answers from the queue.
                    Func<string> answer = CommandLine.Input;
                    CommandLine.Input = () =>
                    {
                        // Only the first prompt is recorded; the second would pass the same
                        // document again.
                        if (stamped == null)
                        {
                            stamped = Acad.Application.DocumentManager.MdiActiveDocument;
                            decoded = Decode(dw + "\\d1_QrCode.Bmp");
                        }
                        return answer();
                    };
                    FormTPFPrint form = null;
                    Ui.Run(() =>
                    {
                        form = new FormTPFPrint();
                        ShowDialog(form, () =>
                        {
                            Ui.Get<ComboBox>(form, "comboBox_printers").SelectedItem = Printer;
                            // Two copies and rb_AllPrint, with Printer as the device, send the
                            // plot to the device instead of to a file.
                            Ui.Get<TextBox>(form, "textBox_Copy").Text = "2";
                            Ui.Get<RadioButton>(form, "rb_AllPrint").Checked = true;
                            Ui.Get<Button>(form, "btnPrint").PerformClick();
                        });
                    });
                    Assert.Equal(qr, decoded);
                    // The square's side is the smaller offset: min(80 − 50, 70 − 50) = 20, with
                    // its lower left at the first point, 50,50.
                    Assert.Contains("IMAGE\tiame_img0\t50\t50\t20\t0\t0\t20", DrawingFile.Format(stamped.Database).Split('\n'));
                    // A device plot leaves one spool record with the copy count and the stamped
                    // document's name, and no file.
                    Assert.Equal(new[] { string.Join("\t", "PLOT", Printer, A3, "ac0degrees", "2", stamped.Name) }, Session.Spool);
                    Assert.Equal("1 I-1 " + Printed, Ui.Run(() => Rows(Ui.Get<ListView>(form, "listView1"))));
                }
            }
        }

        [Fact]
        public void TheJigGivesASquareOfTheSmallerOffsetWithItsLowerLeftCornerInEachQuadrant()
        {
            using (Cad cad = new Cad())
            {
                // Each corner is taken against the base point 100,100. For example, 93,104 gives
                // offsets −7 and 4, so the side is 4 and the origin moves left to 96,100. The axes
                // stay 4 0 0 4 in every quadrant, so the image is never mirrored.
                string[] squares = new[] { "107,104", "93,104", "107,96", "96,93" }.Select(corner =>
                {
                    cad.Answers.Enqueue(corner);
                    RasterImageJig jig = new RasterImageJig(ObjectId.Null, Matrix3d.Identity, new Point3d(100, 100, 0));
                    // Drag takes one queued answer as the opposite corner.
                    Acad.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
                    CoordinateSystem3d o = ((RasterImage)jig.GetEntity()).Orientation;
                    return string.Join(" ", o.Origin.X, o.Origin.Y, o.Xaxis.X, o.Xaxis.Y, o.Yaxis.X, o.Yaxis.Y);
                }).ToArray();
                Assert.Equal(new[] { "100 100 4 0 0 4", "96 100 4 0 0 4", "100 96 4 0 0 4", "96 96 4 0 0 4" }, squares);
            }
        }

        /// <summary>Types imebatchprint with info.xml answering the user check; gives the dialog it opened (closed at once) and what it wrote.</summary>
        static string Imebatchprint(Cad cad, string accept)
        {
            // The user check reads info.xml from IME/SYTERIA, and only its Accept value changes
            // between calls.
            using (new UserFile("<IME><data future=\"BLOCK\"/><user Accept=\"" + accept + "\"/></IME>", "IME", "SYTERIA", "info.xml"))
            {
                string opened = "";
                // The output length is recorded so that only the text written during this command
                // is returned.
                int written = cad.Output.Length;
                Ui.Run(() =>
                {
                    // The command shows its dialog modally, so a timer on the same UI thread
                    // checks every 50 ms and closes any print dialog, which lets Run return.
                    using (Timer timer = new Timer { Interval = 50 })
                    {
                        timer.Tick += (s, e) =>
                        {
                            // The forms are copied with ToList because Close changes
                            // Application.OpenForms during the loop.
                            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is FormPrint || f is FormTPFPrint).ToList())
                            {
                                opened += f.Name;
                                f.Close();
                            }
                        };
                        timer.Start();
                        cad.Host.Run("imebatchprint");
                    }
                });
                return opened + cad.Output.Substring(written);
            }
        }

        /// <summary>Shows the dialog as the command does; act runs once it is shown (mono raises Shown again at each Show).</summary>
        static void ShowDialog(Form form, Action act)
        {
            EventHandler once = null;
            once = (s, e) =>
            {
                form.Shown -= once;
                act();
            };
            form.Shown += once;
            // ShowDialog returns only when the form closes, so act must end with a click that
            // closes it or with an explicit Close.
            form.ShowDialog();
        }

        static string Rows(ListView list)
        {
            // Each entry is the item's text followed by sub items 1 and 2, for example "1 Sheet 1
            // " and a status; the list needs at least three columns.
            return string.Join("|", list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text));
        }

        /// <summary>SyteRia/Config.xml: FormPrint's saved settings and its list.</summary>
        static string Config(string device, string media, string rotation, string copies, string folder, params XElement[] rows)
        {
            // FormPrint reads and writes back these same attribute names, as the check on the
            // saved file shows.
            return new XElement("Config", new XAttribute("devName", device), new XAttribute("canonicalMediaNameZhi", media), new XAttribute("autoRotation", rotation),
                new XAttribute("printCopy", copies), new XAttribute("saveFile", folder), rows).ToString();
        }

        static XElement Row(string name, string file, string rect, string folder)
        {
            // filePath is relative to imageadress, and rect becomes the PDF's file name.
            return new XElement("printFile", new XAttribute("name", name), new XAttribute("filePath", file), new XAttribute("rect", rect), new XAttribute("imageadress", folder));
        }

        /// <summary>IaMe_PrintConfig.xml: FormTPFPrint's list, every drawing in the one folder.</summary>
        static string PrintList(string folder, params XElement[] items)
        {
            // SetAttributeValue changes each Item in place, so every item gets the same filepath
            // before it is added.
            return new XElement("Root", items.Select(i => { i.SetAttributeValue("filepath", folder); return i; })).ToString();
        }

        static XElement Item(string itemno, string drawno, string name, string qrcode)
        {
            return new XElement("Item", new XAttribute("itemno", itemno), new XAttribute("drawno", drawno), new XAttribute("name", name), new XAttribute("qrcode", qrcode));
        }

        /// <summary>Reads the QR code in the image file back (ZXing.Net).</summary>
        static string Decode(string path)
        {
            using (Bitmap image = new Bitmap(path))
            {
                // PureBarcode tells ZXing.Net that the image holds only the code; if nothing
                // decodes, the result is null.
                Result result = new BarcodeReader { Options = { PossibleFormats = new[] { BarcodeFormat.QR_CODE }, PureBarcode = true } }.Decode(image);
                return result == null ? null : result.Text;
            }
        }
    }
}
