/*
 * Maps a decode element. Position, timing and encoding values arrive as attributes, while
 * symbolId, boundingBox and Code128 are nested elements that their own classes handle.
 */
using System.Xml.Serialization;
using System;

/// <summary>
/// One decoded symbol. Data is the decoded text, as read.
/// Child elements default to instances, never null.
/// </summary>
[XmlRoot(ElementName = "decode")]
public class Decode
{
    [XmlAttribute(AttributeName = "dId")]
    public int DId { get; set; }
    /// <summary>
    /// Data has no initializer, so it is null when the data attribute is absent, unlike Type, which
    /// falls back to an empty string.
    /// </summary>
    [XmlAttribute(AttributeName = "data")]
    public string Data { get; set; }
    [XmlAttribute(AttributeName = "xc")]
    public int Xc { get; set; }
    [XmlAttribute(AttributeName = "yc")]
    public int Yc { get; set; }
    [XmlAttribute(AttributeName = "reverseVideo")]
    public int ReverseVideo { get; set; }
    /// <summary>
    /// Ppe is the only floating-point attribute here, and XmlSerializer parses it
    /// culture-invariantly, so the XML must use a decimal point.
    /// </summary>
    [XmlAttribute(AttributeName = "ppe")]
    public double Ppe { get; set; }
    [XmlAttribute(AttributeName = "timeLocalize")]
    public int TimeLocalize { get; set; }
    [XmlAttribute(AttributeName = "timeDecode")]
    public int TimeDecode { get; set; }
    [XmlAttribute(AttributeName = "fnc1Start")]
    public int Fnc1Start { get; set; }
    [XmlAttribute(AttributeName = "dataEncoding")]
    public int DataEncoding { get; set; }
    [XmlElement(ElementName = "symbolId")]
    public SymbolId SymbolId { get; set; } = new SymbolId();
    [XmlElement(ElementName = "boundingBox")]
    public BoundingBox BoundingBox { get; set; } = new BoundingBox();
    [XmlElement(ElementName = "Code128")]
    public Code128 Code128 { get; set; } = new Code128();
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; } = "";
}
