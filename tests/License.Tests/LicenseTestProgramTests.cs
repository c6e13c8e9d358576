/*
 * Runs the licence test program as a separate process to create a sample licence file and read it
 * back. The create test parses the written XML directly and checks the customer, the mode, the
 * licence ids and the typed parameter values. The read test shows that a file with no signature,
 * or with one that names a built-in public key but does not verify, is refused. It is refused both
 * by the program and by LicenseFileIO.Read, each reporting the matching status.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PRITANEX.License;
using Xunit;

namespace License.Tests
{
    public class LicenseTestProgramTests
    {
        [Fact]
        public void Create_WritesSampleLicenceThatParsesBackWithTypedParameters()
        {
            string dir = Run.NewDir();
            string output;
            // The program writes the named file as lic.xml in its working directory.
            Assert.Equal(0, Run.Exe("LicenseTest.exe", dir, out output, "create", "lic"));

            var l = (LicenseFile)new ObjectToXMLFile(typeof(LicenseFile)).Read(Path.Combine(dir, "lic.xml"));
            Assert.Equal("Sample Clock Company", l.LicensedCustomer.CustomerName);
            Assert.Equal(LicenseMode.LM_DEBIT, l.LicenseSystemPeriod.LicenseMode);
            // Licence ids come back in file order.
            Assert.Equal(new[] { 10000, 10002, 20001 }, l.LicenseObjectList.Select(o => o.LicenseId));
            var p = l.LicenseObjectList[2].ParamList;
            // Parameters keep their concrete types through the XML round trip, and numeric values
            // are held as strings.
            Assert.Equal("987", Assert.IsType<LicenseParamNum>(p[2]).Value);
            Assert.Equal("Jaguar", Assert.IsType<LicenseParamEnum>(p[4]).Value);
        }

        /// <summary>
        /// An unsigned file, and a file claiming a built-in public key whose signature does not match;
        /// neither is parsed nor exported. No key pair is made.
        /// </summary>
        [Theory]
        [InlineData(false, LicenseVerifySignature.SignatureStatus.NotFound, "No signature found.")]
        [InlineData(true, LicenseVerifySignature.SignatureStatus.NotValid, "Signature not found to be valid.")]
        public void Read_RefusesUnsignedAndForgedLicence(bool forge, LicenseVerifySignature.SignatureStatus status, string message)
        {
            string dir = Run.NewDir();
            string output;
            // This run only prepares the file; its exit code is asserted in the create test.
            Run.Exe("LicenseTest.exe", dir, out output, "create", "lic");
            string file = Path.Combine(dir, "lic.xml");
            if (forge)
                File.WriteAllText(file, File.ReadAllText(file).Replace("</LicenseFile>", ForgedSignature() + "</LicenseFile>"));

            // A refused licence still ends with exit code 0; the refusal shows only as the single
            // printed message and the absent lic-extract.xml.
            Assert.Equal(0, Run.Exe("LicenseTest.exe", dir, out output, "read", "lic"));
            Assert.Equal(message, output.Trim());
            Assert.False(File.Exists(Path.Combine(dir, "lic-extract.xml")));

            LicenseVerifySignature.SignatureStatus s;
            // The library call returns null and reports the same status that the program printed.
            Assert.Null(LicenseFileIO.Read(file, out s));
            Assert.Equal(status, s);
        }

        /// <summary>
        /// Builds an enveloped RSA-SHA1 signature whose key info is the first built-in public key.
        /// The key is read from the private static publicKeys field by reflection and parsed from
        /// dash-separated hex. Digest and signature bytes come from Random seeded with 1, so every
        /// run produces the same values. The signature is as long as the modulus but matches
        /// nothing, so verification reports NotValid rather than NotFound.
        /// </summary>
        static string ForgedSignature()
        {
            var keys = (string[])typeof(LicenseVerifySignature).GetField("publicKeys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            byte[] modulus = keys[0].Split('-').Select(h => Convert.ToByte(h, 16)).ToArray();
            var rnd = new Random(1);
            // Twenty bytes is the size of a SHA-1 digest.
            byte[] digest = new byte[20], sig = new byte[modulus.Length];
            rnd.NextBytes(digest);
            rnd.NextBytes(sig);
            const string ds = "http://www.w3.org/2000/09/xmldsig#";
            return "<Signature xmlns=\"" + ds + "\"><SignedInfo>"
                + "<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />"
                + "<SignatureMethod Algorithm=\"" + ds + "rsa-sha1\" /><Reference URI=\"\"><Transforms>"
                + "<Transform Algorithm=\"" + ds + "enveloped-signature\" /></Transforms><DigestMethod Algorithm=\"" + ds + "sha1\" />"
                + "<DigestValue>" + Convert.ToBase64String(digest) + "</DigestValue></Reference></SignedInfo>"
                + "<SignatureValue>" + Convert.ToBase64String(sig) + "</SignatureValue><KeyInfo><KeyValue><RSAKeyValue>"
                + "<Modulus>" + Convert.ToBase64String(modulus) + "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo></Signature>";
        }
    }
}
