/*
 * Loads a LicenseFile from disk only when its XML signature verifies as Valid; any other signature
 * status returns null.
 */
using System.Xml.Serialization;

namespace PRITANEX.License
{
    /// <summary>
    /// A convience class 
    /// </summary>
    public static class LicenseFileIO
    {
        public static LicenseFile Read(string fileName, out LicenseVerifySignature.SignatureStatus signatureStatus)
        {
            signatureStatus = LicenseVerifySignature.Verify(fileName);

            if (signatureStatus == LicenseVerifySignature.SignatureStatus.Valid)
            {
                ObjectToXMLFile o2o = new ObjectToXMLFile(typeof(LicenseFile));
                return (LicenseFile) o2o.Read(fileName);
            }
            else
            {
                // NotFound, NotValid and UnknownPublicKey all land here; the out status is the
                // only way to tell them apart.
                return null;
            }

        }
    }
}
