/*
 * Holds the three integer counters of a cycleCounters element, and any attribute the XML omits
 * deserializes as 0.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "cycleCounters")]
public class CycleCounters
{
    [XmlAttribute(AttributeName = "misMatch")]
    public int MisMatch { get; set; }
    [XmlAttribute(AttributeName = "goodRead")]
    public int GoodRead { get; set; }
    [XmlAttribute(AttributeName = "numneeded")]
    public int Numneeded { get; set; }
}
