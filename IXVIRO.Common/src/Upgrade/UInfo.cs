/*
 * Holds upgrade information that is serialized to XML under one- or two-letter attribute and
 * element names. It can be loaded from or saved to a file path, or built from a UInfoB.
 */
using IXVIRO.Models.Settings.Common;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVIRO.Common.Upgrade
{
    public class UInfo
    {
        /// <summary>
        /// Sets defaults of PeriodID -1, StmxVersion "-", an empty item list and a new
        /// MinRequiredVersion; StmbVersion is left null.
        /// </summary>
        public UInfo()
        {
            Items = new List<string>();
            PeriodID = -1;
            StmxVersion = "-";
            MinVersion = new MinRequiredVersion();
        }

        [XmlAttribute(AttributeName = "D")]
        public long DataVersion { get; set; }

        [XmlElement(ElementName = "MV")]
        public MinRequiredVersion MinVersion { get; set; }

        [XmlAttribute(AttributeName = "P")]
        public int PeriodID { get; set; }

        [XmlAttribute(AttributeName = "A")]
        public string StmbVersion { get; set; }

        [XmlAttribute(AttributeName = "X")]
        public string StmxVersion { get; set; }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<string> Items { get; set; }

        public static UInfo FromFile(string xml)
        {
            return MMUtil.WXmlSerialization.CreateFromXmlFile<UInfo>(xml);
        }

        public void ToXml(string xml)
        {
            MMUtil.WXmlSerialization.Save2Xml(this, xml);
        }

        /// <summary>
        /// Builds a new item list and assigns a clone of MinVersion instead of the source's
        /// references, and takes both version fields from their Version strings.
        /// </summary>
        public static UInfo From(UInfoB o)
        {
            return new UInfo
            {
                StmbVersion = o.StmbVersion.Version,
                DataVersion = o.DataVersion,
                Items = new List<string>(o.Items),
                MinVersion = (MinRequiredVersion)o.MinVersion.Clone(),
                PeriodID = o.PeriodID,
                StmxVersion = o.StmxVersion.Version
            };
        }
    }
}
