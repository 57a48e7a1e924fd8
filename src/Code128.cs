/*
 * Holds the barCount attribute of a Code128 element as an int, which is 0 when absent.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "Code128")]
public class Code128
{
    [XmlAttribute(AttributeName = "barCount")]
    public int BarCount { get; set; }
}
