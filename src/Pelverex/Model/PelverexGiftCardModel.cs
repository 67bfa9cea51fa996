/*
 * Holds a gift card verification reply that Newtonsoft.Json deserializes. It fills the outer
 * model's Data and Message, then the nested VerifyGiftCardData, which holds one Product and a list
 * of History entries. Each JsonProperty attribute binds a snake_case JSON key to its property, so
 * a key that no longer matches leaves that property at its default.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelverex.Model
{
    public class PelverexGiftCardModel
    {
        /// <summary>
        /// Null when the reply has no data key or it is JSON null, so callers must check it before
        /// reading card fields.
        /// </summary>
        [JsonProperty("data")] public VerifyGiftCardData Data { get; set; }

        [JsonProperty("message")] public string Message { get; set; }

        public class VerifyGiftCardData
        {
            /// <summary>
            /// Stored as a double, so decimal amounts may carry binary rounding.
            /// </summary>
            [JsonProperty("amount")]               public double     Amount               { get; set; }
            [JsonProperty("code")]                 public string     Code                 { get; set; }
            [JsonProperty("creation_date")]        public DateTime   CreationDate         { get; set; }
            [JsonProperty("establishment_number")] public string     EstablishmentNumber  { get; set; }
            [JsonProperty("expiration_date")]      public DateTime   ExpirationDate       { get; set; }
            /// <summary>
            /// Left null, not an empty list, when the key is absent.
            /// </summary>
            [JsonProperty("histories")]            public List<History> Histories         { get; set; }
            [JsonProperty("last_modified_date")]   public DateTime   LastModifiedDate      { get; set; }
            [JsonProperty("payment_type")]         public string     PaymentType          { get; set; }
            [JsonProperty("product")]              public Product    Product              { get; set; }
            [JsonProperty("proof_of_sale")]        public string     ProofOfSale          { get; set; }
            [JsonProperty("status")]               public string     Status               { get; set; }
            [JsonProperty("usn_host")]             public int        UsnHost              { get; set; }
        }

        public class Product
        {
            [JsonProperty("expiration_days")] public int    ExpirationDays { get; set; }
            /// <summary>
            /// Typed as object, so any JSON value fits; a nested object or array arrives as a
            /// JToken.
            /// </summary>
            [JsonProperty("label1")]          public object Label1         { get; set; }
            [JsonProperty("label2")]          public object Label2         { get; set; }
            [JsonProperty("label3")]          public object Label3         { get; set; }
            [JsonProperty("name")]            public string Name           { get; set; }
            [JsonProperty("uuid")]            public string Uuid           { get; set; }
        }

        public class History
        {
            [JsonProperty("event_date")] public DateTime EventDate { get; set; }
            [JsonProperty("status")]     public string   Status    { get; set; }
        }
    }
}
