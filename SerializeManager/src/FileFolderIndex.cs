using System.Collections.Generic;
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// The index of the files in the work area (ComposerWorkAreaFileIndex.xml).
    /// </summary>
    [XmlRoot("FileFolderIndex")]
    public class FileFolderIndex
    {
        public FileFolderIndex()
        {
            Files = new List<string>();
        }

        [XmlArrayItem("File")]
        public List<string> Files { get; set; }
    }
}
