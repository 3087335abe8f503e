/*
 * Wraps one HttpClient for posting JSON requests to a v3 IoT application API. Each Api instance is
 * bound to one server and one application name, and builds request URLs as server URL,
 * "/api/v3/app/", then the application. On success, LoginAsync stores the returned token and sets
 * it as the bearer Authorization header on the client, so every later call from the same instance
 * carries it. Each Get method serializes a request object, using a default one when none is given,
 * and posts it. It then unwraps the "result" object from the ApiResponse envelope and maps it to a
 * typed response, returning null on a non-success status or on any mapping failure.
 */
#nullable enable

using telmeren;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace telmeren.API.IoT.Application
{
    public class Api
    {
        /// <summary>
        /// Delegates to the main constructor with DefaultServer, which is a fresh Server instance
        /// on every read.
        /// </summary>
        public Api(String Application) : this(Server.DefaultServer, Application)
        {

        }

        /// <summary>
        /// Pairs a server Url with a Name. The private constructor is used only by the two presets
        /// below; the public one leaves both properties to be set afterwards.
        /// </summary>
        public class Server : IEquatable<Server>
        {



            private Server(String name, String url)
            {
                Name = name;
                Url = url;
            }
            public Server()
            {

            }
            
            public string Name { get; set; }
            public string Url { get; set; }

            public override string ToString()
            {
                // Url comes first, then a slash, then Name, which is the reverse of how the two
                // values are passed to the private constructor.
                return Url + "/" + Name;
            }

            /// <summary>
            /// Two servers are equal when both Url and Name match. The server properties below return
            /// new instances on every access, so compare them with Equals, not by reference.
            /// </summary>
            public bool Equals(Server? other)
            {
                if (Url == other.Url && Name == other.Name)
                    return true;
                return false;
            }

            public static Server DefaultServer => new Server("telmeren/iot-server", "https://api.service.example");
            /// <summary>
            /// Only Url differs from DefaultServer; Name is the same.
            /// </summary>
            public static Server TestServer => new Server("telmeren/iot-server", "http://localhost:11006");

            /// <summary>
            /// Builds a new list on every read, holding the default preset first and the test
            /// preset second.
            /// </summary>
            public static List<Server> Values
            {
                get
                {
                    return new List<Server>()
                    {
                        DefaultServer, TestServer
                    };
                }
            }
        }

        /// <summary>
        /// This is the main HTTP client used to send Api requests.
        /// </summary>
        protected readonly HttpClient _client;
        protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Becomes true after a successful LoginAsync and is never reset in this class.
        /// </summary>
        protected bool isInitialized;
        /// <summary>
        /// Inserted between the server URL and the application name when request URLs are built.
        /// </summary>
        const String _apiBaseUrlAppendSegment = "/api/v3/app";

        public Server ApiServer
        {
            get { return _ApiServer; }
            private set { _ApiServer = value; }
        }

        public string Application
        {
            get { return _Application; }
            private set { _Application = value; }
        }
        public string Url => ApiServer.Url + _apiBaseUrlAppendSegment + "/" + this.Application;

        /// <summary>
        /// Stays false until a login succeeds; nothing here sets it back to false.
        /// </summary>
        public bool IsAutherized
        {
            get { return _isAutherized; }
            private set { _isAutherized = value; }
        }

        /// <summary>
        /// Empty until login. Afterwards it holds the "token" string from the reply, or null when
        /// the reply has no such key, since casting a missing JToken to string gives null.
        /// </summary>
        public string JWT
        {
            get { return _jwt; }
            private set { _jwt = value; }
        }

        /// <summary>
        /// Defaults only; the constructor overwrites both values.
        /// </summary>
        private Server _ApiServer = Server.DefaultServer;
        private String _Application = "_system";

        private bool _isAutherized = false;
        private String _jwt = "";

        /// <summary>
        /// Base for every request URL built in this class, and the reason slashes are trimmed on
        /// both sides of the join.
        /// </summary>
        protected string _baseUrl => ApiServer.Url.Trim('/') + _apiBaseUrlAppendSegment + "/" + this.Application.Trim('/');


        public Api(Server Server, String Application)
        {
            ApiServer = Server;
            // Strips slashes at both ends, so "/demo/" is stored as "demo".
            this.Application = Application.Trim('/');
            var httpClientHandler = new HttpClientHandler()
            {
                ClientCertificateOptions = ClientCertificateOption.Manual,
                ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, certChain, policyErrors) =>
                {
                    // Accepts the server certificate only when the platform's own validation
                    // reported no errors.
                    return policyErrors == SslPolicyErrors.None;
                }
            };

            // One client per Api instance; headers set on it later apply to every request this
            // instance sends.
            _client = new HttpClient(httpClientHandler);
        }


        public async Task<bool> LoginAsync(String username, String password, bool isPortalUser = false)
        {
            var url = _baseUrl + "/auth/login";
            // Portal users log in under "_portal" in place of the application. Example: Application
            // "demo" turns ".../app/demo/auth/login" into ".../app/_portal/auth/login".
            if (isPortalUser)
                url = ApiServer.Url.Trim('/') + _apiBaseUrlAppendSegment + "/_portal/auth/login";

            // Sends the body {"username": ..., "password": ...}.
            var jObject = new JObject()
                {
                    new JProperty("username", username),
                    new JProperty("password", password)
                };

            var content = new StringContent(jObject.ToString());
            // StringContent defaults to text/plain, so the media type is switched to JSON while
            // the charset is kept.
            content.Headers.ContentType.MediaType = "application/json";
            // Network failures surface as exceptions from PostAsync rather than as a false result.
            var response = await _client.PostAsync(url, content);
                
            if (response.IsSuccessStatusCode)
            {
                // Only a successful answer is parsed, so an error body that is not JSON gives false.
                jObject = JObject.Parse(await response.Content.ReadAsStringAsync());
                // A 2xx reply whose body is not JSON throws here, after the request has already
                // been sent.
                isInitialized = true;
                JWT = (string)jObject["token"];
                // The token must be stored first because the header is built from JWT.
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", JWT);
                IsAutherized = true;
                return true;
            }
            return false;

        }

        public async Task<UserCardResponse?> GetUserCardAsync(UserCardRequest? request = null)
        {
            var url = _baseUrl + "/user/card";
            // A missing request becomes one with id null, which is sent as {"id":null}.
            request ??= new UserCardRequest();
            var content = new StringContent(JsonConvert.SerializeObject(request));
            content.Headers.ContentType.MediaType = "application/json";

            var response = await _client.PostAsync(url, content);
            if (response.IsSuccessStatusCode)
            {
                string result = await response.Content.ReadAsStringAsync();

                try
                {
                    // Parses the envelope, re-serializes its result object, then deserializes that
                    // as the typed response. A null result serializes to "null" and so yields
                    // null. A body of "null" makes the .result access throw, and the catch below
                    // turns that into null too.
                    return JsonConvert.DeserializeObject<UserCardResponse>(JsonConvert.SerializeObject(JsonConvert.DeserializeObject<ApiResponse>(result).result));

                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        public async Task<UserConfigResponse?> GetUserConfigAsync(UserConfigRequest? request = null)
        {
            var url = _baseUrl + "/user/config";
            // The default request sends both user_id and usr as null.
            request ??= new UserConfigRequest();
            var content = new StringContent(JsonConvert.SerializeObject(request));
            content.Headers.ContentType.MediaType = "application/json";

            var response = await _client.PostAsync(url, content);
            if (response.IsSuccessStatusCode)
            {
                string result = await response.Content.ReadAsStringAsync();

                try
                {
                    // Unwraps the envelope the same way as GetUserCardAsync, so a bad body and an
                    // error status both end as null.
                    return JsonConvert.DeserializeObject<UserConfigResponse>(JsonConvert.SerializeObject(JsonConvert.DeserializeObject<ApiResponse>(result).result));

                }
                catch
                {
                    return null;
                }
            }
            return null;
        }


        public async Task<DeviceListResponse?> GetDeviceList(DeviceListRequest? request = null)
        {
            var url = _baseUrl + "/device/list";
            request ??= new DeviceListRequest();
            var content = new StringContent(JsonConvert.SerializeObject(request));
            content.Headers.ContentType.MediaType = "application/json";

            var response = await _client.PostAsync(url, content);
            if (response.IsSuccessStatusCode)
            {
                string result = await response.Content.ReadAsStringAsync();

                try
                {
                    // The result object is expected to contain "list", and inside it a "device"
                    // object keyed by id strings.
                    return JsonConvert.DeserializeObject<DeviceListResponse>(JsonConvert.SerializeObject(JsonConvert.DeserializeObject<ApiResponse>(result).result));

                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

    }

    /// <summary>
    /// Envelope read by every Get method. Only result is used; api, code, status and message are
    /// parsed but never checked here.
    /// </summary>
    public class ApiResponse
    {
        public ApiResponse()
        {
        }

        public string api { get; set; }
        public int code { get; set; }
        public bool status { get; set; }
        public string message { get; set; }
        public JObject result { get; set; }
    }

    #region iot.user.card
    public class UserCardRequest
    {
        public UserCardRequest()
        {
        }

        /// <summary>
        /// Null values are still serialized with default settings, so leaving id unset sends an
        /// explicit null.
        /// </summary>
        public string? id { get; set; } = null;
    }

    public class UserCardResponse
    {
        public UserCardResponse()
        {
        }

        public User user { get; set; }
        /// <summary>
        /// Each entry carries only a device id; other fields in the reply are ignored during
        /// deserialization.
        /// </summary>
        public List<deviceEntry> device_list { get; set; }
        public class User
        {
            public User() { }
            public string id { get; set; }
            public int level { get; set; }
            public DateTime created { get; set; }
            public DateTime modified { get; set; }
        }

        public class deviceEntry
        {
            public deviceEntry() { }
            public string device_id { get; set; }
        }
    }

    #endregion

    #region iot.user.config
    public class UserConfigRequest
    {
        public UserConfigRequest()
        {
        }

        public string user_id { get; set; } = null;
        public string? usr { get; set; } = null;
    }

    #endregion

    #region iot.device.list
    public class DeviceListRequest
    {
        public DeviceListRequest()
        {
        }

        /// <summary>
        /// Left null, the filter is sent as an explicit null.
        /// </summary>
        public int? filter { get; set; } = null;
    }

    public class DeviceListResponse
    {
        public DeviceListResponse()
        {
        }
        
        public DeviceList list { get; set; }

        public class Device
        {
            public Device()
            {
            }

            public string id { get; set; }
            public string target_id { get; set; }
            public int status { get; set; }
            public DateTime created { get; set; }
            public DateTime modified { get; set; }
        }

        public class DeviceList
        {
            public DeviceList()
            {
            }

            /// <summary>
            /// Keys come from the JSON object's property names, so duplicate names in one object
            /// cannot appear twice here.
            /// </summary>
            public Dictionary<string, Device> device { get; set; }


        }

    }

    #endregion
}
