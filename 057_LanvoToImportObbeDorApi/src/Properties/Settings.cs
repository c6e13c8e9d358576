// The proxies' default web-service addresses (the settings wsdl.exe adds with "URL behavior: dynamic"); each import sets its own Url from BaseUri.
namespace LanvoTo.Import.ObbeDorApi.Properties {

    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/obbedor/personservice.asmx")]
        public string LanvoTo_Import_ObbeDorApi_ObbeDor_PersonService_PersonService {
            get {
                return ((string)(this["LanvoTo_Import_ObbeDorApi_ObbeDor_PersonService_PersonService"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/obbedor/workshiftservice.asmx")]
        public string LanvoTo_Import_ObbeDorApi_ObbeDor_WorkShiftService_WorkShiftService {
            get {
                return ((string)(this["LanvoTo_Import_ObbeDorApi_ObbeDor_WorkShiftService_WorkShiftService"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/obbedor/activityservice.asmx")]
        public string LanvoTo_Import_ObbeDorApi_ObbeDor_ActivityService_ActivityService {
            get {
                return ((string)(this["LanvoTo_Import_ObbeDorApi_ObbeDor_ActivityService_ActivityService"]));
            }
        }
    }
}
