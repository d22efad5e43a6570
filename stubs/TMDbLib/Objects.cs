// Stands in for the TMDbLib client library: the result objects of the movie search.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    /// <summary>
    /// One page of search results.
    /// </summary>
    public class SearchContainer<T>
    {
        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("results")]
        public List<T> Results { get; set; }

        [JsonProperty("total_results")]
        public int TotalResults { get; set; }
    }
}

namespace TMDbLib.Objects.Search
{
    /// <summary>
    /// A movie found by the search.
    /// </summary>
    public class SearchMovie
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("original_title")]
        public string OriginalTitle { get; set; }

        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }

        [JsonProperty("release_date")]
        public DateTime? ReleaseDate { get; set; }

        [JsonProperty("vote_average")]
        public double VoteAverage { get; set; }

        [JsonProperty("vote_count")]
        public int VoteCount { get; set; }
    }
}
