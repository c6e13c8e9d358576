using System;
using System.IO;
using System.Text;
using CasaWinExport;
using Xunit;

namespace Import.Tests
{
	/// <summary>003: CasaWin's profile.sys record and the CasaComm.ini lines it reads.</summary>
	public class CasaWinConfigurationTests
	{
		// The version field sits at byte 2554 of the record: after the fixed-width strings and the 16/32-bit fields,
		// each of those aligned to an even offset.
		const int VersionOffset = 2554;

		[Fact]
		public void ProfileSysGivesTheSystemVersion()
		{
			var file = Path.GetTempFileName();
			try
			{
				var record = new byte[3780];
				Encoding.ASCII.GetBytes("Bolaget AB").CopyTo(record, 0);
				Encoding.ASCII.GetBytes("8.2.1").CopyTo(record, VersionOffset);
				File.WriteAllBytes(file, record);
				Assert.Equal("8.2.1", new ProfileSys(file).Version);
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void ByteArrayAlignsWideReadsAndReadsLittleEndian()
		{
			var file = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(file, new byte[] { 0x41, 0xFF, 0x01, 0x02, 0x03, 0x04, (byte)'a', (byte)'b', 0, (byte)'z' });
				var br = new ByteArray(file);
				Assert.Equal('A', br.GetChar());
				// The byte at offset 1 is skipped: the 32-bit read starts at offset 2.
				Assert.Equal(0x04030201u, br.GetUInt32());
				// A fixed-width string stops at its NUL but always moves the whole width.
				Assert.Equal("ab", br.GetString(3));
				Assert.Equal((byte)'z', br.GetByte());
			}
			finally { File.Delete(file); }
		}

		[Theory]
		[InlineData("WatchDirectory = C:\\In ; kommentar", "WatchDirectory", "C:\\In")]
		[InlineData("a=;x", "a", ";x")]
		[InlineData("utan likhetstecken", "-", "-")]
		public void IniLineSplitsKeyValueAndDropsComment(string row, string key, string value)
		{
			var pair = new IniValuePair(row);
			Assert.Equal(key, pair.Key);
			Assert.Equal(value, pair.Value);
		}
	}
}
