/*
 * The app's single user, reached through Current, whose settings and collections live in the
 * device settings store. Plain properties read and write the store on every access. Collections
 * are loaded once from stored JSON and then watched: a change to the collection, or to a saved
 * property of an item, writes the whole collection back and raises change notification. Only
 * JsonProperty members are serialized and copied by SetNewUser. Changes to LocalGames or
 * OnlineGames also announce AllGames.
 */
using AllGames_Together.Helpers;
using AllGames_Together.Models.Operations;
using AllGames_Together.Services;
using AllGamesLib.Enums;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AllGames_Together.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class User : AzureData
    {
        /// <summary>
        /// The AppVersion value used when none is stored, and the initial value of _appVersion.
        /// </summary>
        public const int CurrentAppVersion = 1;

        private static User _user;
        /// <summary>
        /// This hides the base class's _id. The Id override caches the stored id here.
        /// </summary>
        private string _id;
        private bool _confirmedUsername;
        private int _appVersion = CurrentAppVersion;
        private ObservableCollection<Operation> _operations;
        private ObservableCollection<Player> _connectedPlayers;
        private ObservableCollection<SubscribedGame> _subscribedGames;
        private ObservableCollection<Game> _allGames = new ObservableCollection<Game>();
        private ObservableCollection<Game> _localGames;
        private ObservableCollection<Game> _onlineGames;
        private ObservableCollection<BranchLink> _createdLinks;
        private DateTime? _lastSeenInterstitial;
        private string _username;
        private bool _isPro;

        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Created on first access; later accesses return the same instance.
        /// </summary>
        [JsonIgnore]
        public static User Current => _user ?? (_user = new User());

        [JsonIgnore]
        public bool IsPro
        {
            get { return AppSettings.GetValueOrDefault(nameof(IsPro), false); }
            // Notification fires only when AddOrUpdateValue returns true. The same pattern holds
            // for the other settings-backed properties below.
            set { if (AppSettings.AddOrUpdateValue(nameof(IsPro), value)) OnPropertyChanged(nameof(IsPro)); }
        }
        [JsonIgnore]
        public bool AutoConfirm
        {
            get { return AppSettings.GetValueOrDefault(nameof(AutoConfirm), false); }
            set { if (AppSettings.AddOrUpdateValue(nameof(AutoConfirm), value)) OnPropertyChanged(nameof(AutoConfirm)); }
        }
        [JsonIgnore]
        public bool Sound
        {
            get { return AppSettings.GetValueOrDefault(nameof(Sound), true); }
            set { if (AppSettings.AddOrUpdateValue(nameof(Sound), value)) OnPropertyChanged(nameof(Sound)); }
        }
        [JsonIgnore]
        public bool Vibrate
        {
            get { return AppSettings.GetValueOrDefault(nameof(Vibrate), true); }
            set { if (AppSettings.AddOrUpdateValue(nameof(Vibrate), value)) OnPropertyChanged(nameof(Vibrate)); }
        }
        [JsonIgnore]
        public DateTime? LastSeenInterstitial
        {
            get
            {
                // Null doubles as "not loaded", so while no date is set, every get reads and
                // deserializes the stored value again.
                if (!_lastSeenInterstitial.HasValue)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(LastSeenInterstitial), (string)null);
                    _lastSeenInterstitial = SerializeService.Deserialize<DateTime?>(json);
                }
                return _lastSeenInterstitial;
            }
            set
            {
                _lastSeenInterstitial = value;
                // The cached field is updated even when the store call returns false; only the
                // notification depends on the result.
                if (AppSettings.AddOrUpdateValue(nameof(LastSeenInterstitial), SerializeService.Serialize(_lastSeenInterstitial)))
                    OnPropertyChanged(nameof(LastSeenInterstitial));
            }
        }
        [JsonIgnore]
        public ObservableCollection<Operation> Operations
        {
            get
            {
                if (_operations == null)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(Operations), (string)null);
                    // An empty collection is passed to Deserialize as the default value.
                    _operations = SerializeService.Deserialize(json, new ObservableCollection<Operation>());
                    // Only a loaded collection is hooked here. A collection assigned through the
                    // setter is saved once, but its later changes are not watched.
                    _operations.CollectionChanged += OperationsCollectionChanged;
                }
                return _operations;
            }
            set
            {
                _operations = value;
                if (AppSettings.AddOrUpdateValue(nameof(Operations), SerializeService.Serialize(_operations)))
                    OnPropertyChanged(nameof(Operations));
            }
        }

        /// <summary>
        /// Listeners are notified first. The whole list is then serialized asynchronously and
        /// stored, so the stored JSON is updated after the handlers run.
        /// </summary>
        private async void OperationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Operations));
            var json = await SerializeService.SerializeAsync(_operations);
            AppSettings.AddOrUpdateValue(nameof(Operations), json);
        }

        [JsonIgnore]
        public ObservableCollection<Game> LocalGames
        {
            get
            {
                if (_localGames == null)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(LocalGames), (string)null);
                    _localGames = SerializeService.Deserialize(json, new ObservableCollection<Game>());
                    foreach (var game in _localGames)
                    {
                        // Each loaded game is marked MultiLocal and watched, so edits to its saved
                        // properties rewrite LocalGames.
                        game.MultiplayerVariant = MultiplayerVariant.MultiLocal;
                        game.PropertyChanged += LocalGameChanged;
                    }
                    _localGames.CollectionChanged += LocalGamesCollectionChanged;
                }
                return _localGames;
            }
            set
            {
                _localGames = value;
                if (AppSettings.AddOrUpdateValue(nameof(LocalGames), SerializeService.Serialize(_localGames)))
                {
                    DebugHelper.Log("Saved Local games");
                    OnPropertyChanged(nameof(LocalGames));
                }
            }
        }

        private async void LocalGamesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added games are hooked so their own edits are saved. Removed games keep their
            // handler.
            if (e.NewItems != null)
            {
                foreach (Game game in e.NewItems)
                {
                    game.PropertyChanged += LocalGameChanged;
                }
            }
            OnPropertyChanged(nameof(LocalGames));
            // The result of Game.MakeCopy over the whole list is serialized, so any add, remove or
            // move rewrites every local game under one key.
            var lGame = await SerializeService.SerializeAsync(Game.MakeCopy(_localGames));
            AppSettings.AddOrUpdateValue(nameof(LocalGames), lGame);
            DebugHelper.Log("Saved Local games");
        }

        private async void LocalGameChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only properties listed in Game.JsonProperties trigger a save; other property changes
            // are ignored.
            if (Game.JsonProperties.Contains(e.PropertyName))
            {
                var lGame = await SerializeService.SerializeAsync(Game.MakeCopy(_localGames));
                AppSettings.AddOrUpdateValue(nameof(LocalGames), lGame);
                DebugHelper.Log("Saved Local games");
                // Here notification follows the save, the reverse of the order in the collection
                // handler.
                OnPropertyChanged(nameof(LocalGames));
            }
        }

        [JsonIgnore]
        public ObservableCollection<Game> OnlineGames
        {
            get
            {
                if (_onlineGames == null)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(OnlineGames), (string)null);
                    _onlineGames = SerializeService.Deserialize(json, new ObservableCollection<Game>());
                    foreach (var game in _onlineGames)
                    {
                        // This follows the same scheme as LocalGames, with MultiOnline, its own
                        // handlers and a separate settings key.
                        game.MultiplayerVariant = MultiplayerVariant.MultiOnline;
                        game.PropertyChanged += OnlineGameChanged;
                    }
                    _onlineGames.CollectionChanged += OnlineGamesCollectionChanged;
                }
                return _onlineGames;
            }
            set
            {
                _onlineGames = value;
                if (AppSettings.AddOrUpdateValue(nameof(OnlineGames), SerializeService.Serialize(_onlineGames)))
                {
                    DebugHelper.Log("Saved Online games");
                    OnPropertyChanged(nameof(OnlineGames));
                }
            }
        }

        private async void OnlineGamesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Game game in e.NewItems)
                {
                    game.PropertyChanged += OnlineGameChanged;
                }
            }
            OnPropertyChanged(nameof(OnlineGames));
            var oGame = await SerializeService.SerializeAsync(Game.MakeCopy(_onlineGames));
            AppSettings.AddOrUpdateValue(nameof(OnlineGames), oGame);
            DebugHelper.Log("Saved Online games");
        }

        private async void OnlineGameChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Game.JsonProperties.Contains(e.PropertyName))
            {
                var oGame = await SerializeService.SerializeAsync(Game.MakeCopy(_onlineGames));
                AppSettings.AddOrUpdateValue(nameof(OnlineGames), oGame);
                DebugHelper.Log("Saved Online games");
                OnPropertyChanged(nameof(OnlineGames));
            }
        }

        [JsonIgnore]
        public ObservableCollection<BranchLink> CreatedLinks
        {
            get
            {
                if (_createdLinks == null)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(CreatedLinks), (string)null);
                    _createdLinks = SerializeService.Deserialize(json, new ObservableCollection<BranchLink>());
                    _createdLinks.CollectionChanged += CreatedLinksCollectionChanged;
                }
                return _createdLinks;
            }
            set
            {
                _createdLinks = value;
                if (AppSettings.AddOrUpdateValue(nameof(CreatedLinks), SerializeService.Serialize(_createdLinks)))
                    OnPropertyChanged(nameof(CreatedLinks));
            }
        }

        /// <summary>
        /// Listeners are notified before the link list is serialized and stored.
        /// </summary>
        private async void CreatedLinksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(CreatedLinks));
            var json = await SerializeService.SerializeAsync(_createdLinks);
            AppSettings.AddOrUpdateValue(nameof(CreatedLinks), json);
        }

        [JsonIgnore]
        public ObservableCollection<Game> AllGames
        {
            get { return _allGames; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references.
                // Assigning the same instance raises nothing, and AllGames is never written to the
                // settings store.
                if (Equals(value, _allGames)) return;
                _allGames = value;
                OnPropertyChanged(nameof(AllGames));
            }
        }
        [JsonProperty("id")]
        public override string Id
        {
            get
            {
                // A null or empty cache reloads from the "Id" key on each get. That is the same
                // key the setter writes through nameof(Id).
                if (String.IsNullOrEmpty(_id))
                    _id = AppSettings.GetValueOrDefault("Id", (string)null);
                return _id;
            }
            set
            {
                _id = value;
                if (AppSettings.AddOrUpdateValue(nameof(Id), value))
                    OnPropertyChanged(nameof(Id));
            }
        }
        [JsonProperty("ConfirmedUsername")]
        public bool ConfirmedUsername
        {
            get { return AppSettings.GetValueOrDefault(nameof(ConfirmedUsername), false); }
            set { if (AppSettings.AddOrUpdateValue(nameof(ConfirmedUsername), value)) OnPropertyChanged(nameof(ConfirmedUsername)); }
        }
        [JsonProperty("AppVersion")]
        public int AppVersion
        {
            get { return AppSettings.GetValueOrDefault(nameof(AppVersion), CurrentAppVersion); }
            set
            {
                // The getter still returns the old stored version here, because the check runs
                // before the write. For example, with 1 stored and no pending update, setting 2
                // queues one UpdateAppVersionOperation; setting 2 again queues nothing.
                if (Operations.All(o => o.Kind != OperationKind.UpdateAppVersion) && AppVersion < value)
                {
                    Operations.Add(new UpdateAppVersionOperation());
                }
                if (AppSettings.AddOrUpdateValue(nameof(AppVersion), value))
                    OnPropertyChanged(nameof(AppVersion));
            }
        }
        [JsonProperty("UniqueAccountIdentifier")]
        public string UniqueAccountIdentifier
        {
            get { return AppSettings.GetValueOrDefault(nameof(UniqueAccountIdentifier), (string)null); }
            set
            {
                if (AppSettings.AddOrUpdateValue(nameof(UniqueAccountIdentifier), value))
                    OnPropertyChanged(nameof(UniqueAccountIdentifier));
            }
        }
        [JsonProperty("Username")]
        public string Username
        {
            get
            {
                // As with Id, a null or empty cache is reloaded from the "Username" key on every
                // get.
                if (String.IsNullOrEmpty(_username))
                    _username = AppSettings.GetValueOrDefault("Username", (string)null);
                return _username;
            }
            set
            {
                _username = value;
                if (AppSettings.AddOrUpdateValue(nameof(Username), value))
                    OnPropertyChanged(nameof(Username));
            }
        }
        [JsonProperty("ConnectedPlayers")]
        [JsonConverter(typeof(PlayersJsonConverter))]
        public ObservableCollection<Player> ConnectedPlayers
        {
            get
            {
                if (_connectedPlayers == null)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(ConnectedPlayers), (string)null);
                    // Players are read and written with JsonConvert and PlayersJsonConverter
                    // rather than SerializeService. A missing or empty value gives an empty
                    // collection.
                    _connectedPlayers = String.IsNullOrEmpty(json) ? new ObservableCollection<Player>() : JsonConvert.DeserializeObject<ObservableCollection<Player>>(json, new PlayersJsonConverter());
                    WatchConnectedPlayers();
                }

                return _connectedPlayers;
            }
            set
            {
                _connectedPlayers = value;
                // A collection handed in is saved on its changes just like a loaded one.
                if (_connectedPlayers != null)
                    WatchConnectedPlayers();
                // The whole list is saved on assignment, including a null list. In that case it is
                // not watched.
                if (AppSettings.AddOrUpdateValue(nameof(ConnectedPlayers), JsonConvert.SerializeObject(_connectedPlayers, new PlayersJsonConverter())))
                    OnPropertyChanged(nameof(ConnectedPlayers));
            }
        }

        /// <summary>
        /// Hooks every current player and the collection itself, and each handler writes the whole
        /// player list back. The handlers are lambdas, so they cannot be detached, and each call
        /// adds a fresh set of handlers.
        /// </summary>
        private void WatchConnectedPlayers()
        {
            foreach (var player in _connectedPlayers)
            {
                player.PropertyChanged += (sender, args) =>
                {
                    AppSettings.AddOrUpdateValue(nameof(ConnectedPlayers), JsonConvert.SerializeObject(_connectedPlayers, new PlayersJsonConverter()));
                    OnPropertyChanged(nameof(ConnectedPlayers));
                };
            }

            // In this handler notification comes before the save. Added players are hooked, and
            // removed players keep their handlers.
            _connectedPlayers.CollectionChanged += (sender, args) =>
            {
                if (args.NewItems != null)
                {
                    foreach (var player in args.NewItems)
                    {
                        ((Player)player).PropertyChanged += (s, a) =>
                        {
                            AppSettings.AddOrUpdateValue(nameof(ConnectedPlayers), JsonConvert.SerializeObject(_connectedPlayers, new PlayersJsonConverter()));
                            OnPropertyChanged(nameof(ConnectedPlayers));
                        };
                    }
                }
                OnPropertyChanged(nameof(ConnectedPlayers));
                AppSettings.AddOrUpdateValue(nameof(ConnectedPlayers), JsonConvert.SerializeObject(_connectedPlayers, new PlayersJsonConverter()));
            };
        }
        [JsonProperty("SubscribedGames")]
        [JsonConverter(typeof(SubscribedGamesJsonConverter))]
        public ObservableCollection<SubscribedGame> SubscribedGames
        {
            get
            {
                if (_subscribedGames == null)
                {
                    var json = AppSettings.GetValueOrDefault(nameof(SubscribedGames), (string)null);
                    _subscribedGames = String.IsNullOrEmpty(json) ? new ObservableCollection<SubscribedGame>() : JsonConvert.DeserializeObject<ObservableCollection<SubscribedGame>>(json, new SubscribedGamesJsonConverter());
                    WatchSubscribedGames();
                }

                return _subscribedGames;
            }
            set
            {
                _subscribedGames = value;
                if (_subscribedGames != null)
                    WatchSubscribedGames();
                if (AppSettings.AddOrUpdateValue(nameof(SubscribedGames), JsonConvert.SerializeObject(_subscribedGames, new SubscribedGamesJsonConverter())))
                    OnPropertyChanged(nameof(SubscribedGames));
            }
        }

        /// <summary>
        /// Only membership changes are watched. Edits to a subscribed game's own properties do not
        /// trigger a save.
        /// </summary>
        private void WatchSubscribedGames()
        {
            _subscribedGames.CollectionChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(SubscribedGames));
                AppSettings.AddOrUpdateValue(nameof(SubscribedGames), JsonConvert.SerializeObject(_subscribedGames, new SubscribedGamesJsonConverter()));
            };
        }

        /// <summary>
        /// Copies each readable, JsonProperty-marked property of user onto the settable property of
        /// the same name on the instance in _user, not on this. Each value goes through the setters
        /// above and is persisted, and AppVersion may queue an update operation. Properties without
        /// the attribute, such as Sound or the game lists, keep their values.
        /// </summary>
        public void SetNewUser(User user)
        {
            foreach (PropertyInfo propInfo in user.GetType().GetProperties())
            {
                if (Helper.IsAttributeDefined(propInfo, typeof(JsonPropertyAttribute)))
                {
                    PropertyInfo prop = _user.GetType().GetProperty(propInfo.Name);
                    if (prop.CanWrite && propInfo.CanRead)
                    {
                        var val = propInfo.GetValue(user);
                        prop.SetValue(_user, val);
                    }
                }
            }
        }

        public override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // AllGames has no store of its own, so it is announced whenever either game list
            // changes. The nested call passes AllGames and so does not recurse further.
            if (propertyName == nameof(LocalGames) || propertyName == nameof(OnlineGames))
                OnPropertyChanged(nameof(AllGames));

            base.OnPropertyChanged(propertyName);
            DebugHelper.Log($"User property changed: {propertyName}");
        }
    }
}
