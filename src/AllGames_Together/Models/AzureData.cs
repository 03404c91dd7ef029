/*
 * Base for records kept in an Azure Mobile Apps table. It carries the row's version stamp, its
 * string id and server timestamps, and it raises change notification through its view-model base
 * when the id changes.
 */
using AllGames_Together.ViewModels;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;

namespace AllGames_Together.Models
{
    public abstract class AzureData : BaseViewModel
    {
        [Version]
        public byte[] Version { get; set; }
        private string _id = null;

        [JsonProperty("id")]
        public virtual string Id
        {
            get { return _id; }
            set
            {
                // Assigning the current id again returns early, so no change notification fires.
                if (value == _id) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("CreatedAt")]
        public DateTimeOffset CreatedAt { get; set; }
        [JsonProperty("UpdatedAt")]
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
