using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FireAlert
{
    public static class HttpClientExtensions
    {
        
        /// <summary>
        /// Sends content with the PATCH verb, built by name since HttpClient has no helper for it
        /// here.
        /// </summary>
        public async static Task<HttpResponseMessage> PatchAsync(this HttpClient client, Uri requestUri, HttpContent iContent)
        {
            var method = new HttpMethod("PATCH");

            var request = new HttpRequestMessage(method, requestUri)
            {
                Content = iContent
            };

            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                // On a timeout or cancel the empty response made above is returned with status
                // 408, so callers see that the request failed.
                response = await client.SendAsync(request);
            }
            catch (TaskCanceledException)
            {
                response.StatusCode = HttpStatusCode.RequestTimeout;
            }

            return response;
        }
    }

    public  class FireAlertImage : Image
    {
        public FireAlertImage()
        {
         
        }

      
    }
}
