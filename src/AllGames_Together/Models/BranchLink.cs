/*
 * Holds a URL paired with a game id, both written to JSON, and raises PropertyChanged when either
 * is set to a different value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace AllGames_Together.Models
{
    public class BranchLink : INotifyPropertyChanged
    {
        private string _url;
        private string _forGameId;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public BranchLink()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so building an instance raises no change events.
        /// </summary>
        public BranchLink(string url, string forGameId)
        {
            _url = url;
            _forGameId = forGameId;
        }

        [JsonProperty]
        public string Url
        {
            get { return _url; }
            set
            {
                // String equality compares by value, so assigning the same text raises no event.
                if (value == _url) return;
                _url = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string ForGameId
        {
            get { return _forGameId; }
            set
            {
                if (value == _forGameId) return;
                _forGameId = value;
                OnPropertyChanged();
            }
        }
    }
}
