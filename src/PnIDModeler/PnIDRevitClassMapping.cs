using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PnIDModeler
{
    /// <summary>
    /// Which host family a P&amp;ID class is placed as, and the properties that must agree.
    /// Saved as XML by the import/export dialog.
    /// </summary>
    public class PnIDRevitClassMapping
    {
        [XmlElement("ClassMapping")]
        public List<PnIDClassMapping> ClassMappings { get; set; } = new List<PnIDClassMapping>();

        /// <summary>
        /// Reads a mapping file; a file that is not a mapping gives null.
        /// </summary>
        public static PnIDRevitClassMapping FromXmlFile(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                try
                {
                    return (PnIDRevitClassMapping)new XmlSerializer(typeof(PnIDRevitClassMapping)).Deserialize(stream);
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        public void ToXmlFile(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(PnIDRevitClassMapping)).Serialize(stream, this);
            }
        }
    }

    public class PnIDClassMapping
    {
        [XmlAttribute]
        public string PnIDClassName { get; set; }

        [XmlAttribute]
        public string FamilyName { get; set; }

        [XmlElement("PropertyMapping")]
        public List<PnIdRevitPropertyMapping> PropertyMappings { get; set; } = new List<PnIdRevitPropertyMapping>();
    }

    /// <summary>
    /// One P&amp;ID property compared with a host parameter. The actual value and the mismatch flag
    /// are what the host reports for a placed part; they are not saved.
    /// </summary>
    public class PnIdRevitPropertyMapping
    {
        [XmlAttribute]
        public string PnIDPropertyName { get; set; }

        [XmlAttribute]
        public string ParameterName { get; set; }

        [XmlAttribute]
        public CompareType CompareType { get; set; }

        [XmlIgnore]
        public string PnIDPropertyValue { get; set; }

        [XmlIgnore]
        public string RevitBuiltInParamActualValue { get; set; }

        [XmlIgnore]
        public bool PropertyMismatch { get; set; }
    }
}
