/*
 * Checks the region lookup and the US4 provider. The shipped eu catalogue yields its Launcher
 * carrying the region object passed in. A catalogue without a Launcher element, a null document,
 * or an unknown region name each give null.
 */
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Helpers;
using GameInfoService;
using GameInfoService.ServiceProviders;
using Xunit;

namespace SelfUpdater.Tests
{
    public class GameInfoTests
    {
        [Fact]
        public async Task ShippedCatalogueGivesTheLauncherOfTheRegion()
        {
            // The lookup ignores case, so EU finds the region named eu, whose Name then picks the
            // Resources folder.
            var region = ServiceRegions.FindByName("EU");
            var xml = XmlHelper.GetXmlFromStream(File.OpenRead(Path.Combine("Resources", region.Name, "games_prod.xml")));

            var launcher = await new GameInfoServiceClient(new US4GameInfoProvider()).ServiceProvider.GetLauncherAsync(xml, region) as Launcher;

            Assert.Equal("Launcher", launcher.GameId);
            Assert.Equal("http://localhost:8080/", launcher.UpdateServerAddress);
            Assert.Equal("http://localhost:8080/help.html", launcher.HelpUri);
            Assert.Same(region, launcher.ServiceRegion);
        }

        [Fact]
        public async Task NoLauncherOrNoRegionGivesNull()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<Games><Game GameId=\"Other\" /></Games>");

            Assert.Null(await new US4GameInfoProvider().GetLauncherAsync(xml, ServiceRegions.FindByName("NCW")));
            // A null stream gives a null document, which the provider treats like one with no
            // Launcher element.
            Assert.Null(await new US4GameInfoProvider().GetLauncherAsync(XmlHelper.GetXmlFromStream(null), null));
            Assert.Null(ServiceRegions.FindByName("kr"));
        }
    }
}
