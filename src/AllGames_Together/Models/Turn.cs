/*
 * Holds the common data of a game turn: properties marked for JSON are serialized opt-in, and
 * setters raise change notifications only when the value actually changes. Status and EndsGame are
 * derived from SpecialTurn and the subclass's HasValidData. GetName finds the turn's player in a
 * game, and SetTurn copies serialized properties from another turn by reflection.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System;
using Newtonsoft.Json;
using System.ComponentModel;
using AllGames_Together.Helpers;
using AllGames_Together.Models.Turns;
using System.Linq;

namespace AllGames_Together.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class Turn : INotifyPropertyChanged
	{
		[JsonProperty]
		public abstract GameType Type { get; }

		private string _userId;
		private DateTimeOffset _time;
		private SpecialTurn _specialTurn;

		[JsonIgnore]
		public abstract bool HasValidData { get; }

		public static Turn FromJToken(JToken jToken, GameType type)
		{
			return jToken.ToObject<MillTurn>();
		}

		protected Turn() { }

		protected Turn(string userId, DateTimeOffset time, int index)
		{
			Time = time;
			UserId = userId;
			Index = index;
		}

		[JsonProperty]
		public DateTimeOffset Time
		{
			get { return _time; }
			set
			{
				if (value.Equals(_time))
					return;

				_time = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty]
		public int Index { get; set; }

		[JsonProperty]
		public string UserId
		{
			get { return _userId; }
			set
			{
				if (value == _userId)
					return;

				_userId = value;
				OnPropertyChanged();
				// IsUser is computed from UserId, so bindings to it are told to refresh as well.
				OnPropertyChanged("IsUser");
			}
		}

		[JsonProperty]
		public SpecialTurn SpecialTurn
		{
			get { return _specialTurn; }
			set
			{
				if (value == _specialTurn)
					return;

				_specialTurn = value;
				OnPropertyChanged();
			}
		}

		[JsonIgnore]
		public virtual TurnStatus Status
		{
			get
			{
				// A given-up turn counts as finished even when it has no valid move data.
				if (SpecialTurn == SpecialTurn.GiveUp)
					return TurnStatus.Finished;

				return HasValidData ? TurnStatus.Finished : TurnStatus.New;
			}
		}

		[JsonIgnore]
		public bool EndsGame => SpecialTurn == SpecialTurn.Lost || SpecialTurn == SpecialTurn.AcceptEven || SpecialTurn == SpecialTurn.GiveUp || SpecialTurn == SpecialTurn.Win;

		public string GetName(Game game)
		{
			var player = game.Players.FirstOrDefault(p => p.UserId == UserId);
			if (player != null)
				return player.Username;
			// Throws rather than returning null when no player in the game has this turn's UserId.
			throw new Exception("Player not found in Round.GetName()");
		}

		[JsonIgnore]
		public bool IsUser => string.Equals(UserId, User.Current.Id);

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void SetTurn(Turn turn)
		{
			// Properties are read from the source turn's runtime type and looked up by name on
			// this instance's runtime type, so subclass JSON properties are copied too; values go
			// through the setters, which raise change events.
			var properties = turn.GetType().GetProperties();
			foreach (var prop in properties)
			{
				if (Helper.IsAttributeDefined(prop, typeof(JsonPropertyAttribute)))
				{
					var myProp = this.GetType().GetProperty(prop.Name);
					if (myProp.CanWrite && prop.CanRead)
					{
						var value = prop.GetValue(turn);
						myProp.SetValue(this, value);
					}
				}
			}
		}
	}
}
