/*
 * Maps Giphy's JSON search and trending responses onto the app's shared ImageSearch shape.
 * GiphyClient overrides each HTTP helper from ImageSearchClient so that the query string it
 * receives gets the api_key parameter appended before the base implementation is called. Search
 * and Trending pick the stickers or gifs endpoint from the kind, format limit and offset, await a
 * typed GiphySearch, and pass it to GiphySearchToImageSearch. That method copies pagination and
 * builds one ImageSearchData per usable item, taking the preview from the smallest rendition that
 * has a url.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using BBLogLibraryCore;

namespace PrideVex.Social {

    // Pagination type for results from Giphy
    public class GiphyPagination {
        /// <summary>
        /// Copied unchanged into ImageSearchPagination.total_count by GiphySearchToImageSearch.
        /// </summary>
        public long total_count;
        public long count;
        /// <summary>
        /// Search and Trending send their offset argument under this name, and the value read back
        /// here is copied into the common pagination.
        /// </summary>
        public long offset;
    }

    // Giphy image type
    public class GiphyImage {
        /// <summary>
        /// An empty or whitespace url makes GiphySearchToImageSearch treat the small and
        /// fixed-width renditions as absent and fall back to the next one.
        /// </summary>
        public string url;
        public int width;
        public int height;
    }

    // Giphy images section with Preview and Original
    public class GiphyImages {
        /// <summary>
        /// Always used for ImageSearchData.url and as the last preview fallback, so if it is null
        /// the item throws, is logged and is dropped.
        /// </summary>
        public GiphyImage original;
        /// <summary>
        /// Second choice for the preview, used only when fixed_width_small is null or has a blank
        /// url.
        /// </summary>
        public GiphyImage fixed_width;
        public GiphyImage fixed_width_small;
    }

    // Giphy data section
    public class GiphyData {
        /// <summary>
        /// If this is null, reading any rendition throws inside the conversion loop, so only that
        /// item is logged and skipped rather than the whole result failing.
        /// </summary>
        public GiphyImages images;
    }

    // Giphy search result type
    public class GiphySearch {
        /// <summary>
        /// A null array yields an empty data array in the converted result, not null.
        /// </summary>
        public GiphyData[] data;
        public GiphyPagination pagination;
    }


    // [ImageSearchClient] Giphy image search client (https://developers.giphy.com/docs/optional-settings/#rating)
    public class GiphyClient : ImageSearchClient {

        // Giphy
        const string api_key = "YOUR_GIPHY_API_KEY";


        // Constructor
        public GiphyClient() {
            // Setup client
            httpClient.BaseAddress = new Uri("https://api.giphy.com/v1/");
        }


        /// <summary>
        /// Appends the key as the last query pair: null becomes only the api_key pair, while
        /// "limit=10&amp;offset=0" becomes "limit=10&amp;offset=0&amp;api_key=" followed by the
        /// constant.
        /// </summary>
        private string GetArgs(string args) {
            if (args != null)
                args += "&";
            return (args + "api_key=" + api_key);
        }


        /// <summary>
        /// Each override passes its arguments through unchanged except args, which goes through
        /// GetArgs, so requests made through these overrides carry the key.
        /// </summary>
        protected override async Task<T> GetAsync<T>(HttpClient _client, string endpoint, string args = null, CancellationToken? cancelToken = null) {
            return await base.GetAsync<T>(_client, endpoint, GetArgs(args), cancelToken);
        }

        protected override T Get<T>(HttpClient _client, string endpoint, string args = null) {
            return base.Get<T>(_client, endpoint, GetArgs(args));
        }

        protected override async Task<T> PostAsync<T>(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = null) {
            return await base.PostAsync<T>(_client, endpoint, content, GetArgs(args), cancelToken); ;
        }

        /// <summary>
        /// The untyped PostAsync and Post reuse the base generic version with HttpResponseMessage
        /// as the type argument.
        /// </summary>
        protected override async Task<HttpResponseMessage> PostAsync(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = null) {
            return await base.PostAsync<HttpResponseMessage>(_client, endpoint, content, GetArgs(args), cancelToken); ;
        }

        protected override T Post<T>(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = null) {
            return base.Post<T>(_client, endpoint, content, GetArgs(args), cancelToken);
        }

        protected override HttpResponseMessage Post(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = null) {
            return base.Post<HttpResponseMessage>(_client, endpoint, content, GetArgs(args), cancelToken);
        }

        /// <summary>
        /// Deletes get the same key injection, and the base result is returned as is.
        /// </summary>
        protected override async Task<bool> DeleteAsync(HttpClient _client, string endpoint, string args = null) {
            return await base.DeleteAsync(_client, endpoint, GetArgs(args));
        }

        protected override bool Delete(HttpClient _client, string endpoint, string args = null) {
            return base.Delete(_client, endpoint, GetArgs(args));
        }


        // Converts a Giphy search result type to a common ImageSearch type
        private ImageSearch GiphySearchToImageSearch(GiphySearch gsearch) {
            // Stays null when gsearch is null, so a null response passes through to Search and
            // Trending callers as null.
            ImageSearch search = null;
            if (gsearch != null) {

                // We only need the pagination section
                search = new ImageSearch();
                // Pagination is created even when Giphy's section is missing, so callers can read
                // it without a null check; its fields then keep whatever the constructor gave
                // them.
                search.pagination = new ImageSearchPagination();
                if (gsearch.pagination != null) {
                    search.pagination.count = gsearch.pagination.count;
                    search.pagination.offset = gsearch.pagination.offset;
                    search.pagination.total_count = gsearch.pagination.total_count;
                }

                // And generate the data section
                List<ImageSearchData> data = new List<ImageSearchData>();
                if (gsearch.data != null) {
                    // On an array, Count() gives its length.
                    for (int i = 0; i < gsearch.data.Count(); ++i) {
                        // The try wraps a single item, so a malformed entry costs only that entry,
                        // and the output array can end up shorter than Giphy's data array.
                        try {
                            ImageSearchData idata = new ImageSearchData();
                            // The preview order is fixed_width_small, then fixed_width, each taken
                            // only when its url is non-blank; original is the last fallback and is
                            // used without any check.
                            GiphyData gdata = gsearch.data[i];

                            // Could actually be null
                            if (!string.IsNullOrWhiteSpace(gdata.images.fixed_width_small?.url)) {
                                // Some images lack a fixed_width_small (Giphy), so we use fixed_width or back off to Original
                                idata.previewUrl = gdata.images.fixed_width_small.url;
                                idata.previewWidth = gdata.images.fixed_width_small.width;
                                idata.previewHeight = gdata.images.fixed_width_small.height;
                            } else if (!string.IsNullOrWhiteSpace(gdata.images.fixed_width?.url)) {
                                idata.previewUrl = gdata.images.fixed_width.url;
                                idata.previewWidth = gdata.images.fixed_width.width;
                                idata.previewHeight = gdata.images.fixed_width.height;
                            } else {
                                idata.previewUrl = gdata.images.original.url;
                                idata.previewWidth = gdata.images.original.width;
                                idata.previewHeight = gdata.images.original.height;
                            }

                            // Set Image Url to Original
                            idata.url = gdata.images.original.url;

                            // Add it to the array
                            data.Add(idata);
                        } catch (Exception ex) {
                            // Logs with this method as context, then the loop continues with the
                            // next index.
                            BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
                        }
                    }
                }

                // The converted array holds only the items that made it through the try block.
                search.data = data.ToArray();
            }

            return search;
        }



        // [Search]
        public async override Task<ImageSearch> Search(ImageSearchKind kind, string query, long count, long offset, CancellationToken? cancelToken = null) {
            // Build endpoint from kind
            string endpoint = ((kind == ImageSearchKind.Sticker ? "stickers" : "gifs") + "/search");

            // Build parameters
            string parameters = string.Format("q={0}&limit={1}&offset={2}", Uri.EscapeDataString(query), count, offset);

            // Request Search
            GiphySearch results = await GetAsync<GiphySearch>(endpoint, parameters, cancelToken);

            // Return Converted
            return GiphySearchToImageSearch(results);
        }


        // [Trending]
        public async override Task<ImageSearch> Trending(ImageSearchKind kind, long count, long offset, CancellationToken? cancelToken = null) {
            // Build endpoint from kind
            string endpoint = ((kind == ImageSearchKind.Sticker ? "stickers" : "gifs") + "/trending");

            // Build parameters
            string parameters = string.Format("limit={0}&offset={1}", count, offset);

            // Request Search
            GiphySearch results = await GetAsync<GiphySearch>(endpoint, parameters, cancelToken);

            // Return Converted
            return GiphySearchToImageSearch(results);
        }


    } // End of GiphyClient
} // End of Namespace
