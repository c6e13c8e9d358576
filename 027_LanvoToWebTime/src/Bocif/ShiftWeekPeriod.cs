namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ShiftWeekPeriod")]
    public class ShiftWeekPeriod {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order = 0, ElementName="Start")]
        public System.DateTime Start;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="NumberOfWeeks")]
        public int NumberOfWeeks;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="SelectedWeek")]
        public int SelectedWeek;

        /// <remarks/>
        public ShiftWeekPeriod() {
        }

        /// <remarks/>
        public ShiftWeekPeriod(System.DateTime start, int numberOfWeeks, int selectedWeek) : this() {
            this.Start = start;
            this.NumberOfWeeks = numberOfWeeks;
            this.SelectedWeek = selectedWeek;
        }
    }
}
