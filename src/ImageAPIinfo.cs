/*
 * Reads the web, png and decimate attributes of imageAPIinfo as doubles, so fractional values are
 * kept.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "imageAPIinfo")]
public class ImageAPIinfo
{
    [XmlAttribute(AttributeName = "web")]
    public double Web { get; set; }
    [XmlAttribute(AttributeName = "png")]
    public double Png { get; set; }
    [XmlAttribute(AttributeName = "decimate")]
    public double Decimate { get; set; }
}
