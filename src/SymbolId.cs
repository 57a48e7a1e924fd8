/*
 * Maps symbolId, with modifier parsed as an int while id and uid stay strings that default to
 * empty.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "symbolId")]
public class SymbolId
{
    [XmlAttribute(AttributeName = "modifier")]
    public int Modifier { get; set; }
    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; } = "";
    [XmlAttribute(AttributeName = "uid")]
    public string Uid { get; set; } = "";
}
