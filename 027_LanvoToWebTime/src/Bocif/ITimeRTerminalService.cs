namespace LanvoTo.WebTime.Bocif {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    
    /// <remarks/>
    [System.Web.Services.WebServiceAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TerminalServiceSoap", Namespace="http://www.lanvoto.se/2008/webTime", Location=null)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Identifier))]
    public interface ITimeRTerminalService {

        /// <remarks/>
        TimeRTerminal CreateTerminal(OrganizationIdentifier oid, Identifier parentOu, TimeRTerminal terminal, ViewPeriod period);

        /// <remarks/>
        TimeRTerminal[] GetTerminalsWithInclude(OrganizationIdentifier oid, TerminalIdentifier[] ids, ViewPeriod period, string include);

        /// <remarks/>
        [System.Web.Services.WebMethodAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("TimeRTerminals")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lanvoto.se/2008/webTime/TerminalService/GetTerminals", RequestNamespace="http://www.lanvoto.se/2008/webTime", ResponseNamespace="http://www.lanvoto.se/2008/webTime", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Binding="TerminalServiceSoap")]
        TimeRTerminal[] GetTerminals(OrganizationIdentifier oid, Identifier[] terminalIds, ViewPeriod period);

        /// <remarks/>
        [System.Web.Services.WebMethodAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("TimeRTerminal")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lanvoto.se/2008/webTime/TerminalService/GetTerminalBySerialNo", RequestNamespace="http://www.lanvoto.se/2008/webTime", ResponseNamespace="http://www.lanvoto.se/2008/webTime", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Binding="TerminalServiceSoap")]
        TimeRTerminal GetTerminalBySerialNo(OrganizationIdentifier oid, int serialNo, ViewPeriod period);

        /// <remarks/>
        [System.Web.Services.WebMethodAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute("TimeRTerminal")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lanvoto.se/2008/webTime/TerminalService/GetAnyTerminal", RequestNamespace="http://www.lanvoto.se/2008/webTime", ResponseNamespace="http://www.lanvoto.se/2008/webTime", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Binding="TerminalServiceSoap")]
        TimeRTerminal GetAnyTerminal(OrganizationIdentifier oid, ViewPeriod period, bool forceUpdate);

        /// <remarks/>
        void UpdateTerminal(OrganizationIdentifier oid, Identifier terminalId, TimeRTerminal terminal, ViewPeriod period);

        /// <remarks/>
        void DeleteTerminal(OrganizationIdentifier oid, TimeRTerminal terminal, ViewPeriod period);
    }
}
