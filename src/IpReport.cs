/*
 * Maps one ipReport element: the columns, rows and uid attributes plus a single nested xmReport,
 * which starts as an empty instance rather than null.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "ipReport")]
public class IpReport
{
    [XmlAttribute(AttributeName = "columns")]
    public int Columns { get; set; }
    [XmlAttribute(AttributeName = "rows")]
    public int Rows { get; set; }
    [XmlElement(ElementName = "xmReport")]
    public XmReport XmReport { get; set; } = new XmReport();
    [XmlAttribute(AttributeName = "uid")]
    public string Uid { get; set; } = "";
}
