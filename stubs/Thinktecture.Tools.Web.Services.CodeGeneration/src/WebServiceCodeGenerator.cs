// Stand-in for the outside library Thinktecture WSCF (Thinktecture.Tools.Web.Services.CodeGeneration),
// which no package registry serves; only what PRITANEX.ServiceTypeGenerator calls. It does the
// contract-first work with the framework's own importers: reads the WSDL and the schemas it imports,
// exports the schema types with XmlCodeExporter and writes each port type as the service contract.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Thinktecture.Tools.Web.Services.CodeGeneration
{
    public class WebServiceCodeGenerator
    {
        readonly WebServicesCodeGenerationOptions options;
        readonly Action<string> progress;
        readonly List<string> warnings = new List<string>();
        CodeDomProvider provider;

        /// <param name="progress">Told of each step; may be null.</param>
        public WebServiceCodeGenerator(WebServicesCodeGenerationOptions options, Action<string> progress)
        {
            this.options = options;
            this.progress = progress;
        }

        public IList<string> Warnings { get { return warnings; } }

        /// <summary>
        /// [0] the service stub: a class implementing the contract whose methods throw
        /// NotImplementedException; [1] the contract: the schema data types and the service
        /// interface (or abstract class) of each port type.
        /// </summary>
        public GeneratedSourceFile[] GenerateStubCode(string targetNamespace)
        {
            ServiceDescription wsdl;
            using (StringReader reader = new StringReader(options.WsdlContents))
                wsdl = ServiceDescription.Read(reader);
            XmlSchemas schemas = new XmlSchemas();
            foreach (XmlSchema schema in wsdl.Types.Schemas)
                AddSchema(schemas, schema, options.WsdlLocation);
            schemas.Compile(OnValidation, true);

            provider = CodeDomProvider.CreateProvider(options.CodeLanguage);
            CodeGenerationOptions generation = options.OrderIdentifiers ? CodeGenerationOptions.GenerateOrder : CodeGenerationOptions.None;
            XmlSchemaImporter importer = new XmlSchemaImporter(schemas, generation, provider, new ImportContext(new CodeIdentifiers(), false));
            CodeNamespace contract = new CodeNamespace(targetNamespace);
            CodeNamespace stub = new CodeNamespace(targetNamespace);
            XmlCodeExporter exporter = new XmlCodeExporter(contract, new CodeCompileUnit(), provider, generation, null);
            HashSet<XmlQualifiedName> wrappers = new HashSet<XmlQualifiedName>();

            foreach (PortType portType in wsdl.PortTypes)
            {
                string name = portType.Name.Length > 1 && portType.Name[0] == 'I' && char.IsUpper(portType.Name[1]) ? portType.Name.Substring(1) : portType.Name;
                CodeTypeDeclaration service = new CodeTypeDeclaration(options.GenerateInterface ? "I" + name : name + "Base");
                if (options.GenerateInterface) service.IsInterface = true;
                else service.TypeAttributes |= TypeAttributes.Abstract;
                CodeTypeDeclaration implementation = new CodeTypeDeclaration(name);
                implementation.BaseTypes.Add(service.Name);
                foreach (Operation operation in portType.Operations)
                {
                    CodeMemberMethod method = ImportOperation(wsdl, operation, importer, exporter, wrappers);
                    if (method == null) continue;
                    method.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;
                    service.Members.Add(method);
                    CodeMemberMethod body = new CodeMemberMethod { Name = method.Name, ReturnType = method.ReturnType };
                    body.Attributes = MemberAttributes.Public | (options.GenerateInterface ? MemberAttributes.Final : MemberAttributes.Override);
                    body.Parameters.AddRange(method.Parameters);
                    body.Statements.Add(new CodeThrowExceptionStatement(new CodeObjectCreateExpression(typeof(NotImplementedException))));
                    implementation.Members.Add(body);
                    Report("Operation " + portType.Name + "." + operation.Name);
                }
                contract.Types.Add(service);
                stub.Types.Add(implementation);
            }

            // The schema's other global elements give their types too, as a schema compiler would.
            foreach (XmlSchema schema in schemas)
                foreach (XmlSchemaObject item in schema.Items)
                {
                    XmlSchemaElement element = item as XmlSchemaElement;
                    if (element == null) continue;
                    XmlQualifiedName qname = new XmlQualifiedName(element.Name, schema.TargetNamespace);
                    if (wrappers.Contains(qname)) continue;
                    try { exporter.ExportTypeMapping(importer.ImportTypeMapping(qname)); }
                    catch (Exception ex) { warnings.Add("Element " + qname + " skipped: " + ex.Message); }
                }

            AssemblyName tool = (Assembly.GetEntryAssembly() ?? typeof(WebServiceCodeGenerator).Assembly).GetName();
            foreach (CodeTypeDeclaration type in contract.Types)
            {
                if (type.IsInterface) continue;
                RemoveAttribute(type, typeof(GeneratedCodeAttribute));
                type.CustomAttributes.Insert(0, new CodeAttributeDeclaration(new CodeTypeReference(typeof(GeneratedCodeAttribute)),
                    new CodeAttributeArgument(new CodePrimitiveExpression(tool.Name)), new CodeAttributeArgument(new CodePrimitiveExpression(tool.Version.ToString()))));
                if (options.GenerateSerializableTypes && type.IsClass)
                {
                    RemoveAttribute(type, typeof(SerializableAttribute));
                    type.CustomAttributes.Insert(1, new CodeAttributeDeclaration(new CodeTypeReference(typeof(SerializableAttribute))));
                }
            }
            contract.Imports.Add(new CodeNamespaceImport("System.Xml.Serialization"));
            contract.Imports.Add(new CodeNamespaceImport("System"));
            return new[]
            {
                new GeneratedSourceFile("ServiceStub." + provider.FileExtension, Write(stub)),
                new GeneratedSourceFile("ServiceContract." + provider.FileExtension, Write(contract))
            };
        }

        /// <summary>
        /// Document/literal only. Parameters come from the input message, the result from the
        /// output message: none gives void, one the return type, more give out parameters.
        /// </summary>
        CodeMemberMethod ImportOperation(ServiceDescription wsdl, Operation operation, XmlSchemaImporter importer, XmlCodeExporter exporter, HashSet<XmlQualifiedName> wrappers)
        {
            XmlMembersMapping input = operation.Messages.Input == null ? null : ImportMessage(wsdl, operation.Messages.Input, operation.Name, importer, wrappers);
            XmlMembersMapping output = operation.Messages.Output == null ? null : ImportMessage(wsdl, operation.Messages.Output, operation.Name + "Response", importer, wrappers);
            if (input == null || (output == null && operation.Messages.Output != null))
            {
                warnings.Add("Operation " + operation.Name + " skipped: its messages are not document/literal elements.");
                return null;
            }
            CodeMemberMethod method = new CodeMemberMethod { Name = operation.Name, ReturnType = new CodeTypeReference(typeof(void)) };
            exporter.ExportMembersMapping(input);
            for (int i = 0; i < input.Count; i++)
                method.Parameters.Add(new CodeParameterDeclarationExpression(input[i].GenerateTypeName(provider), ParameterName(input[i].MemberName)));
            if (output != null)
            {
                exporter.ExportMembersMapping(output);
                if (output.Count == 1)
                    method.ReturnType = new CodeTypeReference(output[0].GenerateTypeName(provider));
                else
                    for (int i = 0; i < output.Count; i++)
                        method.Parameters.Add(new CodeParameterDeclarationExpression(output[i].GenerateTypeName(provider), ParameterName(output[i].MemberName)) { Direction = FieldDirection.Out });
            }
            return method;
        }

        /// <summary>
        /// Wrapped style, one part whose element is named like the operation (or its response),
        /// gives the wrapper's children as parameters; otherwise each part is one parameter.
        /// </summary>
        static XmlMembersMapping ImportMessage(ServiceDescription wsdl, OperationMessage message, string wrapperName, XmlSchemaImporter importer, HashSet<XmlQualifiedName> wrappers)
        {
            Message m = wsdl.Messages[message.Message.Name];
            if (m == null || m.Parts.Count == 0) return null;
            List<XmlQualifiedName> elements = new List<XmlQualifiedName>();
            foreach (MessagePart part in m.Parts)
            {
                if (part.Element == null || part.Element.IsEmpty) return null;
                elements.Add(part.Element);
            }
            if (elements.Count == 1 && elements[0].Name == wrapperName)
            {
                wrappers.Add(elements[0]);
                return importer.ImportMembersMapping(elements[0]);
            }
            return importer.ImportMembersMapping(elements.ToArray());
        }

        /// <summary>
        /// Schemas named by import or include with a schemaLocation are read relative to the
        /// location of the document naming them.
        /// </summary>
        void AddSchema(XmlSchemas schemas, XmlSchema schema, string location)
        {
            if (schemas.Contains(schema)) return;
            schemas.Add(schema);
            foreach (XmlSchemaObject o in schema.Includes)
            {
                XmlSchemaExternal external = o as XmlSchemaExternal;
                if (external == null || string.IsNullOrEmpty(external.SchemaLocation) || external.Schema != null) continue;
                string path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(location)), external.SchemaLocation);
                Report("Schema " + path);
                using (XmlReader reader = XmlReader.Create(path))
                    external.Schema = XmlSchema.Read(reader, OnValidation);
                if (external is XmlSchemaImport) AddSchema(schemas, external.Schema, path);
            }
        }

        void OnValidation(object sender, ValidationEventArgs e)
        {
            if (options.EnableValidation && e.Severity == XmlSeverityType.Error) throw e.Exception;
            warnings.Add(e.Message);
        }

        static void RemoveAttribute(CodeTypeDeclaration type, Type attribute)
        {
            for (int i = type.CustomAttributes.Count - 1; i >= 0; i--)
            {
                string name = type.CustomAttributes[i].Name;
                if (name == attribute.FullName || name == attribute.Name || name == attribute.Name.Replace("Attribute", ""))
                    type.CustomAttributes.RemoveAt(i);
            }
        }

        static string ParameterName(string memberName)
        {
            return char.ToLowerInvariant(memberName[0]) + memberName.Substring(1);
        }

        /// <summary>
        /// CRLF line ends and braces on their own lines: ServiceTypeGenerator finds enum
        /// declarations by "public enum Name\r\n".
        /// </summary>
        string Write(CodeNamespace ns)
        {
            using (StringWriter writer = new StringWriter { NewLine = "\r\n" })
            {
                provider.GenerateCodeFromNamespace(ns, writer, new CodeGeneratorOptions { BracingStyle = "C" });
                return writer.ToString();
            }
        }

        void Report(string message)
        {
            if (progress != null) progress(message);
        }
    }
}
