using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AllGames_Together.Helpers;
using AllGames_Together.Localization;
using AllGames_Together.Models;
using AllGames_Together.Models.Turns;
using AllGames_Together.Services;
using AllGamesLib.Enums;
using AllGamesLib.Extensions;
using AllGamesLib.MarkupExtensions;
using Xunit;

namespace MillTogether.Tests
{
    /// <summary>
    /// The rules that playing rests on; the turn phases, mills and moveable spots are read off the
    /// board in AppTests.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void APlayerLeftWithNoMoveLoses()
        {
            using var phone = AppTests.NewGame(autoConfirm: true);
            // Player 1's men end up walled in by player 2's, with no mill on either side.
            phone.Play("a1 b4 d1 f4 g4 d3 d7 d5 g7 g1 b2 a4 f2 a7 b6 d2 f6");
            Assert.Contains("Put your last man, Player 2.", phone.Screen);
            // Player 1 has put a1, d1, g4, d7, g7, b2, f2, b6 and f6. d6, player 2's ninth man,
            // takes the last free neighbour of b6, d7 and f6.
            var won = phone.Play("d6");
            Assert.Contains("Sound: won", won);
            Assert.Contains("Player 2 has won!", phone.Screen);
        }

        private static MillGame NewGame()
        {
            // Player 1 gets the same id, "me", so this user plays Player 1's turns.
            User.Current.Id = "me";
            var game = new MillGame { TotalPlayers = 2, MultiplayerVariant = MultiplayerVariant.MultiLocal };
            game.Players.Add(new Player("Player 1", "me", 1));
            return game;
        }

        [Fact]
        public void StatusFollowsThePlayersAndTheTurns()
        {
            // The Phone only points the settings at a file of its own; the app is not started.
            using var phone = new Phone();
            var game = NewGame();
            Assert.Equal(GameStatus.NoSecondPlayer, game.Status);
            game.Players.Add(new Player("Player 2", "player2", 1));

            game.PrepareNewTurn();
            // A second call adds no turn while the first is unfinished.
            game.PrepareNewTurn();
            Assert.Single(game.Turns);
            Assert.Equal(GameStatus.MyTurn, game.Status);

            // Reading the status after a finished turn prepares the other player's turn, which
            // a local game plays on this device and an online game waits for.
            ((MillTurn)game.LastTurn).SetMan = new[] { 0, 0 };
            Assert.Equal(GameStatus.MyTurn, game.Status);
            Assert.Equal("player2", game.LastTurn.UserId);
            game.MultiplayerVariant = MultiplayerVariant.MultiOnline;
            Assert.Equal(GameStatus.NotMyTurn, game.Status);

            game.LastTurn.SpecialTurn = SpecialTurn.GiveUp;
            Assert.Equal(GameStatus.Ended, game.Status);
            // An ended game gets no new turn, so the two turns stay: Player 1's and player 2's.
            game.PrepareNewTurn();
            Assert.Equal(2, game.Turns.Count);
            Assert.Equal("Player 2 gave up", game.StatusText);
        }

        [Fact]
        public void AStoredGameComesBackWithItsTurns()
        {
            using var phone = new Phone();
            var game = NewGame();
            game.Players.Add(new Player("Player 2", "player2", 1));
            game.PrepareNewTurn();
            var turn = (MillTurn)game.LastTurn;
            turn.SetMan = new[] { 2, 3 };
            turn.MovedMan = new[] { 1, 3 };
            turn.RemovedMan = new[] { 0, 6 };
            turn.SpecialTurn = SpecialTurn.OfferEven;

            // The round trip through a collection of the base Game keeps the MillGame and MillTurn
            // types.
            var json = SerializeService.Serialize(new ObservableCollection<Game> { game });
            var stored = Assert.IsType<MillGame>(SerializeService.Deserialize<ObservableCollection<Game>>(json).Single());

            Assert.Equal(new[] { "Player 1", "Player 2" }, stored.Players.Select(p => p.Username));
            var storedTurn = Assert.IsType<MillTurn>(stored.Turns.Single());
            Assert.Equal(new[] { 2, 3 }, storedTurn.SetMan);
            Assert.Equal(new[] { 1, 3 }, storedTurn.MovedMan);
            Assert.Equal(new[] { 0, 6 }, storedTurn.RemovedMan);
            Assert.Equal(SpecialTurn.OfferEven, storedTurn.SpecialTurn);
            Assert.Equal("me", storedTurn.UserId);
        }

        [Fact]
        public void ConnectedPlayersHandedInAreStoredOnTheirChanges()
        {
            using var phone = new Phone();
            User.Current.ConnectedPlayers = new ObservableCollection<Player>();
            User.Current.ConnectedPlayers.Add(new Player("Player 2", "player2", 1));
            // A new User reads the players back from the settings file, so the Add made after the
            // assignment was stored too.
            Assert.Equal("Player 2", new User().ConnectedPlayers.Single().Username);
        }

        [Fact]
        public void TheDistanceOfAPlaceToItselfIsZero()
        {
            var place = new LocatePosition(2.5, 8);
            Assert.Equal(0, place.DistanceTo(new LocatePosition(2.5, 8)));
        }

        [Theory]
        [InlineData(30, "Couple of seconds ago")]
        [InlineData(60, "A minute ago")]
        [InlineData(5 * 60, "5 minutes ago")]
        [InlineData(60 * 60, "An hour ago")]
        [InlineData(3 * 3600, "3 hours ago")]
        [InlineData(24 * 3600, "A day ago")]
        [InlineData(60 * 86400, "2 months ago")]
        [InlineData(800 * 86400, "2 years ago")]
        public void TimeToStringRoundsToTheLargestUnit(int secondsAgo, string text)
        {
            // Only the largest unit is named: 800 days read as "2 years ago".
            Assert.Equal(text, Helper.TimeToString(DateTimeOffset.UtcNow.AddSeconds(-secondsAgo)));
        }

        [Fact]
        public void AddSortedKeepsTheOrderAndSkipsAnItemHeldWhenAsked()
        {
            var list = new List<int> { 1, 3, 5 };
            list.AddSorted(4);
            // 3 is added again beside the 3 already held; 5 with false is skipped because the list
            // holds it.
            list.AddSorted(0);
            list.AddSorted(3);
            list.AddSorted(5, false);
            Assert.Equal(new[] { 0, 1, 3, 3, 4, 5 }, list);
        }

        [Theory]
        [InlineData("de-CH", "de")]
        [InlineData("en_US", "en")]
        [InlineData("gsw", "gsw")]
        public void PlatformCultureReadsTheLanguagePart(string tag, string language)
        {
            // Both "-" and "_" end the language part; a tag with neither is all language.
            Assert.Equal(language, new PlatformCulture(tag).LanguageCode);
        }

        [Fact]
        public void TranslateGivesTheTextOfItsKey()
        {
            // ProvideValue gives the text here without a service provider.
            Assert.Equal("Start new game", new TranslateExtension { Text = "StartNewGame" }.ProvideValue(null));
        }
    }
}
