/*
 * Reads the five integer attributes of a focusInfo element. XmlSerializer leaves any missing one
 * at 0, so a real 0 cannot be told apart from an absent attribute.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "focusInfo")]
public class FocusInfo
{
    [XmlAttribute(AttributeName = "focus")]
    public int Focus { get; set; }
    [XmlAttribute(AttributeName = "focusTemp")]
    public int FocusTemp { get; set; }
    [XmlAttribute(AttributeName = "units")]
    public int Units { get; set; }
    [XmlAttribute(AttributeName = "mode")]
    public int Mode { get; set; }
    [XmlAttribute(AttributeName = "noreadLimit")]
    public int NoreadLimit { get; set; }
}
