/*
 * Exercises the resource serializer through memory streams. It writes resources with an optional
 * content encoding, reads them back with or without schema validation, and checks root element
 * names and refused input. Write copies the written bytes into a fresh stream, so every read
 * starts at position zero; Read feeds UTF-8 text with no content encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace WebTime.Tests
{
    public class ResourceSerializerTests
    {
        /// <summary>
        /// The invalid-document cases build their XML in this namespace, so only their content, not
        /// the namespace, can break the schema.
        /// </summary>
        const string Ns = "http://www.lanvoto.se/2008/webTime";

        static MemoryStream Write<T>(T resource, string contentEncoding)
        {
            var buf = new MemoryStream();
            new ResourceSerializer().Serialize(resource, buf, Encoding.UTF8, contentEncoding);
            return new MemoryStream(buf.ToArray());
        }

        static T Read<T>(string xml, bool validate)
        {
            return new ResourceSerializer().Deserialize<T>(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, validate);
        }

        [Fact]
        public void OrganizationRoundTripsAsValidatedGzipXml()
        {
            var org = new Organization
            {
                Name = "Acme",
                Units = new[] { new OrganizationalUnit { Id = new[] { new Identifier("db", "7") }, Name = "Sales", Path = new[] { "Acme", "Sales" } } }
            };

            // Both directions use gzip with validation on, so the name, the identifier and the
            // path array must survive compression and the schema.
            var back = new ResourceSerializer().Deserialize<Organization>(Write(org, "gzip"), "gzip", true);

            Assert.Equal("Acme", back.Name);
            Assert.Equal("Sales", back.Units[0].Name);
            Assert.Equal(new Identifier("db", "7"), back.Units[0].Id[0]);
            Assert.Equal(new[] { "Acme", "Sales" }, back.Units[0].Path);
        }

        [Theory]
        [InlineData("gzip", true)]
        [InlineData("deflate", true)]
        [InlineData("identity", false)]
        [InlineData(null, false)]
        public void ContentEncodingIsAppliedBothWays(string contentEncoding, bool compressed)
        {
            var data = Write(new ServerSettings { DefaultLanguage = "sv" }, contentEncoding);
            // Gzip and deflate output must not contain the plain element text, while identity and
            // null output must; the same encoding name is passed back for reading.
            Assert.Equal(!compressed, Encoding.UTF8.GetString(data.ToArray()).Contains("<DefaultLanguage>sv<"));
            Assert.Equal("sv", new ResourceSerializer().Deserialize<ServerSettings>(data, contentEncoding, true).DefaultLanguage);
        }

        [Fact]
        public void UnknownContentEncodingIsRefused()
        {
            var s = new ResourceSerializer();
            // An encoding name other than gzip, deflate or identity is refused with
            // ArgumentException, both when writing and when reading.
            Assert.Throws<ArgumentException>(() => s.Serialize(new ServerSettings(), new MemoryStream(), Encoding.UTF8, "br"));
            Assert.Throws<ArgumentException>(() => s.Deserialize<ServerSettings>(new MemoryStream(), "br", false));
        }

        [Theory]
        [InlineData("<Employee xmlns='" + Ns + "'><Bogus>1</Bogus></Employee>")]
        [InlineData("<Employee xmlns='" + Ns + "'><Signature>1</Signature><EmployeeNumber>7</EmployeeNumber></Employee>")]
        [InlineData("<Employee xmlns='" + Ns + "'><Created>never</Created></Employee>")]
        public void ValidationRejectsXmlOutsideTheSchema(string xml)
        {
            // The three documents hold an unknown element, Signature ahead of EmployeeNumber, and
            // a Created value that is not a date-time; each time the schema error arrives as the
            // inner exception of an InvalidOperationException.
            var ex = Assert.Throws<InvalidOperationException>(() => Read<Employee>(xml, true));
            Assert.IsType<XmlSchemaValidationException>(ex.InnerException);
        }

        [Fact]
        public void UnvalidatedReadSkipsUnknownElements()
        {
            // With validation off, the unknown Bogus element is skipped and EmployeeNumber is
            // still read.
            var e = Read<Employee>("<Employee xmlns='" + Ns + "'><EmployeeNumber>7</EmployeeNumber><Bogus>1</Bogus></Employee>", false);
            Assert.Equal("7", e.EmployeeNumber);
        }

        [Fact]
        public void StringFormRoundTrips()
        {
            var s = new ResourceSerializer();
            string xml = s.Serialize(new ProjectProperties("PO-1", "C-2"));
            // The string overload declares utf-16 in its XML, and that text reads back through the
            // string Deserialize.
            Assert.Contains("utf-16", xml);
            Assert.Equal("C-2", s.Deserialize<ProjectProperties>(xml).CustomerNumber);
        }

        [Fact]
        public void ArraysUseThePluralRootElement()
        {
            // An array of Registration is written under the plural root element in the service
            // namespace and read back as Registration[].
            var regs = new[] { new Registration { Type = RegistrationType.Entry, TypeSpecified = true } };
            var data = Write(regs, null);
            using (var r = XmlReader.Create(new MemoryStream(data.ToArray())))
            {
                r.MoveToContent();
                Assert.Equal("Registrations", r.LocalName);
                Assert.Equal(Ns, r.NamespaceURI);
            }

            var back = new ResourceSerializer().Deserialize<Registration[]>(data, null, true);
            Assert.Equal(RegistrationType.Entry, Assert.Single(back).Type);
        }

        [Fact]
        public void TypesWithoutGlobalElementAreUnsupported()
        {
            Assert.Throws<ArgumentException>(() => new ResourceSerializer().Serialize("text"));
            Assert.Throws<ArgumentException>(() => new ResourceSerializer().Serialize(new TerminalCodePath()));
        }

        [Fact]
        public void PrecompiledSerializersReadAndWriteTheSameXml()
        {
            // After PrecompileSerializers, an employee array must still round-trip with deflate
            // and validation.
            ResourceSerializer.PrecompileSerializers();
            var back = new ResourceSerializer().Deserialize<Employee[]>(Write(new[] { new Employee { EmployeeNumber = "9" } }, "deflate"), "deflate", true);
            Assert.Equal("9", Assert.Single(back).EmployeeNumber);
        }
    }
}
