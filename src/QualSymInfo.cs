/*
 * Holds numSym and one qualSym child object, unlike the list-backed containers such as ImageIds.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "qualSymInfo")]
public class QualSymInfo
{
    [XmlAttribute(AttributeName = "numSym")]
    public int NumSym { get; set; }
    [XmlElement(ElementName = "qualSym")]
    public QualSym QualSym { get; set; } = new QualSym();
}
