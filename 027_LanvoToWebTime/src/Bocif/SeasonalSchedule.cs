namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="SeasonalSchedule")]
    public class SeasonalSchedule : PlannedSchedule {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Season", Order = 0)]
        public ScheduleSeason[] Season;

        /// <remarks/>
        public SeasonalSchedule() {
        }

        /// <remarks/>
        public SeasonalSchedule(ScheduleSeason[] season) {
            this.Season = season;
        }
    }
}
