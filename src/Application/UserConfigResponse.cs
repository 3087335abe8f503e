/*
 * Holds a user's configuration as a tree of plain settable objects: credentials, MQTT connection
 * settings, a device, application identifiers, user identity, and a list of devices and units.
 * Every class has only a parameterless constructor and get/set properties backed by private
 * fields, so a JSON serializer such as Newtonsoft can fill it by matching property names. No code
 * here validates or links the parts, and any section missing from the input stays null.
 */
using System.Collections.Generic;

namespace telmeren.API.IoT.Application
{
    public class UserConfigResponse
    {
        private Cred _cred;
        private Mqtt _mqtt;
        private Device _device;
        /// <summary>
        /// Inside this class the name Application resolves to the nested Application class below,
        /// not to the enclosing telmeren.API.IoT.Application namespace.
        /// </summary>
        private Application _application;
        private User _user;
        /// <summary>
        /// List here is the nested List class, not System.Collections.Generic.List&lt;T&gt;, which
        /// would need a type argument.
        /// </summary>
        private List _list;

        public UserConfigResponse()
        {
        }

        public Cred cred { get { return _cred; } set { _cred = value; } }
        public Mqtt mqtt { get { return _mqtt; } set { _mqtt = value; } }
        public Device device { get { return _device; } set { _device = value; } }
        public Application application { get { return _application; } set { _application = value; } }
        public User user { get { return _user; } set { _user = value; } }
        public List list { get { return _list; } set { _list = value; } }

        /// <summary>
        /// String identifiers for the application and for the API, MQTT and portal it is tied to;
        /// each defaults to null.
        /// </summary>
        public class Application
        {
            private string _api_dir;
            private string _api_id;
            private string _id;
            private string _mqtt_id;
            private string _portal_id;
            private string _prefix;
            private string _description;

            public Application()
            {
            }

            public string api_dir { get { return _api_dir; } set { _api_dir = value; } }
            public string api_id { get { return _api_id; } set { _api_id = value; } }
            public string id { get { return _id; } set { _id = value; } }
            public string mqtt_id { get { return _mqtt_id; } set { _mqtt_id = value; } }
            public string portal_id { get { return _portal_id; } set { _portal_id = value; } }
            public string prefix { get { return _prefix; } set { _prefix = value; } }
            public string description { get { return _description; } set { _description = value; } }
        }

        /// <summary>
        /// Username and password pair, stored and returned as plain strings with no checks on
        /// either.
        /// </summary>
        public class Cred
        {
            private string _usr;
            private string _pwd;

            public Cred()
            {
            }


            public string usr { get { return _usr; } set { _usr = value; } }
            public string pwd { get { return _pwd; } set { _pwd = value; } }
        }

        public class Device
        {
            private string _id;

            public Device()
            {
            }

            public string id { get { return _id; } set { _id = value; } }
        }

        /// <summary>
        /// Arrays of devices and units. Either may be null or empty, and no code here keeps them in
        /// step or matches a Unit's device_id to a Device id.
        /// </summary>
        public class List
        {
            public List()
            {

            }
            private Device[] _device;
            private Unit[] _unit;

            public Device[] device { get { return _device; } set { _device = value; } }
            public Unit[] unit { get { return _unit; } set { _unit = value; } }
        }

        /// <summary>
        /// port is a string while status, retry and timeout are ints. When the input omits them,
        /// the ints default to 0 and both flags to false, and no range or unit is enforced.
        /// </summary>
        public class Mqtt
        {
            private string _host;
            private string _port;
            private bool _useTLS;
            private bool _cleansession;
            private int _status;
            private int _retry;
            private int _timeout;

            public Mqtt()
            {
            }

            public string host { get { return _host; } set { _host = value; } }
            public string port { get { return _port; } set { _port = value; } }
            public bool useTLS { get { return _useTLS; } set { _useTLS = value; } }
            public bool cleansession { get { return _cleansession; } set { _cleansession = value; } }
            public int status { get { return _status; } set { _status = value; } }
            public int retry { get { return _retry; } set { _retry = value; } }
            public int timeout { get { return _timeout; } set { _timeout = value; } }
        }

        

        /// <summary>
        /// A unit names its device only through the device_id string.
        /// </summary>
        public class Unit
        {
            private string _id;
            private string _serial;
            private string _name;
            private string _device_id;

            public Unit()
            {
            }

            public string id { get { return _id; } set { _id = value; } }
            public string serial { get { return _serial; } set { _serial = value; } }
            public string name { get { return _name; } set { _name = value; } }
            public string device_id { get { return _device_id; } set { _device_id = value; } }
        }

        /// <summary>
        /// level is an int that defaults to 0 when absent; pin is held as a string, so leading
        /// zeros survive when the input gives it as one.
        /// </summary>
        public class User
        {
            private string _id;
            private string _pin;
            private int _level;

            public User()
            {
            }

            public string id { get { return _id; } set { _id = value; } }
            public string pin { get { return _pin; } set { _pin = value; } }
            public int level { get { return _level; } set { _level = value; } }
        }
    }
}
