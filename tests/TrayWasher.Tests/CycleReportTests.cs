/*
 * Checks that the scanner's XML cycle report deserializes into CycleReport through XmlSerializer.
 * A full report must fill nested sections down to per-symbol detail. A decode whose data holds
 * letters must still parse. An empty root element must give null OutData but non-null, empty
 * sections.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace TrayWasher.Tests
{
    /// <summary>
    /// The cycle report as BarcodeScannerService reads it from a scanner.
    /// </summary>
    public class CycleReportTests
    {
        private static CycleReport Read(string xml)
        {
            using var reader = new StringReader(xml);
            // A new XmlSerializer is built per call, and the result is cast from object. Malformed
            // XML makes Deserialize throw, which fails the test.
            return (CycleReport)new XmlSerializer(typeof(CycleReport)).Deserialize(reader);
        }

        [Fact]
        public void AFullReportFillsEverySection()
        {
            var report = Read(
                "<cycleReport cycleId=\"7\" cycleTime=\"40\">" +
                "<outData>123456789</outData>" +
                "<imageIds><imageId exp=\"100\" uid=\"a\"/><imageId exp=\"200\" uid=\"b\"/></imageIds>" +
                "<cycleIpReports><ipReport uid=\"r1\"><xmReport dbIndex=\"2\"><decode data=\"5\" ppe=\"1.5\" type=\"Code128\">" +
                "<symbolId id=\"]C0\"/><boundingBox x0=\"1\" y3=\"8\"/><Code128 barCount=\"31\"/>" +
                "</decode></xmReport></ipReport></cycleIpReports>" +
                "</cycleReport>");

            Assert.Equal("123456789", report.OutData);
            Assert.Equal(40, report.CycleTime);
            // ConvertAll shows ImageIds.ImageId is a List, and the exp attributes 100 and 200 must
            // come back in document order.
            Assert.Equal(new[] { 100, 200 }, report.ImageIds.ImageId.ConvertAll(i => i.Exp));
            // Assert.Single fails unless exactly one ipReport was read, then returns it so the
            // chain can reach the decode element.
            var decode = Assert.Single(report.CycleIpReports.IpReport).XmReport.Decode;
            Assert.Equal(1.5, decode.Ppe);
            Assert.Equal("]C0", decode.SymbolId.Id);
            Assert.Equal(8, decode.BoundingBox.Y3);
            Assert.Equal(31, decode.Code128.BarCount);
        }

        [Fact]
        public void ADecodeWithTextDataKeepsTheReport()
        {
            var report = Read(
                "<cycleReport><outData>AB1234567890</outData><cycleIpReports><ipReport><xmReport>" +
                "<decode data=\"AB1234567890\"/></xmReport></ipReport></cycleIpReports></cycleReport>");

            // Letters in the data attribute must survive as text, so Decode.Data is compared as
            // the full string.
            Assert.Equal("AB1234567890", Assert.Single(report.CycleIpReports.IpReport).XmReport.Decode.Data);
        }

        [Fact]
        public void AnEmptyReportHasNoOutDataAndEmptySections()
        {
            var report = Read("<cycleReport/>");

            Assert.Null(report.OutData);
            // With no child elements the sections are still non-null, so callers can enumerate
            // them without null checks; only OutData, a plain string, stays null.
            Assert.Empty(report.ImageIds.ImageId);
            Assert.Empty(report.CycleIpReports.IpReport);
            Assert.NotNull(report.QualSymInfo.QualSym);
            Assert.NotNull(report.CycleCounters);
        }
    }
}
