using System.IO;
using System.Text;
using Xunit;

namespace Bocif.Resources.Tests
{
	[Collection("server")]
	public class Explore
	{
		readonly Server server;
		public Explore(Server server) { this.server = server; }

		[Fact]
		public void Dump()
		{
			var sb = new StringBuilder();
			foreach (string p in File.ReadAllLines("/tmp/explore.txt"))
			{
				var r = Server.Get(p);
				var body = r.Body;
				sb.AppendLine("=== " + p + " " + (int)r.Status + " " + r.ContentType + " " + body.Length);
				sb.AppendLine(r.ContentType != null && r.ContentType.Contains("pdf") ? string.Join(" | ", PdfText_(body)) : Encoding.UTF8.GetString(body, 0, System.Math.Min(body.Length, 3000)));
			}
			File.WriteAllText("/tmp/explore.out", sb.ToString() + "\n\n" + Server.Log());
		}

		static string[] PdfText_(byte[] pdf)
		{
			try { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(Reports.Tests.PdfText.Pages(pdf), p => string.Join(" ", p))); }
			catch (System.Exception e) { return new[] { e.Message }; }
		}
	}
}
