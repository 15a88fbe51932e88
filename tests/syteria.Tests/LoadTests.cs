using System.Windows.Forms;
using AcadStandIn;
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
                    Ui.WhenOpen<FormAdvertise>(f =>
                    {
                        text = Ui.Get<Label>(f, "label1").Text + "|" + Ui.Get<Label>(f, "labAdvertisement").Text + "|" + Ui.Get<LinkLabel>(f, "linkWeb").Text;
                        Ui.Get<Button>(f, "btnExclose").PerformClick();
                    });
                    cad.Host.Run("imeabout");
                });
                Assert.Equal("X-Cad开模图框批量Add-in插件-示例科技|您当前使用的版本已过有效期，请尽快联系官方获取新的授权！|更新", text);
                Assert.Equal("", GlobalV.ucId);
            }
        }
    }
}
