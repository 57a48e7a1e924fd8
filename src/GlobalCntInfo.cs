/*
 * Reads six integer attributes from a globalCntInfo element, three general counts and three
 * per-symbol counts. An attribute absent from the XML leaves its property at 0, and a non-integer
 * value makes deserialization throw.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "globalCntInfo")]
public class GlobalCntInfo
{
    [XmlAttribute(AttributeName = "trigger")]
    public int Trigger { get; set; }
    [XmlAttribute(AttributeName = "noread")]
    public int Noread { get; set; }
    [XmlAttribute(AttributeName = "mismatch")]
    public int Mismatch { get; set; }
    [XmlAttribute(AttributeName = "noreadsymbols")]
    public int Noreadsymbols { get; set; }
    [XmlAttribute(AttributeName = "matchsymbols")]
    public int Matchsymbols { get; set; }
    [XmlAttribute(AttributeName = "mismatchsymbols")]
    public int Mismatchsymbols { get; set; }
}
