using System;
using System.IO;
using System.Windows.Forms;
using AcadStandIn;
using Autodesk.Windows;
using RibbonCommands;
using Xunit;

namespace syteria.Tests
{
    /// <summary>Loading the plug-in, its menu, imeabout, imehelp and the ribbon command handler.</summary>
    public class LoadTests
    {
        [Fact]
        public void ImeaboutTypedAtTheHostOpensTheAboutBoxWithTheExpiredLicence()
        {
            using (Cad cad = new Cad())
            {
                string text = null;
                Ui.Run(() =>
                {
                    // Set before Run, so the handler is in place when the about box opens; it
                    // reads the three labels and closes the box with its close button.
                    Ui.WhenOpen<FormAdvertise>(f =>
                    {
                        text = Ui.Get<Label>(f, "label1").Text + "|" + Ui.Get<Label>(f, "labAdvertisement").Text + "|" + Ui.Get<LinkLabel>(f, "linkWeb").Text;
                        Ui.Get<Button>(f, "btnExclose").PerformClick();
                    });
                    cad.Host.Run("imeabout");
                });
                // The three texts, joined by a bar: the product title, the expired-licence notice
                // and the link text.
                Assert.Equal("X-Cad开模图框批量Add-in插件-示例科技|您当前使用的版本已过有效期，请尽快联系官方获取新的授权！|更新", text);
                // After the about box, the global ucId is still empty.
                Assert.Equal("", GlobalV.ucId);
            }
        }

        [Fact]
        public void LoadingAddsTheMenuAndWritesTheHint()
        {
            using (Cad cad = new Cad())
            {
                // Session.Menu records the SyteRia popup, its three items with their macros and
                // two separators, and then its placement on the menu bar, in that order.
                Assert.Equal(new[]
                {
                    "menu: SyteRia",
                    "SyteRia: item Tolve = _.T _S ",
                    "SyteRia: separator",
                    "SyteRia: item Chay file Txt = _.SCRIPT  ",
                    "SyteRia: separator",
                    "SyteRia: item Congcu = CONGCU  ",
                    "menubar: SyteRia",
                }, Session.Menu);
                // Initialize also writes the IMEABOUT hint to the command line.
                Assert.Contains("Dung lenh IMEABOUT de biet thong tin them ve chuong trinh", cad.Output);
                // Command lookup in Host ignores case, yet the names are listed as the attributes
                // declare them, such as syteriaSepDwg.
                Assert.Equal(new[] { "syteriaSepDwg", "imebatchprint", "imehelp", "imeabout" }, cad.Host.Commands);
            }
        }

        [Fact]
        public void ImehelpOpensTheHelpFolderOnlyWhenItExists()
        {
            using (Cad cad = new Cad())
            {
                // The folder imehelp checks for, under the user's ApplicationData.
                string help = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "ApplicationPlugins", "18.bundle", "HELP");
                Ui.Run(() => cad.Host.Run("imehelp"));
                // Without the folder the command ends quietly, so no failure line names imehelp.
                Assert.DoesNotContain("imehelp", cad.Output);

                Directory.CreateDirectory(help);
                try
                {
                    // Mono has no desktop opener for folders here, so the attempted start fails.
                    Ui.Run(() => cad.Host.Run("imehelp"));
                    // Host.Run catches the TargetInvocationException and writes the inner
                    // exception, whose text includes the Process.Start frame.
                    Assert.Contains("Command imehelp failed", cad.Output);
                    Assert.Contains("System.Diagnostics.Process.Start", cad.Output);
                }
                finally
                {
                    // Removed afterwards; a non-recursive Delete is enough because the test puts
                    // nothing inside it.
                    Directory.Delete(help);
                }
            }
        }

        [Fact]
        public void RibbonButtonRunsItsCommandParameterInTheActiveDocument()
        {
            using (Cad cad = new Cad())
            {
                RibbonCommandHandler handler = new RibbonCommandHandler();
                // CanExecute gives true even for a null parameter.
                Assert.True(handler.CanExecute(null));
                // A bare string is not a RibbonButton, so nothing is queued.
                handler.Execute("imeabout ");
                Assert.Empty(Session.Pending);

                bool opened = false;
                Ui.Run(() =>
                {
                    Ui.WhenOpen<FormAdvertise>(f => { opened = true; f.Close(); });
                    // A button queues its CommandParameter; Run with an empty line runs nothing
                    // itself but then drains Session.Pending, and the trailing space is trimmed
                    // before the lookup.
                    handler.Execute(new RibbonButton { CommandParameter = "imeabout " });
                    cad.Host.Run("");
                });
                Assert.True(opened);
            }
        }
    }
}
