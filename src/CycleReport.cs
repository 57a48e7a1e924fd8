/*
 * Root of the per-cycle XML report. XmlSerializer fills its cycleId, cycleTime and readTime
 * attributes, the outData element and any free text, and hands each named child element to its own
 * class. Every child object property starts as a fresh instance, so code reading a report whose
 * XML lacks a section sees default values instead of null.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "cycleReport")]
public class CycleReport
{
    /// <summary>
    /// Unlike the other members, OutData has no initializer and stays null when the outData element
    /// is missing.
    /// </summary>
    [XmlElement(ElementName = "outData")]
    public string OutData { get; set; }
    [XmlAttribute(AttributeName = "cycleTime")]
    public int CycleTime { get; set; }
    [XmlAttribute(AttributeName = "readTime")]
    public int ReadTime { get; set; }
    [XmlElement(ElementName = "imageIds")]
    public ImageIds ImageIds { get; set; } = new ImageIds();
    [XmlElement(ElementName = "memInfo")]
    public MemInfo MemInfo { get; set; } = new MemInfo();
    [XmlElement(ElementName = "cpuInfo")]
    public CpuInfo CpuInfo { get; set; } = new CpuInfo();
    [XmlElement(ElementName = "sensorInfo")]
    public SensorInfo SensorInfo { get; set; } = new SensorInfo();
    [XmlElement(ElementName = "focusInfo")]
    public FocusInfo FocusInfo { get; set; } = new FocusInfo();
    [XmlElement(ElementName = "ioData")]
    public IoData IoData { get; set; } = new IoData();
    [XmlElement(ElementName = "globalCntInfo")]
    public GlobalCntInfo GlobalCntInfo { get; set; } = new GlobalCntInfo();
    [XmlElement(ElementName = "imgSaveInfo")]
    public ImgSaveInfo ImgSaveInfo { get; set; } = new ImgSaveInfo();
    [XmlElement(ElementName = "cycleState")]
    public CycleState CycleState { get; set; } = new CycleState();
    [XmlElement(ElementName = "cycleCounters")]
    public CycleCounters CycleCounters { get; set; } = new CycleCounters();
    [XmlElement(ElementName = "qualSymInfo")]
    public QualSymInfo QualSymInfo { get; set; } = new QualSymInfo();
    [XmlElement(ElementName = "imageAPIinfo")]
    public ImageAPIinfo ImageAPIinfo { get; set; } = new ImageAPIinfo();
    [XmlElement(ElementName = "cycleIpReports")]
    public CycleIpReports CycleIpReports { get; set; } = new CycleIpReports();
    [XmlAttribute(AttributeName = "cycleId")]
    public string CycleId { get; set; } = "";
    /// <summary>
    /// XmlText captures character data placed directly inside cycleReport, which is kept apart from
    /// the outData element's text.
    /// </summary>
    [XmlText]
    public string Text { get; set; } = "";
}
