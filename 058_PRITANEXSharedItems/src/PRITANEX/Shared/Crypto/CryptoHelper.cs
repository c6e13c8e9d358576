using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace PRITANEX.Shared.Crypto
{
	/// <summary>
	/// Static helpers that wrap RSACryptoServiceProvider and turn a CryptographicException into a
	/// logged message and a null result.
	/// </summary>
	public class CryptoHelper
	{
        public static byte[] RSAEncrypt(byte[] DataToEncrypt, RSAParameters RSAKeyInfo) 
        {
            // Defaults to PKCS#1 v1.5 padding, so decryption must also be called without OAEP.
            return RSAEncrypt(DataToEncrypt, RSAKeyInfo, false);
        }

        /// <summary>
        /// Only public key parameters are needed to encrypt; the padding flag must match the one
        /// used by RSADecrypt.
        /// </summary>
        public static byte[] RSAEncrypt(byte[] DataToEncrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding) 
        {
            try 
            {
                //Create a new instance of RSACryptoServiceProvider.
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

                //Import the RSA Key information. This only needs
                //toinclude the public key information.
                RSA.ImportParameters(RSAKeyInfo);

                //Encrypt the passed byte array and specify OAEP padding.  
                //OAEP padding is only available on Microsoft Windows XP or
                //later.  
                return RSA.Encrypt(DataToEncrypt, DoOAEPPadding);
            }
            catch (CryptographicException e) 
            {
                Console.WriteLine(e.Message);

                // Callers get null instead of an exception on a bad key or oversized input, so the
                // result must be checked before use.
                return null;
            }
        }

        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo) 
        {
            // Defaults to PKCS#1 v1.5 padding to match the two-argument RSAEncrypt.
            return RSADecrypt(DataToDecrypt, RSAKeyInfo, false);
        }
        
        /// <summary>
        /// Needs the private key parameters; decrypting with only public parameters throws and ends
        /// in a null result.
        /// </summary>
        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding) 
        {
            try 
            {
                //Create a new instance of RSACryptoServiceProvider.
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

                //Import the RSA Key information. This needs
                //to include the private key information.
                RSA.ImportParameters(RSAKeyInfo);

                //Decrypt the passed byte array and specify OAEP padding.  
                //OAEP padding is only available on Microsoft Windows XP or
                //later.  
                return RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
            }
            catch (CryptographicException e) 
            {
                Console.WriteLine(e.ToString());

                // Returns null on failure, the same contract as RSAEncrypt.
                return null;
            }
        }
	}
}
