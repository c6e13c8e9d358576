/*
 * Lists the rights-group usage kinds as an enum that XmlSerializer writes and reads by each
 * member's XmlEnumAttribute name, within the type's XML namespace.
 */
namespace LanvoTo.WebTime.Bocif
{
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RightsGroupUsage")]
    public enum RightsGroupUsage
    {
        
        /// <summary>
        /// Global gets the implicit value 0, so an unset RightsGroupUsage field holds Global.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Global")]
        Global,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit")]
        OrganizationalUnit,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Personal")]
        Personal,
        
        /// <summary>
        /// Restriction takes the implicit value 3, so ComponentRule = 4 below continues the
        /// numbering with no gap or duplicate.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Restriction")]
        Restriction,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("ComponentRule")] ComponentRule = 4,
        [System.Xml.Serialization.XmlEnumAttribute("Default")] Default = 5,
        [System.Xml.Serialization.XmlEnumAttribute("WebConnectRule")] WebConnectRule = 6,
        [System.Xml.Serialization.XmlEnumAttribute("WebMergeRule")] WebMergeRule = 7,
    }
}
