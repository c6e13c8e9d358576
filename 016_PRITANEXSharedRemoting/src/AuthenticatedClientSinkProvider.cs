/*
 * Builds the client authentication sink on top of whatever sink the next provider creates, passing
 * along the configured property dictionary, which the sink reads for username, password and
 * identity provider. When there is no next provider, or it yields no sink, no authentication sink
 * is created either.
 */
using System.Collections;
using System.Runtime.Remoting.Channels;

namespace PRITANEX.Shared.Remoting
{
  public class AuthenticatedClientSinkProvider : IClientChannelSinkProvider
  {
    IClientChannelSinkProvider next;
    IDictionary properties;

    public AuthenticatedClientSinkProvider() { }

    public AuthenticatedClientSinkProvider(IDictionary properties, ICollection providerData)
    {
      this.properties = properties;
    }

    #region ISinkProvider Members

    public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
    {
      if (next != null)
      {
        IClientChannelSink nextSink = next.CreateSink(channel, url, remoteChannelData);

        if (nextSink != null)
        {
          return new AuthenticatedClientSink(nextSink, properties);
        }
      }
      return null;
    }

    public IClientChannelSinkProvider Next
    {
      get { return next; }
      set { next = value; }
    }

    #endregion
  }
}
