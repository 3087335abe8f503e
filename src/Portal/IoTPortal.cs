/*
 * Plain data holders for group and product listings, plus a request that carries only a target ID.
 * Each response nests one level of wrapper: the response's list property holds a list object whose
 * array property holds the items. Every property reads and writes a private field, and every class
 * has a public parameterless constructor. If these are read with Json.NET, which the file imports,
 * its default settings bind JSON keys to these property names, so renaming a property changes
 * which key fills it.
 */
using System;
using Newtonsoft.Json;
using NLog;

namespace telmeren.API.IoT.Portal
{
    public class GroupListResponse
    {
        /// <summary>
        /// Stays null until set, so code reading list.group must check list first.
        /// </summary>
        GroupList _list;

        public GroupListResponse() { }

        public GroupList list
        {
            get => _list;
            set => _list = value;
        }

        /// <summary>
        /// Fields not set keep their defaults: strings are null, status is 0, and created and
        /// modified are DateTime.MinValue.
        /// </summary>
        public class Group
        {
            string _id;
            string _description;
            string _product_id;
            string _parent_id;
            int _status;
            DateTime _created;
            DateTime _modified;
            string _app_id;

            public Group() { }

            public string id
            {
                get => _id;
                set => _id = value;
            }

            public string description
            {
                get => _description;
                set => _description = value;
            }

            public string product_id
            {
                get => _product_id;
                set => _product_id = value;
            }

            public string parent_id
            {
                get => _parent_id;
                set => _parent_id = value;
            }

            public int status
            {
                get => _status;
                set => _status = value;
            }

            public DateTime created
            {
                get => _created;
                set => _created = value;
            }

            public DateTime modified
            {
                get => _modified;
                set => _modified = value;
            }

            public string app_id
            {
                get => _app_id;
                set => _app_id = value;
            }
        }

        public class GroupList
        {
            /// <summary>
            /// Null, not an empty array, when nothing has been assigned.
            /// </summary>
            Group[] _group;
            public GroupList() { }
            public Group[] group
            {
                get => _group;
                set => _group = value;
            }
        }
    }

    public class ProductListRequest
    {
        /// <summary>
        /// Null until assigned, since the constructor takes no arguments.
        /// </summary>
        string _tid;

        public ProductListRequest() { }

        /// <summary>
        /// Provides the target ID (Partition ID) for sending the request to.
        /// </summary>
        public string tid
        {
            get => _tid;
            set => _tid = value;
        }
    }

    public class ProductListResponse
    {
        /// <summary>
        /// Stays null until set, so code reading list.product must check list first.
        /// </summary>
        ProductList _list;

        public ProductListResponse() { }

        public ProductList list
        {
            get => _list;
            set => _list = value;
        }

        /// <summary>
        /// Same shape and defaults as Group: unset strings are null, status is 0 and both dates are
        /// DateTime.MinValue.
        /// </summary>
        public class Product
        {
            string _id;
            string _description;
            string _target_id;
            int _status;
            DateTime _created;
            DateTime _modified;
            public Product() { }
            public string id
            {
                get => _id;
                set => _id = value;
            }
            public string description
            {
                get => _description;
                set => _description = value;
            }
            public string target_id
            {
                get => _target_id;
                set => _target_id = value;
            }
            public int status
            {
                get => _status;
                set => _status = value;
            }
            public DateTime created
            {
                get => _created;
                set => _created = value;
            }
            public DateTime modified
            {
                get => _modified;
                set => _modified = value;
            }
        }

        public class ProductList
        {
            /// <summary>
            /// Null, not an empty array, when nothing has been assigned.
            /// </summary>
            private Product[] _product;
            public ProductList() { }
            public Product[] product
            {
                get => _product;
                set => _product = value;
            }
        }
    }
}
