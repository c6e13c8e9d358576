using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Security.Cryptography;

namespace PRITANEX.License
{
    /// <summary>
    /// This class is used to verify the signature in a licence-file
    /// </summary>
    public class LicenseVerifySignature
    {
        /// <summary>
        /// The possible status
        /// </summary>
        public enum SignatureStatus
        {
            /// <summary>
            /// It could not find the Signature element in the XML document.
            /// </summary>
            NotFound = 0,

            /// <summary>
            /// This XmlDocument has been determined to be correct, using the Signature given.
            /// </summary>
            Valid = 1,

            /// <summary>
            /// This XmlDocument has been changed since signing, or is otherwise not correct.
            /// </summary>
            NotValid = 2,

            /// <summary>
            /// This XmlDocument is signed key is not known.
            /// </summary>
            UnknownPublicKey = 3
        }


        /// <summary>
        /// Entries are RSA moduli in BitConverter.ToString form: uppercase hex pairs joined by
        /// hyphens. A new key must use that exact form to match.
        /// </summary>
        private static readonly string[] publicKeys = new string[]
    {
        "A6-EA-52-EE-AA-26-6F-89-0B-72-8E-8E-38-AD-29-B8-43-7D-86-43-E1-C9-5F-FB-38-07-78-15-BC-FF-2C-A1-74-1F-98-80-F5-0F-F6-EE-8B-37-AF-F7-9B-65-29-06-A0-07-F3-EE-25-2F-F2-DF-E0-54-59-8A-AD-FB-5D-DC-27-B7-EF-88-E6-3D-A6-6E-B0-56-95-62-CF-81-13-17-DD-66-4A-7B-DB-33-D9-D3-13-AB-0A-EE-91-29-AA-05-28-AF-F3-E1-41-1A-5C-2C-6F-65-75-97-67-6D-78-62-73-0B-B6-52-94-68-A1-B0-4E-B5-98-34-73-FD-F2-5D",
        "DE-22-47-17-6A-53-13-E3-CB-C1-91-38-E5-B1-F8-B3-95-92-65-E0-88-CE-5C-84-C3-E1-42-89-F0-0C-11-1B-CB-17-4A-EF-CC-2D-20-15-DB-81-1A-B2-2E-56-1A-02-A3-CB-76-7F-92-FA-C7-27-4C-F3-16-E3-C8-C4-E0-B7",
        "83-D0-ED-C5-AA-F0-7D-38-59-D7-5B-69-C2-AA-8B-52-F1-20-DA-19-65-C2-47-58-4A-F9-13-0C-95-37-53-51-82-E7-02-C4-9F-76-A6-F2-D0-AE-88-DB-D9-25-E5-34-0F-10-8A-4C-59-A0-DD-8C-8E-33-88-70-6F-5B-1A-AB-69-88-31-51-BF-6D-D2-AC-26-3D-66-B6-01-04-0B-CD-2E-16-D6-E3-46-D4-13-EB-52-A8-BE-44-08-D9-FD-D6-A1-39-AB-86-EE-46-25-F7-FA-C6-BA-5A-B1-56-53-FC-8C-F9-11-73-BC-40-AA-57-B1-B1-CF-09-46-04-36-8F",
        "87-CD-66-FD-B4-BF-3F-A7-76-95-4A-BF-B2-B3-7E-1B-26-95-0E-95-16-31-55-C3-9C-D2-06-CA-7D-9B-4C-17-A1-39-A6-CD-6E-4A-23-37-64-81-4A-B3-AB-70-D5-CA-6D-C1-EB-CD-3C-78-F6-45-ED-7D-D3-E5-FD-46-82-73-48-23-83-BA-69-B3-A5-B7-EE-6E-40-63-8D-63-6B-9E-7E-C0-C2-2D-78-32-AE-CF-D2-05-E5-E6-1E-8C-34-6B-5F-CE-91-6A-7A-78-4A-01-08-6B-54-10-C0-74-11-C2-CA-5A-2C-E6-FE-04-F2-AB-4B-6A-93-ED-AA-38-15-5D-59-B0-62-42-49-E6-0B-E1-EC-47-29-E6-21-4C-33-67-E1-A0-83-26-2C-2F-C1-19-BE-67-A3-2A-6B-7A-1B-93-EF-E0-C5-60-CF-C9-81-82-FC-12-BD-0C-1A-7F-2C-43-49-01-7B-70-EE-55-CF-9E-42-AE-2A-ED-D1-85-9E-2B-0E-5E-FB-A6-61-BC-6C-F8-9D-78-1E-CA-63-14-0C-E9-A3-BC-07-8E-D6-E3-EA-F3-3D-2D-DD-A2-2B-EC-1C-F2-87-0A-19-4D-8B-AB-75-98-BE-93-CA-84-99-28-D7-F2-C6-C3-1B-F9-E4-26-53-5B-52-13-E9-98-41-D7-D5-79",
        "D2-31-88-80-DB-D7-66-26-AF-A3-C0-A8-4A-38-5C-A0-CE-2B-00-EA-2B-5C-0B-2C-4D-DA-D1-CA-2D-28-25-93-48-53-8D-D4-40-40-51-4F-9A-88-B1-1A-8E-02-04-3B-1A-1C-94-33-89-D6-EA-07-A2-1E-6F-07-3D-54-D8-BD-78-85-58-08-E9-B3-D2-34-1E-13-8C-DA-03-5C-F3-A8-00-64-DF-DC-8E-81-B7-67-49-86-75-85-3F-C7-7C-4D-47-3D-57-2E-F9-30-30-64-03-88-D4-E5-5B-E8-36-17-93-89-C3-32-A9-AF-D8-DA-64-00-93-47-86-3E-D9-51"
    };

        /// <summary>
        /// Verify the signature in a XmlDocument
        /// </summary>
        /// <param name="fileName">The full path to the file with the signature</param>
        /// <returns>The status of the verfification</returns>
        public static SignatureStatus Verify(string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // Whitespace must stay as it was signed, or the digest changes and a genuine file
            // fails as NotValid.
            xmlDocument.PreserveWhitespace = true;
            // With no resolver, the document load will not fetch external DTDs or entities.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(fileName);

            SignedXml signedXml = new SignedXml(xmlDocument);
            // The tag-name match takes any element called Signature, whatever its namespace.
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Signature");

            if (nodeList.Count == 0)
            {
                return SignatureStatus.NotFound;
            }

            // Only the first Signature element is checked; any others are ignored.
            signedXml.LoadXml((XmlElement)xmlDocument.GetElementsByTagName("Signature")[0]);

            AsymmetricAlgorithm publicKey;
            // This confirms the signature against the key embedded in the file, so it alone does
            // not show who signed it.
            bool hasSigned = signedXml.CheckSignatureReturningKey(out publicKey);

            if (hasSigned)
            {
                // The cast throws InvalidCastException if the embedded key is not RSA, for example
                // a DSA key.
                RSAParameters rsaParameters = ((RSA) publicKey).ExportParameters(false);

                string s = BitConverter.ToString(rsaParameters.Modulus);

                foreach (string sig in publicKeys)
                {
                    // An ordinal, case-sensitive string match, so the modulus must equal a listed
                    // entry byte for byte.
                    if (sig.Equals(s))
                        return SignatureStatus.Valid;
                }
                // A correctly signed file whose key is not listed still fails here.
                return SignatureStatus.UnknownPublicKey;
            }
            else
                return SignatureStatus.NotValid;
        }
    }
}
