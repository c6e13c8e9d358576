namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="ScheduleIntervalType")]
    public class ScheduleIntervalType {
        
        [XmlElement("Id", Order = 0)]
public Identifier[] Id;

        [XmlElement(Order = 1, ElementName="Name")]
public string Name;

        [XmlElement(Order = 2, ElementName="Category")]
public string Category;

        [XmlElement(Order = 3, ElementName="Type")]
public ScheduleStandardIntervalType Type;

                #region TypeSpecified
        [XmlIgnore()]
public bool TypeSpecified;

        #endregion

        public ScheduleIntervalType() {
        }
        
public ScheduleIntervalType(Identifier[] id, string name, string category, ScheduleStandardIntervalType type, bool typeSpecified) {
            this.Id = id;
            this.Name = name;
            this.Category = category;
            this.Type = type;
            this.TypeSpecified = typeSpecified;
        }
    }
}
