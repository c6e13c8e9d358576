/*
 * Tests the description generator program from start to finish. Each test emits a small assembly
 * whose public classes carry licence attributes and runs the program on it through Run.Exe. It
 * then checks either the XML description file the program writes, or that the program refuses and
 * writes nothing. A builds attribute instances by reflection, and Emit saves the classes as
 * Licensed.dll in the test's own folder. Persons supplies one class's attribute set, and the tests
 * vary its numbers to make the descriptions consistent or not.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using PRITANEX.License;
using Xunit;

namespace License.Tests
{
    public class DescriptionGeneratorTests
    {
        const string Exe = "PRITANEX.License.DescriptionGenerator.exe";

        /// <summary>
        /// Builds an attribute of type T from its (string, int) constructor plus named properties
        /// given as alternating name/value pairs. For example, ("DefaultValue", 10, "MaxValue", 5)
        /// gives two properties. An odd trailing item is dropped by the integer halving, and a name
        /// that T lacks yields null from GetProperty.
        /// </summary>
        static CustomAttributeBuilder A<T>(string name, int id, params object[] props)
        {
            var p = new PropertyInfo[props.Length / 2];
            var v = new object[props.Length / 2];
            for (int i = 0; i < p.Length; i++)
            {
                p[i] = typeof(T).GetProperty((string)props[2 * i]);
                v[i] = props[2 * i + 1];
            }
            return new CustomAttributeBuilder(typeof(T).GetConstructor(new[] { typeof(string), typeof(int) }), new object[] { name, id }, p, v);
        }

        /// <summary>Writes dir/Licensed.dll with one class per attribute set.</summary>
        static void Emit(string dir, params CustomAttributeBuilder[][] classes)
        {
            // Save access with dir makes ab.Save write the file into the test folder, which is
            // also the working directory the program is later run in.
            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Licensed"), AssemblyBuilderAccess.Save, dir);
            var mb = ab.DefineDynamicModule("Licensed", "Licensed.dll");
            for (int i = 0; i < classes.Length; i++)
            {
                // Types are named C0, C1 and so on, so each attribute set lands on its own class.
                var tb = mb.DefineType("Licensed.C" + i, TypeAttributes.Public | TypeAttributes.Class);
                foreach (var a in classes[i])
                    tb.SetCustomAttribute(a);
                // Each type is completed before the assembly is saved.
                tb.CreateType();
            }
            ab.Save("Licensed.dll");
        }

        /// <summary>
        /// One licensed class: a licence with the given id, an enum parameter over DayOfWeek with
        /// id enumId, and a number parameter with id 0, default 10 and range 0..max. With enumId 0,
        /// both parameters share id 0. With max below 10, the default lies outside the range.
        /// </summary>
        static CustomAttributeBuilder[] Persons(int id, int max, int enumId, string level)
        {
            return new[] {
                A<LicenseParameterEnumAttribute>("Level", enumId, "EnumType", typeof(DayOfWeek), "DefaultValue", level),
                A<LicenseAttribute>("Tidregistrering/Personregister" + id, id, "Description", "Persons"),
                A<LicenseParameterNumAttribute>("Antal personer", 0, "DefaultValue", 10, "MinValue", 0, "MaxValue", max) };
        }

        [Fact]
        public void Generate_WritesDescriptionsOfLicensedClasses()
        {
            string dir = Run.NewDir(), output;
            Emit(dir, Persons(100, 500, 1, "Monday"));

            // Exit code 0 is success, and the argument is resolved against the working directory
            // dir.
            Assert.Equal(0, Run.Exe(Exe, dir, out output, "Licensed.dll"));

            var c = (DescriptionLicenseSystemContainer)new ObjectToXMLFile(typeof(DescriptionLicenseSystemContainer))
                .Read(Path.Combine(dir, "DescriptionLicensedObjects.xml"));
            Assert.Equal("WebTime", c.SystemName);
            var d = Assert.Single(c.List);
            Assert.Equal(100, d.LicenseId);
            Assert.Equal(500, Assert.IsType<DescriptionLicenseParameterNum>(d.ParameterList[0]).MaxValue);
            // DomainValues hold all the enum's names, so Sunday is present although only Monday is
            // the default.
            Assert.Contains("Sunday", Assert.IsType<DescriptionLicenseParameterEnum>(d.ParameterList[1]).DomainValues);
        }

        /// <summary>
        /// Each row breaks one rule in the first class while the second class, with licence id 200,
        /// stays valid, so one bad class must stop the whole output.
        /// </summary>
        [Theory]
        [InlineData(100, 5, 1, "Monday", 200)]   // default 10 above max 5
        [InlineData(100, 500, 1, "Someday", 200)] // enum default outside its domain
        [InlineData(100, 500, 0, "Monday", 200)]  // two parameters with id 0
        public void Generate_InconsistentDescriptions_ExitsWithOneAndWritesNothing(int id, int max, int enumId, string level, int otherId)
        {
            string dir = Run.NewDir(), output;
            Emit(dir, Persons(id, max, enumId, level), new[] { A<LicenseAttribute>("Other", otherId) });

            Assert.Equal(1, Run.Exe(Exe, dir, out output, "Licensed.dll"));
            Assert.Contains("Unable to create description file", output);
            // A refused run leaves no partial description file behind.
            Assert.False(File.Exists(Path.Combine(dir, "DescriptionLicensedObjects.xml")));
        }
    }
}
