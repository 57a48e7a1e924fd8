/*
 * Gathers every imageId child element into a list that starts empty when none are present.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "imageIds")]
public class ImageIds
{
    [XmlElement(ElementName = "imageId")]
    public List<ImageId> ImageId { get; set; } = new List<ImageId>();
}
