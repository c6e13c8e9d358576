/*
 * Server counterpart of the client provider. It wraps the sink from the next provider in an
 * AuthenticatedServerSink, which reads authenticationProvider, clientTimeout and allowAnonymous
 * from the configured properties. It adds nothing to channel data, and returns null when there is
 * no next provider or that provider creates no sink.
 */
using System.Collections;
using System.Runtime.Remoting.Channels;

namespace PRITANEX.Shared.Remoting
{
  public class AuthenticatedServerSinkProvider : IServerChannelSinkProvider
  {
    IServerChannelSinkProvider next;
    IDictionary properties;

    public AuthenticatedServerSinkProvider() { }

    public AuthenticatedServerSinkProvider(IDictionary properties, ICollection providerData)
    {
      this.properties = properties;
    }

    #region ISinkProvider Members

    public void GetChannelData(IChannelDataStore channelData) { }

    public IServerChannelSink CreateSink(IChannelReceiver channel)
    {
      if (next != null)
      {
        IServerChannelSink nextSink = next.CreateSink(channel);

        if (nextSink != null)
        {
          return new AuthenticatedServerSink(nextSink, properties);
        }
      }
      return null;
    }

    public IServerChannelSinkProvider Next
    {
      get { return next; }
      set { next = value; }
    }

    #endregion
  }
}
