namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="UnitAccountLimits")]
    public class UnitAccountLimits {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Minimum")]
        public long Minimum;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimumSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Maximum")]
        public long Maximum;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumSpecified;

        /// <remarks/>
        public UnitAccountLimits() {
        }

        /// <remarks/>
        public UnitAccountLimits(long minimum, bool minimumSpecified, long maximum, bool maximumSpecified) {
            this.Minimum = minimum;
            this.MinimumSpecified = minimumSpecified;
            this.Maximum = maximum;
            this.MaximumSpecified = maximumSpecified;
        }
    }
}
