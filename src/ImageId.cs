/*
 * Maps one imageId element: exp, gain, focus, a capture window given as top, left, height and
 * width, and captureTime, all parsed as ints, with uid kept as text.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "imageId")]
public class ImageId
{
    [XmlAttribute(AttributeName = "exp")]
    public int Exp { get; set; }
    [XmlAttribute(AttributeName = "gain")]
    public int Gain { get; set; }
    [XmlAttribute(AttributeName = "focus")]
    public int Focus { get; set; }
    [XmlAttribute(AttributeName = "top")]
    public int Top { get; set; }
    [XmlAttribute(AttributeName = "left")]
    public int Left { get; set; }
    [XmlAttribute(AttributeName = "height")]
    public int Height { get; set; }
    [XmlAttribute(AttributeName = "width")]
    public int Width { get; set; }
    [XmlAttribute(AttributeName = "captureTime")]
    public int CaptureTime { get; set; }
    /// <summary>
    /// Uid defaults to an empty string, so a missing uid attribute yields "" rather than null.
    /// </summary>
    [XmlAttribute(AttributeName = "uid")]
    public string Uid { get; set; } = "";
}
