// The ObbeDor activityservice.asmx proxy (WSDL of http://www.obbedor.se/), written from its caller: GetAllActivities only.
namespace LanvoTo.Import.ObbeDorApi.ObbeDor.ActivityService {
    using Activity = LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService.Activity;

    /// <summary>
    /// A SOAP client with a single operation. The constructor takes the endpoint URL from the
    /// application settings. GetAllActivities sends its three arguments as one wrapped, literal
    /// request and returns the first result element. Activity is an alias for the WorkShiftService
    /// type, so both proxies deserialize into the same class.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivityServiceSoap", Namespace="http://www.obbedor.se/")]
    public class ActivityService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public ActivityService() {
            this.Url = global::LanvoTo.Import.ObbeDorApi.Properties.Settings.Default.LanvoTo_Import_ObbeDorApi_ObbeDor_ActivityService_ActivityService;
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllActivities", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetAllActivitiesResult")]
        public Activity[] GetAllActivities(int intIntegrationId, bool ignoreIsExportable, bool includeRelatedInfo) {
            // The argument array must follow the declared parameter order, because Invoke matches
            // each value to the method's parameters by position.
            object[] results = this.Invoke("GetAllActivities", new object[] {
                        intIntegrationId,
                        ignoreIsExportable,
                        includeRelatedInfo});
            // results[0] holds the GetAllActivitiesResult element. It is null if the service
            // returned no array.
            return ((Activity[])(results[0]));
        }
    }
}
