/*
 * Models the call made by Core.GetGroupList: the request goes out as the POST body with an
 * optional product filter, and the response mirrors the result object, holding the groups as an
 * array under list.
 */
using System;

namespace telmeren.API.IoT
{
    /// <summary>
    /// Json.NET's default settings include nulls, so an unset pid is still sent as null under that
    /// exact name.
    /// </summary>
    public class GroupListRequest
    {
        /// <summary>
        /// Filter by product UUID
        /// </summary>
        public string? pid
        {
            get;
            set;
        }
    }

    public class GroupListResponse
    {
        public GroupList list
        {
            get;
            set;
        }

        public class GroupList
        {
            public Group[] group
            {
                get;
                set;
            }
        }

        public class Group
        {
            public string id
            {
                get;
                set;
            }

            public string? description
            {
                get;
                set;
            }

            public string? product_id
            {
                get;
                set;
            }

            public string? parent_id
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
            /// Json.NET converts the incoming date strings; a value it cannot parse makes
            /// GetGroupList return null through its catch.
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

            public string app_id
            {
                get;
                set;
            }
        }
    }
}
