/*
 * Message metadata inside a decoded statement payload: id, creation time and recipient.
 * CreationDateTime uses Newtonsoft's default date handling, not this model's converters.
 */
using Newtonsoft.Json;
using System;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class Messageinfo
    {
        [JsonProperty("id")]
        public string Id { get; set; } // Идентификатор сообщения
        [JsonProperty("creationDateTime")]
        public DateTime CreationDateTime { get; set; } // Дата создания сообщения
        [JsonProperty("recipient")]
        public Recipient Recipient { get; set; } // Получатель выписки
    }
}
