namespace PrideVex.UpdatesService {
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;

    // Message contracts of the UpdatesSoap operations: each request and response wraps a body
    // whose fields are the operation's parameters, in the order the service declares them.

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAdvertsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAdverts", Namespace="http://tempuri.org/", Order=0)]
        public GetAdvertsRequestBody Body;
        
        public GetAdvertsRequest() {
        }
        
        public GetAdvertsRequest(GetAdvertsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetAdvertsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string version;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string lang;
        
        public GetAdvertsRequestBody() {
        }
        
        public GetAdvertsRequestBody(string version, string lang) {
            this.version = version;
            this.lang = lang;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAdvertsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAdvertsResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetAdvertsResponseBody Body;
        
        public GetAdvertsResponse() {
        }
        
        public GetAdvertsResponse(GetAdvertsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetAdvertsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetAdvertsResult;
        
        public GetAdvertsResponseBody() {
        }
        
        public GetAdvertsResponseBody(string GetAdvertsResult) {
            this.GetAdvertsResult = GetAdvertsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAdvertFilesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAdvertFiles", Namespace="http://tempuri.org/", Order=0)]
        public GetAdvertFilesRequestBody Body;
        
        public GetAdvertFilesRequest() {
        }
        
        public GetAdvertFilesRequest(GetAdvertFilesRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetAdvertFilesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string version;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string lang;
        
        public GetAdvertFilesRequestBody() {
        }
        
        public GetAdvertFilesRequestBody(string version, string lang) {
            this.version = version;
            this.lang = lang;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAdvertFilesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAdvertFilesResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetAdvertFilesResponseBody Body;
        
        public GetAdvertFilesResponse() {
        }
        
        public GetAdvertFilesResponse(GetAdvertFilesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetAdvertFilesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetAdvertFilesResult;
        
        public GetAdvertFilesResponseBody() {
        }
        
        public GetAdvertFilesResponseBody(string GetAdvertFilesResult) {
            this.GetAdvertFilesResult = GetAdvertFilesResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductLastBuildRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductLastBuild", Namespace="http://tempuri.org/", Order=0)]
        public GetProductLastBuildRequestBody Body;
        
        public GetProductLastBuildRequest() {
        }
        
        public GetProductLastBuildRequest(GetProductLastBuildRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductLastBuildRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool release;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool forceUpdate;
        
        public GetProductLastBuildRequestBody() {
        }
        
        public GetProductLastBuildRequestBody(string productName, bool release, bool forceUpdate) {
            this.productName = productName;
            this.release = release;
            this.forceUpdate = forceUpdate;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductLastBuildResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductLastBuildResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetProductLastBuildResponseBody Body;
        
        public GetProductLastBuildResponse() {
        }
        
        public GetProductLastBuildResponse(GetProductLastBuildResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductLastBuildResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool GetProductLastBuildResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string version;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string updateUrl;
        
        public GetProductLastBuildResponseBody() {
        }
        
        public GetProductLastBuildResponseBody(bool GetProductLastBuildResult, string version, string updateUrl) {
            this.GetProductLastBuildResult = GetProductLastBuildResult;
            this.version = version;
            this.updateUrl = updateUrl;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductBuildsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductBuilds", Namespace="http://tempuri.org/", Order=0)]
        public GetProductBuildsRequestBody Body;
        
        public GetProductBuildsRequest() {
        }
        
        public GetProductBuildsRequest(GetProductBuildsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductBuildsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool release;
        
        public GetProductBuildsRequestBody() {
        }
        
        public GetProductBuildsRequestBody(string productName, bool release) {
            this.productName = productName;
            this.release = release;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductBuildsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductBuildsResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetProductBuildsResponseBody Body;
        
        public GetProductBuildsResponse() {
        }
        
        public GetProductBuildsResponse(GetProductBuildsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductBuildsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BuildDetails[] GetProductBuildsResult;
        
        public GetProductBuildsResponseBody() {
        }
        
        public GetProductBuildsResponseBody(BuildDetails[] GetProductBuildsResult) {
            this.GetProductBuildsResult = GetProductBuildsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDownloadsCountRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDownloadsCount", Namespace="http://tempuri.org/", Order=0)]
        public GetDownloadsCountRequestBody Body;
        
        public GetDownloadsCountRequest() {
        }
        
        public GetDownloadsCountRequest(GetDownloadsCountRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetDownloadsCountRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime fromDate;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.DateTime toDate;
        
        public GetDownloadsCountRequestBody() {
        }
        
        public GetDownloadsCountRequestBody(string productName, System.DateTime fromDate, System.DateTime toDate) {
            this.productName = productName;
            this.fromDate = fromDate;
            this.toDate = toDate;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDownloadsCountResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDownloadsCountResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetDownloadsCountResponseBody Body;
        
        public GetDownloadsCountResponse() {
        }
        
        public GetDownloadsCountResponse(GetDownloadsCountResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetDownloadsCountResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int GetDownloadsCountResult;
        
        public GetDownloadsCountResponseBody() {
        }
        
        public GetDownloadsCountResponseBody(int GetDownloadsCountResult) {
            this.GetDownloadsCountResult = GetDownloadsCountResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadNewBuildRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadNewBuild", Namespace="http://tempuri.org/", Order=0)]
        public UploadNewBuildRequestBody Body;
        
        public UploadNewBuildRequest() {
        }
        
        public UploadNewBuildRequest(UploadNewBuildRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class UploadNewBuildRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string version;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int svnId;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public byte[] data;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string fileName;
        
        public UploadNewBuildRequestBody() {
        }
        
        public UploadNewBuildRequestBody(string productName, string version, int svnId, byte[] data, string fileName) {
            this.productName = productName;
            this.version = version;
            this.svnId = svnId;
            this.data = data;
            this.fileName = fileName;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadNewBuildResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadNewBuildResponse", Namespace="http://tempuri.org/", Order=0)]
        public UploadNewBuildResponseBody Body;
        
        public UploadNewBuildResponse() {
        }
        
        public UploadNewBuildResponse(UploadNewBuildResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class UploadNewBuildResponseBody {
        
        public UploadNewBuildResponseBody() {
        }
            }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductUpdateTypeRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductUpdateType", Namespace="http://tempuri.org/", Order=0)]
        public GetProductUpdateTypeRequestBody Body;
        
        public GetProductUpdateTypeRequest() {
        }
        
        public GetProductUpdateTypeRequest(GetProductUpdateTypeRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductUpdateTypeRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productName;
        
        public GetProductUpdateTypeRequestBody() {
        }
        
        public GetProductUpdateTypeRequestBody(string productName) {
            this.productName = productName;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductUpdateTypeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductUpdateTypeResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetProductUpdateTypeResponseBody Body;
        
        public GetProductUpdateTypeResponse() {
        }
        
        public GetProductUpdateTypeResponse(GetProductUpdateTypeResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductUpdateTypeResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetProductUpdateTypeResult;
        
        public GetProductUpdateTypeResponseBody() {
        }
        
        public GetProductUpdateTypeResponseBody(string GetProductUpdateTypeResult) {
            this.GetProductUpdateTypeResult = GetProductUpdateTypeResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class IsBBProductRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="IsBBProduct", Namespace="http://tempuri.org/", Order=0)]
        public IsBBProductRequestBody Body;
        
        public IsBBProductRequest() {
        }
        
        public IsBBProductRequest(IsBBProductRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class IsBBProductRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string productName;
        
        public IsBBProductRequestBody() {
        }
        
        public IsBBProductRequestBody(string productName) {
            this.productName = productName;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class IsBBProductResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="IsBBProductResponse", Namespace="http://tempuri.org/", Order=0)]
        public IsBBProductResponseBody Body;
        
        public IsBBProductResponse() {
        }
        
        public IsBBProductResponse(IsBBProductResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class IsBBProductResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool IsBBProductResult;
        
        public IsBBProductResponseBody() {
        }
        
        public IsBBProductResponseBody(bool IsBBProductResult) {
            this.IsBBProductResult = IsBBProductResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductInstallerRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductInstaller", Namespace="http://tempuri.org/", Order=0)]
        public GetProductInstallerRequestBody Body;
        
        public GetProductInstallerRequest() {
        }
        
        public GetProductInstallerRequest(GetProductInstallerRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductInstallerRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productName;
        
        public GetProductInstallerRequestBody() {
        }
        
        public GetProductInstallerRequestBody(string appXML, string productName) {
            this.appXML = appXML;
            this.productName = productName;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductInstallerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductInstallerResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetProductInstallerResponseBody Body;
        
        public GetProductInstallerResponse() {
        }
        
        public GetProductInstallerResponse(GetProductInstallerResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class GetProductInstallerResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public UpdateCheckDetails GetProductInstallerResult;
        
        public GetProductInstallerResponseBody() {
        }
        
        public GetProductInstallerResponseBody(UpdateCheckDetails GetProductInstallerResult) {
            this.GetProductInstallerResult = GetProductInstallerResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateMsiAllVersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateMsiAllVersion", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateMsiAllVersionRequestBody Body;
        
        public CheckForUpdateMsiAllVersionRequest() {
        }
        
        public CheckForUpdateMsiAllVersionRequest(CheckForUpdateMsiAllVersionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateMsiAllVersionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string quality;
        
        public CheckForUpdateMsiAllVersionRequestBody() {
        }
        
        public CheckForUpdateMsiAllVersionRequestBody(string appXML, string productName, string quality) {
            this.appXML = appXML;
            this.productName = productName;
            this.quality = quality;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateMsiAllVersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateMsiAllVersionResponse", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateMsiAllVersionResponseBody Body;
        
        public CheckForUpdateMsiAllVersionResponse() {
        }
        
        public CheckForUpdateMsiAllVersionResponse(CheckForUpdateMsiAllVersionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateMsiAllVersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public UpdateCheckDetails CheckForUpdateMsiAllVersionResult;
        
        public CheckForUpdateMsiAllVersionResponseBody() {
        }
        
        public CheckForUpdateMsiAllVersionResponseBody(UpdateCheckDetails CheckForUpdateMsiAllVersionResult) {
            this.CheckForUpdateMsiAllVersionResult = CheckForUpdateMsiAllVersionResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateForDownloadsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateForDownloads", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateForDownloadsRequestBody Body;
        
        public CheckForUpdateForDownloadsRequest() {
        }
        
        public CheckForUpdateForDownloadsRequest(CheckForUpdateForDownloadsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateForDownloadsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string quality;
        
        public CheckForUpdateForDownloadsRequestBody() {
        }
        
        public CheckForUpdateForDownloadsRequestBody(string appXML, string productName, string quality) {
            this.appXML = appXML;
            this.productName = productName;
            this.quality = quality;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateForDownloadsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateForDownloadsResponse", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateForDownloadsResponseBody Body;
        
        public CheckForUpdateForDownloadsResponse() {
        }
        
        public CheckForUpdateForDownloadsResponse(CheckForUpdateForDownloadsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateForDownloadsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public UpdateCheckDetails CheckForUpdateForDownloadsResult;
        
        public CheckForUpdateForDownloadsResponseBody() {
        }
        
        public CheckForUpdateForDownloadsResponseBody(UpdateCheckDetails CheckForUpdateForDownloadsResult) {
            this.CheckForUpdateForDownloadsResult = CheckForUpdateForDownloadsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateMsiRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateMsi", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateMsiRequestBody Body;
        
        public CheckForUpdateMsiRequest() {
        }
        
        public CheckForUpdateMsiRequest(CheckForUpdateMsiRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateMsiRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string quality;
        
        public CheckForUpdateMsiRequestBody() {
        }
        
        public CheckForUpdateMsiRequestBody(string appXML, string productName, string quality) {
            this.appXML = appXML;
            this.productName = productName;
            this.quality = quality;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateMsiResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateMsiResponse", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateMsiResponseBody Body;
        
        public CheckForUpdateMsiResponse() {
        }
        
        public CheckForUpdateMsiResponse(CheckForUpdateMsiResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateMsiResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public UpdateCheckDetails CheckForUpdateMsiResult;
        
        public CheckForUpdateMsiResponseBody() {
        }
        
        public CheckForUpdateMsiResponseBody(UpdateCheckDetails CheckForUpdateMsiResult) {
            this.CheckForUpdateMsiResult = CheckForUpdateMsiResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateMsi_VCRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateMsi_VC", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateMsi_VCRequestBody Body;
        
        public CheckForUpdateMsi_VCRequest() {
        }
        
        public CheckForUpdateMsi_VCRequest(CheckForUpdateMsi_VCRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateMsi_VCRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string quality;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int buildsCount;
        
        public CheckForUpdateMsi_VCRequestBody() {
        }
        
        public CheckForUpdateMsi_VCRequestBody(string appXML, string productName, string quality, int buildsCount) {
            this.appXML = appXML;
            this.productName = productName;
            this.quality = quality;
            this.buildsCount = buildsCount;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdateMsi_VCResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdateMsi_VCResponse", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdateMsi_VCResponseBody Body;
        
        public CheckForUpdateMsi_VCResponse() {
        }
        
        public CheckForUpdateMsi_VCResponse(CheckForUpdateMsi_VCResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdateMsi_VCResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public UpdateCheckDetails CheckForUpdateMsi_VCResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int buildsCount;
        
        public CheckForUpdateMsi_VCResponseBody() {
        }
        
        public CheckForUpdateMsi_VCResponseBody(UpdateCheckDetails CheckForUpdateMsi_VCResult, int buildsCount) {
            this.CheckForUpdateMsi_VCResult = CheckForUpdateMsi_VCResult;
            this.buildsCount = buildsCount;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdate_FilesListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdate_FilesList", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdate_FilesListRequestBody Body;
        
        public CheckForUpdate_FilesListRequest() {
        }
        
        public CheckForUpdate_FilesListRequest(CheckForUpdate_FilesListRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdate_FilesListRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string quality;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public FileDetails[] clientFiles;
        
        public CheckForUpdate_FilesListRequestBody() {
        }
        
        public CheckForUpdate_FilesListRequestBody(string appXML, string productName, string quality, FileDetails[] clientFiles) {
            this.appXML = appXML;
            this.productName = productName;
            this.quality = quality;
            this.clientFiles = clientFiles;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForUpdate_FilesListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdate_FilesListResponse", Namespace="http://tempuri.org/", Order=0)]
        public CheckForUpdate_FilesListResponseBody Body;
        
        public CheckForUpdate_FilesListResponse() {
        }
        
        public CheckForUpdate_FilesListResponse(CheckForUpdate_FilesListResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class CheckForUpdate_FilesListResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public UpdateCheckDetails CheckForUpdate_FilesListResult;
        
        public CheckForUpdate_FilesListResponseBody() {
        }
        
        public CheckForUpdate_FilesListResponseBody(UpdateCheckDetails CheckForUpdate_FilesListResult) {
            this.CheckForUpdate_FilesListResult = CheckForUpdate_FilesListResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UpdateDownloadsInfoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UpdateDownloadsInfo", Namespace="http://tempuri.org/", Order=0)]
        public UpdateDownloadsInfoRequestBody Body;
        
        public UpdateDownloadsInfoRequest() {
        }
        
        public UpdateDownloadsInfoRequest(UpdateDownloadsInfoRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class UpdateDownloadsInfoRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string xml;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string app;
        
        public UpdateDownloadsInfoRequestBody() {
        }
        
        public UpdateDownloadsInfoRequestBody(string xml, string app) {
            this.xml = xml;
            this.app = app;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UpdateDownloadsInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UpdateDownloadsInfoResponse", Namespace="http://tempuri.org/", Order=0)]
        public UpdateDownloadsInfoResponseBody Body;
        
        public UpdateDownloadsInfoResponse() {
        }
        
        public UpdateDownloadsInfoResponse(UpdateDownloadsInfoResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class UpdateDownloadsInfoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long UpdateDownloadsInfoResult;
        
        public UpdateDownloadsInfoResponseBody() {
        }
        
        public UpdateDownloadsInfoResponseBody(long UpdateDownloadsInfoResult) {
            this.UpdateDownloadsInfoResult = UpdateDownloadsInfoResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RegisterUserRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RegisterUser", Namespace="http://tempuri.org/", Order=0)]
        public RegisterUserRequestBody Body;
        
        public RegisterUserRequest() {
        }
        
        public RegisterUserRequest(RegisterUserRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class RegisterUserRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public UserDetails userDetails;
        
        public RegisterUserRequestBody() {
        }
        
        public RegisterUserRequestBody(string appXML, UserDetails userDetails) {
            this.appXML = appXML;
            this.userDetails = userDetails;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RegisterUserResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RegisterUserResponse", Namespace="http://tempuri.org/", Order=0)]
        public RegisterUserResponseBody Body;
        
        public RegisterUserResponse() {
        }
        
        public RegisterUserResponse(RegisterUserResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class RegisterUserResponseBody {
        
        public RegisterUserResponseBody() {
        }
            }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RegisterNewUserRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RegisterNewUser", Namespace="http://tempuri.org/", Order=0)]
        public RegisterNewUserRequestBody Body;
        
        public RegisterNewUserRequest() {
        }
        
        public RegisterNewUserRequest(RegisterNewUserRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class RegisterNewUserRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string appXML;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public UserDetails userDetails;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string product;
        
        public RegisterNewUserRequestBody() {
        }
        
        public RegisterNewUserRequestBody(string appXML, UserDetails userDetails, string product) {
            this.appXML = appXML;
            this.userDetails = userDetails;
            this.product = product;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RegisterNewUserResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RegisterNewUserResponse", Namespace="http://tempuri.org/", Order=0)]
        public RegisterNewUserResponseBody Body;
        
        public RegisterNewUserResponse() {
        }
        
        public RegisterNewUserResponse(RegisterNewUserResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class RegisterNewUserResponseBody {
        
        public RegisterNewUserResponseBody() {
        }
            }

    /// <summary>
    /// User record of RegisterUser and RegisterNewUser. The proxy carries no field list for it;
    /// whatever the service sends is kept in ExtensionData.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="UserDetails", Namespace="http://tempuri.org/")]
    [global::System.SerializableAttribute()]
    public class UserDetails : object, global::System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
