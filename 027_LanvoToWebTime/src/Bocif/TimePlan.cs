namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="TimePlan")]
    public class TimePlan {
        
        [XmlElement("Id", Order = 0)]
public Identifier[] Id;

        [XmlElement(Order = 1, ElementName="Name")]
public string Name;

        [XmlElement(Order = 2, ElementName="Start")]
public System.DateTime Start;

                #region StartSpecified
        [XmlIgnore()]
public bool StartSpecified;

        #endregion

        [XmlElement(Order = 3, ElementName="End")]
public System.DateTime End;

                #region EndSpecified
        [XmlIgnore()]
public bool EndSpecified;

        #endregion

        [XmlArray(Order = 4, ElementName="Intervals")]
        [XmlArrayItem(IsNullable = false)]
public TimePlanInterval[] Intervals;

        [XmlArray(Order = 5, ElementName="Employees")]
        [XmlArrayItem(IsNullable = false)]
public Employee[] Employees;

        [XmlElement(Order = 6, ElementName="CreatedBy")]
public Employee CreatedBy;
        
        public TimePlan() {
        }
        
public TimePlan(Identifier[] id, string name, System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified, TimePlanInterval[] intervals, Employee[] employees, Employee createdBy) {
            this.Id = id;
            this.Name = name;
            this.Start = start;
            this.StartSpecified = startSpecified;
            this.End = end;
            this.EndSpecified = endSpecified;
            this.Intervals = intervals;
            this.Employees = employees;
            this.CreatedBy = createdBy;
        }
    }
}
