using System;
using System.Collections.Generic;

namespace telmeren.API.IoT
{
    public class DeviceListRequest
    {
        /// <summary>
        /// Filter by product UUID
        /// </summary>
        public string? pid
        {
            get;
            set;
        }

        /// <summary>
        /// Filter by assigned group UUID
        /// </summary>
        public string? gid
        {
            get;
            set;
        }

        /// <summary>
        /// Return only secure device
        /// 
        /// 0 - unsecure devices
        /// 1 - secure devices
        /// </summary>
        public byte sid
        {
            get;
            set;
        } = 1;

        /// <summary>
        /// Include sub groups
        /// 
        /// 0 - this group only
        /// 1 - include sub groups
        /// </summary>
        public byte recursive
        {
            get;
            set;
        } = 1;
    }

    public class DeviceListResponse
    {
        public DeviceList list
        {
            get;
            set;
        }

        public class DeviceList
        {
            /// <summary>
            /// Keyed by a string from the response, unlike groups and products, which come as
            /// arrays.
            /// </summary>
            public Dictionary<string, Device> device
            {
                get;
                set;
            }
        }

        public class Device
        {
            public string id
            {
                get;
                set;
            }

            public string target_id
            {
                get;
                set;
            }

            public int status
            {
                get;
                set;
            }

            /// <summary>
            /// Parsed by Newtonsoft; a value it cannot read as a date makes the whole list call
            /// return null.
            /// </summary>
            public DateTime created
            {
                get;
                set;
            }

            public DateTime modified
            {
                get;
                set;
            }
        }
    }
}
