// Stand-in for the maker's public API client (outside code that can't be had), written from its
// caller: asks an update server for the latest version of an application. It talks to the
// update-server stand-in (UpdateServer.cs) the same way it would talk to the maker's server.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SketchmanStudio.ISV.PublicApi
{
    public class UpdateInfo
    {
        public string version { get; set; }
        public string downloadUrl { get; set; }
    }

    public static class UpdateApiClient
    {
        /// <summary>
        /// GETs apiUrl + "version" for the application and reads the JSON answer; null when the
        /// server answers with an error.
        /// </summary>
        public static async Task<UpdateInfo> GetLatestVersionData(string apiUrl, string appCodeName, Version currentVersion)
        {
            string url = apiUrl.TrimEnd('/') + "/version?app=" + Uri.EscapeDataString(appCodeName) + "&current=" + Uri.EscapeDataString(currentVersion.ToString());
            using (HttpClient client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode) return null;
                return JsonConvert.DeserializeObject<UpdateInfo>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
