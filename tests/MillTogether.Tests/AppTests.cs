using System.Linq;
using AllGames_Together.Models;
using Xunit;

namespace MillTogether.Tests
{
    /// <summary>
    /// What a person does with the app, one test each, through the app as MainActivity starts it on
    /// the device.
    /// </summary>
    public class AppTests
    {
        // Placing with auto confirm: player 2 closes four mills (d1-d3, a1-g1, b2-f2, c3-e3) and
        // takes a4, b4, g4 and f4, leaving player 1 a4, c5, e5, b6 and f6.
        internal const string Placing = "a4 d1 g4 d2 b4 d3 a4 f4 a1 a4 g1 b4 c5 b2 e5 f2 g4 b6 c3 f6 e3 f4";

        // Then player 2 opens and closes c3-e3 twice, taking b6 and c5: player 1 has three men.
        internal const string ToThreeMen = "f6-d6 c3-c4 d6-f6 c4-c3 b6 f6-d6 c3-c4 d6-f6 c4-c3 c5";

        /// <summary>
        /// A fresh settings file starts with auto confirm off. The sheet picks "Enable auto
        /// confirm" by its text, and from then on each touch ends the turn.
        /// </summary>
        internal static Phone NewGame(bool autoConfirm = false)
        {
            var phone = new Phone();
            phone.Start();
            phone.Do("tap Start new game");
            if (autoConfirm)
                phone.Do("tap settings.png", "Enable auto confirm");
            return phone;
        }

        [Fact]
        public void StartShowsTheMenu()
        {
            using var phone = new Phone();
            var screen = phone.Start();
            // The menu lets the screen turn off; the game page keeps it on.
            Assert.Contains("status bar #00304a | screen may turn off", screen);
            foreach (var text in new[] { "Mill", "Nine men's morris for two players on one device.", "[1] Start new game", "More games to play together",
                         "Connect four", "Chess", "Battleship", "Reactor game", "Where is it?", "Who is louder?", "Who's steadier?", "[2] Visit store" })
                Assert.Contains(text, screen);
            // Each Phone has a new settings file, so there is no stored game to continue.
            Assert.DoesNotContain("Continue game", screen);
        }

        [Fact]
        public void TurningThePhoneHidesAndBringsBackThePromoRow()
        {
            using var phone = new Phone();
            phone.Start();
            // The wide layout drops the promo row and the store button; a second rotate brings
            // them back.
            var wide = phone.Do("rotate");
            Assert.Contains("Start new game", wide);
            Assert.DoesNotContain("More games to play together", wide);
            Assert.DoesNotContain("Visit store", wide);
            Assert.Contains("Visit store", phone.Do("rotate"));
        }

        [Fact]
        public void NewGameShowsTheBoardAndReplacesTheStoredGame()
        {
            using var phone = NewGame();
            Assert.Contains("Put your first man, Player 1.", phone.Screen);
            Assert.Contains("screen kept on", phone.Screen);
            Assert.Contains("onemillboard (0, 0)", phone.Screen);
            // All 24 spots take a man before the first one is put.
            Assert.Equal(24, Phone.Count(phone.Screen, "onemillmoveable"));
            Assert.Contains("[1] home.png", phone.Screen);
            Assert.Contains("[2] settings.png", phone.Screen);

            phone.Play("a1");
            // a1 is confirmed, so a game is stored before the new one starts; the new one replaces
            // it rather than adding a second.
            phone.Do("tap confirm.png", "tap home.png", "tap Start new game");
            Assert.Equal(24, Phone.Count(phone.Screen, "onemillmoveable"));
            Assert.Single(User.Current.LocalGames);
        }

        [Fact]
        public void PutAManAndConfirmIt()
        {
            using var phone = NewGame();
            var put = phone.Play("a1");
            Assert.Contains("Sound: drop", put);
            Assert.Contains("Vibrate", put);
            // Player 1 plays brown, player 2 red. Spots lie at 100, 233, 366, 500, 633, 766 and
            // 900 on each axis: a1 is (100, 100), d1 (500, 100).
            Assert.Contains("onemillbrownchip_activated (100, 100)", phone.Screen);
            Assert.Contains("Confirm your turn", phone.Screen);
            Assert.Contains("back.png", phone.Screen);

            phone.Do("tap confirm.png");
            Assert.Contains("Put your first man, Player 2.", phone.Screen);
            // One of the 24 spots is taken, leaving 23.
            Assert.Equal(23, Phone.Count(phone.Screen, "onemillmoveable"));
            Assert.DoesNotContain("confirm.png", phone.Screen);
            Assert.Equal(1, User.Current.LocalGames[0].Turns.Count(t => t.Status == TurnStatus.Finished));

            // An occupied spot and a touch off the board change nothing.
            var before = phone.Screen;
            phone.Play("a1");
            // x 10 lies left of the board's first column at 100.
            phone.Do("touch 10 990");
            Assert.Equal(before, phone.Screen);

            phone.Play("d1");
            phone.Do("tap confirm.png");
            // Once the next man is confirmed, only the last man put shows as activated.
            Assert.Contains("onemillbrownchip_normal (100, 100)", phone.Screen);
            Assert.Contains("onemillredchip_activated (500, 100)", phone.Screen);
            Assert.Contains("Put your second man, Player 1.", phone.Screen);
        }

        [Fact]
        public void TakeBackAnUnconfirmedMove()
        {
            using var phone = NewGame();
            phone.Play("a1");
            phone.Do("tap back.png");
            Assert.Contains("Put your first man, Player 1.", phone.Screen);
            Assert.Equal(24, Phone.Count(phone.Screen, "onemillmoveable"));

            phone.Play("g7");
            // The device's back key takes back an unconfirmed man, as back.png does.
            phone.Do("back");
            Assert.DoesNotContain("onemillbrownchip", phone.Screen);
            Assert.Contains("Put your first man, Player 1.", phone.Screen);
        }

        [Fact]
        public void BothPlayersTakeAfterAMillButNotAManInAMill()
        {
            using var phone = NewGame();
            // Player 1 puts a1, d1, c5 and a7; player 2 puts b2, d2 and c3.
            foreach (var spot in "a1 b2 d1 d2 c5 c3 a7".Split(' '))
            {
                phone.Play(spot);
                phone.Do("tap confirm.png");
            }
            // b2-d2-f2 is player 2's mill; a7 at (100, 900) is taken.
            phone.Play("f2");
            Assert.Contains("Mill created! Take a man from your opponent, Player 2.", phone.Screen);
            phone.Play("a7");
            Assert.DoesNotContain("(100, 900)", phone.Screen);
            phone.Do("tap confirm.png");

            // a1-d1-g1 is player 1's mill. d2 lies in player 2's mill and stays at (500, 233); c3
            // at (366, 366) is taken.
            phone.Play("g1");
            Assert.Contains("Mill created! Take a man from your opponent, Player 1.", phone.Screen);
            var refused = phone.Play("d2");
            Assert.Contains("Toast: You can't take a man in a mill!", refused);
            Assert.Contains("onemillredchip_normal (500, 233)", phone.Screen);
            phone.Play("c3");
            Assert.DoesNotContain("(366, 366)", phone.Screen);
            phone.Do("tap confirm.png");
            // Player 2 has put b2, d2, c3 and f2, so the fifth man comes next.
            Assert.Contains("Put your 5th man, Player 2.", phone.Screen);
        }

        [Fact]
        public void BothPlayersMoveByTouchAndBySwipe()
        {
            using var phone = NewGame(autoConfirm: true);
            phone.Play(Placing);
            // After Placing each side has put nine men, so the game goes on to moving.
            Assert.Contains("Select your man, Player 1.", phone.Screen);

            phone.Play("f6");
            Assert.Contains("Move your man, Player 1.", phone.Screen);
            Assert.Contains("onemillbrownchip_activated (766, 766)", phone.Screen);
            Assert.Equal(2, Phone.Count(phone.Screen, "onemillmoveable"));
            phone.Play("f6");
            Assert.Contains("Select your man, Player 1.", phone.Screen);
            // Touching another of one's own men while one is selected selects that one instead.
            phone.Play("f6 e5");
            Assert.Contains("onemillbrownchip_activated (633, 633)", phone.Screen);
            Assert.Contains("onemillbrownchip_normal (766, 766)", phone.Screen);
            phone.Play("d5");
            Assert.Contains("onemillbrownchip_activated (500, 633)", phone.Screen);
            Assert.Contains("Select your man, Player 2.", phone.Screen);

            phone.Play("c3-c4");
            Assert.Contains("onemillredchip_activated (366, 500)", phone.Screen);
            Assert.Contains("Select your man, Player 1.", phone.Screen);
            // A swipe needn't reach the next spot. 90 pixels right from d5 (500, 633) moves the
            // man to e5 (633, 633), and 84 up moves e3 to e4.
            phone.Do("swipe 500 633 590 633");
            Assert.Contains("onemillbrownchip_activated (633, 633)", phone.Screen);
            phone.Do("swipe 633 366 633 450");
            Assert.Contains("onemillredchip_activated (633, 500)", phone.Screen);
            Assert.Contains("Select your man, Player 1.", phone.Screen);
        }

        [Fact]
        public void APlayerWithThreeMenFlies()
        {
            using var phone = NewGame(autoConfirm: true);
            phone.Play(Placing + " " + ToThreeMen);
            phone.Play("f6");
            Assert.Contains("Fly with your man, Player 1.", phone.Screen);
            // Player 1 may fly to any empty spot. The 24 spots less player 2's nine men and player
            // 1's three leave 12.
            Assert.Equal(12, Phone.Count(phone.Screen, "onemillmoveable"));
            phone.Play("g7");
            Assert.Contains("onemillbrownchip_activated (900, 900)", phone.Screen);
            Assert.Contains("Select your man, Player 2.", phone.Screen);

            // Player 1's three men end up with no empty neighbour, and may still fly.
            phone.Play("c3-c4 e5-c3 e3-e4 g7-e3 b2-b4 a4-b2 g1-g4");
            Assert.DoesNotContain("has won", phone.Screen);
            Assert.Contains("Select your man, Player 1.", phone.Screen);
        }

        [Fact]
        public void TakingTheSeventhManWins()
        {
            using var phone = NewGame(autoConfirm: true);
            // Player 1 flies to g7 and then a7 while player 2 reopens and closes c3-d3-e3.
            phone.Play(Placing + " " + ToThreeMen + " f6-g7 c3-c4 g7-a7 c4-c3");
            // e5 is the seventh of player 1's nine men taken; two are left, so player 2 wins.
            var won = phone.Play("e5");
            Assert.Contains("Sound: won", won);
            Assert.Contains("Player 2 has won!", phone.Screen);
            Assert.DoesNotContain("handshake", phone.Screen);
            Assert.DoesNotContain("flag.png", phone.Screen);

            // Moves after the end change nothing.
            var before = phone.Screen;
            phone.Play("a7-d7");
            Assert.Equal(before, phone.Screen);
        }

        [Fact]
        public void SettingsChangeConfirmSoundAndVibrationAndSurviveARestart()
        {
            using var phone = NewGame();
            // "1" picks the first option, Enable auto confirm, by its number; the next two are
            // picked by text.
            var sheet = phone.Do("tap settings.png", "1");
            Assert.Contains("Dialog: Settings", sheet);
            Assert.Contains("1. Enable auto confirm", sheet);
            Assert.Contains("2. Disable sound", sheet);
            Assert.Contains("3. Disable vibration", sheet);
            phone.Do("tap settings.png", "Disable sound", "tap settings.png", "Disable vibration");

            var put = phone.Play("a1");
            Assert.Contains("Put your first man, Player 2.", phone.Screen);
            Assert.DoesNotContain("confirm.png", phone.Screen);
            Assert.DoesNotContain("Sound:", put);
            Assert.DoesNotContain("Vibrate", put);

            // Start reads the same settings file, so the choices come back; "4" is the cancel
            // option added last and closes the sheet.
            phone.Start();
            var again = phone.Do("tap Start new game", "tap settings.png", "4");
            Assert.Contains("1. Disable auto confirm", again);
            Assert.Contains("2. Enable sound", again);
            Assert.Contains("3. Enable vibration", again);
        }

        [Fact]
        public void ADrawIsOfferedAndAccepted()
        {
            using var phone = NewGame(autoConfirm: true);
            phone.Play("a1 d1");
            // The offer goes out with player 1's next man, g1, and the acceptance with player 2's,
            // d2.
            var offer = phone.Do("tap handshake.png", "y");
            Assert.Contains("Dialog: Do you want to offer a draw in this match to Player 2? [y/n]", offer);
            Assert.Contains("Toast: The offer will be send in your next turn.", offer);
            Assert.Contains("handshake2.png", phone.Screen);

            phone.Play("g1");
            var accept = phone.Do("tap handshake2.png", "y");
            Assert.Contains("Dialog: Do you want to accept the offer to a draw from Player 1? [y/n]", accept);
            Assert.Contains("Toast: The acceptance will be send in your next turn.", accept);
            phone.Play("d2");
            Assert.Contains("Game ended in a draw.", phone.Screen);
        }

        [Fact]
        public void GivingUpEndsTheGame()
        {
            using var phone = NewGame(autoConfirm: true);
            // After a1 and d1 it is player 1's turn, so player 1 is the one giving up.
            phone.Play("a1 d1");
            var answer = phone.Do("tap flag.png", "y");
            Assert.Contains("Dialog: Do you want to give up? [y/n]", answer);
            Assert.Contains("Player 1 gave up!", phone.Screen);
            Assert.DoesNotContain("flag.png", phone.Screen);
            Assert.DoesNotContain("onemillmoveable", phone.Screen);
        }

        [Fact]
        public void RedoShowsTheBoardBeforeTheLastTurnThenPlaysIt()
        {
            using var phone = NewGame(autoConfirm: true);
            phone.Play("a1 d1");
            var replay = phone.Do("tap redo.png");
            // The replay prints a screen per step; the last board before the final screen still
            // lacks d1 at (500, 100).
            var during = replay.Substring(0, replay.LastIndexOf("===="));
            Assert.DoesNotContain("(500, 100)", during.Substring(during.LastIndexOf("onemillboard")));
            Assert.Contains("onemillredchip_activated (500, 100)", phone.Screen);
            Assert.Contains("Put your second man, Player 1.", phone.Screen);
        }

        [Fact]
        public void UndoTheLastTurnTakesItOffTheBoard()
        {
            using var phone = NewGame(autoConfirm: true);
            phone.Play("a1 d1 g1 d2");
            // With auto confirm, back takes back player 2's confirmed d2. That leaves 21 free
            // spots: 24 less a1, d1 and g1.
            phone.Do("tap back.png");
            Assert.Contains("onemillbrownchip_activated (900, 100)", phone.Screen);
            Assert.Contains("Put your second man, Player 2.", phone.Screen);
            Assert.Equal(21, Phone.Count(phone.Screen, "onemillmoveable"));
            Assert.Contains("onemillmoveable (500, 233)", phone.Screen);

            // The spot is free again: player 2 closes the mill d1-d3 there after all.
            phone.Play("d2 b2 d3");
            Assert.Contains("Mill created! Take a man from your opponent, Player 2.", phone.Screen);
        }

        [Fact]
        public void HomeShowsTheMenuWithContinue()
        {
            using var phone = NewGame();
            phone.Do("tap home.png");
            Assert.Contains("==== MainPage", phone.Screen);
            Assert.Contains("screen may turn off", phone.Screen);
            Assert.Contains("Continue game", phone.Screen);
        }

        [Fact]
        public void ContinueOpensTheLastGameAlsoAfterARestart()
        {
            using var phone = NewGame(autoConfirm: true);
            phone.Play("a1 d1 g1");
            phone.Do("tap home.png", "tap Continue game");
            Assert.Contains("Put your second man, Player 2.", phone.Screen);
            Assert.Contains("onemillbrownchip_activated (900, 100)", phone.Screen);

            // Start clears the user in memory, so the game comes back from the settings file
            // alone.
            phone.Start();
            phone.Do("tap Continue game");
            Assert.Contains("Put your second man, Player 2.", phone.Screen);
            Assert.Contains("onemillbrownchip_normal (100, 100)", phone.Screen);
            Assert.Contains("onemillredchip_normal (500, 100)", phone.Screen);
            Assert.Contains("onemillbrownchip_activated (900, 100)", phone.Screen);
            phone.Play("d2");
            // After a1, d1, g1 and d2, player 1 puts a third man.
            Assert.Contains("Put your third man, Player 1.", phone.Screen);
        }

        [Fact]
        public void VisitStoreOpensTheAndroidStoreLink()
        {
            using var phone = new Phone();
            phone.Start();
            Assert.Contains("Opened link: https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID", phone.Do("tap Visit store"));
        }

        [Fact]
        public void BackgroundPausesTheSoundDeviceOnceItExists()
        {
            using var phone = NewGame();
            Assert.Contains("Sound device paused", phone.Do("pause"));
            Assert.Contains("Sound device resumed", phone.Do("resume"));
        }

        [Fact]
        public void TheMenuRefusesToPlayWithoutAUser()
        {
            using var phone = new Phone();
            phone.Start();
            // A user without a name stands for an app that hasn't finished initializing.
            User.Current.Username = null;
            var refused = phone.Do("tap Start new game");
            Assert.Contains("Toast: Can't start game right now, please wait until the app has initialized and try again.", refused);
            Assert.Contains("==== MainPage", phone.Screen);
        }
    }
}
