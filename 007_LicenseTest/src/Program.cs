/*
 * Command-line entry with two verbs. "create" serializes the sample license to NAME.xml. "read"
 * loads NAME.xml and reports its signature status, then, if a license object came back, shows it
 * and writes it again to NAME-extract.xml.
 */
using System;
using PRITANEX.License;

namespace LicenseTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // The verb match ignores case. Any other argument count or verb falls through, and the
            // program exits without output.
            if (args.Length == 2 && args[0].ToLower().Equals("create"))
            {
                string outputFile = args[1] + ".xml";
                LicenseFile l = CreateTestLicense.CreateT1();
                
                ObjectToXMLFile ox = new ObjectToXMLFile(typeof(LicenseFile));
                ox.Save(outputFile, l);
            }
            else if (args.Length == 2 && args[0].ToLower().Equals("read"))
            {
                string inputFile = args[1] + ".xml";

                LicenseVerifySignature.SignatureStatus sigStatus;
                // Read returns the license object and reports the signature result separately
                // through the out parameter.
                LicenseFile inputLicenseObject = LicenseFileIO.Read(inputFile, out sigStatus);
                switch (sigStatus)
                {
                    case LicenseVerifySignature.SignatureStatus.UnknownPublicKey:
                        Console.WriteLine("Unknown public key.");
                        break;
                    case LicenseVerifySignature.SignatureStatus.NotValid:
                        Console.WriteLine("Signature not found to be valid.");
                        break;
                    case LicenseVerifySignature.SignatureStatus.NotFound:
                        Console.WriteLine("No signature found.");
                        break;
                    case LicenseVerifySignature.SignatureStatus.Valid:
                        Console.WriteLine("A valid signature was found.");
                        break;
                    default:
                        // A status outside the four handled values stops the program with an
                        // exception.
                        throw new InvalidOperationException("Unknown signature status.");
                }
                // The signature status is printed even when no object was read, but showing and
                // re-saving happen only for a non-null result.
                if (inputLicenseObject != null)
                {
                    inputLicenseObject.ShowInfo();
                    // For example, the argument lic reads lic.xml and writes lic-extract.xml.
                    string outputFile = args[1] + "-extract.xml";
                    ObjectToXMLFile ox = new ObjectToXMLFile(typeof(LicenseFile));
                    ox.Save(outputFile, inputLicenseObject);
                }
            }
        }
    }
}
