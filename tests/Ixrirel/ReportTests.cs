using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IXRIREL.Utilities;
using Xunit;

namespace IXRIREL.Tests
{
    /// <summary>
    /// IXRIREL's XML report of a panel's settings (048 ReportXmlBuilder, as PanelManager's device
    /// upgrade writes its template through it), and the family's index lists (049 IntegerCollection).
    /// </summary>
    public sealed class ReportTests
    {
        /// <summary>
        /// The report reads its column definitions from an embedded file whose name is hidden
        /// (StringPool.Resolve(1352064934)): it stops there, before the device's template is read.
        /// </summary>
        [Fact]
        public void XmlReportStopsAtItsHiddenColumnDefinitionFile()
        {
            var settings = new MemoryStream(Encoding.UTF8.GetBytes("<sys/>"));
            using (XmlWriter writer = XmlWriter.Create(new MemoryStream()))
            {
                var stop = Assert.Throws<FileNotFoundException>(() => ReportXmlBuilder.WriteReport(new TemplateInfo("ATS1000A Hall", "Templates.ATS1000A.Hall.xml", "ATS1000A"), settings, new Dictionary<string, string> { ["version"] = "1.4" }, writer, 5));
                Assert.Equal("#1352064934", stop.FileName);
            }
        }

        [Fact]
        public void IndexListsKeepTheirOrderAndRefuseAmbiguousSeparators()
        {
            var indexes = new IntegerCollection("1-3,7,5-4");

            Assert.Equal(new[] { 1, 2, 3, 7, 5, 4 }, indexes.ToArray());
            Assert.Equal(6, indexes.TotalCount);
            Assert.Equal("IDXC_MSG6", Assert.Throws<System.ArgumentException>(() => new IntegerCollection("1-2", '-', '-')).Message);
            Assert.Throws<System.FormatException>(() => new IntegerCollection("1,,2"));
        }
    }
}
