namespace LanvoTo.Import.ObbeDorApi.ObbeDor.WorkShiftService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WorkShiftServiceSoap", Namespace="http://www.obbedor.se/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TObjectBase1))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TObjectBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(THashObjectBase))]
    public class WorkShiftService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetWorkShiftsByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPersonWorkShiftsFromWorkPlaceByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPersonWorkShiftsFromWorkPlaceByRefOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetWorkShiftsFromWorkPlaceByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetWorkShiftsFromWorkPlaceByRefOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetWorkShiftsByRefOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllWorkShiftsByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllWorkShiftsByRefOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllPersonsWithChangedWorkShiftsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllChangedWorkShiftsByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllChangedWorkShiftsOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteWorkShiftOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteWorkShiftsByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteWorkShiftsByRefOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveWorkShiftByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveWorkShiftsByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateWorkShiftByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateWorkShiftsByIdOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public WorkShiftService() {
            this.Url = global::LanvoTo.Import.ObbeDorApi.Properties.Settings.Default.LanvoTo_Import_ObbeDorApi_ObbeDor_WorkShiftService_WorkShiftService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event GetWorkShiftsByIdCompletedEventHandler GetWorkShiftsByIdCompleted;
        
        /// <remarks/>
        public event GetPersonWorkShiftsFromWorkPlaceByIdCompletedEventHandler GetPersonWorkShiftsFromWorkPlaceByIdCompleted;
        
        /// <remarks/>
        public event GetPersonWorkShiftsFromWorkPlaceByRefCompletedEventHandler GetPersonWorkShiftsFromWorkPlaceByRefCompleted;
        
        /// <remarks/>
        public event GetWorkShiftsFromWorkPlaceByIdCompletedEventHandler GetWorkShiftsFromWorkPlaceByIdCompleted;
        
        /// <remarks/>
        public event GetWorkShiftsFromWorkPlaceByRefCompletedEventHandler GetWorkShiftsFromWorkPlaceByRefCompleted;
        
        /// <remarks/>
        public event GetWorkShiftsByRefCompletedEventHandler GetWorkShiftsByRefCompleted;
        
        /// <remarks/>
        public event GetAllWorkShiftsByIdCompletedEventHandler GetAllWorkShiftsByIdCompleted;
        
        /// <remarks/>
        public event GetAllWorkShiftsByRefCompletedEventHandler GetAllWorkShiftsByRefCompleted;
        
        /// <remarks/>
        public event GetAllPersonsWithChangedWorkShiftsCompletedEventHandler GetAllPersonsWithChangedWorkShiftsCompleted;
        
        /// <remarks/>
        public event GetAllChangedWorkShiftsByIdCompletedEventHandler GetAllChangedWorkShiftsByIdCompleted;
        
        /// <remarks/>
        public event GetAllChangedWorkShiftsCompletedEventHandler GetAllChangedWorkShiftsCompleted;
        
        /// <remarks/>
        public event DeleteWorkShiftCompletedEventHandler DeleteWorkShiftCompleted;
        
        /// <remarks/>
        public event DeleteWorkShiftsByIdCompletedEventHandler DeleteWorkShiftsByIdCompleted;
        
        /// <remarks/>
        public event DeleteWorkShiftsByRefCompletedEventHandler DeleteWorkShiftsByRefCompleted;
        
        /// <remarks/>
        public event SaveWorkShiftByIdCompletedEventHandler SaveWorkShiftByIdCompleted;
        
        /// <remarks/>
        public event SaveWorkShiftsByIdCompletedEventHandler SaveWorkShiftsByIdCompleted;
        
        /// <remarks/>
        public event CreateWorkShiftByIdCompletedEventHandler CreateWorkShiftByIdCompleted;
        
        /// <remarks/>
        public event CreateWorkShiftsByIdCompletedEventHandler CreateWorkShiftsByIdCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetWorkShiftsById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetWorkShiftsByIdResult")]
        public WorkShift[] GetWorkShiftsById(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetWorkShiftsByIdAsync(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            this.GetWorkShiftsByIdAsync(intIntegrationId, intPerId, intWorkPlaceId, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetWorkShiftsByIdAsync(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
            if ((this.GetWorkShiftsByIdOperationCompleted == null)) {
                this.GetWorkShiftsByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWorkShiftsByIdOperationCompleted);
            }
            this.InvokeAsync("GetWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo}, this.GetWorkShiftsByIdOperationCompleted, userState);
        }
        
        private void OnGetWorkShiftsByIdOperationCompleted(object arg) {
            if ((this.GetWorkShiftsByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetWorkShiftsByIdCompleted(this, new GetWorkShiftsByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersonWorkShiftsFromWorkPlaceById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetPersonWorkShiftsFromWorkPlaceByIdResult")]
        public WorkShift[] GetPersonWorkShiftsFromWorkPlaceById(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool ignoreIsExportable, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetPersonWorkShiftsFromWorkPlaceById", new object[] {
                        intIntegrationId,
                        intPerId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        ignoreIsExportable,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetPersonWorkShiftsFromWorkPlaceByIdAsync(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool ignoreIsExportable, bool includeRelatedInfo) {
            this.GetPersonWorkShiftsFromWorkPlaceByIdAsync(intIntegrationId, intPerId, intWorkPlaceId, dtmStartDate, dtmEndDate, ignoreIsExportable, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetPersonWorkShiftsFromWorkPlaceByIdAsync(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
            if ((this.GetPersonWorkShiftsFromWorkPlaceByIdOperationCompleted == null)) {
                this.GetPersonWorkShiftsFromWorkPlaceByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonWorkShiftsFromWorkPlaceByIdOperationCompleted);
            }
            this.InvokeAsync("GetPersonWorkShiftsFromWorkPlaceById", new object[] {
                        intIntegrationId,
                        intPerId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        ignoreIsExportable,
                        includeRelatedInfo}, this.GetPersonWorkShiftsFromWorkPlaceByIdOperationCompleted, userState);
        }
        
        private void OnGetPersonWorkShiftsFromWorkPlaceByIdOperationCompleted(object arg) {
            if ((this.GetPersonWorkShiftsFromWorkPlaceByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPersonWorkShiftsFromWorkPlaceByIdCompleted(this, new GetPersonWorkShiftsFromWorkPlaceByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersonWorkShiftsFromWorkPlaceByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetPersonWorkShiftsFromWorkPlaceByRefResult")]
        public WorkShift[] GetPersonWorkShiftsFromWorkPlaceByRef(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool ignoreIsExportable, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetPersonWorkShiftsFromWorkPlaceByRef", new object[] {
                        intIntegrationId,
                        intPerId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        ignoreIsExportable,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetPersonWorkShiftsFromWorkPlaceByRefAsync(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool ignoreIsExportable, bool includeRelatedInfo) {
            this.GetPersonWorkShiftsFromWorkPlaceByRefAsync(intIntegrationId, intPerId, intWorkPlaceId, dtmStartDate, dtmEndDate, ignoreIsExportable, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetPersonWorkShiftsFromWorkPlaceByRefAsync(int intIntegrationId, int intPerId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
            if ((this.GetPersonWorkShiftsFromWorkPlaceByRefOperationCompleted == null)) {
                this.GetPersonWorkShiftsFromWorkPlaceByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonWorkShiftsFromWorkPlaceByRefOperationCompleted);
            }
            this.InvokeAsync("GetPersonWorkShiftsFromWorkPlaceByRef", new object[] {
                        intIntegrationId,
                        intPerId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        ignoreIsExportable,
                        includeRelatedInfo}, this.GetPersonWorkShiftsFromWorkPlaceByRefOperationCompleted, userState);
        }
        
        private void OnGetPersonWorkShiftsFromWorkPlaceByRefOperationCompleted(object arg) {
            if ((this.GetPersonWorkShiftsFromWorkPlaceByRefCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPersonWorkShiftsFromWorkPlaceByRefCompleted(this, new GetPersonWorkShiftsFromWorkPlaceByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetWorkShiftsFromWorkPlaceById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetWorkShiftsFromWorkPlaceByIdResult")]
        public WorkShift[] GetWorkShiftsFromWorkPlaceById(int intIntegrationId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetWorkShiftsFromWorkPlaceById", new object[] {
                        intIntegrationId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetWorkShiftsFromWorkPlaceByIdAsync(int intIntegrationId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            this.GetWorkShiftsFromWorkPlaceByIdAsync(intIntegrationId, intWorkPlaceId, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetWorkShiftsFromWorkPlaceByIdAsync(int intIntegrationId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
            if ((this.GetWorkShiftsFromWorkPlaceByIdOperationCompleted == null)) {
                this.GetWorkShiftsFromWorkPlaceByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWorkShiftsFromWorkPlaceByIdOperationCompleted);
            }
            this.InvokeAsync("GetWorkShiftsFromWorkPlaceById", new object[] {
                        intIntegrationId,
                        intWorkPlaceId,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo}, this.GetWorkShiftsFromWorkPlaceByIdOperationCompleted, userState);
        }
        
        private void OnGetWorkShiftsFromWorkPlaceByIdOperationCompleted(object arg) {
            if ((this.GetWorkShiftsFromWorkPlaceByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetWorkShiftsFromWorkPlaceByIdCompleted(this, new GetWorkShiftsFromWorkPlaceByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetWorkShiftsFromWorkPlaceByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetWorkShiftsFromWorkPlaceByRefResult")]
        public WorkShift[] GetWorkShiftsFromWorkPlaceByRef(int intIntegrationId, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetWorkShiftsFromWorkPlaceByRef", new object[] {
                        intIntegrationId,
                        strWorkPlaceRef,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetWorkShiftsFromWorkPlaceByRefAsync(int intIntegrationId, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            this.GetWorkShiftsFromWorkPlaceByRefAsync(intIntegrationId, strWorkPlaceRef, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetWorkShiftsFromWorkPlaceByRefAsync(int intIntegrationId, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
            if ((this.GetWorkShiftsFromWorkPlaceByRefOperationCompleted == null)) {
                this.GetWorkShiftsFromWorkPlaceByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWorkShiftsFromWorkPlaceByRefOperationCompleted);
            }
            this.InvokeAsync("GetWorkShiftsFromWorkPlaceByRef", new object[] {
                        intIntegrationId,
                        strWorkPlaceRef,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo}, this.GetWorkShiftsFromWorkPlaceByRefOperationCompleted, userState);
        }
        
        private void OnGetWorkShiftsFromWorkPlaceByRefOperationCompleted(object arg) {
            if ((this.GetWorkShiftsFromWorkPlaceByRefCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetWorkShiftsFromWorkPlaceByRefCompleted(this, new GetWorkShiftsFromWorkPlaceByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetWorkShiftsByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetWorkShiftsByRefResult")]
        public WorkShift[] GetWorkShiftsByRef(int intIntegrationId, string strPerRef, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetWorkShiftsByRef", new object[] {
                        intIntegrationId,
                        strPerRef,
                        strWorkPlaceRef,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetWorkShiftsByRefAsync(int intIntegrationId, string strPerRef, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            this.GetWorkShiftsByRefAsync(intIntegrationId, strPerRef, strWorkPlaceRef, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetWorkShiftsByRefAsync(int intIntegrationId, string strPerRef, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
            if ((this.GetWorkShiftsByRefOperationCompleted == null)) {
                this.GetWorkShiftsByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWorkShiftsByRefOperationCompleted);
            }
            this.InvokeAsync("GetWorkShiftsByRef", new object[] {
                        intIntegrationId,
                        strPerRef,
                        strWorkPlaceRef,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo}, this.GetWorkShiftsByRefOperationCompleted, userState);
        }
        
        private void OnGetWorkShiftsByRefOperationCompleted(object arg) {
            if ((this.GetWorkShiftsByRefCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetWorkShiftsByRefCompleted(this, new GetWorkShiftsByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllWorkShiftsById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetAllWorkShiftsByIdResult")]
        public WorkShift[] GetAllWorkShiftsById(int intIntegrationId, int intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetAllWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllWorkShiftsByIdAsync(int intIntegrationId, int intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            this.GetAllWorkShiftsByIdAsync(intIntegrationId, intPerId, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetAllWorkShiftsByIdAsync(int intIntegrationId, int intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
            if ((this.GetAllWorkShiftsByIdOperationCompleted == null)) {
                this.GetAllWorkShiftsByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllWorkShiftsByIdOperationCompleted);
            }
            this.InvokeAsync("GetAllWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo}, this.GetAllWorkShiftsByIdOperationCompleted, userState);
        }
        
        private void OnGetAllWorkShiftsByIdOperationCompleted(object arg) {
            if ((this.GetAllWorkShiftsByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllWorkShiftsByIdCompleted(this, new GetAllWorkShiftsByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllWorkShiftsByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetAllWorkShiftsByRefResult")]
        public WorkShift[] GetAllWorkShiftsByRef(int intIntegrationId, string strPerRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetAllWorkShiftsByRef", new object[] {
                        intIntegrationId,
                        strPerRef,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllWorkShiftsByRefAsync(int intIntegrationId, string strPerRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
            this.GetAllWorkShiftsByRefAsync(intIntegrationId, strPerRef, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetAllWorkShiftsByRefAsync(int intIntegrationId, string strPerRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
            if ((this.GetAllWorkShiftsByRefOperationCompleted == null)) {
                this.GetAllWorkShiftsByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllWorkShiftsByRefOperationCompleted);
            }
            this.InvokeAsync("GetAllWorkShiftsByRef", new object[] {
                        intIntegrationId,
                        strPerRef,
                        dtmStartDate,
                        dtmEndDate,
                        includeRelatedInfo}, this.GetAllWorkShiftsByRefOperationCompleted, userState);
        }
        
        private void OnGetAllWorkShiftsByRefOperationCompleted(object arg) {
            if ((this.GetAllWorkShiftsByRefCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllWorkShiftsByRefCompleted(this, new GetAllWorkShiftsByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllPersonsWithChangedWorkShifts", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetAllPersonsWithChangedWorkShiftsResult")]
        public Person[] GetAllPersonsWithChangedWorkShifts(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetAllPersonsWithChangedWorkShifts", new object[] {
                        intIntegrationId,
                        dtmChangedAfter,
                        ignoreIsExportable,
                        includeRelatedInfo});
            return ((Person[])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllPersonsWithChangedWorkShiftsAsync(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
            this.GetAllPersonsWithChangedWorkShiftsAsync(intIntegrationId, dtmChangedAfter, ignoreIsExportable, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetAllPersonsWithChangedWorkShiftsAsync(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
            if ((this.GetAllPersonsWithChangedWorkShiftsOperationCompleted == null)) {
                this.GetAllPersonsWithChangedWorkShiftsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllPersonsWithChangedWorkShiftsOperationCompleted);
            }
            this.InvokeAsync("GetAllPersonsWithChangedWorkShifts", new object[] {
                        intIntegrationId,
                        dtmChangedAfter,
                        ignoreIsExportable,
                        includeRelatedInfo}, this.GetAllPersonsWithChangedWorkShiftsOperationCompleted, userState);
        }
        
        private void OnGetAllPersonsWithChangedWorkShiftsOperationCompleted(object arg) {
            if ((this.GetAllPersonsWithChangedWorkShiftsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllPersonsWithChangedWorkShiftsCompleted(this, new GetAllPersonsWithChangedWorkShiftsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllChangedWorkShiftsById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetAllChangedWorkShiftsByIdResult")]
        public WorkShift[] GetAllChangedWorkShiftsById(int intIntegrationId, int intPerId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetAllChangedWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        dtmChangedAfter,
                        ignoreIsExportable,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllChangedWorkShiftsByIdAsync(int intIntegrationId, int intPerId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
            this.GetAllChangedWorkShiftsByIdAsync(intIntegrationId, intPerId, dtmChangedAfter, ignoreIsExportable, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetAllChangedWorkShiftsByIdAsync(int intIntegrationId, int intPerId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
            if ((this.GetAllChangedWorkShiftsByIdOperationCompleted == null)) {
                this.GetAllChangedWorkShiftsByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllChangedWorkShiftsByIdOperationCompleted);
            }
            this.InvokeAsync("GetAllChangedWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        dtmChangedAfter,
                        ignoreIsExportable,
                        includeRelatedInfo}, this.GetAllChangedWorkShiftsByIdOperationCompleted, userState);
        }
        
        private void OnGetAllChangedWorkShiftsByIdOperationCompleted(object arg) {
            if ((this.GetAllChangedWorkShiftsByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllChangedWorkShiftsByIdCompleted(this, new GetAllChangedWorkShiftsByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllChangedWorkShifts", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetAllChangedWorkShiftsResult")]
        public WorkShift[] GetAllChangedWorkShifts(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
            object[] results = this.Invoke("GetAllChangedWorkShifts", new object[] {
                        intIntegrationId,
                        dtmChangedAfter,
                        ignoreIsExportable,
                        includeRelatedInfo});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void GetAllChangedWorkShiftsAsync(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
            this.GetAllChangedWorkShiftsAsync(intIntegrationId, dtmChangedAfter, ignoreIsExportable, includeRelatedInfo, null);
        }
        
        /// <remarks/>
        public void GetAllChangedWorkShiftsAsync(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
            if ((this.GetAllChangedWorkShiftsOperationCompleted == null)) {
                this.GetAllChangedWorkShiftsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllChangedWorkShiftsOperationCompleted);
            }
            this.InvokeAsync("GetAllChangedWorkShifts", new object[] {
                        intIntegrationId,
                        dtmChangedAfter,
                        ignoreIsExportable,
                        includeRelatedInfo}, this.GetAllChangedWorkShiftsOperationCompleted, userState);
        }
        
        private void OnGetAllChangedWorkShiftsOperationCompleted(object arg) {
            if ((this.GetAllChangedWorkShiftsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllChangedWorkShiftsCompleted(this, new GetAllChangedWorkShiftsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/DeleteWorkShift", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteWorkShift(int intIntegrationId, int intShiftId) {
            object[] results = this.Invoke("DeleteWorkShift", new object[] {
                        intIntegrationId,
                        intShiftId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteWorkShiftAsync(int intIntegrationId, int intShiftId) {
            this.DeleteWorkShiftAsync(intIntegrationId, intShiftId, null);
        }
        
        /// <remarks/>
        public void DeleteWorkShiftAsync(int intIntegrationId, int intShiftId, object userState) {
            if ((this.DeleteWorkShiftOperationCompleted == null)) {
                this.DeleteWorkShiftOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteWorkShiftOperationCompleted);
            }
            this.InvokeAsync("DeleteWorkShift", new object[] {
                        intIntegrationId,
                        intShiftId}, this.DeleteWorkShiftOperationCompleted, userState);
        }
        
        private void OnDeleteWorkShiftOperationCompleted(object arg) {
            if ((this.DeleteWorkShiftCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteWorkShiftCompleted(this, new DeleteWorkShiftCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/DeleteWorkShiftsById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteWorkShiftsById(int intIntegrationId, int intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
            object[] results = this.Invoke("DeleteWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        dtmStartDate,
                        dtmEndDate});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteWorkShiftsByIdAsync(int intIntegrationId, int intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
            this.DeleteWorkShiftsByIdAsync(intIntegrationId, intPerId, dtmStartDate, dtmEndDate, null);
        }
        
        /// <remarks/>
        public void DeleteWorkShiftsByIdAsync(int intIntegrationId, int intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, object userState) {
            if ((this.DeleteWorkShiftsByIdOperationCompleted == null)) {
                this.DeleteWorkShiftsByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteWorkShiftsByIdOperationCompleted);
            }
            this.InvokeAsync("DeleteWorkShiftsById", new object[] {
                        intIntegrationId,
                        intPerId,
                        dtmStartDate,
                        dtmEndDate}, this.DeleteWorkShiftsByIdOperationCompleted, userState);
        }
        
        private void OnDeleteWorkShiftsByIdOperationCompleted(object arg) {
            if ((this.DeleteWorkShiftsByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteWorkShiftsByIdCompleted(this, new DeleteWorkShiftsByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/DeleteWorkShiftsByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteWorkShiftsByRef(int intIntegrationId, string strPerRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
            object[] results = this.Invoke("DeleteWorkShiftsByRef", new object[] {
                        intIntegrationId,
                        strPerRef,
                        dtmStartDate,
                        dtmEndDate});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteWorkShiftsByRefAsync(int intIntegrationId, string strPerRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
            this.DeleteWorkShiftsByRefAsync(intIntegrationId, strPerRef, dtmStartDate, dtmEndDate, null);
        }
        
        /// <remarks/>
        public void DeleteWorkShiftsByRefAsync(int intIntegrationId, string strPerRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, object userState) {
            if ((this.DeleteWorkShiftsByRefOperationCompleted == null)) {
                this.DeleteWorkShiftsByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteWorkShiftsByRefOperationCompleted);
            }
            this.InvokeAsync("DeleteWorkShiftsByRef", new object[] {
                        intIntegrationId,
                        strPerRef,
                        dtmStartDate,
                        dtmEndDate}, this.DeleteWorkShiftsByRefOperationCompleted, userState);
        }
        
        private void OnDeleteWorkShiftsByRefOperationCompleted(object arg) {
            if ((this.DeleteWorkShiftsByRefCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteWorkShiftsByRefCompleted(this, new DeleteWorkShiftsByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/SaveWorkShiftById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SaveWorkShiftById(int intIntegrationId, WorkShift WorkShift) {
            object[] results = this.Invoke("SaveWorkShiftById", new object[] {
                        intIntegrationId,
                        WorkShift});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void SaveWorkShiftByIdAsync(int intIntegrationId, WorkShift WorkShift) {
            this.SaveWorkShiftByIdAsync(intIntegrationId, WorkShift, null);
        }
        
        /// <remarks/>
        public void SaveWorkShiftByIdAsync(int intIntegrationId, WorkShift WorkShift, object userState) {
            if ((this.SaveWorkShiftByIdOperationCompleted == null)) {
                this.SaveWorkShiftByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveWorkShiftByIdOperationCompleted);
            }
            this.InvokeAsync("SaveWorkShiftById", new object[] {
                        intIntegrationId,
                        WorkShift}, this.SaveWorkShiftByIdOperationCompleted, userState);
        }
        
        private void OnSaveWorkShiftByIdOperationCompleted(object arg) {
            if ((this.SaveWorkShiftByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveWorkShiftByIdCompleted(this, new SaveWorkShiftByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/SaveWorkShiftsById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WorkShift[] SaveWorkShiftsById(int intIntegrationId, WorkShift[] itemColl) {
            object[] results = this.Invoke("SaveWorkShiftsById", new object[] {
                        intIntegrationId,
                        itemColl});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void SaveWorkShiftsByIdAsync(int intIntegrationId, WorkShift[] itemColl) {
            this.SaveWorkShiftsByIdAsync(intIntegrationId, itemColl, null);
        }
        
        /// <remarks/>
        public void SaveWorkShiftsByIdAsync(int intIntegrationId, WorkShift[] itemColl, object userState) {
            if ((this.SaveWorkShiftsByIdOperationCompleted == null)) {
                this.SaveWorkShiftsByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveWorkShiftsByIdOperationCompleted);
            }
            this.InvokeAsync("SaveWorkShiftsById", new object[] {
                        intIntegrationId,
                        itemColl}, this.SaveWorkShiftsByIdOperationCompleted, userState);
        }
        
        private void OnSaveWorkShiftsByIdOperationCompleted(object arg) {
            if ((this.SaveWorkShiftsByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveWorkShiftsByIdCompleted(this, new SaveWorkShiftsByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/CreateWorkShiftById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CreateWorkShiftById(int intIntegrationId, WorkShift WorkShift) {
            object[] results = this.Invoke("CreateWorkShiftById", new object[] {
                        intIntegrationId,
                        WorkShift});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void CreateWorkShiftByIdAsync(int intIntegrationId, WorkShift WorkShift) {
            this.CreateWorkShiftByIdAsync(intIntegrationId, WorkShift, null);
        }
        
        /// <remarks/>
        public void CreateWorkShiftByIdAsync(int intIntegrationId, WorkShift WorkShift, object userState) {
            if ((this.CreateWorkShiftByIdOperationCompleted == null)) {
                this.CreateWorkShiftByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateWorkShiftByIdOperationCompleted);
            }
            this.InvokeAsync("CreateWorkShiftById", new object[] {
                        intIntegrationId,
                        WorkShift}, this.CreateWorkShiftByIdOperationCompleted, userState);
        }
        
        private void OnCreateWorkShiftByIdOperationCompleted(object arg) {
            if ((this.CreateWorkShiftByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateWorkShiftByIdCompleted(this, new CreateWorkShiftByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/CreateWorkShiftsById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WorkShift[] CreateWorkShiftsById(int intIntegrationId, WorkShift[] itemColl) {
            object[] results = this.Invoke("CreateWorkShiftsById", new object[] {
                        intIntegrationId,
                        itemColl});
            return ((WorkShift[])(results[0]));
        }
        
        /// <remarks/>
        public void CreateWorkShiftsByIdAsync(int intIntegrationId, WorkShift[] itemColl) {
            this.CreateWorkShiftsByIdAsync(intIntegrationId, itemColl, null);
        }
        
        /// <remarks/>
        public void CreateWorkShiftsByIdAsync(int intIntegrationId, WorkShift[] itemColl, object userState) {
            if ((this.CreateWorkShiftsByIdOperationCompleted == null)) {
                this.CreateWorkShiftsByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateWorkShiftsByIdOperationCompleted);
            }
            this.InvokeAsync("CreateWorkShiftsById", new object[] {
                        intIntegrationId,
                        itemColl}, this.CreateWorkShiftsByIdOperationCompleted, userState);
        }
        
        private void OnCreateWorkShiftsByIdOperationCompleted(object arg) {
            if ((this.CreateWorkShiftsByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateWorkShiftsByIdCompleted(this, new CreateWorkShiftsByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
