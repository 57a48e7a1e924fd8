/*
 * Reads the hertz and total of an xmTime element, along with the per-stage figures for preProcess,
 * search, localize1D, localize2D and decode, all as ints.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "xmTime")]
public class XmTime
{
    [XmlAttribute(AttributeName = "hertz")]
    public int Hertz { get; set; }
    [XmlAttribute(AttributeName = "total")]
    public int Total { get; set; }
    [XmlAttribute(AttributeName = "preProcess")]
    public int PreProcess { get; set; }
    [XmlAttribute(AttributeName = "search")]
    public int Search { get; set; }
    [XmlAttribute(AttributeName = "localize1D")]
    public int Localize1D { get; set; }
    [XmlAttribute(AttributeName = "localize2D")]
    public int Localize2D { get; set; }
    /// <summary>
    /// This decode is an int attribute and is distinct from the decode element that the Decode
    /// class maps.
    /// </summary>
    [XmlAttribute(AttributeName = "decode")]
    public int Decode { get; set; }
}
