namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeAccountLimits")]
    public class TimeAccountLimits {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration", Order = 0, ElementName="Minimum")]
        public string Minimum;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration", Order = 1, ElementName="Maximum")]
        public string Maximum;

        /// <remarks/>
        public TimeAccountLimits() {
        }

        /// <remarks/>
        public TimeAccountLimits(string minimum, string maximum) {
            this.Minimum = minimum;
            this.Maximum = maximum;
        }
    }
}
