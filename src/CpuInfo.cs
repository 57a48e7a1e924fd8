/*
 * Reads a cpuInfo element, with clk parsed as an int and temp kept as unparsed text.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "cpuInfo")]
public class CpuInfo
{
    [XmlAttribute(AttributeName = "clk")]
    public int Clk { get; set; }
    [XmlAttribute(AttributeName = "temp")]
    public string Temp { get; set; } = "";
}
