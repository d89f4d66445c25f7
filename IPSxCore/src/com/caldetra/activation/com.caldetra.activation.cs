#pragma warning disable 1591

namespace IPSxCore.com.caldetra.activation {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://activation.caldetra.com/")]
    public partial class ActivationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetLockSelectorOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLicenseCodesOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public ActivationService() {
            this.Url = global::IPSxCore.Properties.Settings.Default.IPSxCore_com_caldetra_activation_ActivationService;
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
        public event GetLockSelectorCompletedEventHandler GetLockSelectorCompleted;
        
        /// <remarks/>
        public event GetLicenseCodesCompletedEventHandler GetLicenseCodesCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://activation.caldetra.com/GetLockSelector", RequestNamespace="http://activation.caldetra.com/", ResponseNamespace="http://activation.caldetra.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetLockSelector(int version, string info, string activationCode, ref int lockingCriteria, ref string errorMessage) {
            object[] results = this.Invoke("GetLockSelector", new object[] {
                        version,
                        info,
                        activationCode,
                        lockingCriteria,
                        errorMessage});
            lockingCriteria = ((int)(results[1]));
            errorMessage = ((string)(results[2]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetLockSelectorAsync(int version, string info, string activationCode, int lockingCriteria, string errorMessage) {
            this.GetLockSelectorAsync(version, info, activationCode, lockingCriteria, errorMessage, null);
        }
        
        /// <remarks/>
        public void GetLockSelectorAsync(int version, string info, string activationCode, int lockingCriteria, string errorMessage, object userState) {
            if ((this.GetLockSelectorOperationCompleted == null)) {
                this.GetLockSelectorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLockSelectorOperationCompleted);
            }
            this.InvokeAsync("GetLockSelector", new object[] {
                        version,
                        info,
                        activationCode,
                        lockingCriteria,
                        errorMessage}, this.GetLockSelectorOperationCompleted, userState);
        }
        
        private void OnGetLockSelectorOperationCompleted(object arg) {
            if ((this.GetLockSelectorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLockSelectorCompleted(this, new GetLockSelectorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://activation.caldetra.com/GetLicenseCodes", RequestNamespace="http://activation.caldetra.com/", ResponseNamespace="http://activation.caldetra.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetLicenseCodes(int version, string info, string activationCode, int lockingCriteria, string lockingCode, ref int licenseCount, ref string[] licenses, ref string errorMessage) {
            object[] results = this.Invoke("GetLicenseCodes", new object[] {
                        version,
                        info,
                        activationCode,
                        lockingCriteria,
                        lockingCode,
                        licenseCount,
                        licenses,
                        errorMessage});
            licenseCount = ((int)(results[1]));
            licenses = ((string[])(results[2]));
            errorMessage = ((string)(results[3]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetLicenseCodesAsync(int version, string info, string activationCode, int lockingCriteria, string lockingCode, int licenseCount, string[] licenses, string errorMessage) {
            this.GetLicenseCodesAsync(version, info, activationCode, lockingCriteria, lockingCode, licenseCount, licenses, errorMessage, null);
        }
        
        /// <remarks/>
        public void GetLicenseCodesAsync(int version, string info, string activationCode, int lockingCriteria, string lockingCode, int licenseCount, string[] licenses, string errorMessage, object userState) {
            if ((this.GetLicenseCodesOperationCompleted == null)) {
                this.GetLicenseCodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLicenseCodesOperationCompleted);
            }
            this.InvokeAsync("GetLicenseCodes", new object[] {
                        version,
                        info,
                        activationCode,
                        lockingCriteria,
                        lockingCode,
                        licenseCount,
                        licenses,
                        errorMessage}, this.GetLicenseCodesOperationCompleted, userState);
        }
        
        private void OnGetLicenseCodesOperationCompleted(object arg) {
            if ((this.GetLicenseCodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLicenseCodesCompleted(this, new GetLicenseCodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLockSelectorCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLockSelectorCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
        
        /// <remarks/>
        public int lockingCriteria {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[1]));
            }
        }
        
        /// <remarks/>
        public string errorMessage {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[2]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLicenseCodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLicenseCodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
        
        /// <remarks/>
        public int licenseCount {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[1]));
            }
        }
        
        /// <remarks/>
        public string[] licenses {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string[])(this.results[2]));
            }
        }
        
        /// <remarks/>
        public string errorMessage {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[3]));
            }
        }
    }
}

#pragma warning restore 1591
