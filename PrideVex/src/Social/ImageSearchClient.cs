/*
 * Defines the page shape shared by image search sources and the abstract client they derive from.
 * ImageSearch holds one page of ImageSearchData plus pagination counters. ImageSearchData offers
 * many optional URL and size fields, and a source fills only what it has; AzureClient, for
 * example, sets just previewUrl and url.
 */
using BBLogLibraryCore;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Serialization;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using static System.Net.Mime.MediaTypeNames;

namespace PrideVex.Social
{
    /// <summary>
    /// As AzureClient fills it, count is the number of items in data, offset is the position of the
    /// first one, and total_count is the service's estimate of all matches.
    /// </summary>
    public class ImageSearchPagination
    {
        public long count { get; set; }
        public long offset { get; set; }
        public long total_count { get; set; }
    }

    public class ImageSearchData
    {
        public string preview { get; set; }
        public string previewUrl { get; set; }
        public string url { get; set; }
        public string original { get; set; }
        public string fixed_height { get; set; }
        public string fixed_height_small { get; set; }
        public string fixed_width { get; set; }
        public string fixed_width_small { get; set; }
        public string resized_previewUrl { get; set; }
        public long id { get; set; }
        public int previewWidth { get; set; }
        public int previewHeight { get; set; }
    }

    public class ImageSearch
    {
        public ImageSearchPagination pagination { get; set; }
        public ImageSearchData[] data { get; set; }
    }

    /// <summary>
    /// Base of the image search sources: both calls return one page of results, or null when the
    /// request failed.
    /// </summary>
    public abstract class ImageSearchClient : RESTClient
    {
        /// <summary>
        /// count and offset select the page, and kind selects the image type. AzureClient returns
        /// null for any kind it does not serve.
        /// </summary>
        public abstract Task<ImageSearch> Search(ImageSearchKind kind, string query, long count, long offset, CancellationToken? cancelToken = null);

        public abstract Task<ImageSearch> Trending(ImageSearchKind kind, long count, long offset, CancellationToken? cancelToken = null);
    }
}
