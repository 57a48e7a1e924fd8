/*
 * Holds the three state attributes of a cycleState element as ints, and each one is 0 when the XML
 * leaves it out.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "cycleState")]
public class CycleState
{
    [XmlAttribute(AttributeName = "misMatchState")]
    public int MisMatchState { get; set; }
    [XmlAttribute(AttributeName = "matchState")]
    public int MatchState { get; set; }
    [XmlAttribute(AttributeName = "noReadState")]
    public int NoReadState { get; set; }
}
