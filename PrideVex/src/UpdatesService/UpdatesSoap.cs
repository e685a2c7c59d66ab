using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PrideVex.UpdatesService {
    
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="UpdatesService.UpdatesSoap")]
    public interface UpdatesSoap {
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetAdverts", ReplyAction="*")]
        GetAdvertsResponse GetAdverts(GetAdvertsRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetAdverts", ReplyAction="*")]
        Task<GetAdvertsResponse> GetAdvertsAsync(GetAdvertsRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetAdvertFiles", ReplyAction="*")]
        GetAdvertFilesResponse GetAdvertFiles(GetAdvertFilesRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetAdvertFiles", ReplyAction="*")]
        Task<GetAdvertFilesResponse> GetAdvertFilesAsync(GetAdvertFilesRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductLastBuild", ReplyAction="*")]
        GetProductLastBuildResponse GetProductLastBuild(GetProductLastBuildRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductLastBuild", ReplyAction="*")]
        Task<GetProductLastBuildResponse> GetProductLastBuildAsync(GetProductLastBuildRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductBuilds", ReplyAction="*")]
        GetProductBuildsResponse GetProductBuilds(GetProductBuildsRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductBuilds", ReplyAction="*")]
        Task<GetProductBuildsResponse> GetProductBuildsAsync(GetProductBuildsRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetDownloadsCount", ReplyAction="*")]
        GetDownloadsCountResponse GetDownloadsCount(GetDownloadsCountRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetDownloadsCount", ReplyAction="*")]
        Task<GetDownloadsCountResponse> GetDownloadsCountAsync(GetDownloadsCountRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/UploadNewBuild", ReplyAction="*")]
        UploadNewBuildResponse UploadNewBuild(UploadNewBuildRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/UploadNewBuild", ReplyAction="*")]
        Task<UploadNewBuildResponse> UploadNewBuildAsync(UploadNewBuildRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductUpdateType", ReplyAction="*")]
        GetProductUpdateTypeResponse GetProductUpdateType(GetProductUpdateTypeRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductUpdateType", ReplyAction="*")]
        Task<GetProductUpdateTypeResponse> GetProductUpdateTypeAsync(GetProductUpdateTypeRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/IsBBProduct", ReplyAction="*")]
        IsBBProductResponse IsBBProduct(IsBBProductRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/IsBBProduct", ReplyAction="*")]
        Task<IsBBProductResponse> IsBBProductAsync(IsBBProductRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductInstaller", ReplyAction="*")]
        GetProductInstallerResponse GetProductInstaller(GetProductInstallerRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/GetProductInstaller", ReplyAction="*")]
        Task<GetProductInstallerResponse> GetProductInstallerAsync(GetProductInstallerRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateMsiAllVersion", ReplyAction="*")]
        CheckForUpdateMsiAllVersionResponse CheckForUpdateMsiAllVersion(CheckForUpdateMsiAllVersionRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateMsiAllVersion", ReplyAction="*")]
        Task<CheckForUpdateMsiAllVersionResponse> CheckForUpdateMsiAllVersionAsync(CheckForUpdateMsiAllVersionRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateForDownloads", ReplyAction="*")]
        CheckForUpdateForDownloadsResponse CheckForUpdateForDownloads(CheckForUpdateForDownloadsRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateForDownloads", ReplyAction="*")]
        Task<CheckForUpdateForDownloadsResponse> CheckForUpdateForDownloadsAsync(CheckForUpdateForDownloadsRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateMsi", ReplyAction="*")]
        CheckForUpdateMsiResponse CheckForUpdateMsi(CheckForUpdateMsiRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateMsi", ReplyAction="*")]
        Task<CheckForUpdateMsiResponse> CheckForUpdateMsiAsync(CheckForUpdateMsiRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateMsi_VC", ReplyAction="*")]
        CheckForUpdateMsi_VCResponse CheckForUpdateMsi_VC(CheckForUpdateMsi_VCRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdateMsi_VC", ReplyAction="*")]
        Task<CheckForUpdateMsi_VCResponse> CheckForUpdateMsi_VCAsync(CheckForUpdateMsi_VCRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdate_FilesList", ReplyAction="*")]
        CheckForUpdate_FilesListResponse CheckForUpdate_FilesList(CheckForUpdate_FilesListRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/CheckForUpdate_FilesList", ReplyAction="*")]
        Task<CheckForUpdate_FilesListResponse> CheckForUpdate_FilesListAsync(CheckForUpdate_FilesListRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/UpdateDownloadsInfo", ReplyAction="*")]
        UpdateDownloadsInfoResponse UpdateDownloadsInfo(UpdateDownloadsInfoRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/UpdateDownloadsInfo", ReplyAction="*")]
        Task<UpdateDownloadsInfoResponse> UpdateDownloadsInfoAsync(UpdateDownloadsInfoRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/RegisterUser", ReplyAction="*")]
        RegisterUserResponse RegisterUser(RegisterUserRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/RegisterUser", ReplyAction="*")]
        Task<RegisterUserResponse> RegisterUserAsync(RegisterUserRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/RegisterNewUser", ReplyAction="*")]
        RegisterNewUserResponse RegisterNewUser(RegisterNewUserRequest request);
        
        // CODEGEN: Generating message contract since element name request from namespace http://tempuri.org/ is not marked nillable
        [OperationContractAttribute(Action="http://tempuri.org/RegisterNewUser", ReplyAction="*")]
        Task<RegisterNewUserResponse> RegisterNewUserAsync(RegisterNewUserRequest request);
    }
}
