using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AllGames_Together.Models;



namespace AllGames_Together.Helpers
{


    /// <summary>
    /// These converters store the collection as a JSON string nested inside the outer JSON, so it
    /// is encoded twice. Reading expects a string token, and JSON null gives null.
    /// </summary>
    public class SubscribedGamesJsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObservableCollection<SubscribedGame>);



        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var serialized = serializer.Deserialize<string>(reader);
            return serialized == null ? null : JsonConvert.DeserializeObject<ObservableCollection<SubscribedGame>>(serialized);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The inner JSON uses JsonConvert's default settings, not the outer serializer's, so
            // the outer TypeNameHandling does not apply inside the string.
            var serialized = JsonConvert.SerializeObject(value);
            serializer.Serialize(writer, serialized);
        }

    }

    public class PlayersJsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObservableCollection<Player>);
            


        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var serialized = serializer.Deserialize<string>(reader);
            return serialized == null ? null : JsonConvert.DeserializeObject<ObservableCollection<Player>>(serialized);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var serialized = JsonConvert.SerializeObject(value);
            serializer.Serialize(writer, serialized);
        }

    }

    public class MessagesJsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObservableCollection<Message>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var serialized = serializer.Deserialize<string>(reader);
            return serialized == null ? null : JsonConvert.DeserializeObject<ObservableCollection<Message>>(serialized);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var serialized = JsonConvert.SerializeObject(value);
            serializer.Serialize(writer, serialized);
        }

    }

    public class TurnsJsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObservableCollection<Turn>);
        }

        /// <summary>
        /// Unlike the other converters, a null string yields an empty collection, not null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var turns = new ObservableCollection<Turn>();

            var serialized = serializer.Deserialize<string>(reader);
            if (serialized != null)
            {
                // The nested string must hold a JSON array.
                var actions = JsonConvert.DeserializeObject<JArray>(serialized);
                foreach (var action in actions)
                {
                    // Every element needs a "Type" field that converts to GameType. If it is
                    // missing, action["Type"] is null and the call throws.
                    var type = action["Type"].ToObject<GameType>();
                    var turn = Turn.FromJToken(action, type);
                    turns.Add(turn);
                }
            }

            return turns;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var serialized = JsonConvert.SerializeObject(value);
            serializer.Serialize(writer, serialized);
        }

    }
}
