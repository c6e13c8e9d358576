// Stand-in for the outside library Thinktecture WSCF (Thinktecture.Tools.Web.Services.CodeGeneration),
// which no package registry serves; it holds only the options PRITANEX.ServiceTypeGenerator sets.
namespace Thinktecture.Tools.Web.Services.CodeGeneration
{
    public class WebServicesCodeGenerationOptions
    {
        /// <summary>Where a configuration file would go; this stand-in writes none.</summary>
        public string ConfigurationFile { get; set; }
        /// <summary>CodeDom language name, e.g. "cs".</summary>
        public string CodeLanguage { get; set; }
        /// <summary>Order = n on every generated particle member.</summary>
        public bool OrderIdentifiers { get; set; }
        /// <summary>[Serializable] on every generated class.</summary>
        public bool GenerateSerializableTypes { get; set; }
        /// <summary>Schema errors stop the generation; otherwise they become warnings.</summary>
        public bool EnableValidation { get; set; }
        /// <summary>Path of the WSDL; relative schema locations are resolved against it.</summary>
        public string WsdlLocation { get; set; }
        public string WsdlContents { get; set; }
        /// <summary>The service contract as an interface rather than an abstract class.</summary>
        public bool GenerateInterface { get; set; }
    }
}
