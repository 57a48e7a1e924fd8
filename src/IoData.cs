/*
 * Holds the out1 to out3 attributes of an ioData element as ints, each defaulting to 0.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "ioData")]
public class IoData
{
    [XmlAttribute(AttributeName = "out1")]
    public int Out1 { get; set; }
    [XmlAttribute(AttributeName = "out2")]
    public int Out2 { get; set; }
    [XmlAttribute(AttributeName = "out3")]
    public int Out3 { get; set; }
}
