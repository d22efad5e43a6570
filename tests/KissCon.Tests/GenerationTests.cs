using System.IO;
using System.Xml.Linq;
using Garrovel.Xmltv.KissCon.Properties;
using Xunit;

namespace Garrovel.Xmltv.KissCon.Tests
{
    public class GenerationTests : KissTest
    {
        [Fact]
        public void GenerateWritesValidXmltvWithFilmAndEpisode()
        {
            MakeDatabase();
            var form = OpenForm();
            var text = Generate(form);
            System.Console.WriteLine(text);
            Assert.Contains("Fertig", text);
            var xmltv = XDocument.Load(Path.Combine(Work, Settings.Default.XmltvFileName));
            Assert.Contains(xmltv.Root.Elements("programme"), p => (string)p.Element("title") == "Der Name der Rose");
        }
    }
}
