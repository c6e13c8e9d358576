/*
 * Builds a client for the Bocif organization and registration services on the first configured
 * host, over either HTTP or .NET remoting over TCP. FromMasterConfiguration first settles on
 * credentials: none when a domain is set, otherwise temp options or a dialog. It then picks HTTP
 * if a prefix exists, or else TCP if a port exists. The remoting client replaces every registered
 * channel with a TCP channel in which a binary formatter is followed by an authentication sink.
 * That sink gets its credentials from a shared static identity provider, and the client then finds
 * service URIs through a remote resolver object.
 */
using System;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Bocif;
using System.Windows.Forms;
using System.Collections;
using PRITANEX.Shared.Remoting;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Net.Security;
using System.Runtime.Remoting.Channels.Http;
using LanvoTo.WebTime.Bocif.Client;

namespace TsMasterConfig
{
    /// <summary>
    /// Both transports expose the same two service getters, so callers need not know which one
    /// FromMasterConfiguration chose.
    /// </summary>
    public abstract class BocifClient
    {
        public abstract IOrganizationService GetOrganizationService();
        public abstract IRegistrationService GetRegistrationService();
        public static BocifClient FromMasterConfiguration(ConfigurationState config)
        {
            Host srv = null;
            // Only the first host is used, because the loop breaks after one pass; an empty host
            // list gives null.
            foreach (Host host in config.Hosts)
            {
                srv = host;
                break;
            }
            if(srv == null)
                return null;
            string username = null;
            string password = null;

            // If no domain is specified, ask for username and password
            //
            if (string.IsNullOrEmpty(config.DomainName))
            {
                // If temp options exist for username and password
                //
                if (config.GetTempOption("serviceusername") != null)
                {
                    // This branch is chosen only by whether the user name option is present; the
                    // password is read from its own option with no check.
                    username = config.GetTempOption("serviceusername");
                    password = config.GetTempOption("serviceuserpassword");
                }
                else
                {
                    var dlg = new CredentialsDialog();
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        username = dlg.Username;
                        password = dlg.Password;
                    }
                    else
                    {
                        // Cancelling the dialog ends the whole creation with null, so callers must
                        // handle a null client.
                        return null;
                    }
                }
            }

            BocifClient result;
            // If http portal is specified, use it
            //
            if (!String.IsNullOrEmpty(config.HttpPrefix))
            {
                Uri baseUri;
                if (config.HttpPrefix.Contains('*'))
                    baseUri = new Uri(config.HttpPrefix.Replace("*", srv.Name));
                else if (config.HttpPrefix.Contains('+'))
                    baseUri = new Uri(config.HttpPrefix.Replace("+", srv.Name));
                else
                    baseUri = new Uri(config.HttpPrefix);

                // If a domain is specified, send windows credentials
                //
                if (!string.IsNullOrEmpty(config.DomainName))
                {
                    // With a domain the client gets no explicit credentials; username and password
                    // are still null at this point anyway.
                    result = new BocifRestClient(baseUri);
                }
                else
                {
                    result = new BocifRestClient(baseUri, username, password);
                }
            }
            else if (config.TcpPort != null)
            {
                // The TCP port is used only when no HTTP prefix is set; the domain flag turns on
                // the secured channel.
                result = BocifRemotingClient.Create(srv.Name, config.TcpPort.Value, !string.IsNullOrEmpty(config.DomainName), username, password);
            }
            else
            {
                // Reached when neither an HTTP prefix nor a TCP port is configured.
                MessageBox.Show("No HTTP prefix configured for server.");
                return null;
            }

            return result;
        }
    }

    public class BocifRestClient:BocifClient
    {
        LanvoTo.WebTime.Bocif.Client.HttpClient httpClient;
        public BocifRestClient(Uri baseUri)
        {
            httpClient = new LanvoTo.WebTime.Bocif.Client.HttpClient(baseUri);
        }
        public BocifRestClient(Uri baseUri, string username, string password)
        {
            httpClient = new LanvoTo.WebTime.Bocif.Client.HttpClient(baseUri, username, password);
        }
        public override IOrganizationService GetOrganizationService()
        {
            return new OrganizationClient(httpClient);
        }

        public override IRegistrationService GetRegistrationService()
        {
            return new RegistrationClient(httpClient);
        }
    }

    public class BocifRemotingClient : BocifClient
    {
        /// <summary>
        /// Holds the credentials that the authentication sink reads. SetCredentials raises
        /// IdentityChanged so that listeners can pick up the new pair.
        /// </summary>
        class BocifIdentityProvider : IIdentityProvider
        {
            private string username;
            private string password;
            public void SetCredentials(string username, string password)
            {
                this.username = username;
                this.password = password;
                if (IdentityChanged != null)
                    IdentityChanged(this, EventArgs.Empty);
            }
            public AuthenticationIdentity GetIdentity()
            {
                return new AuthenticationIdentity(username, password);
            }
            public event EventHandler IdentityChanged;
        }
        /// <summary>
        /// Static, so every remoting client shares one credential pair. Each call to Create
        /// overwrites it, which also affects clients built earlier.
        /// </summary>
        static BocifIdentityProvider identityProvider = new BocifIdentityProvider();
        IComponentUriResolver uriResolver;
        public static BocifRemotingClient Create(string host, int port, bool isDomain, string username, string password)
        {
            // Credentials are set before the constructor runs, because the channel registered
            // there holds this same provider.
            identityProvider.SetCredentials(username, password);
            return new BocifRemotingClient(host, port, isDomain);
        }

        private BocifRemotingClient(string host, int port, bool isDomain)
        {
            ConfigureRemoting(isDomain);
            uriResolver = (IComponentUriResolver)Activator.GetObject(typeof(IComponentUriResolver), new Uri(new Uri("tcp://" + host + ":" + port), "LanvoTo.zalnebex.se/ComponentUriResolver").ToString());
        }
        /// <summary>
        /// Configures the remoting system
        /// </summary>
        /// <param name="isDomain">Whether the channel is secured with the domain identity.</param>
        private void ConfigureRemoting(bool isDomain)
        {
            // Every registered channel is dropped first, so registering a new TCP channel does not
            // clash with one left by an earlier client. This also removes any other channels
            // registered in the process.
            foreach (var chn in ChannelServices.RegisteredChannels)
            {
                ChannelServices.UnregisterChannel(chn);
            }

            Hashtable props = new Hashtable();
            props["identityProvider"] = identityProvider;
            var authSinkProvider = new AuthenticatedClientSinkProvider(props, null);
            
            var binaryFormatter = new BinaryClientFormatterSinkProvider(new Hashtable(), null);

            // The formatter sink comes first in the client chain, so a message is serialized
            // before the authentication sink handles it.
            binaryFormatter.Next = authSinkProvider;

            var channelProps = new Hashtable();
            // The secure flag and Sign protection apply only with a domain. The same flag is
            // passed as ensureSecurity to RegisterChannel.
            channelProps["secure"] = isDomain;
            if (isDomain)
                channelProps["protectionLevel"] = ProtectionLevel.Sign;

            var tcpChannel = new TcpChannel(channelProps, binaryFormatter, null);
            ChannelServices.RegisterChannel(tcpChannel, isDomain);
        }

        private T GetService<T>(string relativeUri)
        {
            // The resolver turns a relative service name into a full URI. Null means the server
            // does not offer that service, which is reported as an ArgumentException.
            var uri = uriResolver.GetUri(relativeUri);
            if (uri == null)
                throw new ArgumentException(string.Format("The specified service ({0}) is not available.", relativeUri));

            return (T)Activator.GetObject(typeof(T), uri);
        }
        public override IOrganizationService GetOrganizationService()
        {
            return GetService<IOrganizationService>("LanvoTo.zalnebex.se/Bocif/IOrganizationService");
        }
        public override IRegistrationService GetRegistrationService()
        {
            return GetService<IRegistrationService>("LanvoTo.zalnebex.se/Bocif/IRegistrationService");
        }
    }
}
