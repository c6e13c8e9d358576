/*
 * Holds a user name and SHA-256 password hash, and derives from them the values both ends of the
 * channel compute independently: an authentication key answering a server challenge, and a session
 * key that encrypts the SHA-256 hash of each request body into its signature.
 * GenerateAuthenticationKey must run before GenerateSignature, because only it sets the session
 * key, and each run replaces that key. Both values come from Rijndael encryption of the 32-byte
 * challenge under the password hash and differ only in the IV. Serialization keeps only the name
 * and the hash.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Runtime.Serialization;

namespace PRITANEX.Shared.Remoting
{
  [Serializable]
  public class AuthenticationIdentity : ISerializable
  {
    const int hashBlockSize = 32;
    const int cryptBlockSize = 16;

    /// <summary>
    /// Hashes the UTF-8 bytes and clears that buffer afterwards, so only the 32-byte digest
    /// remains; null stays null.
    /// </summary>
    public static byte[] HashPassword(string password)
    {
      if (password == null)
      {
        return null;
      }

      byte[] hashedPassword = null;
      byte[] streamedPassword = System.Text.Encoding.UTF8.GetBytes(password);

      using (HashAlgorithm hashAlg = SHA256.Create())
      {
        hashedPassword = hashAlg.ComputeHash(streamedPassword);
      }
      Array.Clear(streamedPassword, 0, streamedPassword.Length);

      return hashedPassword;
    }

    public static byte[] GenerateRandomHash()
    {
      byte[] randomHash = new byte[hashBlockSize];
      RandomNumberGenerator rng = RandomNumberGenerator.Create();

      rng.GetBytes(randomHash);

      return randomHash;
    }

    /// <summary>
    /// A new id for each instance, including deserialized copies. The client sends it as ClientId,
    /// and the server keys handshake state on it.
    /// </summary>
    Guid identityId = Guid.NewGuid();
    string name;
    byte[] passwordHash;
    /// <summary>
    /// Set only by GenerateAuthenticationKey; null until then.
    /// </summary>
    byte[] sessionKey;
    int employeeId;
    /// <summary>
    /// The client sink locks this around the handshake and around resetting IsAuthenticated.
    /// </summary>
    object syncRoot = new object();
    bool isAuthenticated;

    public AuthenticationIdentity(string name, string password)
    {
      this.name = name;
      this.passwordHash = AuthenticationIdentity.HashPassword(password);
    }

    /// <summary>
    /// The hash is used directly as an encryption key, so it must be a valid Rijndael key length;
    /// the 32 bytes from HashPassword are.
    /// </summary>
    public AuthenticationIdentity(string name, byte[] passwordHash, int employeeId)
    {
      this.name = name;
      this.passwordHash = passwordHash;
      this.employeeId = employeeId;
    }

    #region Serialization

    /// <summary>
    /// Only name and hash are restored. The field initializers give a new IdentityId, and
    /// employeeId, session key and IsAuthenticated start empty.
    /// </summary>
    public AuthenticationIdentity(SerializationInfo info, StreamingContext context)
    {
      this.name = info.GetString("name");
      this.passwordHash = (byte[])info.GetValue("passwordHash", typeof(byte[]));
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("name", name);
      info.AddValue("passwordHash", passwordHash, typeof(byte[]));
    }

    #endregion

    public string Name
    {
      get { return name; }
    }

    public int EmployeeId
    {
      get { return employeeId; }
    }

    public Guid IdentityId
    {
      get { return identityId; }
    }

    public bool IsAuthenticated
    {
      get { return isAuthenticated; }
      set { isAuthenticated = value; }
    }

    public object SyncRoot
    {
      get { return syncRoot; }
    }

    /// <summary>
    /// Generates an authentication key for the challenge
    /// </summary>
    public byte[] GenerateAuthenticationKey(byte[] challenge)
    {
      // Challenges come from the server's 32-byte random generator; any other size is refused.
      if (challenge.Length != hashBlockSize)
      {
        throw new ArgumentException("Challenge does not match block size.", "challenge");
      }

      using (HashAlgorithm hash = MD5.Create())
      {
        // The session key is the challenge encrypted under the password hash with the 16-byte MD5
        // of that hash as IV. The returned key uses a zero IV instead, so the two values differ
        // even though block and key are the same.
        sessionKey = EncryptBlock(challenge, passwordHash, hash.ComputeHash(passwordHash));
      }

      return EncryptBlock(challenge, passwordHash, new byte[cryptBlockSize]);
    }

    /// <summary>
    /// Generates a signature for the stream. The caller should retain a 
    /// copy of the stream to pass to the server
    /// </summary>
    public byte[] GenerateSignature(Stream stream, Stream newStream)
    {
      // Writes the stream through a hashing CryptoStream. The SHA-256 transform passes the bytes
      // unchanged to newStream, or discards them when newStream is null, and the hash is final
      // once the CryptoStream is disposed.
      byte[] buffer = new byte[1024];

      HashAlgorithm hashAlg = SHA256.Create();

      using (CryptoStream cryptoStream = new CryptoStream(
        newStream ?? Stream.Null,
        hashAlg, CryptoStreamMode.Write))
      {
        int bytesRead = 0;

        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
          cryptoStream.Write(buffer, 0, bytesRead);
        }
      }
      // The 32-byte digest is encrypted under the session key, so a signature only matches on a
      // side that ran the same handshake.
      byte[] sig = hashAlg.Hash;

      hashAlg.Dispose();

      return EncryptBlock(sig, sessionKey, new byte[cryptBlockSize]);
    }

    /// <summary>
    /// Rijndael with a 128-bit block and the default CBC mode and PKCS7 padding: a 32-byte input
    /// becomes 48 bytes of ciphertext, of which the first 32 are returned. The key length sets the
    /// key size, which is 256 bits for the 32-byte hashes used here.
    /// </summary>
    private byte[] EncryptBlock(byte[] block, byte[] key, byte[] iv)
    {
      byte[] encryptedBlock = new byte[hashBlockSize];

      using (SymmetricAlgorithm symAlg = Rijndael.Create())
      {
        symAlg.Key = key;
        symAlg.BlockSize = cryptBlockSize * 8;
        symAlg.IV = iv;

        MemoryStream encryptedStream = new MemoryStream();

        using (CryptoStream cryptoStream = new CryptoStream(encryptedStream,
          symAlg.CreateEncryptor(), CryptoStreamMode.Write))
        {
          cryptoStream.Write(block, 0, block.Length);
        }
        Array.Copy(encryptedStream.GetBuffer(), encryptedBlock, encryptedBlock.Length);
      }
      return encryptedBlock;
    }

    /// <summary>
    /// Names match ignoring case; hashes must match byte for byte.
    /// </summary>
    public bool AuthenticateAgainst(AuthenticationIdentity identity)
    {
      return string.Compare(this.name, identity.name, true) == 0 &&
        AuthenticationIdentity.CompareByteArray(this.passwordHash, identity.passwordHash);
    }

    /// <summary>
    /// A null password hashes to null, so it matches only when this identity's hash is also null.
    /// </summary>
    public bool AuthenticateAgainst(string password)
    {
      return AuthenticationIdentity.CompareByteArray(this.passwordHash,
        AuthenticationIdentity.HashPassword(password));
    }

    /// <summary>
    /// The same reference, including both null, counts as equal; otherwise the lengths and every
    /// byte must match.
    /// </summary>
    private static bool CompareByteArray(byte[] a, byte[] b)
    {
      if (object.ReferenceEquals(a, b))
      {
        return true;
      }

      if (a == null || b == null)
      {
        return false;
      }

      if (a.Length != b.Length)
      {
        return false;
      }

      for (int i = 0; i < a.Length; ++i)
      {
        if (a[i] != b[i])
        {
          return false;
        }
      }

      return true;
    }
  }
}
