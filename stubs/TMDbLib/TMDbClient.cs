// Stands in for the TMDbLib client library: only the movie search that KissCon calls.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Search;

namespace TMDbLib.Client
{
    /// <summary>
    /// Client of TheMovieDB's API (version 3): searches movies over HTTP.
    /// </summary>
    public class TMDbClient
    {
        private readonly string _apiKey;
        private readonly string _baseUri;
        private readonly JsonSerializer _serializer;
        private readonly IWebProxy _proxy;

        public TMDbClient(string apiKey, bool useSsl = true, string baseUrl = "api.themoviedb.org", JsonSerializer serializer = null, IWebProxy proxy = null)
        {
            _apiKey = apiKey;
            _baseUri = (useSsl ? "https://" : "http://") + baseUrl + "/3/";
            _serializer = serializer ?? JsonSerializer.Create();
            _proxy = proxy;
        }

        /// <summary>
        /// Language used when a call names none.
        /// </summary>
        public string DefaultLanguage { get; set; }

        /// <summary>
        /// Searches movies by title; the task faults when the request fails.
        /// </summary>
        public async Task<SearchContainer<SearchMovie>> SearchMovieAsync(string query, string language)
        {
            var uri = _baseUri + "search/movie?api_key=" + Uri.EscapeDataString(_apiKey ?? string.Empty)
                      + "&query=" + Uri.EscapeDataString(query ?? string.Empty);
            language = language ?? DefaultLanguage;
            if (!string.IsNullOrEmpty(language))
                uri += "&language=" + Uri.EscapeDataString(language);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Proxy = _proxy;
            request.Accept = "application/json";
            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var reader = new JsonTextReader(new StreamReader(response.GetResponseStream())))
                return _serializer.Deserialize<SearchContainer<SearchMovie>>(reader);
        }
    }
}
