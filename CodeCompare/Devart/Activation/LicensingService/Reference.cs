namespace Devart.Activation.LicensingService
{
    /// <summary>
    /// ActivationRequest
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ActivationRequest", Namespace="http://schemas.datacontract.org/2004/07/Devart.DataLayer.Models")]
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ActivationRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ActivationKeyField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EditionField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HardwareIdField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MachineNameField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool UseMacHIDField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Version VersionField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ActivationKey
        {
            get
            {
                return this.ActivationKeyField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ActivationKeyField, value) != true))
                {
                    this.ActivationKeyField = value;
                    this.RaisePropertyChanged("ActivationKey");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Edition
        {
            get
            {
                return this.EditionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.EditionField, value) != true))
                {
                    this.EditionField = value;
                    this.RaisePropertyChanged("Edition");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HardwareId
        {
            get
            {
                return this.HardwareIdField;
            }
            set
            {
                if ((object.ReferenceEquals(this.HardwareIdField, value) != true))
                {
                    this.HardwareIdField = value;
                    this.RaisePropertyChanged("HardwareId");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachineName
        {
            get
            {
                return this.MachineNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.MachineNameField, value) != true))
                {
                    this.MachineNameField = value;
                    this.RaisePropertyChanged("MachineName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Product
        {
            get
            {
                return this.ProductField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ProductField, value) != true))
                {
                    this.ProductField = value;
                    this.RaisePropertyChanged("Product");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseMacHID
        {
            get
            {
                return this.UseMacHIDField;
            }
            set
            {
                if ((this.UseMacHIDField.Equals(value) != true))
                {
                    this.UseMacHIDField = value;
                    this.RaisePropertyChanged("UseMacHID");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Version Version
        {
            get
            {
                return this.VersionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.VersionField, value) != true))
                {
                    this.VersionField = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// DevartLicensingClient
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DevartLicensingClient : System.ServiceModel.ClientBase<DevartLicensing>, DevartLicensing
    {
        public DevartLicensingClient()
        {
        }

        public DevartLicensingClient(System.ServiceModel.Description.ServiceEndpoint endpoint)
            : base(endpoint)
        {
        }

        public LisenseStatus GetProductLicenseStatus(LicenseStatusRequest request)
        {
            return base.Channel.GetProductLicenseStatus(request);
        }

        public DevartLicensingClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public DevartLicensingClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public DevartLicensingClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public DevartLicensingClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }
        public ProductLicense GetProductLicense(string activationKey, string hardwareID, string product, string edition, System.Version version)
        {
            return base.Channel.GetProductLicense(activationKey, hardwareID, product, edition, version);
        }
        
        public ProductLicense GetProductLicenseByRequest(ActivationRequest request)
        {
            return base.Channel.GetProductLicenseByRequest(request);
        }
        
        public void DeactivateProductLicense(LicenseDeactivationRequest request)
        {
            base.Channel.DeactivateProductLicense(request);
        }
    }
}
