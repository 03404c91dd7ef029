/*
 * Player is a participant model whose id, name and app version serialize to JSON under fixed
 * property names. IsSelected is a change-notifying flag that is not serialized. Two factories
 * build the signed-in user's player from User and a local second player whose id is the literal
 * "player2". IsUser and IsPlayer2 tell these apart by comparing UserId.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AllGamesLib;
using AllGamesLib.Interfaces;
using Newtonsoft.Json;

namespace AllGames_Together.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Player : ISelectable, INotifyPropertyChanged
    {
        private string _userId;
        private int _appVersion;
        private string _username;
        private bool _isSelected;

        public Player()
        {
        }

        /// <summary>
        /// The constructors write the backing fields directly, so no PropertyChanged events are
        /// raised.
        /// </summary>
        public Player(string username)
        {
            _username = username;
        }

        public Player(string username, string userId, int appVersion)
        {
            _userId = userId;
            _username = username;
            _appVersion = appVersion;
        }

        [JsonProperty("AppVersion")]
        public int AppVersion
        {
            get { return _appVersion; }
            set
            {
                if (value == _appVersion) return;
                _appVersion = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("Username")]
        public string Username
        {
            get { return _username; }
            set
            {
                if (value == _username) return;
                _username = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("UserId")]
        public string UserId
        {
            get { return _userId; }
            set
            {
                if (value == _userId) return;
                _userId = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool IsUser => string.Equals(UserId, Models.User.Current.Id);

        /// <summary>
        /// Matches only players built by GetPlayer2, which assigns this same literal id.
        /// </summary>
        [JsonIgnore]
        public bool IsPlayer2 => string.Equals(UserId, "player2");

        /// <summary>
        /// Gives a display list its name text; returns null when no username has been set.
        /// </summary>
        public override string ToString()
        {
            return Username;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Because this is private, derived classes cannot raise notifications through it.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Takes the app version from User.CurrentAppVersion, not from User.Current.AppVersion.
        /// </summary>
        public static Player FromUser()
        {
            return new Player(User.Current.Username, User.Current.Id, User.CurrentAppVersion);
        }

        /// <summary>
        /// The name comes from the localized resource, and the version is copied from the current
        /// user's AppVersion.
        /// </summary>
        public static Player GetPlayer2()
        {
            return new Player(AppResources.Player_2, "player2", User.Current.AppVersion);
        }
    }
}
