/*
 * Message is a chat message model that raises change notifications and serializes to JSON. The
 * JSON holds only its content, time, sender name, sender id and read flag. Its ordering puts newer
 * messages first. Each setter skips unchanged values, so handlers fire only on real changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace AllGames_Together.Models
{
    /// <summary>
    /// Opt-in serialization means only members marked JsonProperty are written or read, so
    /// TimeAsText stays out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Message : IComparable<Message>, INotifyPropertyChanged
    {
        private string _content;
        private DateTimeOffset _time;
        private string _username;
        private string _senderId;
        private bool _read;

        public Message()
        {
        }

        /// <summary>
        /// Assigning through the properties raises PropertyChanged, but a fresh object has no
        /// subscribers yet; Read is left false.
        /// </summary>
        public Message(string content, string username, string senderId, DateTimeOffset time)
        {
            Content = content;
            Time = time;
            Username = username;
            SenderId = senderId;
        }

        /// <summary>
        /// Sorting is newest first. If this is 10:00 and other is 09:00, the call returns
        /// 09:00.CompareTo(10:00), which is negative, so this sorts ahead.
        /// </summary>
        public int CompareTo(Message other)
        {
            return other.Time.CompareTo(Time);
        }

        [JsonProperty]
        public string Content
        {
            get => _content;
            set
            {
                if (value == _content)
                    return;
                _content = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public DateTimeOffset Time
        {
            get => _time;
            set
            {
                // DateTimeOffset.Equals compares the UTC instant, so the same moment with a
                // different offset counts as unchanged and is not stored.
                if (value.Equals(_time))
                    return;
                _time = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string Username
        {
            get => _username;
            set
            {
                if (value == _username)
                    return;
                _username = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string SenderId
        {
            get => _senderId;
            set
            {
                if (value == _senderId)
                    return;
                _senderId = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public bool Read
        {
            get => _read;
            set
            {
                if (value == _read)
                    return;
                _read = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Converts to the device's local time and formats it with the current culture's short date
        /// and short time pattern "g".
        /// </summary>
        [JsonIgnore]
        public string TimeAsText => Time.LocalDateTime.ToString("g");


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
