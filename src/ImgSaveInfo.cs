/*
 * Reads an imgSaveInfo element. The attributes ramdrvsize, ramdrvfree and ramdrvneed parse as
 * doubles, while reqimgsavecnt, lastimgsavecnt and ftpconnected parse as ints.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "imgSaveInfo")]
public class ImgSaveInfo
{
    [XmlAttribute(AttributeName = "ramdrvsize")]
    public double Ramdrvsize { get; set; }
    [XmlAttribute(AttributeName = "ramdrvfree")]
    public double Ramdrvfree { get; set; }
    [XmlAttribute(AttributeName = "ramdrvneed")]
    public double Ramdrvneed { get; set; }
    [XmlAttribute(AttributeName = "reqimgsavecnt")]
    public int Reqimgsavecnt { get; set; }
    [XmlAttribute(AttributeName = "lastimgsavecnt")]
    public int Lastimgsavecnt { get; set; }
    /// <summary>
    /// Ftpconnected is an int rather than a bool, so the XML value must be numeric, such as 0 or 1,
    /// and a value of true fails to parse.
    /// </summary>
    [XmlAttribute(AttributeName = "ftpconnected")]
    public int Ftpconnected { get; set; }
}
