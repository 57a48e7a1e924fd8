/*
 * Reads height, width and binning from a sensorInfo element as ints, each 0 when omitted.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "sensorInfo")]
public class SensorInfo
{
    [XmlAttribute(AttributeName = "height")]
    public int Height { get; set; }
    [XmlAttribute(AttributeName = "width")]
    public int Width { get; set; }
    [XmlAttribute(AttributeName = "binning")]
    public int Binning { get; set; }
}
