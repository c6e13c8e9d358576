/*
 * Client side of an authenticated remoting channel. Before a request goes to the next sink, it
 * makes sure the configured identity has finished a challenge–response handshake with the server,
 * then adds a signature header computed over the request body. The identity comes from the
 * "username"/"password" sink properties or, lazily, from an identity provider whose
 * IdentityChanged event resets the cached state. Handshake messages travel as empty-bodied calls
 * through the same next sink, carrying only the authentication header. Synchronous calls the
 * server rejects are re-authenticated and resent once from a buffered copy of the body;
 * asynchronous calls are signed but never retried.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Security.Authentication;
using System.Security.Principal;
using System.Security.Cryptography;

namespace PRITANEX.Shared.Remoting
{
  public class AuthenticatedClientSink : IClientChannelSink, IDisposable
  {
    IClientChannelSink nextSink;
    IDictionary properties;
    IIdentityProvider identityProvider;
    /// <summary>
    /// Cached client identity. It is set from the username property or fetched from the provider on
    /// first use, and cleared when the provider reports a change; its IsAuthenticated flag records
    /// whether the handshake has completed.
    /// </summary>
    AuthenticationIdentity identity;
    /// <summary>
    /// Set once no identity could be found, so later calls skip the lookup and go out unsigned
    /// until IdentityChanged clears it.
    /// </summary>
    bool isAnonymous;

    public AuthenticatedClientSink(IClientChannelSink nextSink, IDictionary properties)
    {
      this.nextSink = nextSink;
      this.properties = properties;

      string username = null;
      string password = null;

      // Keys other than the three below are ignored. When both a provider and a username are
      // given, the username identity is used until the provider raises IdentityChanged, because
      // the provider is only asked while identity is null.
      foreach (DictionaryEntry entry in properties)
      {
        switch ((string)entry.Key)
        {
          case "identityProvider":
            identityProvider = (IIdentityProvider)entry.Value;
            identityProvider.IdentityChanged += new EventHandler(identityProvider_IdentityChanged);
            break;
          case "username":
            username = (string)entry.Value;
            break;
          case "password":
            password = (string)entry.Value;
            break;
        }
      }

      if (username != null)
      {
        // A username without a password is hashed as an empty password rather than failing.
        identity = new AuthenticationIdentity(username, password ?? string.Empty);
        isAnonymous = false;
      }
    }

    /// <summary>
    /// Dropping both values makes the next call ask the provider again instead of reusing the old
    /// identity or the earlier anonymous decision.
    /// </summary>
    void identityProvider_IdentityChanged(object sender, EventArgs e)
    {
      identity = null;
      isAnonymous = false;
    }

    private AuthenticationIdentity GetIdentity()
    {
      if (identity != null)
      {
        return identity;
      }

      if (identityProvider != null)
      {
        return identityProvider.GetIdentity();
      }

      return null;
    }

    /// <summary>
    /// Resolves the identity at most once per change and runs the handshake only while it has not
    /// yet succeeded. If neither source yields an identity, the sink switches to anonymous mode for
    /// all later calls.
    /// </summary>
    private void AuthenticateUnlessAnonymous(IMessage msg)
    {
      if (!isAnonymous)
      {
        if (identity == null && identityProvider != null)
        {
          identity = identityProvider.GetIdentity();
        }

        if (identity != null)
        {
          Authenticate(msg);
        }
        else
        {
          isAnonymous = true;
        }
      }
    }

    public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
    {
      AuthenticateUnlessAnonymous(msg);

      // Generate a signature packet if the client has an identity.
      byte[] securedStream = null;

      if (identity != null)
      {
        // SignMessage reads the whole body to hash it and then rewinds it, so the request stream
        // must be seekable. The returned copy is kept for a possible resend.
        securedStream = SignMessage(requestStream, ref requestHeaders);
      }

      nextSink.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);

      if (identity != null)
      {
        AuthenticatedSinkMessage sinkMsg = AuthenticatedSinkMessage.Read(responseHeaders);

        // A reply without the header (null) counts as success. Any other reply type means the
        // server no longer accepts this client, for example after it dropped the client's state on
        // timeout, so the handshake is forced to run again with a fresh challenge and session key.
        if (sinkMsg != null && sinkMsg.MessageType != AuthenticationMessageType.Authenticated)
        {
          lock (identity.SyncRoot)
          {
            identity.IsAuthenticated = false;
          }
          Authenticate(msg);
          // The signature must be recomputed because the new handshake changed the session key;
          // only the updated headers are used here.
          SignMessage(new MemoryStream(securedStream), ref requestHeaders);

          // hit this guy again...
          nextSink.ProcessMessage(msg, requestHeaders,
            new MemoryStream(securedStream), out responseHeaders, out responseStream);

          // Let's check again...
          AuthenticatedSinkMessage sinkMsg2 = AuthenticatedSinkMessage.Read(responseHeaders);

          // A second rejection ends the call with an exception instead of looping.
          if (sinkMsg2 != null && sinkMsg2.MessageType != AuthenticationMessageType.Authenticated)
          {
            throw new InvalidCredentialException();
          }
        }
      }
    }

    public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
    {
      AuthenticateUnlessAnonymous(msg);

      // Generate a signature packet if the client has an identity.
      if (identity != null)
      {
        SignMessage(stream, ref headers);
      }

      // Pushing with null state routes the reply back through AsyncProcessResponse, which forwards
      // it without checking the server's verdict.
      sinkStack.Push(this, null);
      nextSink.AsyncProcessRequest(sinkStack, msg, headers, stream);
    }

    public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object stateObj, ITransportHeaders headers, Stream stream)
    {
      sinkStack.AsyncProcessResponse(headers, stream);
    }

    /// <summary>
    /// Runs under the identity's lock, so concurrent calls sharing one identity perform the
    /// handshake once; a later caller finds IsAuthenticated already true. The step 2 token is
    /// derived from the server's 32-byte challenge and the password hash, and deriving it also sets
    /// the session key used for signatures.
    /// </summary>
    private void Authenticate(IMessage msg)
    {
      lock (identity.SyncRoot)
      {
        if (!identity.IsAuthenticated)
        {
          // Authentication Steps 
          // Step 1: Send Negotiate message to server
          AuthenticatedSinkMessage challengeMsg = SendSinkMessage(msg,
            new AuthenticatedSinkMessage(
              AuthenticationMessageType.Negotiate,
              AuthenticationType.Authenticated, identity.Name));

          if (challengeMsg.MessageType != AuthenticationMessageType.Challenge)
          {
            throw new RemotingException("Did not get challenge from server.");
          }

          // Step 2: Send Response message containing the challenge
          // response to the challenge.
          AuthenticatedSinkMessage responseMsg = new AuthenticatedSinkMessage(
            AuthenticationMessageType.Response,
            AuthenticationType.Authenticated, identity.Name);

          responseMsg.Token = identity.GenerateAuthenticationKey(challengeMsg.Token);

          AuthenticatedSinkMessage authMsg = SendSinkMessage(msg, responseMsg);

          if (authMsg.MessageType != AuthenticationMessageType.Authenticated)
          {
            throw new InvalidCredentialException();
          }

          identity.IsAuthenticated = true;
        }
      }
    }

    /// <summary>
    /// Hashes the stream while copying it into a buffer, encrypts the hash into a Signature header
    /// together with the client id, rewinds the stream and returns the copied bytes.
    /// </summary>
    private byte[] SignMessage(Stream stream, ref ITransportHeaders headers)
    {
      AuthenticatedSinkMessage signatureMsg = new AuthenticatedSinkMessage(
        AuthenticationMessageType.Signature, AuthenticationType.Authenticated,
        identity.Name);

      MemoryStream copyStream = new MemoryStream();

      signatureMsg.Token = identity.GenerateSignature(stream, copyStream);
      signatureMsg.ClientId = identity.IdentityId;
      signatureMsg.Write(ref headers);
      stream.Position = 0;

      return copyStream.ToArray();
    }

    /// <summary>
    /// Sends one handshake message as a call with an empty body and only the authentication header.
    /// It returns the server's reply header, or null when the reply carries none.
    /// </summary>
    private AuthenticatedSinkMessage SendSinkMessage(IMessage msg, AuthenticatedSinkMessage message)
    {
      ITransportHeaders headers = null;

      message.ClientId = identity.IdentityId;
      message.Write(ref headers);

      ITransportHeaders newHeaders;
      Stream responseStream;

      nextSink.ProcessMessage(msg, headers, Stream.Null, out newHeaders, out responseStream);

      return AuthenticatedSinkMessage.Read(newHeaders);
    }

    public IDictionary Properties
    {
      get { return properties; }
    }

    public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
    {
      // Returning null lets the channel allocate the request stream itself.
      return null;
    }

    public IClientChannelSink NextChannelSink
    {
      get { return nextSink; }
    }

    #region IDisposable Members

    /// <summary>
    /// Unsubscribes so the provider's event no longer holds a reference to this sink.
    /// </summary>
    public void Dispose()
    {
      if (identityProvider != null)
      {
        identityProvider.IdentityChanged -= identityProvider_IdentityChanged;
      }
    }

    #endregion
  }
}
