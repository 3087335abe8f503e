/*
 * Shape of the device-info result: a list object holding a dictionary of devices keyed by string,
 * each with ids, an int status, and creation and modification times.
 */
using System;
using System.Collections.Generic;

namespace telmeren.API.IoT.Portal
{
    public class DeviceListResponse
    {
        private DeviceList _list;

        public DeviceListResponse()
        {
        }

        public DeviceList list { get { return _list; } set { _list = value; } }

        public class Device
        {
            private string _id;
            private string _target_id;
            private int _status;
            /// <summary>
            /// DateTime fields are value types, so missing timestamps read as DateTime.MinValue
            /// rather than null.
            /// </summary>
            private DateTime _created;
            private DateTime _modified;

            public Device()
            {
            }

            public string id { get { return _id; } set { _id = value; } }
            public string target_id { get { return _target_id; } set { _target_id = value; } }
            public int status { get { return _status; } set { _status = value; } }
            public DateTime created { get { return _created; } set { _created = value; } }
            public DateTime modified { get { return _modified; } set { _modified = value; } }
        }

        public class DeviceList
        {
            /// <summary>
            /// A JSON object under device maps to this dictionary key by key; if the field is
            /// absent it stays null.
            /// </summary>
            private Dictionary<string, Device> _device;

            public DeviceList()
            {
            }

            public Dictionary<string, Device> device { get { return _device; } set { _device = value; } }
        }
    }
}
