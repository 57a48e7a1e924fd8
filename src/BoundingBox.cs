/*
 * Maps an XML boundingBox element onto four corner points, each read by XmlSerializer from an x/y
 * attribute pair into ints.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "boundingBox")]
public class BoundingBox
{
    /// <summary>
    /// Corners run from 0 to 3, and an attribute missing from the XML leaves its property at 0.
    /// </summary>
    [XmlAttribute(AttributeName = "x0")]
    public int X0 { get; set; }
    [XmlAttribute(AttributeName = "y0")]
    public int Y0 { get; set; }
    [XmlAttribute(AttributeName = "x1")]
    public int X1 { get; set; }
    [XmlAttribute(AttributeName = "y1")]
    public int Y1 { get; set; }
    [XmlAttribute(AttributeName = "x2")]
    public int X2 { get; set; }
    [XmlAttribute(AttributeName = "y2")]
    public int Y2 { get; set; }
    [XmlAttribute(AttributeName = "x3")]
    public int X3 { get; set; }
    [XmlAttribute(AttributeName = "y3")]
    public int Y3 { get; set; }
}
