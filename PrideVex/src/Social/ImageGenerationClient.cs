/*
 * Holds the image generation enums: the error codes and job states found in service replies, and
 * the status that GenerateImage reports to callers and progress listeners.
 */
using System.Net.Http;

namespace PrideVex.Social
{
    public enum ImageGenerationErrorCodes
    {
        Success = 0,
        BadParameters = 1,
        BadLicense = 2,
        InitImageUnsupportedExt = 3,
        NotEnoughCredits = 4,
        BadRequest = 5,
        ServerError = 6,
        ServiceBusy = 7,
    }

    public enum ImageGenerationState
    {
        Error = -1,
        Process = 0,
        Completed = 1,
    }

    public enum ImageGenerationStatus
    {
        Completed = 0,
        Cancelled = 1,
        Uploading = 2,
        Error = 3,
        NotEnoughCredits = 4,
        Processing = 5
    }
}
