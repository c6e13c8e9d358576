using System.Xml.Serialization;
namespace LanvoTo.WebTime.Bocif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
	public class RegistrationLocation
	{
		[XmlElement(Order=0, ElementName="Longitude")]
        public double Longitude;

		[XmlElement(Order=1, ElementName="Latitude")]
        public double Latitude;

		[XmlElement(Order=2, ElementName="Accuracy")]
        public double Accuracy;

		[XmlIgnore]
        public bool AccuracySpecified;

		public RegistrationLocation()
		{}

		public RegistrationLocation(double longitude, double latitude, double accuracy, bool accuracySpecified)
		{
			this.Longitude = longitude;
			this.Latitude = latitude;
			this.Accuracy = accuracy;
			this.AccuracySpecified = accuracySpecified;
		}
	}
}
