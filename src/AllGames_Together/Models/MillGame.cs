/*
 * Mill game kept in the "Mill" table, with fixed colours, a 1000 by 1000 design resolution and
 * two-round minimums for a draw or a give-up. PrepareNewTurn appends the next turn and alternates
 * between the first two players. GetGiveUpTurn builds a give-up turn for the current user.
 */
using AllGames_Together.Models.Turns;
using AllGamesLib;
using Microsoft.WindowsAzure.MobileServices;
using System;
using Xamarin.Forms;

namespace AllGames_Together.Models
{
    [DataTable("Mill")]
    public class MillGame : CocosGame
    {
        public override Size DesignResolution => new Size(1000, 1000);

        public override GameType Type => GameType.Mill;
        public override string Color => "#004164";
        public override string BoardColor => "#000f17";
        public override string ActionColor => "#004164";
        public override string StatusBarColor => "#00304a";
        public override string DisplayName => AppResources.Mill;

        public override int MinimumRoundsForEven => 2;
        public override int MinimumRoundsForGiveUp => 2;


        public override void PrepareNewTurn()
        {
            // The first turn goes to Players[0]. Each turn's index is the count before it is
            // added, so turns are numbered 0, 1, 2 and so on.
            if (Turns.Count == 0)
            {
                Turns.Add(new MillTurn(Players[0].UserId, DateTimeOffset.UtcNow, Turns.Count));
                OnPropertyChanged(nameof(Turns));
                return;
            }

            var lastTurn = LastTurn;
            // While the last turn is unfinished, nothing is appended and no notification is
            // raised.
            if (lastTurn.Status != TurnStatus.Finished)
                return;

            // After a finished turn that ends the game, no turn is appended, but the change to
            // Turns is still announced.
            if (!lastTurn.EndsGame)
            {
                // If Players[0] played last, Players[1] gets the next turn; any other last player
                // hands the turn to Players[0].
                Turns.Add(lastTurn.UserId == Players[0].UserId
                    ? new MillTurn(Players[1].UserId, DateTimeOffset.UtcNow, Turns.Count)
                    : new MillTurn(Players[0].UserId, DateTimeOffset.UtcNow, Turns.Count));
            }

            OnPropertyChanged(nameof(Turns));
        }

        public override Turn GetGiveUpTurn()
        {
            // The index is Turns.Count, so the give-up turn takes the next slot. It is only built
            // here, not added to Turns.
            return new MillTurn(User.Current.Id, DateTimeOffset.UtcNow, Turns.Count)
            {
                SpecialTurn = SpecialTurn.GiveUp
            };
        }
    }
}
