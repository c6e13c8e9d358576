namespace LanvoTo.WebTime.Bocif
{
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// The selected personnel ledger (personalliggare) as an XML file: the ledger with its registrations,
	/// serialized as the resource the REST interface hands out.
	/// </summary>
	public class SelectedPersonnelLedgerReportXML : SelectedPersonnelLedgerReport
	{
		public SelectedPersonnelLedgerReportXML(string parameter)
			: base(parameter)
		{
		}

		public override bool IsXMLReport()
		{
			return true;
		}

		public override byte[] GetXMLData()
		{
			var ledger = (PersonnelLedger)GetData();
			using (var stream = new MemoryStream())
			{
				new XmlSerializer(typeof(PersonnelLedger)).Serialize(stream, ledger);
				return stream.ToArray();
			}
		}
	}
}
