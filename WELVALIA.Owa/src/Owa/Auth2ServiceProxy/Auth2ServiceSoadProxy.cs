namespace WELVALIA.Owa.Auth2ServiceProxy {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="User", Namespace="http://schemas.datacontract.org/2004/07/AuthService.Interface")]
    [System.SerializableAttribute()]
    public class User : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long FailedAuthenticationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HasValidatedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsAccountEnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsAccountUnlockedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsOTPEnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime LastFailureField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime LastSuccessField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhoneNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProvisioningURLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long SuccessfulAuthenticationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UsernameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled {
            get {
                return this.EnabledField;
            }
            set {
                if ((this.EnabledField.Equals(value) != true)) {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long FailedAuthentications {
            get {
                return this.FailedAuthenticationsField;
            }
            set {
                if ((this.FailedAuthenticationsField.Equals(value) != true)) {
                    this.FailedAuthenticationsField = value;
                    this.RaisePropertyChanged("FailedAuthentications");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool HasValidated {
            get {
                return this.HasValidatedField;
            }
            set {
                if ((this.HasValidatedField.Equals(value) != true)) {
                    this.HasValidatedField = value;
                    this.RaisePropertyChanged("HasValidated");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAccountEnabled {
            get {
                return this.IsAccountEnabledField;
            }
            set {
                if ((this.IsAccountEnabledField.Equals(value) != true)) {
                    this.IsAccountEnabledField = value;
                    this.RaisePropertyChanged("IsAccountEnabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAccountUnlocked {
            get {
                return this.IsAccountUnlockedField;
            }
            set {
                if ((this.IsAccountUnlockedField.Equals(value) != true)) {
                    this.IsAccountUnlockedField = value;
                    this.RaisePropertyChanged("IsAccountUnlocked");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOTPEnabled {
            get {
                return this.IsOTPEnabledField;
            }
            set {
                if ((this.IsOTPEnabledField.Equals(value) != true)) {
                    this.IsOTPEnabledField = value;
                    this.RaisePropertyChanged("IsOTPEnabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastFailure {
            get {
                return this.LastFailureField;
            }
            set {
                if ((this.LastFailureField.Equals(value) != true)) {
                    this.LastFailureField = value;
                    this.RaisePropertyChanged("LastFailure");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastSuccess {
            get {
                return this.LastSuccessField;
            }
            set {
                if ((this.LastSuccessField.Equals(value) != true)) {
                    this.LastSuccessField = value;
                    this.RaisePropertyChanged("LastSuccess");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneNumber {
            get {
                return this.PhoneNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.PhoneNumberField, value) != true)) {
                    this.PhoneNumberField = value;
                    this.RaisePropertyChanged("PhoneNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProvisioningURL {
            get {
                return this.ProvisioningURLField;
            }
            set {
                if ((object.ReferenceEquals(this.ProvisioningURLField, value) != true)) {
                    this.ProvisioningURLField = value;
                    this.RaisePropertyChanged("ProvisioningURL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long SuccessfulAuthentications {
            get {
                return this.SuccessfulAuthenticationsField;
            }
            set {
                if ((this.SuccessfulAuthenticationsField.Equals(value) != true)) {
                    this.SuccessfulAuthenticationsField = value;
                    this.RaisePropertyChanged("SuccessfulAuthentications");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Username {
            get {
                return this.UsernameField;
            }
            set {
                if ((object.ReferenceEquals(this.UsernameField, value) != true)) {
                    this.UsernameField = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AuthenticationServiceClient : System.ServiceModel.ClientBase<IAuthenticationService>, IAuthenticationService {
        
        public AuthenticationServiceClient() {
        }
        
        public AuthenticationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AuthenticationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthenticationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthenticationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool Authenticate(int otp, string username) {
            return base.Channel.Authenticate(otp, username);
        }
        
        public string Provision(string username) {
            return base.Channel.Provision(username);
        }
        
        public bool CheckOTPEnabled(string username) {
            return base.Channel.CheckOTPEnabled(username);
        }
        
        public bool CheckOTPUsed(string username) {
            return base.Channel.CheckOTPUsed(username);
        }
        
        public User GetUser(string username) {
            return base.Channel.GetUser(username);
        }
        
        public bool UpdateUser(User user) {
            return base.Channel.UpdateUser(user);
        }
    }
}
