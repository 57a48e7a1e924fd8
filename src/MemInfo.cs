/*
 * Reads avail, contig and frags from a memInfo element as ints, and missing attributes stay 0.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "memInfo")]
public class MemInfo
{
    [XmlAttribute(AttributeName = "avail")]
    public int Avail { get; set; }
    [XmlAttribute(AttributeName = "contig")]
    public int Contig { get; set; }
    [XmlAttribute(AttributeName = "frags")]
    public int Frags { get; set; }
}
