/*
 * Writes a WSDL with an imported XSD into a fresh folder, runs the service type generator on it
 * and checks the interface and data classes it produces, which must compile against the framework
 * assemblies alone. One test passes a choice mapping file that renames the enum made for an
 * xs:choice, and a theory covers the exit codes for bad arguments and unreadable input.
 */
using System.IO;
using Xunit;

namespace Generators.Tests
{
    /// <summary>017: PRITANEX.ServiceTypeGenerator.exe turns a WSDL (with an imported XSD) into the service interface and its types.</summary>
    public class ServiceTypeGeneratorTests
    {
        /// <summary>
        /// The xs:choice in EmployeeIdentifier makes the generator produce the ItemChoiceType enum
        /// and the ItemElementName field that the mapping test renames.
        /// </summary>
        const string Xsd = @"<xs:schema xmlns:tns='http://example.org/webTime' elementFormDefault='qualified' targetNamespace='http://example.org/webTime' xmlns:xs='http://www.w3.org/2001/XMLSchema'>
  <xs:element name='ViewPeriod' nillable='true' type='tns:ViewPeriod'/>
  <xs:complexType name='ViewPeriod'><xs:sequence><xs:element minOccurs='0' name='Start' type='xs:dateTime'/><xs:element minOccurs='0' name='End' type='xs:dateTime'/></xs:sequence></xs:complexType>
  <xs:element name='EmployeeIdentifier' nillable='true' type='tns:EmployeeIdentifier'/>
  <xs:complexType name='EmployeeIdentifier'><xs:sequence><xs:choice><xs:element name='EmployeeId' type='xs:string'/><xs:element name='CardNumber' type='xs:string'/></xs:choice></xs:sequence></xs:complexType>
</xs:schema>";

        /// <summary>
        /// The schema imports types.xsd by a relative location, so that file must sit beside the
        /// WSDL; the operation's input and output each wrap their elements in a single parameters
        /// part.
        /// </summary>
        const string Wsdl = @"<wsdl:definitions targetNamespace='http://example.org/webTime' xmlns:tns='http://example.org/webTime' xmlns:svc='http://example.org/webTime/service' xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:wsdl='http://schemas.xmlsoap.org/wsdl/'>
  <wsdl:types><xs:schema elementFormDefault='qualified' targetNamespace='http://example.org/webTime/service'>
    <xs:import namespace='http://example.org/webTime' schemaLocation='types.xsd'/>
    <xs:element name='GetWorkday'><xs:complexType><xs:sequence><xs:element minOccurs='0' name='employee' type='tns:EmployeeIdentifier'/><xs:element minOccurs='0' name='period' type='tns:ViewPeriod'/></xs:sequence></xs:complexType></xs:element>
    <xs:element name='GetWorkdayResponse'><xs:complexType><xs:sequence><xs:element minOccurs='0' name='GetWorkdayResult' type='xs:int'/></xs:sequence></xs:complexType></xs:element>
  </xs:schema></wsdl:types>
  <wsdl:message name='GetWorkdayIn'><wsdl:part name='parameters' element='svc:GetWorkday'/></wsdl:message>
  <wsdl:message name='GetWorkdayOut'><wsdl:part name='parameters' element='svc:GetWorkdayResponse'/></wsdl:message>
  <wsdl:portType name='IWorkdayService'><wsdl:operation name='GetWorkday'><wsdl:input message='tns:GetWorkdayIn'/><wsdl:output message='tns:GetWorkdayOut'/></wsdl:operation></wsdl:portType>
</wsdl:definitions>";

        /// <summary>
        /// Writes both files, runs the program with /w, /o, /n and an optional /c, fails with the
        /// console text unless the exit code is 0, and returns the generated source.
        /// </summary>
        static string Generate(string mapping, out string output)
        {
            string dir = Tool.TempDir(), wsdl = Path.Combine(dir, "service.wsdl"), file = Path.Combine(dir, "Contract.cs");
            File.WriteAllText(wsdl, Wsdl);
            File.WriteAllText(Path.Combine(dir, "types.xsd"), Xsd);
            var args = new System.Collections.Generic.List<string> { "/w:" + wsdl, "/o:" + file, "/n:Sample.Service" };
            // A null mapping leaves out the /c argument, so no renaming is done.
            if (mapping != null)
            {
                File.WriteAllText(Path.Combine(dir, "choice.txt"), mapping);
                args.Add("/c:" + Path.Combine(dir, "choice.txt"));
            }
            int rc = Tool.Run("PRITANEX.ServiceTypeGenerator.exe", out output, args.ToArray());
            Assert.True(rc == 0, output);
            return File.ReadAllText(file);
        }

        [Fact]
        public void GeneratesServiceInterfaceAndTypesFromWsdl()
        {
            string code = Generate(null, out string console);
            Assert.Contains("Contract.cs generated sucessfully.", console);
            Assert.Contains("public interface IWorkdayService", code);
            // The children of the wrapper element become the method's parameters, and
            // GetWorkdayResult becomes its int return value.
            Assert.Contains("int GetWorkday(EmployeeIdentifier employee, ViewPeriod period);", code);
            Assert.Contains("public partial class ViewPeriod", code);
            // Start is optional in the schema and still comes out as a plain DateTime field.
            Assert.Contains("public System.DateTime Start;", code);
            Assert.Equal("", Tool.Compile(new[] { code }));
        }

        [Fact]
        public void ChoiceMappingRenamesTheChoiceEnumUpToTheFirstBlankLine()
        {
            // Spaces around = are allowed, a line with two = signs does not stop the run, and the
            // blank line ends the mapping, so EmployeeIdentifierType=Ignored is never applied.
            string code = Generate("ItemChoiceType = EmployeeIdentifierType\r\nbad=line=here\r\n\r\nEmployeeIdentifierType=Ignored\r\n", out _);
            Assert.Contains("public enum EmployeeIdentifierType\r\n", code);
            Assert.Contains("public EmployeeIdentifierType ItemElementName;", code);
            Assert.DoesNotContain("ItemChoiceType", code);
            Assert.DoesNotContain("Ignored", code);
            Assert.Equal("", Tool.Compile(new[] { code }));
        }

        /// <summary>
        /// Exit code 1 is for argument errors found before any input is read: no arguments, an
        /// argument without a /x: switch, a missing namespace, or a mapping file that does not
        /// exist; exit code 2 is for a WSDL that cannot be read.
        /// </summary>
        [Theory]
        [InlineData(1, "No WSDL filename specified.")]
        [InlineData(1, "Invalid argument service.wsdl", "service.wsdl")]
        [InlineData(1, "No output namespace specified.", "/w:a.wsdl", "/o:a.cs")]
        [InlineData(1, "ItemChoice mapping file not found.", "/w:a.wsdl", "/o:a.cs", "/n:N", "/c:missing.txt")]
        [InlineData(2, "Error during type generation:", "/w:missing.wsdl", "/o:a.cs", "/n:N")]
        public void BadArgumentsAndMissingInputFail(int expected, string message, params string[] args)
        {
            Assert.Equal(expected, Tool.Run("PRITANEX.ServiceTypeGenerator.exe", out string console, args));
            Assert.Contains(message, console);
        }
    }
}
