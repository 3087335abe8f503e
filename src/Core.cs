/*
 * Wraps a JSON-over-HTTP device API. LoginAsync posts credentials and stores the returned token as
 * a Bearer header on the single HttpClient each instance owns. The list methods post a serialized
 * request model over that same client, unwrap the body through ApiResponse, and convert its result
 * object to a typed model. LoginAsync must succeed first for the header to be sent, and each list
 * method returns null on an HTTP failure, a body code other than 200, or an unconvertible result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;

namespace telmeren.API.IoT;

public class Core
{
    // log
    private static readonly Logger logger = LogManager.GetCurrentClassLogger ();

    // http
    private readonly HttpClient client;

    private bool isInitialized = false;

    private string JWT;

    private string baseUrl;

    private readonly string baseUrlDefault = "https://test.api.iotvendor.example/";

    /// <summary>
    /// Base url to the API
    /// </summary>
    public string BaseUrl
    {
        get { return baseUrl; }
        private set { baseUrl = value; }
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public Core ()
    {
        BaseUrl = baseUrlDefault;
        client = new HttpClient ();
    }

    /// <summary>
    /// Constructor providing baseUrl
    /// </summary>
    /// <param name="baseUrl"></param>
    public Core (string baseUrl)
    {
        BaseUrl = baseUrl;
        // Manual mode takes certificates only from the handler's ClientCertificates collection,
        // which stays empty here; the default constructor uses a plain HttpClient instead.
        HttpClientHandler httpClientHandler = new HttpClientHandler
        {
            ClientCertificateOptions = ClientCertificateOption.Manual
        };
        client = new HttpClient (httpClientHandler);
    }

    /// <summary>
    /// Asynchronous login
    /// </summary>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public async Task<bool> LoginAsync (string username, string password)
    {
        string url = BaseUrl + "/iot/user/login.php";

        JObject json = new JObject (
                new JProperty ("usr", username),
                new JProperty ("pwd", password)
        );

        StringContent httpContent = new StringContent (json.ToString());
        // StringContent defaults to text/plain with a UTF-8 charset; only the media type is
        // replaced, so the charset parameter is kept.
        httpContent.Headers.ContentType!.MediaType = "application/json";

        // Transport errors, such as an unreachable host, are not caught, so they surface as
        // exceptions from the task rather than as false.
        HttpResponseMessage response = await client.PostAsync (url, httpContent);
        string json_result = await response.Content.ReadAsStringAsync ();
        if (!response.IsSuccessStatusCode)
        {
            return false;
        }
        // Parsed after the status check, so an error body that is not JSON gives false.
        json = JObject.Parse (json_result);

        isInitialized = true;
        JWT = (string)json["result"];
        // Set on the shared client, so all three list methods send the token without further work;
        // calling LoginAsync again replaces it.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue ("Bearer", JWT);

        return true;
    }

    /// <summary>
    /// Asynchronously gets a list of products
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<ProductListResponse?> GetProductList (ProductListRequest? request = null)
    {
        if (request == null)
        {
            request = new ProductListRequest ();
        }

        string url = this.BaseUrl + "/iot/product/list.php";

        // Properties are serialized under their own names, and an unset filter is sent as a JSON
        // null.
        StringContent httpContent = new StringContent (JsonConvert.SerializeObject (request));
        httpContent.Headers.ContentType!.MediaType = "application/json";

        HttpResponseMessage response = await client.PostAsync (url, httpContent);
        string json_result = await response.Content.ReadAsStringAsync ();

        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        // The body code is checked apart from the HTTP status; a body that is not JSON throws
        // here, since this line is outside the try.
        ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse> (json_result)!;
        if (apiResponse.code != 200)
        {
            return null;
        }

        try
        {
            // Re-serializing result and parsing it into the model matches fields by name; a null
            // result gives a null return without reaching the catch.
            return JsonConvert.DeserializeObject<ProductListResponse> (JsonConvert.SerializeObject (apiResponse.result))!;
        }
        catch
        {
            // The raw body is logged at warning level, and the caller only sees null.
            logger.Warn ("Could not process response " + json_result);
            return null;
        }
    }

    /// <summary>
    /// Same steps as GetProductList against the group endpoint, with nothing logged when the body
    /// code is not 200.
    /// </summary>
    public async Task<GroupListResponse?> GetGroupList (GroupListRequest? request = null)
    {
        if (request == null)
        {
            request = new GroupListRequest ();
        }

        string url = this.BaseUrl + "/iot/group/list.php";

        StringContent httpContent = new StringContent (JsonConvert.SerializeObject (request));
        httpContent.Headers.ContentType!.MediaType = "application/json";

        HttpResponseMessage response = await client.PostAsync (url, httpContent);
        string json_result = await response.Content.ReadAsStringAsync ();

        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse> (json_result)!;
        if (apiResponse.code != 200)
        {
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<GroupListResponse> (JsonConvert.SerializeObject (apiResponse.result))!;
        }
        catch
        {
            logger.Warn ("Could not process response " + json_result);
            return null;
        }
    }

    /// <summary>
    /// Same steps against the device endpoint; unlike the other two, it also logs when the body
    /// code is not 200.
    /// </summary>
    public async Task<DeviceListResponse?> GetDeviceList (DeviceListRequest? request = null)
    {
        if (request == null)
        {
            request = new DeviceListRequest ();
        }

        string url = this.BaseUrl + "/iot/device/list.php";

        StringContent httpContent = new StringContent (JsonConvert.SerializeObject (request));
        httpContent.Headers.ContentType!.MediaType = "application/json";

        HttpResponseMessage response = await client.PostAsync (url, httpContent);
        string json_result = await response.Content.ReadAsStringAsync ();

        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse> (json_result)!;
        if (apiResponse.code != 200)
        {
            logger.Warn ("API IoT Core - Could not retrieve list of devices");
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<DeviceListResponse> (JsonConvert.SerializeObject (apiResponse.result))!;
        }
        catch
        {
            logger.Warn ("API IoT Core - Could not process response " + json_result);
            return null;
        }
    }


}
