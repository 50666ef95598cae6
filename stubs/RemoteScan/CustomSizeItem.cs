// Stands in for the remote-scan library's custom paper size list (RemoteScan.ScanSettings.CustomSizeItem, CustomSizeItemsList).
using System.Collections.Generic;
using System.Xml.Serialization;
using SerializeManager;

namespace RemoteScan.ScanSettings
{
    /// <summary>
    /// One registered custom paper size (Id "CustomSize1".."CustomSize5"); Unit is "mm." or "in.".
    /// </summary>
    public class CustomSizeItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SizeName { get; set; }
        public string SizeFullName { get; set; }
        public string Unit { get; set; }
        public string LandscapeValue { get; set; }
        public string PortraitValue { get; set; }
        public string LandscapeInchVal { get; set; }
        public string PortraitInchVal { get; set; }
        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// The list kept in CustomSizeRegistration.xml.
    /// </summary>
    [XmlRoot("CustomSizeItemsList")]
    public class CustomSizeItemsList : ModelCollection<CustomSizeItem>
    {
        [XmlElement("CustomSizeItem")]
        public List<CustomSizeItem> Items { get { return items; } set { items = value; } }
    }
}
