/*
 * Collects every ipReport child of cycleIpReports into a list, which starts empty rather than
 * null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "cycleIpReports")]
public class CycleIpReports
{
    [XmlElement(ElementName = "ipReport")]
    public List<IpReport> IpReport { get; set; } = new List<IpReport>();
}
