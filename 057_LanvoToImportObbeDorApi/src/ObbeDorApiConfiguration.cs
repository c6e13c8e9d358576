namespace LanvoTo.Import.ObbeDorApi
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Serialization;

    [GeneratedCode("xsd", "2.0.50727.3038")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    [XmlType(Namespace = "http://www.vendor.example/2008/webTime/import/obbeDorApi")]
    [XmlRoot(Namespace = "http://www.vendor.example/2008/webTime/import/obbeDorApi", IsNullable=false)]
    public class ObbeDorApiConfiguration {
        /// <remarks/>
        [XmlElement(Order=9)]
        public int? dummyId;

        /// <remarks/>
        [XmlElement(Order=0)]
        public string BaseUri;

        /// <remarks/>
        [XmlElement(Order=1)]
        public int IntegrationId;

        /// <remarks/>
        [XmlIgnore()]
        public bool IntegrationIdSpecified;

        /// <remarks/>
        [XmlElement(Order=2)]
        public bool AutomaticReferenceMapping;

        /// <remarks/>
        [XmlIgnore()]
        public bool AutomaticReferenceMappingSpecified;

        /// <remarks/>
        [XmlElement(DataType="duration", Order=3)]
        public string PollInterval;

        /// <remarks/>
        [XmlElement(Order=4)]
        public System.DateTime PollStart;

        /// <remarks/>
        [XmlIgnore()]
        public bool PollStartSpecified;

        /// <remarks/>
        [XmlElement(Order=5)]
        public bool EnableFullSync;

        /// <remarks/>
        [XmlIgnore()]
        public bool EnableFullSyncSpecified;

        /// <remarks/>
        [XmlElement(DataType="duration", Order=6)]
        public string FullSyncInterval;

        /// <remarks/>
        [XmlElement(DataType="duration", Order=7)]
        public string FullSyncOffset;

        /// <remarks/>
        [XmlElement(Order=8)]
        public int FullSyncDuration;

        /// <remarks/>
        [XmlIgnore()]
        public bool FullSyncDurationSpecified;

        public static ObbeDorApiConfiguration Default
        {
            get
            {
                return new ObbeDorApiConfiguration
                    {
                        AutomaticReferenceMapping = true, AutomaticReferenceMappingSpecified = true,
                        BaseUri = "<Adress till ObbeDor API>",
                        IntegrationId = 407, IntegrationIdSpecified = true,
                        PollInterval = XmlConvert.ToString(TimeSpan.FromMinutes(5)), 
                        PollStart = DateTime.Today, PollStartSpecified = true,
                        EnableFullSync = true, EnableFullSyncSpecified = true,
                        FullSyncDuration = 31, FullSyncDurationSpecified = true,
                        FullSyncInterval = XmlConvert.ToString(TimeSpan.FromHours(24)),
                        FullSyncOffset = XmlConvert.ToString(TimeSpan.Zero),
                    };
            }
        }
    }
}
