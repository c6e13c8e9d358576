/*
 * Checks the licence runtime at three depths: a full server start with the licence file deleted,
 * the constructor refusing bad files written under the temp path, and the object and parameter
 * checks on a runtime assembled by reflection. Loaded builds that runtime from LicenseObject
 * values made by Object and NewLicence, filling the private fields the checks read, so those tests
 * need no signed file. The server test deletes the file in the server directory and leaves that
 * directory without a licence afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using LanvoTo.Component.Licensing;
using PRITANEX.License;
using Xunit;

namespace Components.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void ServerStartAbortsAtTheLicensingComponentWithoutALicence()
        {
            // Server start needs this file; deleting it makes the licensing component fail.
            File.Delete(Path.Combine(Server.Dir, LicenseRuntime.DefaultLicenseFilename));
            using (Server server = new Server(10112, f => true))
            {
                // Exit code 1 and the output show startup stopped at the licensing assembly before
                // any component was registered.
                Assert.Equal(1, server.WaitForExit());
                Assert.Contains("Unable to start components in assemblyfile LanvoTo.Component.Licensing.dll", server.Output);
                Assert.Contains("Terminating localhost", server.Output);
                Assert.DoesNotContain("Registered component", server.Output);
            }
        }

        [Fact]
        public void LicensingComponentIsPublishedWhereComponentsBindTheRuntime()
        {
            // The component's name and the caller's ServiceUri must be the same string.
            Assert.Equal(LicenseRuntimeCaller.ServiceUri, new ComponentLicenseRuntime().name);
        }

        // No file, an unsigned file and one whose signature does not match its content: the runtime is never made.
        [Theory]
        [InlineData(null, "FileNotFoundException")]
        [InlineData("", "NotFound")]
        [InlineData("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />"
            + "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\" /><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\" /></Transforms>"
            + "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\" /><DigestValue>AAAAAAAAAAAAAAAAAAAAAAAAAAA=</DigestValue></Reference></SignedInfo><SignatureValue>{0}</SignatureValue>"
            + "<KeyInfo><KeyValue><RSAKeyValue><Modulus>{0}</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo></Signature>", "NotValid")]
        public void LicenceRuntimeRefusesMissingUnsignedAndTamperedFiles(string signature, string refusal)
        {
            // A fresh name under the temp path keeps runs from meeting each other's files.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".license");
            // With no signature nothing is written, so the constructor meets a missing file.
            if (signature != null)
            {
                // A well-formed licence is saved first; an empty signature leaves it unsigned,
                // which gives the "NotFound" refusal.
                new ObjectToXMLFile(typeof(LicenseFile)).Save(file, NewLicence(Object(10001, "Tidregistrering/Personregister", "2000-01-01", "2999-01-01", LicenseMode.LM_STANDARD)));
                byte[] bytes = new byte[128];
                // Seed 1 makes the 128 bytes the same on every run.
                new Random(1).NextBytes(bytes);
                // Setting the top bit of the first byte makes the bytes a full-length big-endian
                // number when read as the key modulus.
                bytes[0] |= 0x80;
                // The block goes in before the closing tag, with the same Base64 bytes in both
                // placeholders of the format string.
                File.WriteAllText(file, File.ReadAllText(file).Replace("</LicenseFile>", string.Format(signature, Convert.ToBase64String(bytes)) + "</LicenseFile>"));
            }
            Exception exc = Record.Exception(() => new LicenseRuntime(file));
            // A not-valid refusal is matched in its message, any other exception by its type name.
            Assert.Contains(refusal, exc is LicenseFileNotValidException ? exc.Message : exc.GetType().Name);
        }

        // The checks below the signature, on a runtime holding an unsigned licence's objects (no file, no signature).
        [Theory]
        [InlineData("valid", "Personregister", null, null, null)]
        [InlineData("valid", "Expired", null, null, typeof(LicenseNotPresentException))]
        [InlineData("valid", "Unlicensed", null, null, typeof(LicenseModeException))]
        [InlineData("valid", "Unknown", null, null, typeof(LicenseObjectNameException))]
        [InlineData("equal", "Personregister", "Antal personer", 50, null)]
        [InlineData("equal", "Personregister", "Antal personer", 49, typeof(LicenseParameterException))]
        [InlineData("greater", "Personregister", "Antal personer", 50, null)]
        [InlineData("greater", "Personregister", "Antal personer", 49, typeof(LicenseParameterException))]
        [InlineData("less", "Personregister", "Antal personer", 49, null)]
        [InlineData("less", "Personregister", "Antal personer", 50, typeof(LicenseParameterException))]
        [InlineData("equal", "Personregister", "Edition", "Pro", null)]
        [InlineData("greater", "Personregister", "Edition", "Pro", typeof(LicenseParameterException))]
        [InlineData("greater", "Personregister", "Edition", "Basic", null)]
        [InlineData("less", "Personregister", "Edition", "Pro", typeof(LicenseParameterException))]
        [InlineData("less", "Personregister", "Edition", "Team", null)]
        [InlineData("equal", "Personregister", "Unknown", 1, typeof(LicenseParameterNameException))]
        [InlineData("equal", "Expired", "Antal personer", 50, typeof(LicenseNotPresentException))]
        public void LicenceObjectsAndParametersAreChecked(string check, string obj, string parameter, object value, Type refusal)
        {
            // Each row names a check, an object and, for parameter checks, a name and value; the
            // expected exception type, or null for success, is compared exactly.
            LicenseRuntime runtime = Loaded();
            // Only the person-register row uses the full object name; the others name their
            // objects as they stand.
            string name = obj == "Personregister" ? "Tidregistrering/Personregister" : obj;
            // A lambda has no type of its own, so the casts give each conditional the Action type.
            Action call = check == "valid" ? (Action)(() => runtime.LicenseObjectValid(name))
                : check == "equal" ? () => runtime.LicenseObjectParameterEqualValid(name, parameter, value)
                : check == "greater" ? (Action)(() => runtime.LicenseObjectParameterGreaterValid(name, parameter, value))
                : () => runtime.LicenseObjectParameterLessValid(name, parameter, value);
            Exception exc = Record.Exception(call);
            Assert.Equal(refusal, exc == null ? null : exc.GetType());
            // The bool query must agree with the throwing check: true exactly when it passed.
            if (check == "valid")
                Assert.Equal(refusal == null, runtime.IsLicenseObjectValid(name));
        }

        [Fact]
        public void MaximumUsersComeFromThePersonRegisterAndParametersById()
        {
            LicenseRuntime runtime = Loaded();
            // 50 is the numeric parameter of the person-register object, id 10001.
            Assert.Equal(50, runtime.MaxUsers());
            // The id overload addresses object 10001 and parameter 1; parameter id 9 does not
            // exist there.
            runtime.LicenseObjectParameterEqualValid(10001, 1, 50);
            Assert.Throws<LicenseParameterIdException>(() => runtime.LicenseObjectParameterEqualValid(10001, 9, 50));
            // A runtime without the person-register object gives no maximum and refuses by object
            // name.
            Assert.Throws<LicenseObjectNameException>(() => Loaded(Object(5, "Other", "2000-01-01", "2999-01-01", LicenseMode.LM_DEMO)).MaxUsers());
        }

        /// <summary>
        /// Dates are kept as strings; the parameters are appended to the object's list.
        /// </summary>
        static LicenseObject Object(int id, string name, string from, string to, LicenseMode mode, params LicenseParam[] parameters)
        {
            LicenseObject o = new LicenseObject { LicenseId = id, Name = name, ValidFrom = from, ValidTo = to, LicenseMode = mode };
            o.ParamList.AddRange(parameters);
            return o;
        }

        static LicenseFile NewLicence(params LicenseObject[] objects)
        {
            // The system period spans the same wide range as the objects, in standard mode.
            LicenseFile licence = new LicenseFile { LicensedCustomer = new LicensedCustomer { CustomerName = "Test" },
                LicenseSystemPeriod = new LicenseSystemPeriod { ValidFrom = "2000-01-01", ValidTo = "2999-01-01", LicenseMode = LicenseMode.LM_STANDARD } };
            licence.LicenseObjectList.AddRange(objects);
            return licence;
        }

        // A runtime as Initialize leaves it after a licence passed its checks; made without the constructor, which reads a signed file.
        static LicenseRuntime Loaded(params LicenseObject[] objects)
        {
            // Default set: a current object with a numeric 50 and an enumerated "Pro", one whose
            // period has ended, and one in no-licence mode.
            if (objects.Length == 0)
                objects = new[] {
                    Object(10001, "Tidregistrering/Personregister", "2000-01-01", "2999-01-01", LicenseMode.LM_STANDARD,
                        new LicenseParamNum("50") { ParameterId = 1, Name = "Antal personer" }, new LicenseParamEnum("Pro") { ParameterId = 2, Name = "Edition" }),
                    Object(10002, "Expired", "2000-01-01", "2001-01-01", LicenseMode.LM_STANDARD, new LicenseParamNum("50") { ParameterId = 1, Name = "Antal personer" }),
                    Object(10003, "Unlicensed", "2000-01-01", "2999-01-01", LicenseMode.LM_NOLICENSE) };
            // No constructor runs, so every field is null until set below.
            LicenseRuntime runtime = (LicenseRuntime)FormatterServices.GetUninitializedObject(typeof(LicenseRuntime));
            Dictionary<int, LicenseRuntime.LicenseObjectIdKey> keys = new Dictionary<int, LicenseRuntime.LicenseObjectIdKey>();
            Dictionary<string, int> names = new Dictionary<string, int>();
            foreach (LicenseObject o in objects)
            {
                keys.Add(o.LicenseId, new LicenseRuntime.LicenseObjectIdKey { LicenseObject = o });
                // Ids and names must be unique; Dictionary.Add throws on a repeat.
                names.Add(o.Name, o.LicenseId);
            }
            // The uninitialized object has no lock, so a new one is supplied.
            Set(runtime, "rwLock", new ReaderWriterLock());
            // Field names must match the runtime's private fields; for an unknown name GetField
            // returns null and the SetValue call then fails.
            Set(runtime, "licenseFile", NewLicence(objects));
            Set(runtime, "licenseObjects", keys);
            Set(runtime, "nameToId", names);
            return runtime;
        }

        static void Set(object target, string field, object value)
        {
            // Looks up only non-public instance fields of the runtime's own type.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }
    }
}
