/*
 * Abstract, JSON-serializable model of one game, shared by the app's game types. Only Code,
 * Messages, Players, Turns and TotalPlayers are opted into JSON; status, display text and sort
 * order are all derived from the player and turn lists. The collection setters hook change events,
 * so adding items or editing an existing message or turn raises a change notification on the game
 * itself, and OnPropertyChanged cascades to dependent properties. Reading Status can add a turn
 * through the subclass's PrepareNewTurn. The factory, JSON and copy helpers construct MillGame
 * whatever GameType is passed.
 */
using AllGames_Together.Helpers;
using AllGamesLib.Enums;
using AllGamesLib.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AllGames_Together.Models {
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Game : AzureData, IComparable<Game>, ISelectable, INotifyPropertyChanged {
        /// <summary>
        /// Lists the same five members that carry JsonProperty in this class; being static, it is
        /// not part of any serialized game.
        /// </summary>
        [JsonIgnore]
        public static List<string> JsonProperties = new List<string>()
        {
            "Code", "Messages", "Players", "Turns", "TotalPlayers"
        };

        #region ConstructorsAndDestructor
        protected Game() {
            Messages = new ObservableCollection<Message>();
            Players = new ObservableCollection<Player>();
            Turns = new ObservableCollection<Turn>();
        }
        #endregion

        #region Properties

        [JsonIgnore]
        abstract public int MinimumRoundsForEven { get;  }
        [JsonIgnore]
        abstract public int MinimumRoundsForGiveUp { get; }

        [JsonIgnore]
        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (value == _isSelected) {
                    return;
                }
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public MultiplayerVariant MultiplayerVariant {
            get { return _multiplayerVariant; }
            set {
                if (value == _multiplayerVariant) {
                    return;
                }
                _multiplayerVariant = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public virtual GameStatus Status {
            get {
                if (Turns.Any(t => t.EndsGame && t.Status == TurnStatus.Finished)) {
                    return GameStatus.Ended;
                }

                //If we need more players, just waiting sets the flag here.
                if (Players.Count < TotalPlayers) {
                    return GameStatus.NoSecondPlayer;
                }

                //If it's nobodys turn, start one and return again.
                var lastTurn = LastTurn;
                // A finished last turn makes this getter call PrepareNewTurn and evaluate itself
                // again, so a read can change Turns. If the new last turn is still finished, it
                // repeats.
                if (lastTurn.Status == TurnStatus.Finished) {
                    PrepareNewTurn();
                    return Status;
                }

                //If the turn belongs to the user, the player can play
                if (lastTurn.IsUser) {
                    return GameStatus.MyTurn;
                }

                //If the game is online, we wait for the opponent
                if (MultiplayerVariant == MultiplayerVariant.MultiOnline) {
                    return GameStatus.NotMyTurn;
                }

                //Otherwise the next player plays on this device
                return GameStatus.MyTurn;
            }
        }

        [JsonIgnore]
        public bool LastTurnIsUser {
            // An empty turn list counts as the user's; otherwise the last turn's owner decides.
            get { return Turns.Count <= 0 || LastTurn.IsUser; }
        }

        [JsonIgnore]
        public bool IsFinished {
            // Goes through Status, so this read can also prepare a new turn.
            get { return Status == GameStatus.Ended; }
        }
        
        [JsonIgnore]
        public bool HasUnreadMessages {
            get { return Messages.Any(m => !m.Read); }
        }

        [JsonIgnore]
        public virtual bool SupportsRedo { get { return true; } }

        /// <summary>
        /// Each call builds a fresh list offering both local and online play; HasOnlineSupport and
        /// HasLocalSupport read it, and subclasses can narrow it.
        /// </summary>
        [JsonIgnore]
        public virtual List<MultiplayerVariant> AvailableMultiplayerVariants {
            get {
                var list = new List<MultiplayerVariant>
                {
                    MultiplayerVariant.MultiLocal,
                    MultiplayerVariant.MultiOnline
                };

                return list;
            }
        }

        /// <summary>
        /// Uses the same finishing turn as EndTurn. Here an unknown special turn kind throws, as
        /// does an unknown status.
        /// </summary>
        [JsonIgnore]
        public string StatusText {
            get {
                switch (Status) {
                    case GameStatus.Ended:
                        var endTurn = Turns.First(t => t.EndsGame && t.Status == TurnStatus.Finished);
                        switch (endTurn.SpecialTurn) {
                            case SpecialTurn.Win:
                                return string.Format(AllGamesLib.AppResources._0__has_won, endTurn.GetName(this));
                            case SpecialTurn.Lost:
                                return string.Format(AllGamesLib.AppResources._0__has_lost_, endTurn.GetName(this));
                            case SpecialTurn.GiveUp:
                                return string.Format(AllGamesLib.AppResources._0__gave_up, endTurn.GetName(this));
                            case SpecialTurn.AcceptEven:
                                return AllGamesLib.AppResources.Ended_in_a_draw;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    case GameStatus.MyTurn:
                        return AllGamesLib.AppResources.Ready_to_play;
                    case GameStatus.NoSecondPlayer:
                        return AllGamesLib.AppResources.Waiting_for_opponent_to_connect;
                    case GameStatus.NotMyTurn:
                        return AllGamesLib.AppResources.Waiting_for_opponent;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Shows the time of the most recent finished turn, or the creation time when no turn has
        /// finished.
        /// </summary>
        [JsonIgnore]
        public string FormattedTime {
            get {
                var lastTurn = LastFinishedTurn;
                if (lastTurn != null) {
                    return Helper.TimeToString(lastTurn.Time);
                }

                return Helper.TimeToString(CreatedAt);
            }
        }

        /// <summary>
        /// Local games return their fixed label before Status is read. Online games show a
        /// no-opponent label while waiting, else the first non-user player's name; First throws if
        /// no such player exists.
        /// </summary>
        [JsonIgnore]
        public string PlayersText {
            get {


                if (MultiplayerVariant == MultiplayerVariant.MultiLocal) {
                    return AllGamesLib.AppResources.Two_local_players;
                }

                if (Status == GameStatus.NoSecondPlayer) {
                    return AllGamesLib.AppResources.No_connected_opponent;
                }

                var opponent = Players.First(p => !p.IsUser);
                return opponent.Username;
            }
        }

        [JsonIgnore]
        public bool NeedPlayer {
            get { return Players.Count < TotalPlayers; }
        }

        /// <summary>
        /// The indexer throws ArgumentOutOfRangeException when Turns is empty.
        /// </summary>
        [JsonIgnore]
        public Turn LastTurn {
            get { return Turns[Turns.Count - 1]; }
        }

        /// <summary>
        /// Null when no turn has finished yet.
        /// </summary>
        [JsonIgnore]
        public Turn LastFinishedTurn {
            get { return Turns.LastOrDefault(t => t.Status == TurnStatus.Finished); }
        }

        [JsonIgnore]
        public Turn LastTurnWithData {
            get{return Turns.LastOrDefault(t => t.HasValidData);}
        }

        /// <summary>
        /// First throws InvalidOperationException unless a finished game-ending turn exists, so
        /// read this only when Status is Ended.
        /// </summary>
        [JsonIgnore]
        public Turn EndTurn {
            get { return Turns.First(t => t.EndsGame && t.Status == TurnStatus.Finished); }
        }

        [JsonIgnore]
        public bool HasOnlineSupport => AvailableMultiplayerVariants.Contains(MultiplayerVariant.MultiOnline);

        [JsonIgnore]
        public bool HasLocalSupport => AvailableMultiplayerVariants.Contains(MultiplayerVariant.MultiLocal);

        [JsonProperty]
        public string Code
        {
            get { return _code; }
            set
            {
                if (value == _code) {
                    return;
                }
                _code = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter hooks each existing message and each message added later, so any message
        /// change raises a Messages notification, which OnPropertyChanged extends to
        /// HasUnreadMessages. A null value throws when the setter iterates it.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(MessagesJsonConverter))]
        public ObservableCollection<Message> Messages
        {
            get { return _messages; }
            set {
                if (Equals(value, _messages)) {
                    return;
                }

                _messages = value;
                foreach (var m in _messages) {
                    m.PropertyChanged += (sender, args) => {
                        OnPropertyChanged(nameof(Messages));
                    };
                }

                _messages.CollectionChanged += (sender, args) => {
                    if (args.NewItems != null) {
                        foreach (Message m in args.NewItems) {
                            m.PropertyChanged += (s, a) => {
                                OnPropertyChanged(nameof(Messages));
                            };
                        }
                    }
                    OnPropertyChanged(nameof(Messages));
                };

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only changes to the collection are hooked, not changes inside a Player; each change also
        /// announces NeedPlayer.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(PlayersJsonConverter))]
        public ObservableCollection<Player> Players
        {
            get { return _players; }
            set {
                if (Equals(value, _players)) {
                    return;
                }

                _players = value;
                _players.CollectionChanged += (sender, args) => {
                    OnPropertyChanged(nameof(Players));
                    OnPropertyChanged(nameof(NeedPlayer));
                };

                OnPropertyChanged();
                OnPropertyChanged(nameof(NeedPlayer));
            }
        }

        /// <summary>
        /// Uses the same hooking as Messages, so adding a turn or changing one announces Turns.
        /// Derived members such as Status are not announced by name.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(TurnsJsonConverter))]
        public ObservableCollection<Turn> Turns
        {
            get { return _turns; }
            set {
                if (Equals(value, _turns)) {
                    return;
                }
                _turns = value;
                foreach (var t in _turns) {
                    t.PropertyChanged += (sender, args) => {
                        OnPropertyChanged(nameof(Turns));
                    };
                }

                _turns.CollectionChanged += (sender, args) => {
                    if (args.NewItems != null) {
                        foreach (Turn t in args.NewItems) {
                            t.PropertyChanged += (o, eventArgs) => {
                                OnPropertyChanged(nameof(Turns));
                            };
                        }
                    }

                    OnPropertyChanged(nameof(Turns));
                };
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public int TotalPlayers
        {
            get { return _totalPlayers; }
            set {
                if (value == _totalPlayers) {
                    return;
                }
                _totalPlayers = value;
                OnPropertyChanged();
            }
        }

        #region PrivateProperties
        private ObservableCollection<Message> _messages;
        private ObservableCollection<Player> _players;
        private ObservableCollection<Turn> _turns;
        private int _totalPlayers;
        private MultiplayerVariant _multiplayerVariant;
        private bool _isSelected;
        private string _code;
        #endregion


        #endregion

        #region Methods

        /// <summary>
        /// Games where it is the user's turn sort first; otherwise the newer game comes first
        /// because the comparison is reversed. Example: this created at 10:00, other at 11:00,
        /// neither MyTurn: 11:00 compared to 10:00 gives 1, so this sorts after. Reading Status on
        /// both games may prepare new turns.
        /// </summary>
        public int CompareTo(Game other) {
            if (Status == GameStatus.MyTurn && other.Status != GameStatus.MyTurn) {
                return -1;
            }

            if (other.Status == GameStatus.MyTurn && Status != GameStatus.MyTurn) {
                return 1;
            }

            return other.CreatedAt.CompareTo(CreatedAt);
        }

        [JsonIgnore]
        abstract public string BoardColor { get; }
        [JsonIgnore]
        abstract public string ActionColor { get; }
        [JsonIgnore]
        abstract public string StatusBarColor { get; }
        [JsonIgnore]
        abstract public GameType Type { get; }
        [JsonIgnore]
        abstract public int MaxPlayers { get; }
        [JsonIgnore]
        abstract public string DisplayName { get; }
        abstract public void PrepareNewTurn();
        abstract public Turn GetGiveUpTurn();

        [JsonIgnore]
        abstract public bool IsCocosGame { get; }
        [JsonIgnore]
        abstract public string Color { get; }

        #region InternalMethods
        /// <summary>
        /// Ignores type: every call returns a MillGame stamped with the current UTC time.
        /// </summary>
        internal static Game NewGameFromType(GameType type) {
            return new MillGame(){CreatedAt = DateTimeOffset.UtcNow};
        }

        internal static List<Game> MakeCopy(IEnumerable<Game> games) {
            var copy = new List<Game>();
            foreach (var g in games) {
                var c = g.MakeCopy();
                copy.Add(c);
            }

            return copy;
        }

        /// <summary>
        /// Deserializes into MillGame whatever type is passed.
        /// </summary>
        internal static Game FromJToken(JToken jGame, GameType type) {
            return jGame.ToObject<MillGame>();
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// A Messages change also raises HasUnreadMessages and a Players change also raises
        /// NeedPlayer; these dependent events fire before the base notification for the property
        /// itself. Every event is written to the debug log.
        /// </summary>
        public override void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            if (propertyName == nameof(Messages)) {
                OnPropertyChanged(nameof(HasUnreadMessages));
            }
            if (propertyName == nameof(Players)) {
                OnPropertyChanged(nameof(NeedPlayer));
            }
            base.OnPropertyChanged(propertyName);
            DebugHelper.Log($"Game property changed: {propertyName}");
        }

        public override string ToString() {
            // Joins the players' own ToString results with " and ".
            return $"{DisplayName} with {string.Join(" and ", Players)}";
        }

        /// <summary>
        /// Uses reflection to copy every readable source property that Helper.IsAttributeDefined
        /// finds marked with JsonProperty onto this game's writable property of the same name. It
        /// assigns through the setters, so change events fire and collection handlers are attached,
        /// but both games then share the same collection instances. If this game's type has no
        /// property of that name, GetProperty returns null and the next line throws.
        /// </summary>
        public void SetGame(Game game) {
            foreach (var prop in game.GetType().GetProperties()) {
                if (Helper.IsAttributeDefined(prop, typeof(JsonPropertyAttribute))) {
                    var pInfo = GetType().GetProperty(prop.Name);
                    if (pInfo.CanWrite && prop.CanRead) {
                        var val = prop.GetValue(game);
                        pInfo.SetValue(this, val);
                    }
                }
            }
        }
        #endregion

        #region PragmaMethods

        /// <summary>
        /// A shallow copy: the collections are new but hold the same Message, Player and Turn
        /// objects, so editing an item shows in both games. IsSelected is not copied, and the copy
        /// is always a MillGame.
        /// </summary>
        internal Game MakeCopy() {
            Game copy = NewGameFromType(Type);
            copy.Code = Code;
            copy.Messages = new ObservableCollection<Message>(Messages);
            copy.Players = new ObservableCollection<Player>(Players);
            copy.Turns = new ObservableCollection<Turn>(Turns);
            copy.TotalPlayers = TotalPlayers;
            copy.MultiplayerVariant = MultiplayerVariant;
            copy.CreatedAt = CreatedAt;
            copy.Id = Id;
            return copy;
        }
        #endregion
        #endregion
    }
}
