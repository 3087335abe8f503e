/*
 * Wraps an HttpClient to talk to an IoT portal API. LoginAsync posts credentials and, on success,
 * stores the returned access token as a Bearer header on the shared client, so only calls made
 * after a successful login carry the token. GetProductList, GetGroupList and GetDeviceList each
 * post a request object as JSON, unwrap an ApiResponse envelope whose code must be 200, and
 * convert its result into the typed response. They return null on an HTTP, envelope-code or
 * conversion failure. The base URL is fixed per instance by the constructor used.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using telmeren.API.IoT.Application;
using Newtonsoft.Json.Linq;

namespace telmeren.API.IoT.Portal
{
    public class Core
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly string apiUrl = "https://api.iot-portal.example";
        /// <summary>
        /// One client per instance: the Authorization header set at login lives in its
        /// DefaultRequestHeaders and goes out with every later request.
        /// </summary>
        private readonly HttpClient httpClient;

        private bool isLoggedIn = false;
        private string bearer;

        public string BaseUrl { get { return baseUrl; } }

        private string baseUrl;

        private void setBaseUrl(string url)
        {
            baseUrl = url;
        }

        /// <summary>
        /// Uses the built-in API address and a client with default handler settings.
        /// </summary>
        public Core()
        {
            setBaseUrl(apiUrl);
            httpClient = new HttpClient();
        }
        public Core(string baseUrl)
        {
            setBaseUrl(baseUrl);
            // With the Manual option the handler picks no client certificate on its own, and none
            // is added here.
            HttpClientHandler handler = new HttpClientHandler(); 
            handler.ClientCertificateOptions = ClientCertificateOption.Manual;
            // Accepts a server certificate only when the platform reports no SSL policy errors.
            handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            httpClient = new HttpClient(handler);
        }

        /// <summary>
        /// Returns false on a non-success status, whatever its body.
        /// </summary>
        public async Task<bool> LoginAsync(string username, string password)
        {
            string url = this.BaseUrl + "/tenant/currentTenant";

            JObject json = new JObject(
                new JProperty("username", username),
                new JProperty("password", password)
                );

            HttpContent httpContent = new StringContent(json.ToString());
            httpContent.Headers.ContentType.MediaType = "application/json";
            HttpResponseMessage response = await this.httpClient.PostAsync(url, httpContent);

            string responseBody = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                return false;
            
            // A success status whose body is not JSON makes Parse throw to the caller. A body
            // without access_token yields a null bearer.
            json = JObject.Parse(responseBody);
            this.isLoggedIn = true;
            this.bearer = (string)json["access_token"];
            // Setting the header on the shared client makes every later call from this instance
            // send it, until another successful login replaces it.
            this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", this.bearer);
            
            return true;
        }

        public async Task<ProductListResponse> GetProductList(ProductListRequest request = null)
        {
            // A null request is replaced by a default one, so the body is always a serialized
            // object.
            if (request == null) { request = new ProductListRequest(); }
            
            
            string url = this.BaseUrl + "/inventory/products/search";
            
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(request));
            httpContent.Headers.ContentType.MediaType = "application/json";
            HttpResponseMessage response = await this.httpClient.PostAsync(url, httpContent);

            string responseBody = await response.Content.ReadAsStringAsync();
            
            if (!response.IsSuccessStatusCode)
                return null;

            // The envelope is parsed outside the try, so a malformed body throws to the caller
            // rather than returning null.
            Application.ApiResponse apiResponse = JsonConvert.DeserializeObject<Application.ApiResponse>(responseBody);
            if (apiResponse.code != 200)
                return null;

            try {
                // The result is serialized back to JSON text and read again as the typed response,
                // so the payload ends up in ProductListResponse's shape. A mismatch is logged with
                // the raw body and yields null.
                return JsonConvert.DeserializeObject<ProductListResponse>(JsonConvert.SerializeObject(apiResponse.result));
            } catch {
                log.Warn("JSON Response error: " + responseBody);
                return null;
            }
        }

        public async Task<GroupListResponse> GetGroupList(GroupListRequest request = null)
        {
            if (request == null) { request = new GroupListRequest(); }

            string url = this.BaseUrl + "/inventory/device-groups/search";

            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(request));
            httpContent.Headers.ContentType.MediaType = "application/json";
            HttpResponseMessage response = await this.httpClient.PostAsync(url, httpContent);

            string responseBody = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                return null;

            // Same rule as GetProductList: HTTP success alone is not enough, and the envelope code
            // must also equal 200.
            Application.ApiResponse apiResponse = JsonConvert.DeserializeObject<Application.ApiResponse>(responseBody);
            if (apiResponse.code != 200)
                return null;

            try {
                return JsonConvert.DeserializeObject<GroupListResponse>(JsonConvert.SerializeObject(apiResponse.result));
            } catch {
                log.Warn("JSON Response error: " + responseBody);
                return null;
            }

        }

        public async Task<DeviceListResponse> GetDeviceList(DeviceListRequest request = null)
        {
            if (request == null) { request = new DeviceListRequest(); }

            // Unlike the two search calls, this one posts to the product device-info endpoint and
            // logs a warning when the envelope code is not 200.
            string url = this.BaseUrl + "/inventory/product/products/device-info";


            // With default DeviceListRequest values, the body sends sid and recursive as 1 and pid
            // and gid as null.
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(request));
            httpContent.Headers.ContentType.MediaType = "application/json";
            HttpResponseMessage response = await this.httpClient.PostAsync(url, httpContent);

            string responseBody = await response.Content.ReadAsStringAsync();


            if (!response.IsSuccessStatusCode)
                return null;

            Application.ApiResponse apiResponse = JsonConvert.DeserializeObject<Application.ApiResponse>(responseBody);
            if (apiResponse.code != 200)
            {
                log.Warn("Response not expected");
                return null;
            }

            try {
                return JsonConvert.DeserializeObject<DeviceListResponse>(JsonConvert.SerializeObject(apiResponse.result));
            } catch {
                log.Warn("JSON Response error: " + responseBody);
                return null;
            }
            
        }

    }
}
