using System;
using System.IO;
using System.Xml;
using Xunit;
namespace Game.Tests
{
    public class TmpLocCheck
    {
        [Fact]
        public void AllLocalized()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Assets/StreamingAssets/res/WebAssets/");
            var l = new LocalizationService();
            l.LoadGameLanguages(File.ReadAllBytes(dir + "XMLData/GameLanguage.xml"));
            l.SetUILanguageId(1);
            l.Load(File.ReadAllBytes(dir + l.GetStringTableFilename()));
            foreach (var f in new[] { "Customization.xml", "Shop.xml", "Achievements.xml", "Cauldron.xml", "HomeLiveTiles.xml", "Taunts.xml", "Promotions/StarterBundle.xml" })
            {
                var doc = new XmlDocument(); doc.Load(dir + "XMLData/" + f);
                l.LocalizeXML(doc);
                Assert.DoesNotContain("en:", doc.OuterXml);
            }
            for (int i = 1; i <= 4; i++) Assert.DoesNotContain("en:", l.GetString("GUI_ACHIEVEMENT_TITLE" + i) + l.GetString("GUI_ACHIEVEMENT_DESC" + i));
        }
    }
}
