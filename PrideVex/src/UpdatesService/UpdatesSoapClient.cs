namespace PrideVex.UpdatesService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class UpdatesSoapClient : System.ServiceModel.ClientBase<UpdatesSoap>, UpdatesSoap {
        
        public UpdatesSoapClient() {
        }
        
        public UpdatesSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UpdatesSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UpdatesSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UpdatesSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAdvertsResponse UpdatesSoap.GetAdverts(GetAdvertsRequest request) {
            return base.Channel.GetAdverts(request);
        }
        
        public string GetAdverts(string version, string lang) {
            GetAdvertsRequest inValue = new GetAdvertsRequest();
            inValue.Body = new GetAdvertsRequestBody();
            inValue.Body.version = version;
            inValue.Body.lang = lang;
            GetAdvertsResponse retVal = ((UpdatesSoap)(this)).GetAdverts(inValue);
            return retVal.Body.GetAdvertsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAdvertsResponse> UpdatesSoap.GetAdvertsAsync(GetAdvertsRequest request) {
            return base.Channel.GetAdvertsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAdvertsResponse> GetAdvertsAsync(string version, string lang) {
            GetAdvertsRequest inValue = new GetAdvertsRequest();
            inValue.Body = new GetAdvertsRequestBody();
            inValue.Body.version = version;
            inValue.Body.lang = lang;
            return ((UpdatesSoap)(this)).GetAdvertsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAdvertFilesResponse UpdatesSoap.GetAdvertFiles(GetAdvertFilesRequest request) {
            return base.Channel.GetAdvertFiles(request);
        }
        
        public string GetAdvertFiles(string version, string lang) {
            GetAdvertFilesRequest inValue = new GetAdvertFilesRequest();
            inValue.Body = new GetAdvertFilesRequestBody();
            inValue.Body.version = version;
            inValue.Body.lang = lang;
            GetAdvertFilesResponse retVal = ((UpdatesSoap)(this)).GetAdvertFiles(inValue);
            return retVal.Body.GetAdvertFilesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAdvertFilesResponse> UpdatesSoap.GetAdvertFilesAsync(GetAdvertFilesRequest request) {
            return base.Channel.GetAdvertFilesAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAdvertFilesResponse> GetAdvertFilesAsync(string version, string lang) {
            GetAdvertFilesRequest inValue = new GetAdvertFilesRequest();
            inValue.Body = new GetAdvertFilesRequestBody();
            inValue.Body.version = version;
            inValue.Body.lang = lang;
            return ((UpdatesSoap)(this)).GetAdvertFilesAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProductLastBuildResponse UpdatesSoap.GetProductLastBuild(GetProductLastBuildRequest request) {
            return base.Channel.GetProductLastBuild(request);
        }
        
        public bool GetProductLastBuild(string productName, bool release, bool forceUpdate, out string version, out string updateUrl) {
            GetProductLastBuildRequest inValue = new GetProductLastBuildRequest();
            inValue.Body = new GetProductLastBuildRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.release = release;
            inValue.Body.forceUpdate = forceUpdate;
            GetProductLastBuildResponse retVal = ((UpdatesSoap)(this)).GetProductLastBuild(inValue);
            version = retVal.Body.version;
            updateUrl = retVal.Body.updateUrl;
            return retVal.Body.GetProductLastBuildResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProductLastBuildResponse> UpdatesSoap.GetProductLastBuildAsync(GetProductLastBuildRequest request) {
            return base.Channel.GetProductLastBuildAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProductLastBuildResponse> GetProductLastBuildAsync(string productName, bool release, bool forceUpdate) {
            GetProductLastBuildRequest inValue = new GetProductLastBuildRequest();
            inValue.Body = new GetProductLastBuildRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.release = release;
            inValue.Body.forceUpdate = forceUpdate;
            return ((UpdatesSoap)(this)).GetProductLastBuildAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProductBuildsResponse UpdatesSoap.GetProductBuilds(GetProductBuildsRequest request) {
            return base.Channel.GetProductBuilds(request);
        }
        
        public BuildDetails[] GetProductBuilds(string productName, bool release) {
            GetProductBuildsRequest inValue = new GetProductBuildsRequest();
            inValue.Body = new GetProductBuildsRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.release = release;
            GetProductBuildsResponse retVal = ((UpdatesSoap)(this)).GetProductBuilds(inValue);
            return retVal.Body.GetProductBuildsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProductBuildsResponse> UpdatesSoap.GetProductBuildsAsync(GetProductBuildsRequest request) {
            return base.Channel.GetProductBuildsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProductBuildsResponse> GetProductBuildsAsync(string productName, bool release) {
            GetProductBuildsRequest inValue = new GetProductBuildsRequest();
            inValue.Body = new GetProductBuildsRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.release = release;
            return ((UpdatesSoap)(this)).GetProductBuildsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDownloadsCountResponse UpdatesSoap.GetDownloadsCount(GetDownloadsCountRequest request) {
            return base.Channel.GetDownloadsCount(request);
        }
        
        public int GetDownloadsCount(string productName, System.DateTime fromDate, System.DateTime toDate) {
            GetDownloadsCountRequest inValue = new GetDownloadsCountRequest();
            inValue.Body = new GetDownloadsCountRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.fromDate = fromDate;
            inValue.Body.toDate = toDate;
            GetDownloadsCountResponse retVal = ((UpdatesSoap)(this)).GetDownloadsCount(inValue);
            return retVal.Body.GetDownloadsCountResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetDownloadsCountResponse> UpdatesSoap.GetDownloadsCountAsync(GetDownloadsCountRequest request) {
            return base.Channel.GetDownloadsCountAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetDownloadsCountResponse> GetDownloadsCountAsync(string productName, System.DateTime fromDate, System.DateTime toDate) {
            GetDownloadsCountRequest inValue = new GetDownloadsCountRequest();
            inValue.Body = new GetDownloadsCountRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.fromDate = fromDate;
            inValue.Body.toDate = toDate;
            return ((UpdatesSoap)(this)).GetDownloadsCountAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadNewBuildResponse UpdatesSoap.UploadNewBuild(UploadNewBuildRequest request) {
            return base.Channel.UploadNewBuild(request);
        }
        
        public void UploadNewBuild(string productName, string version, int svnId, byte[] data, string fileName) {
            UploadNewBuildRequest inValue = new UploadNewBuildRequest();
            inValue.Body = new UploadNewBuildRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.version = version;
            inValue.Body.svnId = svnId;
            inValue.Body.data = data;
            inValue.Body.fileName = fileName;
            UploadNewBuildResponse retVal = ((UpdatesSoap)(this)).UploadNewBuild(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UploadNewBuildResponse> UpdatesSoap.UploadNewBuildAsync(UploadNewBuildRequest request) {
            return base.Channel.UploadNewBuildAsync(request);
        }
        
        public System.Threading.Tasks.Task<UploadNewBuildResponse> UploadNewBuildAsync(string productName, string version, int svnId, byte[] data, string fileName) {
            UploadNewBuildRequest inValue = new UploadNewBuildRequest();
            inValue.Body = new UploadNewBuildRequestBody();
            inValue.Body.productName = productName;
            inValue.Body.version = version;
            inValue.Body.svnId = svnId;
            inValue.Body.data = data;
            inValue.Body.fileName = fileName;
            return ((UpdatesSoap)(this)).UploadNewBuildAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProductUpdateTypeResponse UpdatesSoap.GetProductUpdateType(GetProductUpdateTypeRequest request) {
            return base.Channel.GetProductUpdateType(request);
        }
        
        public string GetProductUpdateType(string productName) {
            GetProductUpdateTypeRequest inValue = new GetProductUpdateTypeRequest();
            inValue.Body = new GetProductUpdateTypeRequestBody();
            inValue.Body.productName = productName;
            GetProductUpdateTypeResponse retVal = ((UpdatesSoap)(this)).GetProductUpdateType(inValue);
            return retVal.Body.GetProductUpdateTypeResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProductUpdateTypeResponse> UpdatesSoap.GetProductUpdateTypeAsync(GetProductUpdateTypeRequest request) {
            return base.Channel.GetProductUpdateTypeAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProductUpdateTypeResponse> GetProductUpdateTypeAsync(string productName) {
            GetProductUpdateTypeRequest inValue = new GetProductUpdateTypeRequest();
            inValue.Body = new GetProductUpdateTypeRequestBody();
            inValue.Body.productName = productName;
            return ((UpdatesSoap)(this)).GetProductUpdateTypeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IsBBProductResponse UpdatesSoap.IsBBProduct(IsBBProductRequest request) {
            return base.Channel.IsBBProduct(request);
        }
        
        public bool IsBBProduct(string productName) {
            IsBBProductRequest inValue = new IsBBProductRequest();
            inValue.Body = new IsBBProductRequestBody();
            inValue.Body.productName = productName;
            IsBBProductResponse retVal = ((UpdatesSoap)(this)).IsBBProduct(inValue);
            return retVal.Body.IsBBProductResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<IsBBProductResponse> UpdatesSoap.IsBBProductAsync(IsBBProductRequest request) {
            return base.Channel.IsBBProductAsync(request);
        }
        
        public System.Threading.Tasks.Task<IsBBProductResponse> IsBBProductAsync(string productName) {
            IsBBProductRequest inValue = new IsBBProductRequest();
            inValue.Body = new IsBBProductRequestBody();
            inValue.Body.productName = productName;
            return ((UpdatesSoap)(this)).IsBBProductAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProductInstallerResponse UpdatesSoap.GetProductInstaller(GetProductInstallerRequest request) {
            return base.Channel.GetProductInstaller(request);
        }
        
        public UpdateCheckDetails GetProductInstaller(string appXML, string productName) {
            GetProductInstallerRequest inValue = new GetProductInstallerRequest();
            inValue.Body = new GetProductInstallerRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            GetProductInstallerResponse retVal = ((UpdatesSoap)(this)).GetProductInstaller(inValue);
            return retVal.Body.GetProductInstallerResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProductInstallerResponse> UpdatesSoap.GetProductInstallerAsync(GetProductInstallerRequest request) {
            return base.Channel.GetProductInstallerAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProductInstallerResponse> GetProductInstallerAsync(string appXML, string productName) {
            GetProductInstallerRequest inValue = new GetProductInstallerRequest();
            inValue.Body = new GetProductInstallerRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            return ((UpdatesSoap)(this)).GetProductInstallerAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckForUpdateMsiAllVersionResponse UpdatesSoap.CheckForUpdateMsiAllVersion(CheckForUpdateMsiAllVersionRequest request) {
            return base.Channel.CheckForUpdateMsiAllVersion(request);
        }
        
        public UpdateCheckDetails CheckForUpdateMsiAllVersion(string appXML, string productName, string quality) {
            CheckForUpdateMsiAllVersionRequest inValue = new CheckForUpdateMsiAllVersionRequest();
            inValue.Body = new CheckForUpdateMsiAllVersionRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            CheckForUpdateMsiAllVersionResponse retVal = ((UpdatesSoap)(this)).CheckForUpdateMsiAllVersion(inValue);
            return retVal.Body.CheckForUpdateMsiAllVersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CheckForUpdateMsiAllVersionResponse> UpdatesSoap.CheckForUpdateMsiAllVersionAsync(CheckForUpdateMsiAllVersionRequest request) {
            return base.Channel.CheckForUpdateMsiAllVersionAsync(request);
        }
        
        public System.Threading.Tasks.Task<CheckForUpdateMsiAllVersionResponse> CheckForUpdateMsiAllVersionAsync(string appXML, string productName, string quality) {
            CheckForUpdateMsiAllVersionRequest inValue = new CheckForUpdateMsiAllVersionRequest();
            inValue.Body = new CheckForUpdateMsiAllVersionRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            return ((UpdatesSoap)(this)).CheckForUpdateMsiAllVersionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckForUpdateForDownloadsResponse UpdatesSoap.CheckForUpdateForDownloads(CheckForUpdateForDownloadsRequest request) {
            return base.Channel.CheckForUpdateForDownloads(request);
        }
        
        public UpdateCheckDetails CheckForUpdateForDownloads(string appXML, string productName, string quality) {
            CheckForUpdateForDownloadsRequest inValue = new CheckForUpdateForDownloadsRequest();
            inValue.Body = new CheckForUpdateForDownloadsRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            CheckForUpdateForDownloadsResponse retVal = ((UpdatesSoap)(this)).CheckForUpdateForDownloads(inValue);
            return retVal.Body.CheckForUpdateForDownloadsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CheckForUpdateForDownloadsResponse> UpdatesSoap.CheckForUpdateForDownloadsAsync(CheckForUpdateForDownloadsRequest request) {
            return base.Channel.CheckForUpdateForDownloadsAsync(request);
        }
        
        public System.Threading.Tasks.Task<CheckForUpdateForDownloadsResponse> CheckForUpdateForDownloadsAsync(string appXML, string productName, string quality) {
            CheckForUpdateForDownloadsRequest inValue = new CheckForUpdateForDownloadsRequest();
            inValue.Body = new CheckForUpdateForDownloadsRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            return ((UpdatesSoap)(this)).CheckForUpdateForDownloadsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckForUpdateMsiResponse UpdatesSoap.CheckForUpdateMsi(CheckForUpdateMsiRequest request) {
            return base.Channel.CheckForUpdateMsi(request);
        }
        
        public UpdateCheckDetails CheckForUpdateMsi(string appXML, string productName, string quality) {
            CheckForUpdateMsiRequest inValue = new CheckForUpdateMsiRequest();
            inValue.Body = new CheckForUpdateMsiRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            CheckForUpdateMsiResponse retVal = ((UpdatesSoap)(this)).CheckForUpdateMsi(inValue);
            return retVal.Body.CheckForUpdateMsiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CheckForUpdateMsiResponse> UpdatesSoap.CheckForUpdateMsiAsync(CheckForUpdateMsiRequest request) {
            return base.Channel.CheckForUpdateMsiAsync(request);
        }
        
        public System.Threading.Tasks.Task<CheckForUpdateMsiResponse> CheckForUpdateMsiAsync(string appXML, string productName, string quality) {
            CheckForUpdateMsiRequest inValue = new CheckForUpdateMsiRequest();
            inValue.Body = new CheckForUpdateMsiRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            return ((UpdatesSoap)(this)).CheckForUpdateMsiAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckForUpdateMsi_VCResponse UpdatesSoap.CheckForUpdateMsi_VC(CheckForUpdateMsi_VCRequest request) {
            return base.Channel.CheckForUpdateMsi_VC(request);
        }
        
        public UpdateCheckDetails CheckForUpdateMsi_VC(string appXML, string productName, string quality, ref int buildsCount) {
            CheckForUpdateMsi_VCRequest inValue = new CheckForUpdateMsi_VCRequest();
            inValue.Body = new CheckForUpdateMsi_VCRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            inValue.Body.buildsCount = buildsCount;
            CheckForUpdateMsi_VCResponse retVal = ((UpdatesSoap)(this)).CheckForUpdateMsi_VC(inValue);
            buildsCount = retVal.Body.buildsCount;
            return retVal.Body.CheckForUpdateMsi_VCResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CheckForUpdateMsi_VCResponse> UpdatesSoap.CheckForUpdateMsi_VCAsync(CheckForUpdateMsi_VCRequest request) {
            return base.Channel.CheckForUpdateMsi_VCAsync(request);
        }
        
        public System.Threading.Tasks.Task<CheckForUpdateMsi_VCResponse> CheckForUpdateMsi_VCAsync(string appXML, string productName, string quality, int buildsCount) {
            CheckForUpdateMsi_VCRequest inValue = new CheckForUpdateMsi_VCRequest();
            inValue.Body = new CheckForUpdateMsi_VCRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            inValue.Body.buildsCount = buildsCount;
            return ((UpdatesSoap)(this)).CheckForUpdateMsi_VCAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckForUpdate_FilesListResponse UpdatesSoap.CheckForUpdate_FilesList(CheckForUpdate_FilesListRequest request) {
            return base.Channel.CheckForUpdate_FilesList(request);
        }
        
        public UpdateCheckDetails CheckForUpdate_FilesList(string appXML, string productName, string quality, FileDetails[] clientFiles) {
            CheckForUpdate_FilesListRequest inValue = new CheckForUpdate_FilesListRequest();
            inValue.Body = new CheckForUpdate_FilesListRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            inValue.Body.clientFiles = clientFiles;
            CheckForUpdate_FilesListResponse retVal = ((UpdatesSoap)(this)).CheckForUpdate_FilesList(inValue);
            return retVal.Body.CheckForUpdate_FilesListResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CheckForUpdate_FilesListResponse> UpdatesSoap.CheckForUpdate_FilesListAsync(CheckForUpdate_FilesListRequest request) {
            return base.Channel.CheckForUpdate_FilesListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CheckForUpdate_FilesListResponse> CheckForUpdate_FilesListAsync(string appXML, string productName, string quality, FileDetails[] clientFiles) {
            CheckForUpdate_FilesListRequest inValue = new CheckForUpdate_FilesListRequest();
            inValue.Body = new CheckForUpdate_FilesListRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.productName = productName;
            inValue.Body.quality = quality;
            inValue.Body.clientFiles = clientFiles;
            return ((UpdatesSoap)(this)).CheckForUpdate_FilesListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateDownloadsInfoResponse UpdatesSoap.UpdateDownloadsInfo(UpdateDownloadsInfoRequest request) {
            return base.Channel.UpdateDownloadsInfo(request);
        }
        
        public long UpdateDownloadsInfo(string xml, string app) {
            UpdateDownloadsInfoRequest inValue = new UpdateDownloadsInfoRequest();
            inValue.Body = new UpdateDownloadsInfoRequestBody();
            inValue.Body.xml = xml;
            inValue.Body.app = app;
            UpdateDownloadsInfoResponse retVal = ((UpdatesSoap)(this)).UpdateDownloadsInfo(inValue);
            return retVal.Body.UpdateDownloadsInfoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UpdateDownloadsInfoResponse> UpdatesSoap.UpdateDownloadsInfoAsync(UpdateDownloadsInfoRequest request) {
            return base.Channel.UpdateDownloadsInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<UpdateDownloadsInfoResponse> UpdateDownloadsInfoAsync(string xml, string app) {
            UpdateDownloadsInfoRequest inValue = new UpdateDownloadsInfoRequest();
            inValue.Body = new UpdateDownloadsInfoRequestBody();
            inValue.Body.xml = xml;
            inValue.Body.app = app;
            return ((UpdatesSoap)(this)).UpdateDownloadsInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterUserResponse UpdatesSoap.RegisterUser(RegisterUserRequest request) {
            return base.Channel.RegisterUser(request);
        }
        
        public void RegisterUser(string appXML, UserDetails userDetails) {
            RegisterUserRequest inValue = new RegisterUserRequest();
            inValue.Body = new RegisterUserRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.userDetails = userDetails;
            RegisterUserResponse retVal = ((UpdatesSoap)(this)).RegisterUser(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegisterUserResponse> UpdatesSoap.RegisterUserAsync(RegisterUserRequest request) {
            return base.Channel.RegisterUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<RegisterUserResponse> RegisterUserAsync(string appXML, UserDetails userDetails) {
            RegisterUserRequest inValue = new RegisterUserRequest();
            inValue.Body = new RegisterUserRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.userDetails = userDetails;
            return ((UpdatesSoap)(this)).RegisterUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterNewUserResponse UpdatesSoap.RegisterNewUser(RegisterNewUserRequest request) {
            return base.Channel.RegisterNewUser(request);
        }
        
        public void RegisterNewUser(string appXML, UserDetails userDetails, string product) {
            RegisterNewUserRequest inValue = new RegisterNewUserRequest();
            inValue.Body = new RegisterNewUserRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.userDetails = userDetails;
            inValue.Body.product = product;
            RegisterNewUserResponse retVal = ((UpdatesSoap)(this)).RegisterNewUser(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegisterNewUserResponse> UpdatesSoap.RegisterNewUserAsync(RegisterNewUserRequest request) {
            return base.Channel.RegisterNewUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<RegisterNewUserResponse> RegisterNewUserAsync(string appXML, UserDetails userDetails, string product) {
            RegisterNewUserRequest inValue = new RegisterNewUserRequest();
            inValue.Body = new RegisterNewUserRequestBody();
            inValue.Body.appXML = appXML;
            inValue.Body.userDetails = userDetails;
            inValue.Body.product = product;
            return ((UpdatesSoap)(this)).RegisterNewUserAsync(inValue);
        }
    }
}
