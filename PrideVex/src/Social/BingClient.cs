/*
 * Adapts an image search web service to the ImageSearchClient contract. The constructor sets the
 * base address and a subscription-key header on the inherited httpClient. Search and Trending each
 * build a query for animated images only and pass the reply to AzureSearchToImageSearch, which
 * maps it onto the shared ImageSearch page shape. Any kind other than GIF returns null without
 * sending a request.
 */
using BBLogLibraryCore;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http.Headers;
using static System.Net.Mime.MediaTypeNames;

namespace PrideVex.Social
{
    /// <summary>
    /// Holds the fields of one result item that are read here; the other fields of a reply item are
    /// not mapped.
    /// </summary>
    public class AzureImage
    {
        public string name;
        public string contentUrl;
        public string thumbnailUrl;
    }
    /// <summary>
    /// Holds one page of the service reply; value is the array of items, and it may be null.
    /// </summary>
    public class AzureSearch
    {
        public long totalEstimatedMatches;
        public long nextOffset;
        public long currentOffset;
        public AzureImage[] value;
    }

    public class AzureClient : ImageSearchClient
    {
        const string api_key = "<BING_SEARCH_API_KEY>";

        public AzureClient()
        {
            httpClient.BaseAddress = new Uri("https://api.cognitive.microsoft.com/bing/v7.0/images/");
            httpClient.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", api_key);
        }

        /// <summary>
        /// A null reply gives null, and a null value array gives an empty data array with count 0.
        /// Otherwise each item's thumbnailUrl becomes previewUrl and its contentUrl becomes url,
        /// and every other ImageSearchData field keeps its default. Example: 3 items at
        /// currentOffset 20 with 500 estimated matches give count 3, offset 20 and total_count 500.
        /// </summary>
        private ImageSearch AzureSearchToImageSearch(AzureSearch asearch)
        {
            ImageSearch res = null;
            if (asearch != null)
            {
                res = new ImageSearch();
                res.pagination = new ImageSearchPagination();
                res.pagination.count = asearch.value != null ? asearch.value.Count() : 0;
                res.pagination.offset = asearch.currentOffset;
                res.pagination.total_count = asearch.totalEstimatedMatches;
                res.data = new ImageSearchData[0];
                if (asearch.value != null)
                {
                    res.data = new ImageSearchData[asearch.value.Count()];
                    for (int i = 0; i < asearch.value.Count(); i++)
                    {
                        res.data[i] = new ImageSearchData();
                        AzureImage ai = asearch.value[i];
                        res.data[i].previewUrl = ai.thumbnailUrl;
                        res.data[i].url = ai.contentUrl;
                    }
                }
            }
            return res;
        }

        public override async Task<ImageSearch> Search(ImageSearchKind kind, string query, long count, long offset, CancellationToken? cancelToken = default)
        {
            if (kind != ImageSearchKind.GIF)
            {
                return null;
            }
            // Uri.EscapeDataString keeps spaces or '&' in the user's query from breaking the query
            // string.
            AzureSearch search = await GetAsync<AzureSearch>("search",
                $"q={Uri.EscapeDataString(query)}&count={count}&offset={offset}&imageType=AnimatedGif");
            return AzureSearchToImageSearch(search);
        }

        public override async Task<ImageSearch> Trending(ImageSearchKind kind, long count, long offset, CancellationToken? cancelToken = default)
        {
            if (kind != ImageSearchKind.GIF)
            {
                return null;
            }
            // Trending is a plain search for the literal term "gif", with the same paging and
            // image type as Search.
            AzureSearch search = await GetAsync<AzureSearch>("search",
                $"q=gif&count={count}&offset={offset}&imageType=AnimatedGif");
            return AzureSearchToImageSearch(search);
        }
    }
}
