/*
 * Enums for image generation: error codes, a numbered state where the negative values mark
 * cancellation and error, and a separate status list.
 */
using System.Net.Http;
using BBLogLibraryCore;
using System.Runtime.ExceptionServices;
using System.Diagnostics;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace PrideVex.Social
{
    public enum ImageGenerationErrorCodes
    {
        Success,
        BadParameters,
        BadLicense,
        LeonardoAIError,
        NotEnoughCredits,
    }
    public enum ImageGenerationState
    {
        /// <summary>
        /// Both failure outcomes are negative, so a state below zero stands for either one.
        /// </summary>
        Cancelled = -2,
        Error = -1,
        Upload = 0,
        Process = 1,
        Completed = 2,
        Removed = 3,
    }
    public enum ImageGenerationStatus
    {
        Uploading,
        Processing,
        Completed,
        Error,
        NotEnoughCredits,
        Cancelled
    }

}
