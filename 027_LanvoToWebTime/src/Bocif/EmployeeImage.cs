namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="EmployeeImage")]
    public class EmployeeImage {
        
        [XmlElement(Order = 0, ElementName="Image", DataType="base64Binary")]
public byte[] Image;
        
        public EmployeeImage() {
        }
        
public EmployeeImage(byte[] image) {
            this.Image = image;
        }
    }
}
