/*
 * Defines four serializable data contracts for an update service. One holds a build record
 * (version, link, dates, a force flag and a quality string). One holds a check result carrying a
 * flag, an error text, a status code, a download id and an array of the third type, which
 * describes one downloadable build. The fourth is a file metadata record. In each class, each
 * public property except ExtensionData wraps a private field, maps to a serialized member through
 * its DataMember attribute, and raises PropertyChanged only when its setter sees a different
 * value: by reference for strings and arrays, by Equals for value types. Each class also holds an
 * ExtensionDataObject, so members it does not declare survive a data contract read-then-write
 * round trip.
 */
namespace PrideVex.UpdatesService {
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;
    
    
    /// <summary>
    /// Class BuildDetails.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="BuildDetails", Namespace="http://tempuri.org/")]
    [global::System.SerializableAttribute()]
    public class BuildDetails : object, global::System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Receives input members that this contract does not declare; the data contract serializer
        /// fills it and writes it back through ExtensionData. NonSerialized keeps it out of the
        /// field-based serialization enabled by the Serializable attribute, so that path drops such
        /// unknown members.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// OptionalField lets field-based deserialization accept a stream without this field and
        /// leave it null. Every string field in this class carries it; the DateTime, bool and
        /// nullable DateTime fields do not, so a stream missing one of those is treated as an error
        /// on that path.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VersionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UrlField;
        
        /// <summary>
        /// Date and ForceUpdate are plain value types and IsRequired in the contract, so both must
        /// be present in input of either serialized form.
        /// </summary>
        private System.DateTime DateField;
        
        /// <summary>
        /// A missing ForceUpdate can never come through as a silent false, because the member is
        /// required on read.
        /// </summary>
        private bool ForceUpdateField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string QualityField;
        
        /// <summary>
        /// Null here means no release date is set; the member is still required on read, so the
        /// element must appear even when it is nil.
        /// </summary>
        private System.Nullable<System.DateTime> ReleaseDateField;
        
        /// <summary>
        /// BrowsableAttribute(false) hides this from property grids and designers; unlike the data
        /// properties, assigning it raises no PropertyChanged.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// No Order is given, so Version sorts before Url (Order 1) and the rest when written.
        /// EmitDefaultValue=false omits the element when Version is null, so a reader gets null
        /// both for an absent element and for a null value.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Version {
            get {
                return this.VersionField;
            }
            // Change is judged by reference. Assigning a separately built string "1.0" over a
            // stored "1.0" still stores it and raises PropertyChanged("Version"), while assigning
            // the same instance again does nothing.
            set {
                if ((object.ReferenceEquals(this.VersionField, value) != true)) {
                    this.VersionField = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }
        
        /// <summary>
        /// Url follows Version in output and is left out when null, so callers must handle a null
        /// Url after deserialization.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Url {
            get {
                return this.UrlField;
            }
            set {
                if ((object.ReferenceEquals(this.UrlField, value) != true)) {
                    this.UrlField = value;
                    this.RaisePropertyChanged("Url");
                }
            }
        }
        
        /// <summary>
        /// IsRequired=true makes deserialization fail when the Date element is absent, and with
        /// EmitDefaultValue left at its default the element is always written, even for
        /// DateTime.MinValue.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public System.DateTime Date {
            get {
                return this.DateField;
            }
            // DateTime.Equals compares ticks only. A value with the same ticks but a different
            // Kind, such as Utc over Local, counts as no change: the stored Kind stays and no
            // event fires.
            set {
                if ((this.DateField.Equals(value) != true)) {
                    this.DateField = value;
                    this.RaisePropertyChanged("Date");
                }
            }
        }
        
        /// <summary>
        /// ForceUpdate is always written, so false appears explicitly in the output rather than
        /// being omitted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public bool ForceUpdate {
            get {
                return this.ForceUpdateField;
            }
            set {
                if ((this.ForceUpdateField.Equals(value) != true)) {
                    this.ForceUpdateField = value;
                    this.RaisePropertyChanged("ForceUpdate");
                }
            }
        }
        
        /// <summary>
        /// Quality is a free-form string with no checks here; a null value is simply left out of
        /// the output.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Quality {
            get {
                return this.QualityField;
            }
            set {
                if ((object.ReferenceEquals(this.QualityField, value) != true)) {
                    this.QualityField = value;
                    this.RaisePropertyChanged("Quality");
                }
            }
        }
        
        /// <summary>
        /// A required nullable member: it must be present in the input but may be nil. With
        /// EmitDefaultValue at its default, a null value is written as a nil element rather than
        /// omitted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=5)]
        public System.Nullable<System.DateTime> ReleaseDate {
            get {
                return this.ReleaseDateField;
            }
            set {
                // Nullable Equals treats two nulls as equal, so setting null over null raises
                // nothing. Null against a date, or two dates with different ticks, counts as a
                // change.
                if ((this.ReleaseDateField.Equals(value) != true)) {
                    this.ReleaseDateField = value;
                    this.RaisePropertyChanged("ReleaseDate");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Every setter calls this after storing the new field value, so a handler that reads the
        /// property back sees the new value.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            // The handler is copied to a local before the null check, so a handler removed on
            // another thread between the check and the call cannot leave a null delegate to
            // invoke.
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Class UpdateCheckDetails.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="UpdateCheckDetails", Namespace="http://tempuri.org/")]
    [global::System.SerializableAttribute()]
    public class UpdateCheckDetails : object, global::System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// HasNew, Status, DownloadId and RegistrationRequired are value types without
        /// OptionalField and are IsRequired in the contract. Error and Builds are the optional
        /// members and are left out when null.
        /// </summary>
        private bool HasNewField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ErrorField;
        
        /// <summary>
        /// Status is an int whose values are not interpreted here. Since 0 is both the default and
        /// a value that is always written, an unset Status cannot be told apart from a real 0.
        /// </summary>
        private int StatusField;
        
        /// <summary>
        /// DownloadId is a 64-bit value that is required on read, so a message without it fails to
        /// deserialize.
        /// </summary>
        private long DownloadIdField;
        
        private bool RegistrationRequiredField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private PrideVex.UpdatesService.UpdateBuildDetails[] BuildsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// HasNew has no Order, so it is written first; the other members follow by Order 1 to 5.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool HasNew {
            get {
                return this.HasNewField;
            }
            set {
                if ((this.HasNewField.Equals(value) != true)) {
                    this.HasNewField = value;
                    this.RaisePropertyChanged("HasNew");
                }
            }
        }
        
        /// <summary>
        /// Error is omitted when null, so its absence in the output is the only sign that no error
        /// text was set.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Error {
            get {
                return this.ErrorField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorField, value) != true)) {
                    this.ErrorField = value;
                    this.RaisePropertyChanged("Error");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        /// <summary>
        /// Compared with Equals on the long value, so only a numeric change raises
        /// PropertyChanged("DownloadId").
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public long DownloadId {
            get {
                return this.DownloadIdField;
            }
            set {
                if ((this.DownloadIdField.Equals(value) != true)) {
                    this.DownloadIdField = value;
                    this.RaisePropertyChanged("DownloadId");
                }
            }
        }
        
        /// <summary>
        /// Always written and required on read, like the other bool in this class.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=4)]
        public bool RegistrationRequired {
            get {
                return this.RegistrationRequiredField;
            }
            set {
                if ((this.RegistrationRequiredField.Equals(value) != true)) {
                    this.RegistrationRequiredField = value;
                    this.RaisePropertyChanged("RegistrationRequired");
                }
            }
        }
        
        /// <summary>
        /// The array is stored as the caller passes it, without a copy. PropertyChanged("Builds")
        /// fires only when a different array instance is assigned, so editing elements inside the
        /// current array raises nothing. A null array is omitted from output, and a reader then
        /// sees null rather than an empty array.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public PrideVex.UpdatesService.UpdateBuildDetails[] Builds {
            get {
                return this.BuildsField;
            }
            set {
                if ((object.ReferenceEquals(this.BuildsField, value) != true)) {
                    this.BuildsField = value;
                    this.RaisePropertyChanged("Builds");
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
    
    /// <summary>
    /// Class UpdateBuildDetails.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="UpdateBuildDetails", Namespace="http://tempuri.org/")]
    [global::System.SerializableAttribute()]
    public class UpdateBuildDetails : object, global::System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Every field of this class is a reference type marked OptionalField, and every member
        /// uses EmitDefaultValue=false without IsRequired. An instance with nothing set therefore
        /// writes an element with no members, and any property can come back null.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string URLField;
        
        /// <summary>
        /// CRC is a byte array here, unlike the ulong CRC in FileDetails; the data contract
        /// serializer writes a byte[] as a single base64 element.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] CRCField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VersionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string QualityField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExtensionField;
        
        /// <summary>
        /// BaseDir is the last member in the serialized order (Order 6) and, like the rest, is
        /// taken as is with no path checks here.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BaseDirField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// URL has no Order and is written first; CRC through BaseDir follow by Order 1 to 6.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string URL {
            get {
                return this.URLField;
            }
            set {
                if ((object.ReferenceEquals(this.URLField, value) != true)) {
                    this.URLField = value;
                    this.RaisePropertyChanged("URL");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] CRC {
            get {
                return this.CRCField;
            }
            set {
                // Only a new array reference counts as a change. Writing into the bytes of the
                // current array does not notify listeners.
                if ((object.ReferenceEquals(this.CRCField, value) != true)) {
                    this.CRCField = value;
                    this.RaisePropertyChanged("CRC");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                if ((object.ReferenceEquals(this.VersionField, value) != true)) {
                    this.VersionField = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }
        
        /// <summary>
        /// Desc, Quality, Extension and BaseDir below share this pattern: reference comparison,
        /// null omitted from output.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Desc {
            get {
                return this.DescField;
            }
            set {
                if ((object.ReferenceEquals(this.DescField, value) != true)) {
                    this.DescField = value;
                    this.RaisePropertyChanged("Desc");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Quality {
            get {
                return this.QualityField;
            }
            set {
                if ((object.ReferenceEquals(this.QualityField, value) != true)) {
                    this.QualityField = value;
                    this.RaisePropertyChanged("Quality");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string Extension {
            get {
                return this.ExtensionField;
            }
            set {
                if ((object.ReferenceEquals(this.ExtensionField, value) != true)) {
                    this.ExtensionField = value;
                    this.RaisePropertyChanged("Extension");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string BaseDir {
            get {
                return this.BaseDirField;
            }
            set {
                if ((object.ReferenceEquals(this.BaseDirField, value) != true)) {
                    this.BaseDirField = value;
                    this.RaisePropertyChanged("BaseDir");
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
    
    /// <summary>
    /// Class FileDetails.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="FileDetails", Namespace="http://tempuri.org/")]
    [global::System.SerializableAttribute()]
    public class FileDetails : object, global::System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// FileDetails: FileDetailsVer, Created, Exists, Modified and CRC are required value-type
        /// members. FileName and EncodedFileName are the only optional ones and are omitted when
        /// null.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int FileDetailsVerField;
        
        /// <summary>
        /// Created and Modified have no OptionalField, so field-based deserialization also expects
        /// both.
        /// </summary>
        private System.DateTime CreatedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FileNameField;
        
        private bool ExistsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EncodedFileNameField;
        
        private System.DateTime ModifiedField;
        
        /// <summary>
        /// CRC here is a required 64-bit unsigned value, so a zero checksum is still written and
        /// read back as 0.
        /// </summary>
        private ulong CRCField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// FileDetailsVer has no Order and comes first in the serialized form, ahead of Created
        /// (Order 1).
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int FileDetailsVer {
            get {
                return this.FileDetailsVerField;
            }
            set {
                if ((this.FileDetailsVerField.Equals(value) != true)) {
                    this.FileDetailsVerField = value;
                    this.RaisePropertyChanged("FileDetailsVer");
                }
            }
        }
        
        /// <summary>
        /// DateTime.Equals ignores Kind, so only a change in ticks raises
        /// PropertyChanged("Created"); the same holds for Modified.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public System.DateTime Created {
            get {
                return this.CreatedField;
            }
            set {
                if ((this.CreatedField.Equals(value) != true)) {
                    this.CreatedField = value;
                    this.RaisePropertyChanged("Created");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FileNameField, value) != true)) {
                    this.FileNameField = value;
                    this.RaisePropertyChanged("FileName");
                }
            }
        }
        
        /// <summary>
        /// Exists is always written, so false appears explicitly in the output rather than being
        /// left out.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public bool Exists {
            get {
                return this.ExistsField;
            }
            set {
                if ((this.ExistsField.Equals(value) != true)) {
                    this.ExistsField = value;
                    this.RaisePropertyChanged("Exists");
                }
            }
        }
        
        /// <summary>
        /// EncodedFileName is stored and compared independently of FileName; nothing here keeps the
        /// two consistent.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string EncodedFileName {
            get {
                return this.EncodedFileNameField;
            }
            set {
                if ((object.ReferenceEquals(this.EncodedFileNameField, value) != true)) {
                    this.EncodedFileNameField = value;
                    this.RaisePropertyChanged("EncodedFileName");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=5)]
        public System.DateTime Modified {
            get {
                return this.ModifiedField;
            }
            set {
                if ((this.ModifiedField.Equals(value) != true)) {
                    this.ModifiedField = value;
                    this.RaisePropertyChanged("Modified");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public ulong CRC {
            get {
                return this.CRCField;
            }
            set {
                // Plain numeric comparison: any different 64-bit value, including a change to or
                // from 0, raises PropertyChanged("CRC").
                if ((this.CRCField.Equals(value) != true)) {
                    this.CRCField = value;
                    this.RaisePropertyChanged("CRC");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same raise pattern as the other three classes; each class declares its own event and
        /// raiser, and there is no shared base type.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
