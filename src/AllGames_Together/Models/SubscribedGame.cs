/*
 * SubscribedGame pairs a game id with its GameType, and both serialize to JSON. Either value
 * raises PropertyChanged when set to something new.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace AllGames_Together.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SubscribedGame : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A parameterless constructor is what Newtonsoft.Json uses to create the object before
        /// filling in properties.
        /// </summary>
        public SubscribedGame()
        {
        }

        /// <summary>
        /// Writes the fields directly, so building through this constructor raises no
        /// notifications.
        /// </summary>
        public SubscribedGame(string gameId, GameType type)
        {
            _gameId = gameId;
            _type = type;
        }

        private string _gameId;
        private GameType _type;

        [JsonProperty]
        public string GameId
        {
            get => _gameId;
            set
            {
                if (value == _gameId) 
                    return;
                _gameId = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public GameType Type
        {
            get => _type;
            set
            {
                if (value == _type) return; 
                _type = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
