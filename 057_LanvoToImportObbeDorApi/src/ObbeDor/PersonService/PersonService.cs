using System;
namespace LanvoTo.Import.ObbeDorApi.ObbeDor.PersonService {
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(THashObjectBase))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(TObjectBase))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(TObjectBase1))]
	[global::System.Web.Services.WebServiceBindingAttribute(Name="PersonServiceSoap", Namespace="http://www.obbedor.se/")]
	public class PersonService : global::System.Web.Services.Protocols.SoapHttpClientProtocol {


		private global::System.Threading.SendOrPostCallback GetPersonsOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetAllPersonsOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetAllEmployedPersonsOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetChangedPersonsOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetEmploymentByIdOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetEmploymentByRefOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetPersonByIdOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetChangedPersonByIdOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetPersonByRefOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetChangedPersonByRefOperationCompleted;

		private global::System.Threading.SendOrPostCallback DeletePersonByIdOperationCompleted;

		private global::System.Threading.SendOrPostCallback DeletePersonByRefOperationCompleted;

		private global::System.Threading.SendOrPostCallback UpdatePersonOperationCompleted;

		private global::System.Threading.SendOrPostCallback CreatePersonOperationCompleted;

		private global::System.Threading.SendOrPostCallback UpdatePasswordByIdOperationCompleted;

		private global::System.Threading.SendOrPostCallback UpdatePasswordByRefOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetPersonFactorByIdOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetPersonFactorByRefOperationCompleted;

		private bool useDefaultCredentialsSetExplicitly;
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
		public event GetPersonsCompletedEventHandler GetPersonsCompleted;

		/// <remarks/>
		public event GetAllPersonsCompletedEventHandler GetAllPersonsCompleted;

		/// <remarks/>
		public event GetAllEmployedPersonsCompletedEventHandler GetAllEmployedPersonsCompleted;

		/// <remarks/>
		public event GetChangedPersonsCompletedEventHandler GetChangedPersonsCompleted;

		/// <remarks/>
		public event GetEmploymentByIdCompletedEventHandler GetEmploymentByIdCompleted;

		/// <remarks/>
		public event GetEmploymentByRefCompletedEventHandler GetEmploymentByRefCompleted;

		/// <remarks/>
		public event GetPersonByIdCompletedEventHandler GetPersonByIdCompleted;

		/// <remarks/>
		public event GetChangedPersonByIdCompletedEventHandler GetChangedPersonByIdCompleted;

		/// <remarks/>
		public event GetPersonByRefCompletedEventHandler GetPersonByRefCompleted;

		/// <remarks/>
		public event GetChangedPersonByRefCompletedEventHandler GetChangedPersonByRefCompleted;

		/// <remarks/>
		public event DeletePersonByIdCompletedEventHandler DeletePersonByIdCompleted;

		/// <remarks/>
		public event DeletePersonByRefCompletedEventHandler DeletePersonByRefCompleted;

		/// <remarks/>
		public event UpdatePersonCompletedEventHandler UpdatePersonCompleted;

		/// <remarks/>
		public event CreatePersonCompletedEventHandler CreatePersonCompleted;

		/// <remarks/>
		public event UpdatePasswordByIdCompletedEventHandler UpdatePasswordByIdCompleted;

		/// <remarks/>
		public event UpdatePasswordByRefCompletedEventHandler UpdatePasswordByRefCompleted;

		/// <remarks/>
		public event GetPersonFactorByIdCompletedEventHandler GetPersonFactorByIdCompleted;

		/// <remarks/>
		public event GetPersonFactorByRefCompletedEventHandler GetPersonFactorByRefCompleted;

		public PersonService()  {
			this.Url = global::LanvoTo.Import.ObbeDorApi.Properties.Settings.Default.LanvoTo_Import_ObbeDorApi_ObbeDor_PersonService_PersonService;
			if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
				this.UseDefaultCredentials = true;
				this.useDefaultCredentialsSetExplicitly = false;
			}
			else {
				this.useDefaultCredentialsSetExplicitly = true;
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersons", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetPersonsResult")]
		public Person[] GetPersons(int intIntegrationId, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetPersons", new object[] {
						intIntegrationId,
						includeRelatedInfo});
			return ((Person[])(results[0]));
		}

		/// <remarks/>
		public void GetPersonsAsync(int intIntegrationId, bool includeRelatedInfo) {
			this.GetPersonsAsync(intIntegrationId, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetPersonsAsync(int intIntegrationId, bool includeRelatedInfo, object userState) {
			if ((this.GetPersonsOperationCompleted == null)) {
				this.GetPersonsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonsOperationCompleted);
			}
			this.InvokeAsync("GetPersons", new object[] {
						intIntegrationId,
						includeRelatedInfo}, this.GetPersonsOperationCompleted, userState);
		}

		private void OnGetPersonsOperationCompleted(object arg) {
			if ((this.GetPersonsCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetPersonsCompleted(this, new GetPersonsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllPersons", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetAllPersonsResult")]
		public Person[] GetAllPersons(int intIntegrationId, bool ignoreIsExportable, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetAllPersons", new object[] {
						intIntegrationId,
						ignoreIsExportable,
						includeRelatedInfo});
			return ((Person[])(results[0]));
		}

		/// <remarks/>
		public void GetAllPersonsAsync(int intIntegrationId, bool ignoreIsExportable, bool includeRelatedInfo) {
			this.GetAllPersonsAsync(intIntegrationId, ignoreIsExportable, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetAllPersonsAsync(int intIntegrationId, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
			if ((this.GetAllPersonsOperationCompleted == null)) {
				this.GetAllPersonsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllPersonsOperationCompleted);
			}
			this.InvokeAsync("GetAllPersons", new object[] {
						intIntegrationId,
						ignoreIsExportable,
						includeRelatedInfo}, this.GetAllPersonsOperationCompleted, userState);
		}

		private void OnGetAllPersonsOperationCompleted(object arg) {
			if ((this.GetAllPersonsCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetAllPersonsCompleted(this, new GetAllPersonsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetAllEmployedPersons", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetAllEmployedPersonsResult")]
		public Person[] GetAllEmployedPersons(int intIntegrationId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetAllEmployedPersons", new object[] {
						intIntegrationId,
						dtmStartDate,
						dtmEndDate,
						includeRelatedInfo});
			return ((Person[])(results[0]));
		}

		/// <remarks/>
		public void GetAllEmployedPersonsAsync(int intIntegrationId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
			this.GetAllEmployedPersonsAsync(intIntegrationId, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetAllEmployedPersonsAsync(int intIntegrationId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
			if ((this.GetAllEmployedPersonsOperationCompleted == null)) {
				this.GetAllEmployedPersonsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllEmployedPersonsOperationCompleted);
			}
			this.InvokeAsync("GetAllEmployedPersons", new object[] {
						intIntegrationId,
						dtmStartDate,
						dtmEndDate,
						includeRelatedInfo}, this.GetAllEmployedPersonsOperationCompleted, userState);
		}

		private void OnGetAllEmployedPersonsOperationCompleted(object arg) {
			if ((this.GetAllEmployedPersonsCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetAllEmployedPersonsCompleted(this, new GetAllEmployedPersonsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetChangedPersons", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetChangedPersonsResult")]
		public Person[] GetChangedPersons(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetChangedPersons", new object[] {
						intIntegrationId,
						dtmChangedAfter,
						ignoreIsExportable,
						includeRelatedInfo});
			return ((Person[])(results[0]));
		}

		/// <remarks/>
		public void GetChangedPersonsAsync(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
			this.GetChangedPersonsAsync(intIntegrationId, dtmChangedAfter, ignoreIsExportable, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetChangedPersonsAsync(int intIntegrationId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
			if ((this.GetChangedPersonsOperationCompleted == null)) {
				this.GetChangedPersonsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetChangedPersonsOperationCompleted);
			}
			this.InvokeAsync("GetChangedPersons", new object[] {
						intIntegrationId,
						dtmChangedAfter,
						ignoreIsExportable,
						includeRelatedInfo}, this.GetChangedPersonsOperationCompleted, userState);
		}

		private void OnGetChangedPersonsOperationCompleted(object arg) {
			if ((this.GetChangedPersonsCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetChangedPersonsCompleted(this, new GetChangedPersonsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetEmploymentById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetEmploymentByIdResult")]
		public Person[] GetEmploymentById(int intIntegrationId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetEmploymentById", new object[] {
						intIntegrationId,
						intWorkPlaceId,
						dtmStartDate,
						dtmEndDate,
						includeRelatedInfo});
			return ((Person[])(results[0]));
		}

		/// <remarks/>
		public void GetEmploymentByIdAsync(int intIntegrationId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
			this.GetEmploymentByIdAsync(intIntegrationId, intWorkPlaceId, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetEmploymentByIdAsync(int intIntegrationId, int intWorkPlaceId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
			if ((this.GetEmploymentByIdOperationCompleted == null)) {
				this.GetEmploymentByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetEmploymentByIdOperationCompleted);
			}
			this.InvokeAsync("GetEmploymentById", new object[] {
						intIntegrationId,
						intWorkPlaceId,
						dtmStartDate,
						dtmEndDate,
						includeRelatedInfo}, this.GetEmploymentByIdOperationCompleted, userState);
		}

		private void OnGetEmploymentByIdOperationCompleted(object arg) {
			if ((this.GetEmploymentByIdCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetEmploymentByIdCompleted(this, new GetEmploymentByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetEmploymentByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetEmploymentByRefResult")]
		public Person[] GetEmploymentByRef(int intIntegrationId, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetEmploymentByRef", new object[] {
						intIntegrationId,
						strWorkPlaceRef,
						dtmStartDate,
						dtmEndDate,
						includeRelatedInfo});
			return ((Person[])(results[0]));
		}

		/// <remarks/>
		public void GetEmploymentByRefAsync(int intIntegrationId, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo) {
			this.GetEmploymentByRefAsync(intIntegrationId, strWorkPlaceRef, dtmStartDate, dtmEndDate, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetEmploymentByRefAsync(int intIntegrationId, string strWorkPlaceRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, bool includeRelatedInfo, object userState) {
			if ((this.GetEmploymentByRefOperationCompleted == null)) {
				this.GetEmploymentByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetEmploymentByRefOperationCompleted);
			}
			this.InvokeAsync("GetEmploymentByRef", new object[] {
						intIntegrationId,
						strWorkPlaceRef,
						dtmStartDate,
						dtmEndDate,
						includeRelatedInfo}, this.GetEmploymentByRefOperationCompleted, userState);
		}

		private void OnGetEmploymentByRefOperationCompleted(object arg) {
			if ((this.GetEmploymentByRefCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetEmploymentByRefCompleted(this, new GetEmploymentByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersonById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public Person GetPersonById(int intIntegrationId, int intId, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetPersonById", new object[] {
						intIntegrationId,
						intId,
						includeRelatedInfo});
			return ((Person)(results[0]));
		}

		/// <remarks/>
		public void GetPersonByIdAsync(int intIntegrationId, int intId, bool includeRelatedInfo) {
			this.GetPersonByIdAsync(intIntegrationId, intId, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetPersonByIdAsync(int intIntegrationId, int intId, bool includeRelatedInfo, object userState) {
			if ((this.GetPersonByIdOperationCompleted == null)) {
				this.GetPersonByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonByIdOperationCompleted);
			}
			this.InvokeAsync("GetPersonById", new object[] {
						intIntegrationId,
						intId,
						includeRelatedInfo}, this.GetPersonByIdOperationCompleted, userState);
		}

		private void OnGetPersonByIdOperationCompleted(object arg) {
			if ((this.GetPersonByIdCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetPersonByIdCompleted(this, new GetPersonByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetChangedPersonById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public Person GetChangedPersonById(int intIntegrationId, int intId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetChangedPersonById", new object[] {
						intIntegrationId,
						intId,
						dtmChangedAfter,
						ignoreIsExportable,
						includeRelatedInfo});
			return ((Person)(results[0]));
		}

		/// <remarks/>
		public void GetChangedPersonByIdAsync(int intIntegrationId, int intId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
			this.GetChangedPersonByIdAsync(intIntegrationId, intId, dtmChangedAfter, ignoreIsExportable, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetChangedPersonByIdAsync(int intIntegrationId, int intId, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
			if ((this.GetChangedPersonByIdOperationCompleted == null)) {
				this.GetChangedPersonByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetChangedPersonByIdOperationCompleted);
			}
			this.InvokeAsync("GetChangedPersonById", new object[] {
						intIntegrationId,
						intId,
						dtmChangedAfter,
						ignoreIsExportable,
						includeRelatedInfo}, this.GetChangedPersonByIdOperationCompleted, userState);
		}

		private void OnGetChangedPersonByIdOperationCompleted(object arg) {
			if ((this.GetChangedPersonByIdCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetChangedPersonByIdCompleted(this, new GetChangedPersonByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersonByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public Person GetPersonByRef(int intIntegrationId, string strReference, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetPersonByRef", new object[] {
						intIntegrationId,
						strReference,
						includeRelatedInfo});
			return ((Person)(results[0]));
		}

		/// <remarks/>
		public void GetPersonByRefAsync(int intIntegrationId, string strReference, bool includeRelatedInfo) {
			this.GetPersonByRefAsync(intIntegrationId, strReference, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetPersonByRefAsync(int intIntegrationId, string strReference, bool includeRelatedInfo, object userState) {
			if ((this.GetPersonByRefOperationCompleted == null)) {
				this.GetPersonByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonByRefOperationCompleted);
			}
			this.InvokeAsync("GetPersonByRef", new object[] {
						intIntegrationId,
						strReference,
						includeRelatedInfo}, this.GetPersonByRefOperationCompleted, userState);
		}

		private void OnGetPersonByRefOperationCompleted(object arg) {
			if ((this.GetPersonByRefCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetPersonByRefCompleted(this, new GetPersonByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetChangedPersonByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public Person GetChangedPersonByRef(int intIntegrationId, string strReference, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
			object[] results = this.Invoke("GetChangedPersonByRef", new object[] {
						intIntegrationId,
						strReference,
						dtmChangedAfter,
						ignoreIsExportable,
						includeRelatedInfo});
			return ((Person)(results[0]));
		}

		/// <remarks/>
		public void GetChangedPersonByRefAsync(int intIntegrationId, string strReference, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo) {
			this.GetChangedPersonByRefAsync(intIntegrationId, strReference, dtmChangedAfter, ignoreIsExportable, includeRelatedInfo, null);
		}

		/// <remarks/>
		public void GetChangedPersonByRefAsync(int intIntegrationId, string strReference, System.DateTime dtmChangedAfter, bool ignoreIsExportable, bool includeRelatedInfo, object userState) {
			if ((this.GetChangedPersonByRefOperationCompleted == null)) {
				this.GetChangedPersonByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetChangedPersonByRefOperationCompleted);
			}
			this.InvokeAsync("GetChangedPersonByRef", new object[] {
						intIntegrationId,
						strReference,
						dtmChangedAfter,
						ignoreIsExportable,
						includeRelatedInfo}, this.GetChangedPersonByRefOperationCompleted, userState);
		}

		private void OnGetChangedPersonByRefOperationCompleted(object arg) {
			if ((this.GetChangedPersonByRefCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetChangedPersonByRefCompleted(this, new GetChangedPersonByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/DeletePersonById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int DeletePersonById(int intIntegrationId, int intId) {
			object[] results = this.Invoke("DeletePersonById", new object[] {
						intIntegrationId,
						intId});
			return ((int)(results[0]));
		}

		/// <remarks/>
		public void DeletePersonByIdAsync(int intIntegrationId, int intId) {
			this.DeletePersonByIdAsync(intIntegrationId, intId, null);
		}

		/// <remarks/>
		public void DeletePersonByIdAsync(int intIntegrationId, int intId, object userState) {
			if ((this.DeletePersonByIdOperationCompleted == null)) {
				this.DeletePersonByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeletePersonByIdOperationCompleted);
			}
			this.InvokeAsync("DeletePersonById", new object[] {
						intIntegrationId,
						intId}, this.DeletePersonByIdOperationCompleted, userState);
		}

		private void OnDeletePersonByIdOperationCompleted(object arg) {
			if ((this.DeletePersonByIdCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.DeletePersonByIdCompleted(this, new DeletePersonByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/DeletePersonByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int DeletePersonByRef(int intIntegrationId, string strReference) {
			object[] results = this.Invoke("DeletePersonByRef", new object[] {
						intIntegrationId,
						strReference});
			return ((int)(results[0]));
		}

		/// <remarks/>
		public void DeletePersonByRefAsync(int intIntegrationId, string strReference) {
			this.DeletePersonByRefAsync(intIntegrationId, strReference, null);
		}

		/// <remarks/>
		public void DeletePersonByRefAsync(int intIntegrationId, string strReference, object userState) {
			if ((this.DeletePersonByRefOperationCompleted == null)) {
				this.DeletePersonByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeletePersonByRefOperationCompleted);
			}
			this.InvokeAsync("DeletePersonByRef", new object[] {
						intIntegrationId,
						strReference}, this.DeletePersonByRefOperationCompleted, userState);
		}

		private void OnDeletePersonByRefOperationCompleted(object arg) {
			if ((this.DeletePersonByRefCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.DeletePersonByRefCompleted(this, new DeletePersonByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/UpdatePerson", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int UpdatePerson(int intIntegrationId, Person item) {
			object[] results = this.Invoke("UpdatePerson", new object[] {
						intIntegrationId,
						item});
			return ((int)(results[0]));
		}

		/// <remarks/>
		public void UpdatePersonAsync(int intIntegrationId, Person item) {
			this.UpdatePersonAsync(intIntegrationId, item, null);
		}

		/// <remarks/>
		public void UpdatePersonAsync(int intIntegrationId, Person item, object userState) {
			if ((this.UpdatePersonOperationCompleted == null)) {
				this.UpdatePersonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePersonOperationCompleted);
			}
			this.InvokeAsync("UpdatePerson", new object[] {
						intIntegrationId,
						item}, this.UpdatePersonOperationCompleted, userState);
		}

		private void OnUpdatePersonOperationCompleted(object arg) {
			if ((this.UpdatePersonCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.UpdatePersonCompleted(this, new UpdatePersonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/CreatePerson", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int CreatePerson(int intIntegrationId, Person item) {
			object[] results = this.Invoke("CreatePerson", new object[] {
						intIntegrationId,
						item});
			return ((int)(results[0]));
		}

		/// <remarks/>
		public void CreatePersonAsync(int intIntegrationId, Person item) {
			this.CreatePersonAsync(intIntegrationId, item, null);
		}

		/// <remarks/>
		public void CreatePersonAsync(int intIntegrationId, Person item, object userState) {
			if ((this.CreatePersonOperationCompleted == null)) {
				this.CreatePersonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreatePersonOperationCompleted);
			}
			this.InvokeAsync("CreatePerson", new object[] {
						intIntegrationId,
						item}, this.CreatePersonOperationCompleted, userState);
		}

		private void OnCreatePersonOperationCompleted(object arg) {
			if ((this.CreatePersonCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.CreatePersonCompleted(this, new CreatePersonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/UpdatePasswordById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int UpdatePasswordById(int intIntegrationId, int intPerId, string strOldPassWord, string strNewPassWord) {
			object[] results = this.Invoke("UpdatePasswordById", new object[] {
						intIntegrationId,
						intPerId,
						strOldPassWord,
						strNewPassWord});
			return ((int)(results[0]));
		}

		/// <remarks/>
		public void UpdatePasswordByIdAsync(int intIntegrationId, int intPerId, string strOldPassWord, string strNewPassWord) {
			this.UpdatePasswordByIdAsync(intIntegrationId, intPerId, strOldPassWord, strNewPassWord, null);
		}

		/// <remarks/>
		public void UpdatePasswordByIdAsync(int intIntegrationId, int intPerId, string strOldPassWord, string strNewPassWord, object userState) {
			if ((this.UpdatePasswordByIdOperationCompleted == null)) {
				this.UpdatePasswordByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePasswordByIdOperationCompleted);
			}
			this.InvokeAsync("UpdatePasswordById", new object[] {
						intIntegrationId,
						intPerId,
						strOldPassWord,
						strNewPassWord}, this.UpdatePasswordByIdOperationCompleted, userState);
		}

		private void OnUpdatePasswordByIdOperationCompleted(object arg) {
			if ((this.UpdatePasswordByIdCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.UpdatePasswordByIdCompleted(this, new UpdatePasswordByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/UpdatePasswordByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int UpdatePasswordByRef(int intIntegrationId, string strRef, string strOldPassWord, string strNewPassWord) {
			object[] results = this.Invoke("UpdatePasswordByRef", new object[] {
						intIntegrationId,
						strRef,
						strOldPassWord,
						strNewPassWord});
			return ((int)(results[0]));
		}

		/// <remarks/>
		public void UpdatePasswordByRefAsync(int intIntegrationId, string strRef, string strOldPassWord, string strNewPassWord) {
			this.UpdatePasswordByRefAsync(intIntegrationId, strRef, strOldPassWord, strNewPassWord, null);
		}

		/// <remarks/>
		public void UpdatePasswordByRefAsync(int intIntegrationId, string strRef, string strOldPassWord, string strNewPassWord, object userState) {
			if ((this.UpdatePasswordByRefOperationCompleted == null)) {
				this.UpdatePasswordByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePasswordByRefOperationCompleted);
			}
			this.InvokeAsync("UpdatePasswordByRef", new object[] {
						intIntegrationId,
						strRef,
						strOldPassWord,
						strNewPassWord}, this.UpdatePasswordByRefOperationCompleted, userState);
		}

		private void OnUpdatePasswordByRefOperationCompleted(object arg) {
			if ((this.UpdatePasswordByRefCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.UpdatePasswordByRefCompleted(this, new UpdatePasswordByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersonFactorById", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetPersonFactorByIdResult")]
		public PersonFactor[] GetPersonFactorById(int intIntegrationId, string intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
			object[] results = this.Invoke("GetPersonFactorById", new object[] {
						intIntegrationId,
						intPerId,
						dtmStartDate,
						dtmEndDate});
			return ((PersonFactor[])(results[0]));
		}

		/// <remarks/>
		public void GetPersonFactorByIdAsync(int intIntegrationId, string intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
			this.GetPersonFactorByIdAsync(intIntegrationId, intPerId, dtmStartDate, dtmEndDate, null);
		}

		/// <remarks/>
		public void GetPersonFactorByIdAsync(int intIntegrationId, string intPerId, System.DateTime dtmStartDate, System.DateTime dtmEndDate, object userState) {
			if ((this.GetPersonFactorByIdOperationCompleted == null)) {
				this.GetPersonFactorByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonFactorByIdOperationCompleted);
			}
			this.InvokeAsync("GetPersonFactorById", new object[] {
						intIntegrationId,
						intPerId,
						dtmStartDate,
						dtmEndDate}, this.GetPersonFactorByIdOperationCompleted, userState);
		}

		private void OnGetPersonFactorByIdOperationCompleted(object arg) {
			if ((this.GetPersonFactorByIdCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetPersonFactorByIdCompleted(this, new GetPersonFactorByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obbedor.se/GetPersonFactorByRef", RequestNamespace="http://www.obbedor.se/", ResponseNamespace="http://www.obbedor.se/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("GetPersonFactorByRefResult")]
		public PersonFactor[] GetPersonFactorByRef(int intIntegrationId, string strRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
			object[] results = this.Invoke("GetPersonFactorByRef", new object[] {
						intIntegrationId,
						strRef,
						dtmStartDate,
						dtmEndDate});
			return ((PersonFactor[])(results[0]));
		}

		/// <remarks/>
		public void GetPersonFactorByRefAsync(int intIntegrationId, string strRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate) {
			this.GetPersonFactorByRefAsync(intIntegrationId, strRef, dtmStartDate, dtmEndDate, null);
		}

		/// <remarks/>
		public void GetPersonFactorByRefAsync(int intIntegrationId, string strRef, System.DateTime dtmStartDate, System.DateTime dtmEndDate, object userState) {
			if ((this.GetPersonFactorByRefOperationCompleted == null)) {
				this.GetPersonFactorByRefOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonFactorByRefOperationCompleted);
			}
			this.InvokeAsync("GetPersonFactorByRef", new object[] {
						intIntegrationId,
						strRef,
						dtmStartDate,
						dtmEndDate}, this.GetPersonFactorByRefOperationCompleted, userState);
		}

		private void OnGetPersonFactorByRefOperationCompleted(object arg) {
			if ((this.GetPersonFactorByRefCompleted != null)) {
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetPersonFactorByRefCompleted(this, new GetPersonFactorByRefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
