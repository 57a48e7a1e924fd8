/*
 * Maps the indx, dId and status attributes of a qualSym element to ints, each 0 if absent.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "qualSym")]
public class QualSym
{
    [XmlAttribute(AttributeName = "indx")]
    public int Indx { get; set; }
    [XmlAttribute(AttributeName = "dId")]
    public int DId { get; set; }
    [XmlAttribute(AttributeName = "status")]
    public int Status { get; set; }
}
