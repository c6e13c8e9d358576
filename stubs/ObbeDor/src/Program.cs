// Stand-in for the ObbeDor web services (personservice.asmx, workshiftservice.asmx, activityservice.asmx): a SOAP 1.1
// server on localhost that answers GetAllPersons, GetAllActivities, GetAllWorkShiftsById and GetAllChangedWorkShifts
// from a shifts file, read again on every call.
//
//   mono ObbeDor.exe -port N -file shifts.xml
//
// The file: <ObbeDor IntegrationId="407"> with <Person Id= Name= EmploymentNumber=/>, <Activity Id= Reference= Type=
// WholeDay= IsExportable=/> and <WorkShift PersonId= ActivityId= Start= End= Day= Length=(hours) UpdateDate=/>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ObbeDor
{
	public static class Program
	{
		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace Ns = "http://www.obbedor.se/";
		static string s_file;

		public static int Main(string[] args)
		{
			int port = 0;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "-port") port = int.Parse(args[i + 1]);
				else if (args[i] == "-file") s_file = args[i + 1];
			}
			if (port == 0 || s_file == null)
			{
				Console.Error.WriteLine("usage: ObbeDor.exe -port N -file shifts.xml");
				return 2;
			}
			var listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			Console.WriteLine("ObbeDor stand-in listening on port " + port);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try { Answer(context); }
				catch (Exception ex) { Console.Error.WriteLine(ex); }
			}
		}

		static void Answer(HttpListenerContext context)
		{
			XElement call;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				call = XDocument.Load(reader).Root.Element(Soap + "Body").Elements().First();
			// The services sit under any base address; the last segment names the one called.
			string service = context.Request.Url.Segments.Last().ToLowerInvariant();
			Func<string, string> arg = n => (string)call.Element(Ns + n);
			XElement result;
			try
			{
				result = Call(service, call.Name.LocalName, arg);
			}
			catch (Exception ex)
			{
				Write(context, 500, new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)));
				return;
			}
			Console.WriteLine(service + " " + call.Name.LocalName);
			// The proxies map each result array unwrapped: every item is one <MethodResult> element holding its fields.
			Write(context, 200, new XElement(Ns + call.Name.LocalName + "Response", result.Elements().Select(item => new XElement(Ns + call.Name.LocalName + "Result", item.Elements()))));
		}

		static XElement Call(string service, string method, Func<string, string> arg)
		{
			XElement data = XDocument.Load(s_file).Root;
			// Another integration sees nothing of this one's data.
			bool ours = arg("intIntegrationId") == (string)data.Attribute("IntegrationId");
			Func<string, IEnumerable<XElement>> all = n => ours ? data.Elements(n) : Enumerable.Empty<XElement>();
			var result = new XElement(Ns + method + "Result");
			switch (service + "/" + method)
			{
				case "personservice.asmx/GetAllPersons":
					foreach (var p in all("Person"))
						result.Add(Item("Person", p, "Id", "Name", "EmploymentNumber"));
					return result;
				case "activityservice.asmx/GetAllActivities":
					bool ignoreIsExportable = XmlConvert.ToBoolean(arg("ignoreIsExportable"));
					foreach (var a in all("Activity").Where(a => ignoreIsExportable || (bool?)a.Attribute("IsExportable") != false))
						result.Add(Item("Activity", a, "Id", "WholeDay", "IsExportable", "Type", "Reference"));
					return result;
				case "workshiftservice.asmx/GetAllWorkShiftsById":
					DateTime from = Time(arg("dtmStartDate")), to = Time(arg("dtmEndDate"));
					foreach (var w in all("WorkShift").Where(w => (string)w.Attribute("PersonId") == arg("intPerId") && Time((string)w.Attribute("End")) > from && Time((string)w.Attribute("Start")) < to))
						result.Add(Shift(w));
					return result;
				case "workshiftservice.asmx/GetAllChangedWorkShifts":
					DateTime after = Time(arg("dtmChangedAfter"));
					foreach (var w in all("WorkShift").Where(w => Time((string)w.Attribute("UpdateDate")) > after))
						result.Add(Shift(w));
					return result;
				default:
					throw new NotSupportedException("The stand-in does not answer " + service + "/" + method + ".");
			}
		}

		static DateTime Time(string s)
		{
			return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Unspecified);
		}

		// The fields in the order the proxy's data types declare them.
		static XElement Item(string type, XElement source, params string[] fields)
		{
			return new XElement(Ns + type, fields.Where(f => source.Attribute(f) != null).Select(f => new XElement(Ns + f, (string)source.Attribute(f))));
		}

		static XElement Shift(XElement w)
		{
			return new XElement(Ns + "WorkShift",
				new XElement(Ns + "PersonId", (string)w.Attribute("PersonId")),
				new XElement(Ns + "ActivityId", (string)w.Attribute("ActivityId")),
				new XElement(Ns + "StartDateTime", (string)w.Attribute("Start")),
				new XElement(Ns + "EndDateTime", (string)w.Attribute("End")),
				new XElement(Ns + "Day", (string)w.Attribute("Day")),
				new XElement(Ns + "Length", (string)w.Attribute("Length")),
				new XElement(Ns + "UpdateDate", (string)w.Attribute("UpdateDate")));
		}

		static void Write(HttpListenerContext context, int status, XElement body)
		{
			var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XElement(Soap + "Body", body)));
			byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.OutputStream.Close();
		}
	}
}
