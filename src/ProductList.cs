using System;

namespace telmeren.API.IoT;

/// <summary>
/// Api request model to return list of products
/// </summary>
public class ProductListRequest
{
    /// <summary>
    /// Filter by target UUID
    /// 
    /// Options:
    ///     attiny85
    ///     atmega328p
    ///     esp8266_01
    ///     esp8266_12f
    ///     esp8266_esp07
    ///     esp32
    ///     stm32f103c8
    /// </summary>
    public string? tid
    {
        // Null by default, so the default request sends "tid": null.
        get;
        set;
    }
}

/// <summary>
/// Api response model to list products
/// </summary>
public class ProductListResponse
{
    /// <summary>
    /// Property names match the service's JSON, so renaming them breaks deserialization.
    /// </summary>
    public ProductList list
    {
        get;
        set;
    }

    public class ProductList
    {
        /// <summary>
        /// Null when the response lacks a product property; check before iterating.
        /// </summary>
        public Product[] product
        {
            get;
            set;
        }
    }

    public class Product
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
        /// An unparseable date makes GetProductList return null through its catch.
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
