/*
 * Turn for a Mill game carrying three int arrays, SetMan, RemovedMan and MovedMan, each raising a
 * change notification when replaced, and counting as valid once SetMan is assigned.
 */
using System;
using Newtonsoft.Json;

namespace AllGames_Together.Models.Turns
{
    public class MillTurn : Turn
    {
        public MillTurn()
        {
        }

        public MillTurn(string userId, DateTimeOffset time, int index) : base(userId, time, index)
        {
        }
        
        private int[] _setMan;

        [JsonProperty]
        public int[] SetMan
        {
            get { return _setMan; }
            set
            {
                // Equals on arrays compares references, so a new array with the same contents
                // still raises a notification, while assigning the same array again does not.
                if (Equals(value, _setMan)) return;
                _setMan = value;
                OnPropertyChanged(nameof(SetMan));
            }
        }

        private int[] _removedMan;

        [JsonProperty]
        public int[] RemovedMan
        {
            get { return _removedMan; }
            set
            {
                if (Equals(value, _removedMan)) return;
                _removedMan = value;
                OnPropertyChanged(nameof(RemovedMan));
            }
        }

        private int[] _movedMan;

        [JsonProperty]
        public int[] MovedMan
        {
            get { return _movedMan; }
            set
            {
                if (Equals(value, _movedMan)) return;
                _movedMan = value;
                OnPropertyChanged(nameof(MovedMan));
            }
        }

        /// <summary>
        /// An empty array still counts as valid; only null fails.
        /// </summary>
        [JsonIgnore]
        public override bool HasValidData => SetMan != null;

        [JsonProperty]
        public override GameType Type => GameType.Mill;
    }
}
