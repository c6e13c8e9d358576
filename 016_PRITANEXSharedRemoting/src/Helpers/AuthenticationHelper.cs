/*
 * Registers .NET Remoting TCP channels whose sink chains include an authentication sink,
 * configured through property hashtables. The server chain places the authentication sink ahead of
 * a binary formatter, and the client chain places it after one. The server gets an
 * IAuthenticationProvider and the client gets an IIdentityProvider. Each registration needs a name
 * not already in use, because ChannelServices rejects a second channel with the same name.
 */
using System;
using System.Collections;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Proxies;

namespace PRITANEX.Shared.Remoting.Helpers {
	public class AuthenticationHelper {
		public static void RegisterServerChannel(String name, Int32 port, IAuthenticationProvider authProvider, bool secure) {
			var authProps = new Hashtable();
			authProps["authenticationProvider"] = authProvider;
			// TimeSpan.FromMinutes(0.5) is 30 seconds, which the server authentication sink
			// receives as its client timeout.
			authProps["clientTimeout"] = TimeSpan.FromMinutes(0.5);
			var authProvider1 = new AuthenticatedServerSinkProvider(authProps, null);

			var binProps = new Hashtable();
			binProps["typeFilterLevel"] = "Low";
			// Because the authentication provider is first in the server chain, each incoming
			// request passes the authentication sink before this formatter deserializes it at the
			// Low type filter level.
			authProvider1.Next = new BinaryServerFormatterSinkProvider(binProps, null);

			IServerChannelSinkProvider chain = authProvider1;

			var serverProps = new Hashtable();
			serverProps["port"] = port;
			serverProps["secure"] = secure;
			// A protection level of Sign is set only on secure channels; other channels get no
			// protection level.
			if (secure) {
				serverProps["protectionLevel"] = ProtectionLevel.Sign;
			}
			serverProps["name"] = name;
			var channel = new TcpChannel(serverProps, null, chain);
			ChannelServices.RegisterChannel(channel, false);
		}

		public static void RegisterClientChannel(String name, IIdentityProvider identProvider, bool secure) {
			var binProvider = new BinaryClientFormatterSinkProvider();

			var authProps = new Hashtable();
			authProps["identityProvider"] = identProvider;
			var authProvider = new AuthenticatedClientSinkProvider(authProps, null);
			// On the client the formatter comes first, so each call is serialized before the
			// authentication sink handles it on the way to the transport.
			binProvider.Next = authProvider;

			var clientProps = new Hashtable();
			clientProps["secure"] = secure;
			clientProps["name"] = name;
			var channel = new TcpChannel(clientProps, binProvider, null);
			ChannelServices.RegisterChannel(channel, secure);
		}

	}
}
