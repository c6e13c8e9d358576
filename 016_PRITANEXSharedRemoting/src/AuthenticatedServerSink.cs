/*
 * Server side of the authenticated channel. It answers the client's Negotiate and Response
 * handshake messages itself, verifies the signature on ordinary calls, and only then passes them
 * to the next sink with the thread principal set to the authenticated user. Per-client handshake
 * state lives in ClientState objects keyed by client id, held in a dictionary plus a linked list
 * ordered by expiry, both guarded by one lock. A one-shot timer removes expired entries from the
 * front of the list and re-arms itself for the next expiry. Calls without an authentication header
 * pass through only when anonymous access is allowed or the thread is already authenticated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Security.Authentication;
using System.Security.Principal;
using System.Threading;
using System.Security.Cryptography;

namespace PRITANEX.Shared.Remoting
{
  public class AuthenticatedServerSink : IServerChannelSink
  {
    IServerChannelSink nextSink;
    IDictionary properties;
    Timer timer;
    IAuthenticationProvider authenticationProvider;
    /// <summary>
    /// Maps a client id to its node in clientStateList, so a lookup can move the node without
    /// searching the list.
    /// </summary>
    Dictionary<Guid, LinkedListNode<ClientState>> clientStateIndex = new Dictionary<Guid, LinkedListNode<ClientState>>();
    /// <summary>
    /// Kept in order of expiry, oldest first: every access moves a node to the end with a fresh
    /// expiry, and the timeout is the same for all clients.
    /// </summary>
    LinkedList<ClientState> clientStateList = new LinkedList<ClientState>();
    /// <summary>
    /// Idle time after which a client's handshake state is discarded; a client that returns later
    /// is rejected once and must authenticate again.
    /// </summary>
    TimeSpan clientTimeout = TimeSpan.FromMinutes(10);
    bool allowAnonymous = true;

    public AuthenticatedServerSink(IServerChannelSink nextSink, IDictionary properties)
    {
      this.nextSink = nextSink;
      this.properties = properties;

      foreach (DictionaryEntry entry in properties)
      {
        switch ((string)entry.Key)
        {
          case "authenticationProvider":
            authenticationProvider = (IAuthenticationProvider)entry.Value;
            break;
          case "clientTimeout":
            if (entry.Value is TimeSpan)
            {
              clientTimeout = (TimeSpan)entry.Value;
            }
            else if (entry.Value != null)
            {
              // Accepts the TimeSpan text form, e.g. "00:05:00" for five minutes; a malformed
              // string throws here.
              clientTimeout = TimeSpan.Parse(entry.Value.ToString());
            }
            break;
          case "allowAnonymous":
            if (entry.Value is bool)
            {
              allowAnonymous = (bool)entry.Value;
            }
            else if (entry.Value is string)
            {
              // Accepts "true" or "false" in any letter case; any other text throws here.
              allowAnonymous = bool.Parse((string)entry.Value);
            }
            break;
        }
      }
      // A period of -1 disables repetition: the timer fires once, and ClientSessionCleanup re-arms
      // it each time.
      timer = new Timer(ClientSessionCleanup, null, clientTimeout, TimeSpan.FromMilliseconds(-1));
    }

    public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
    {
      AuthenticatedSinkMessage amsg = AuthenticatedSinkMessage.Read(requestHeaders);

      // A header with another authentication type falls through to the anonymous rules below.
      if (amsg != null && amsg.AuthenticationType == AuthenticationType.Authenticated)
      {
        // Looking up the state also extends its expiry, so both handshake traffic and signed calls
        // keep a client alive.
        ClientState state = GetClientState(amsg.ClientId);

        // All outgoing messages to authenticate are empty messages
        responseStream = Stream.Null;
        responseMsg = null;
        responseHeaders = null;

        // Handshake replies and rejected calls complete here with an empty body and only the
        // authentication header. Message types without a case return with no header at all.
        ServerProcessing result = ServerProcessing.Complete;

        switch (amsg.MessageType)
        {
          case AuthenticationMessageType.Negotiate:
            // Stores a fresh random challenge in the state, replacing any earlier one, and sends
            // it to the client.
            state.GetChallengeMessage().Write(ref responseHeaders);
            break;
          case AuthenticationMessageType.Response:
            AuthenticatedSinkMessage responseMessage = state.ValidateResponse(authenticationProvider, amsg);
            responseMessage.Write(ref responseHeaders);
            break;
          // On success, ValidateSignature replaces requestStream with a buffered copy, because
          // checking the signature consumes the original.
          case AuthenticationMessageType.Signature:
            // Validate the signature to make sure the incoming
            // stream is authentic.
            AuthenticatedSinkMessage sigMessage = state.ValidateSignature(ref requestStream, amsg);

            // If the signature is valid, allow the next
            // sink to exeucte in the context of the authenticated user.
            if (sigMessage.MessageType == AuthenticationMessageType.Authenticated)
            {
              // The previous principal is saved and restored in finally, so the pooled thread does
              // not keep the caller's identity after the call returns or throws. amsg.Identity is
              // the name ValidateSignature just matched.
              IPrincipal principal = null;

              try
              {
                principal = Thread.CurrentPrincipal;
                Thread.CurrentPrincipal = new AuthenticationPrincipal(
                    authenticationProvider, amsg.Identity);

                result = nextSink.ProcessMessage(sinkStack,
                  requestMsg, requestHeaders, requestStream,
                  out responseMsg, out responseHeaders, out responseStream);
              }
              finally
              {
                Thread.CurrentPrincipal = principal;
              }
            }

            // The verdict is added to whatever headers the next sink produced, creating them if it
            // returned none, so the client can tell a rejected call from a successful one.
            sigMessage.Write(ref responseHeaders);
            break;
        }

        return result;
      }

      // Without a header, the call is anonymous unless an earlier sink already set an
      // authenticated principal on this thread.
      if (allowAnonymous || Thread.CurrentPrincipal.Identity.IsAuthenticated)
      {
        return nextSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream,
          out responseMsg, out responseHeaders, out responseStream);
      }

      throw new InvalidCredentialException();
    }

    /// <summary>
    /// Creates the state the first time a client id is seen. Either way the node moves to the end
    /// of the list with expiry now plus clientTimeout, which keeps the list sorted.
    /// </summary>
    private ClientState GetClientState(Guid clientId)
    {
      LinkedListNode<ClientState> stateNode = null;

      lock (clientStateIndex)
      {
        if (!clientStateIndex.TryGetValue(clientId, out stateNode))
        {
          stateNode = new LinkedListNode<ClientState>(new ClientState(clientId));
          clientStateIndex.Add(clientId, stateNode);
        }
        else
        {
          clientStateList.Remove(stateNode);
        }

        stateNode.Value.Expiry = DateTime.Now + clientTimeout;
        clientStateList.AddLast(stateNode);
      }

      return stateNode.Value;
    }

    /// <summary>
    /// Runs on a timer thread. Example with a ten-minute timeout: clients touched at minute 0 and
    /// minute 5 expire at 10 and 15; a run at minute 10 removes the first, stops at the second and
    /// re-arms the timer for five minutes. With the list empty, it waits a full timeout.
    /// </summary>
    private void ClientSessionCleanup(object state)
    {
      DateTime now = DateTime.Now;

      LinkedListNode<ClientState> idleSession, temp;

      lock (clientStateIndex)
      {
        idleSession = clientStateList.First;

        // Stopping at the first unexpired node is enough because the list is sorted by expiry.
        while (idleSession != null && idleSession.Value.Expiry <= now)
        {
          temp = idleSession;
          idleSession = idleSession.Next;

          clientStateIndex.Remove(temp.Value.Id);
          clientStateList.Remove(temp);
        }
      }

      TimeSpan nextTimeout;

      if (idleSession != null)
      {
        nextTimeout = idleSession.Value.Expiry - now;
      }
      else
      {
        nextTimeout = clientTimeout;
      }
      timer.Change(nextTimeout, TimeSpan.FromMilliseconds(-1));
    }

    public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
    {
      sinkStack.AsyncProcessResponse(msg, headers, stream);
    }

    public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
    {
      // Returning null lets the channel provide the response stream.
      return null;
    }

    public IServerChannelSink NextChannelSink
    {
      get { return nextSink; }
    }

    public IDictionary Properties
    {
      get { return properties; }
    }

    /// <summary>
    /// Handshake state for one client id: the latest challenge sent, and the identity the provider
    /// returned for the name in the Response. The session key set on that identity while checking
    /// the response is what later signatures are checked against.
    /// </summary>
    internal class ClientState
    {
      /// <summary>
      /// Static, so one generator serves the challenges of every client.
      /// </summary>
      static RandomNumberGenerator rng = RandomNumberGenerator.Create();

      DateTime expiry;
      Guid id;
      byte[] challenge;
      AuthenticationIdentity identity;

      public ClientState(Guid clientId)
      {
        this.id = clientId;
      }

      public DateTime Expiry
      {
        get { return expiry; }
        set { expiry = value; }
      }

      public Guid Id
      {
        get { return id; }
      }

      public AuthenticatedSinkMessage GetChallengeMessage()
      {
        AuthenticatedSinkMessage msg = new AuthenticatedSinkMessage(
          AuthenticationMessageType.Challenge, AuthenticationType.Authenticated,
          null);

        // 32 bytes matches the challenge size GenerateAuthenticationKey requires on both ends.
        challenge = new byte[32];

        ClientState.rng.GetBytes(challenge);

        msg.Token = challenge;

        return msg;
      }

      public AuthenticatedSinkMessage GetUnauthenticatedMessage()
      {
        return new AuthenticatedSinkMessage(
          AuthenticationMessageType.UnAuthenticated, AuthenticationType.Authenticated,
          null);
      }

      public AuthenticatedSinkMessage ValidateResponse(IAuthenticationProvider authProvider,
        AuthenticatedSinkMessage message)
      {
        // The provider's identity is assigned inside the condition and kept in the state for
        // ValidateSignature.
        if (authProvider == null || challenge == null ||
          message.Token == null || (identity = authProvider.GetIdentity(message.Identity)) == null)
        {
          return GetUnauthenticatedMessage();
        }

        // This is the same derivation the client ran; it also sets the identity's session key from
        // this challenge.
        byte[] key = identity.GenerateAuthenticationKey(challenge);

        if (key.Length != message.Token.Length)
        {
          return GetUnauthenticatedMessage();
        }

        // Every byte must match; the first difference yields an UnAuthenticated reply.
        for (int i = 0; i < key.Length; ++i)
        {
          if (key[i] != message.Token[i])
          {
            return GetUnauthenticatedMessage();
          }
        }

        return new AuthenticatedSinkMessage(AuthenticationMessageType.Authenticated,
          AuthenticationType.Authenticated, message.Identity);
      }

      /// <summary>
      /// Requires a prior Response for this client and a name equal to its identity's name,
      /// compared case-sensitively. Hashing reads the stream to its end while copying it into
      /// newStream.
      /// </summary>
      public AuthenticatedSinkMessage ValidateSignature(ref Stream stream, AuthenticatedSinkMessage message)
      {
        // We need to have already authenticated the client...
        if (challenge == null || identity == null || message.Token == null ||
          message.Identity != identity.Name)
        {
          return GetUnauthenticatedMessage();
        }

        MemoryStream newStream = new MemoryStream();
        byte[] signature = identity.GenerateSignature(stream, newStream);

        if (signature.Length != message.Token.Length)
        {
          return GetUnauthenticatedMessage();
        }

        for (int i = 0; i < signature.Length; ++i)
        {
          if (signature[i] != message.Token[i])
          {
            return GetUnauthenticatedMessage();
          }
        }
        // Only on success is the caller's stream replaced by the copy, positioned at its start, so
        // the next sink can read the body again.
        stream = new MemoryStream(newStream.ToArray());

        return new AuthenticatedSinkMessage(AuthenticationMessageType.Authenticated,
          AuthenticationType.Authenticated, message.Identity);
      }
    }
  }
}
