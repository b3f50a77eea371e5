using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Evrelor.Services
{
    /// <summary>
    /// HTTP client of the workspace's REST back end. Credentials travel in the URLs, so there is no
    /// header to add.
    /// </summary>
    public class RestClient
    {
        static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        /// <summary>
        /// The body of a successful answer; an empty string for any other status.
        /// </summary>
        public async Task<string> GetStringAsync(string url)
        {
            using (var response = await httpClient.GetAsync(url))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return string.Empty;
                }
                return await response.Content.ReadAsStringAsync();
            }
        }

        public async Task<T> GetStringAsync<T>(string url)
        {
            var json = await GetStringAsync(url);
            return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public Task<HttpResponseMessage> GetAsync(string url)
        {
            return httpClient.GetAsync(url);
        }

        public Task<HttpResponseMessage> PostAsync<T>(string url, T body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return httpClient.PostAsync(url, content);
        }
    }
}
