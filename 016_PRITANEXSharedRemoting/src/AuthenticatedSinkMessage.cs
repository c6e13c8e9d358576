/*
 * Carries one step of the authentication protocol in a single transport header. The client id,
 * message type, authentication type, optional identity name and optional token are packed with
 * BinaryWriter and Base64-encoded, so they fit in a string header value. Both sinks put messages
 * on the wire and take them off only through Write and Read, and they rely on ConvertToString and
 * ConvertToMessage using the same layout field for field.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Remoting
{
  [Serializable]
  internal class AuthenticatedSinkMessage
  {
    public static readonly string HeaderName = "_authenticationMessage";

    /// <summary>
    /// Layout: 16-byte Guid, int32 message type, int32 auth type, a bool flag followed by the
    /// length-prefixed name if present, then an int32 token length (-1 for none) followed by the
    /// token bytes. Example: no name and a 32-byte token give 16+4+4+1+4+32 = 61 bytes, which
    /// Base64 turns into 84 characters.
    /// </summary>
    public static string ConvertToString(AuthenticatedSinkMessage message)
    {
      MemoryStream streamedMessage = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(streamedMessage);

      writer.Write(message.clientId.ToByteArray());
      writer.Write((int)message.messageType);
      writer.Write((int)message.authType);
      writer.Write(message.identity != null);
      if (message.identity != null)
      {
        writer.Write(message.identity);
      }
      writer.Write(message.token != null ? message.token.Length : -1);
      if (message.token != null)
      {
        writer.Write(message.token);
      }
      writer.Flush();

      return Convert.ToBase64String(streamedMessage.ToArray());
    }

    public static AuthenticatedSinkMessage ConvertToMessage(string message)
    {
      MemoryStream streamedMessage = new MemoryStream(
        Convert.FromBase64String(message));
      BinaryReader reader = new BinaryReader(streamedMessage);

      Guid clientId = new Guid(reader.ReadBytes(16));
      AuthenticationMessageType messageType = (AuthenticationMessageType)reader.ReadInt32();
      AuthenticationType authType = (AuthenticationType)reader.ReadInt32();
      string identity = reader.ReadBoolean() ? reader.ReadString() : null;
      int tokenLength = reader.ReadInt32();

      // Rejects a length larger than the bytes left, so a corrupt header fails here instead of
      // yielding a short token. Any negative length reads as no token.
      if (tokenLength > streamedMessage.Length - streamedMessage.Position)
      {
        throw new SerializationException("Invalid authentication message.");
      }

      AuthenticatedSinkMessage result = new AuthenticatedSinkMessage(messageType, authType, identity);

      result.ClientId = clientId;
      result.Token = tokenLength >= 0 ? reader.ReadBytes(tokenLength) : null;

      return result;
    }

    private Guid clientId;
    private AuthenticationMessageType messageType;
    private AuthenticationType authType;
    private string identity;
    private byte[] token = null;

    public AuthenticatedSinkMessage(AuthenticationMessageType messageType, AuthenticationType authType, string identity)
    {
      this.messageType = messageType;
      this.authType = authType;
      this.identity = identity;
    }

    public AuthenticationMessageType MessageType
    {
      get { return messageType; }
    }

    public AuthenticationType AuthenticationType
    {
      get { return authType; }
    }

    public string Identity
    {
      get { return identity; }
    }

    public Guid ClientId
    {
      get { return clientId; }
      set { clientId = value; }
    }

    public byte[] Token
    {
      get { return token; }
      set { token = value; }
    }

    public override string ToString()
    {
      return string.Format("{0}: Identity: {1}, AuthType: {2}",
        messageType, identity, authType);
    }

    /// <summary>
    /// Creates the header collection when the caller has none, which is how handshake requests and
    /// empty replies get their headers. An existing value under HeaderName is overwritten.
    /// </summary>
    public void Write(ref ITransportHeaders headers)
    {
      if (headers == null)
      {
        headers = new TransportHeaders();
      }

      headers[HeaderName] = AuthenticatedSinkMessage.ConvertToString(this);
    }

    /// <summary>
    /// Returns null when there are no headers or no string under HeaderName; a malformed value
    /// throws from the decoding instead.
    /// </summary>
    public static AuthenticatedSinkMessage Read(ITransportHeaders headers)
    {
      if (headers == null)
      {
        return null;
      }

      object str = headers[AuthenticatedSinkMessage.HeaderName];

      if (!(str is string))
      {
        return null;
      }

      return AuthenticatedSinkMessage.ConvertToMessage((string)str);
    }
  }
}
