/*
 * Common envelope each Core list call deserializes first: code must equal 200, and result holds
 * the object then converted to the typed response.
 */
using Newtonsoft.Json.Linq;

namespace telmeren.API.IoT
{
    internal class ApiResponse
    {
        public int code
        {
            get;
            set;
        }

        public bool status
        {
            get;
            set;
        }

        public string message
        {
            get;
            set;
        }

        public JObject result
        {
            get;
            set;
        }
    }
}
