/*
 * Request body for the device-info call: product and group ids, with sid and recursive defaulting
 * to 1, serialized under these property names.
 */
namespace telmeren.API.IoT.Portal
{
    public class DeviceListRequest
    {
        private string _pid;
        private string _gid;
        private byte _sid = 1;
        private byte _recursive = 1;

        public DeviceListRequest()
        {
        }

        public string pid { get { return _pid; } set { _pid = value; } }
        public string gid { get { return _gid; } set { _gid = value; } }
        public byte sid { get { return _sid; } set { _sid = value; } }
        public byte recursive { get { return _recursive; } set { _recursive = value; } }
    }
}
