using System;
using LanvoTo.Component.CC3;
using LanvoTo.Component.CC3.FrameTypes;
using TimeRTerminal;
using Xunit;

namespace CC3.Tests
{
	/// <summary>
	/// The jobs of the TimeR terminal service, with the terminal stand-in against the running component.
	/// </summary>
	public class TerminalJobTests : IClassFixture<TerminalServer>
	{
		readonly TerminalServer server;

		public TerminalJobTests(TerminalServer server)
		{
			this.server = server;
		}

		[Fact]
		public void Registered_terminal_logs_in_and_gets_the_versions_an_unknown_one_the_NAK()
		{
			using (var terminal = new TerminalClient("localhost", TerminalServer.TerminalPort))
			{
				Reply reply = terminal.Login(TerminalServer.Serial, 96000);
				Assert.True(reply.IsAck, reply + server.Output);
				ConnectAck ack = (ConnectAck)reply.Payload;
				Assert.Equal(0x177B4u, ack.primOsId);
				Assert.Equal(0x177BEu, ack.primApId);
			}
			using (var terminal = new TerminalClient("localhost", TerminalServer.TerminalPort))
			{
				Reply reply = terminal.Login(999, 96000);
				Assert.True(reply.IsNak, reply.ToString());
				Assert.Equal((byte)ErrorCode.NOT_VALID_TERMINAL, reply.Raw[0]);
			}
		}
	}
}
