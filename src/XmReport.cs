/*
 * Maps an xmReport element: dbIndex and a top, left, bottom and right rectangle as int attributes,
 * plus an xmTime timing child and one decode child, both starting as fresh instances.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "xmReport")]
public class XmReport
{
    [XmlAttribute(AttributeName = "dbIndex")]
    public int DbIndex { get; set; }
    [XmlAttribute(AttributeName = "top")]
    public int Top { get; set; }
    [XmlAttribute(AttributeName = "left")]
    public int Left { get; set; }
    [XmlAttribute(AttributeName = "bottom")]
    public int Bottom { get; set; }
    [XmlAttribute(AttributeName = "right")]
    public int Right { get; set; }
    [XmlElement(ElementName = "xmTime")]
    public XmTime XmTime { get; set; } = new XmTime();
    [XmlElement(ElementName = "decode")]
    public Decode Decode { get; set; } = new Decode();
}
