namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="TimePlanInterval")]
    public class TimePlanInterval {
        
        [XmlElement("Id", Order = 0)]
public Identifier[] Id;

        [XmlElement(Order = 1, ElementName="Start")]
public System.DateTime Start;

                #region StartSpecified
        [XmlIgnore()]
public bool StartSpecified;

        #endregion

        [XmlElement(Order = 2, ElementName="End")]
public System.DateTime End;

                #region EndSpecified
        [XmlIgnore()]
public bool EndSpecified;

        #endregion

        [XmlElement(Order = 3, ElementName="Type")]
public ScheduleIntervalType Type;

        [XmlElement(Order = 4, ElementName="TimePlan")]
public TimePlan TimePlan;
        
        public TimePlanInterval() {
        }
        
public TimePlanInterval(Identifier[] id, System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified, ScheduleIntervalType type, TimePlan timePlan) {
            this.Id = id;
            this.Start = start;
            this.StartSpecified = startSpecified;
            this.End = end;
            this.EndSpecified = endSpecified;
            this.Type = type;
            this.TimePlan = timePlan;
        }
    }
}
