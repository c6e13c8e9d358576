namespace LanvoTo.WebTime.Bocif {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="Identifier")]
    public class Identifier {
        
        [XmlAttribute(AttributeName="Source")]
public string Source;

        [XmlText()]
public string Value;
        
        public Identifier() {
        }

public Identifier(string source, string value) {
            this.Source = source;
            this.Value = value;
        }

        public override bool Equals(object obj) {
            Identifier ident = obj as Identifier;

            return ident != null &&
                   String.Compare(Source, ident.Source, true) == 0 &&
                   String.Compare(Value, ident.Value) == 0;
        }

        public override int GetHashCode() {
            return
                (Source != null ? StringComparer.CurrentCultureIgnoreCase.GetHashCode(Source) : 0) ^
                (Value != null ? StringComparer.CurrentCulture.GetHashCode(Value) : 0);
        }

        public Identifier Clone() {
            Identifier clone = new Identifier();
            clone.Source = Source;
            clone.Value = Value;
            return clone;
        }

        public override string ToString() {
            return Value;
        }
    }

}
