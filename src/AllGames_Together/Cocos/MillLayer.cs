/*
 * Draws a mill board game in a CocosSharp layer and turns the player's taps and swipes into the
 * data of the turn being played. The 24 board spots sit in a sparse 6-by-7 array whose neighbour
 * links drive moves, mill detection and the blocking check. The board is rebuilt by replaying the
 * game's turns, then spots marked Moveable show where a man may go. Each touch is handled
 * according to the phase from the Turn property, and its change is staged in the Unconfirmed spot
 * properties. The layer then waits for the confirm button, or confirms at once when the user
 * auto-confirms; Confirm writes the staged spots into the last turn, decides a win and saves the
 * game, while Revert rolls them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AllGames_Together.Helpers;
using AllGames_Together.Models;
using AllGames_Together.Models.Turns;
using AllGamesLib;
using AllGamesLib.Enums;
using CocosSharp;

namespace AllGames_Together.Cocos
{
    /// <summary>
    /// Keeps the staged, not yet confirmed change in its own properties while Game holds the
    /// confirmed turns; Turn, Refresh, Redo, Revert, Confirm and Unconfirmed are what this layer
    /// adds to or overrides from OneLayer.
    /// </summary>
    internal class MillLayer : OneLayer
    {
        /// <summary>
        /// Indexed [column, row] with 6 columns and 7 rows, but only 24 cells are filled: rows 0 to
        /// 2 and 4 to 6 use columns 0 to 2, and row 3 uses columns 0 to 5, so every loop over the
        /// array skips null cells.
        /// </summary>
        private readonly MillSpot[,] _millSpots = new MillSpot[Columns, Rows];
        private const int Rows = 7;
        private const int Columns = 6;

        /// <summary>
        /// Units per second for MoveChip; a slide from (100,100) to (500,100) covers 400 units and
        /// takes 400 / 350, about 1.14 seconds.
        /// </summary>
        private const int Speed = 350;

        /// <summary>
        /// A drag counts as a swipe only if at least one axis moved no more than
        /// SwipeToleranceThreshold and at least one axis moved more than SwipeThreshold;
        /// GetSwipedMillSpotLocation applies both.
        /// </summary>
        private const int SwipeToleranceThreshold = 150;
        private const int SwipeThreshold = 50;

        #region Properties

        private MillGame Game { get; set; }
        /// <summary>
        /// The spot that received a man in the staged turn; while it is set, taps are ignored
        /// unless a take is pending.
        /// </summary>
        private MillSpot UnconfirmedMillSpot { get; set; }
        /// <summary>
        /// The opponent spot emptied by a staged take; Revert puts the opponent man back and
        /// Confirm records it as RemovedMan.
        /// </summary>
        private MillSpot UnconfirmedRemovedMillSpot { get; set; }
        /// <summary>
        /// Origin of a staged move or fly; it is only set together with UnconfirmedMillSpot, and
        /// Confirm records it as MovedMan.
        /// </summary>
        private MillSpot UnconfirmedPreviousMillSpot { get; set; }
        /// <summary>
        /// Start of the current touch, kept as the swipe start point.
        /// </summary>
        private CCPoint TouchBegin { get; set; }
        /// <summary>
        /// Set when the staged man closes a mill and the opponent still has a man outside any mill;
        /// it makes Turn return Take.
        /// </summary>
        private bool MustTake { get; set; }
        /// <summary>
        /// True from ShowConfirmWhenNeeded until Confirm or Revert; it outranks every other phase
        /// in Turn.
        /// </summary>
        private bool NeedsConfirm { get; set; }
        /// <summary>
        /// The [column, row] of the man chosen to move, or null; Turn returns Move or Fly only
        /// while it is set, so the SelectedSpot lookups in those branches always have a value.
        /// </summary>
        private int[] SelectedSpot { get; set; }
        #endregion

        /// <summary>
        /// Derives the phase from state in a fixed priority: Confirm, Take, Put, Select, Fly, Move.
        /// Game.LastTurn is the turn being played, so its UserId names the player at hand.
        /// </summary>
        public OneMillTurn Turn
        {
            get
            {
                if (NeedsConfirm)
                {
                    return OneMillTurn.Confirm;
                }

                if (MustTake)
                {
                    return OneMillTurn.Take;
                }

                // A player places men while fewer than 9 of their turns among the first 18 are
                // finished. After 7 finished placements each, the count is 7, so Put; once both
                // have placed 9, the count is 9 and selecting starts.
                if (Game.Turns.Take(18).Count(t => t.UserId == Game.LastTurn.UserId && t.Status == TurnStatus.Finished) < 9)
                {
                    return OneMillTurn.Put;
                }

                // Select is checked before Fly, so a flying player also picks a man first.
                if (SelectedSpot == null)
                {
                    return OneMillTurn.Select;
                }

                // Men left are 9 minus the men the other side has taken; with 6 taken, 9 - 6 = 3
                // and the player flies.
                if (9 - GetAmountOfStolenChipsFrom(Game.LastTurn.UserId) <= 3)
                {
                    return OneMillTurn.Fly;
                }

                return OneMillTurn.Move;
            }
        }

        internal MillLayer(OneScene oneScene)
            : base()
        {
            OneScene = oneScene;
            Game = (MillGame)oneScene.Game;

            MustTake = false;
            SelectedSpot = null;

            SpriteSheet = new CCSpriteSheet("mill.plist");
            // The layer is 1000 by 1000 units, which holds the spot coordinates from 100 to 900 on
            // each axis.
            WindowSize = new CCSize(1000, 1000);

            // Only touch began and ended are handled: the start point is stored, and all game
            // logic runs when the finger lifts.
            var touchListenerAll = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = OnTouchesEnded,
                OnTouchesBegan = OnTouchesBegan
            };

            CocosHelper.PreloadSoundEffects();

            AddEventListener(touchListenerAll);
            RefreshStatusText();
            SetBoardBackground();

            // Initalize is not awaited, so the spots are filled and the board drawn after the
            // constructor has returned.
            Initalize();
        }

        /// <summary>
        /// The spots must exist before MakeBoard indexes them, which is why the two steps are
        /// awaited in this order.
        /// </summary>
        private async void Initalize()
        {
            await InitalizeMillSpots();
            await MakeBoard(true);
        }

        /// <summary>
        /// Fills the 24 spots on a worker task. Each entry gives its own [column, row], four
        /// neighbour pairs that are null where a line ends, and its layer coordinate; for example
        /// [1,1] at (500,233) links to [0,1], [2,1], [1,2] and [1,0].
        /// </summary>
        private async Task InitalizeMillSpots()
        {
            await Task.Run(() =>
            {
                _millSpots[0, 0] = new MillSpot(new[] { 0, 0 }, null, new[] { 1, 0 }, new[] { 0, 3 }, null, new CCPoint(100, 100));
                _millSpots[1, 0] = new MillSpot(new[] { 1, 0 }, new[] { 0, 0 }, new[] { 2, 0 }, new[] { 1, 1 }, null, new CCPoint(500, 100));
                _millSpots[2, 0] = new MillSpot(new[] { 2, 0 }, new[] { 1, 0 }, null, new[] { 5, 3 }, null, new CCPoint(900, 100));
                _millSpots[0, 1] = new MillSpot(new[] { 0, 1 }, null, new[] { 1, 1 }, new[] { 1, 3 }, null, new CCPoint(233, 233));
                _millSpots[1, 1] = new MillSpot(new[] { 1, 1 }, new[] { 0, 1 }, new[] { 2, 1 }, new[] { 1, 2 }, new[] { 1, 0 }, new CCPoint(500, 233));
                _millSpots[2, 1] = new MillSpot(new[] { 2, 1 }, new[] { 1, 1 }, null, new[] { 4, 3 }, null, new CCPoint(766, 233));
                _millSpots[0, 2] = new MillSpot(new[] { 0, 2 }, null, new[] { 1, 2 }, new[] { 2, 3 }, null, new CCPoint(366, 366));
                _millSpots[1, 2] = new MillSpot(new[] { 1, 2 }, new[] { 0, 2 }, new[] { 2, 2 }, null, new[] { 1, 1 }, new CCPoint(500, 366));
                _millSpots[2, 2] = new MillSpot(new[] { 2, 2 }, new[] { 1, 2 }, null, new[] { 3, 3 }, null, new CCPoint(633, 366));
                _millSpots[0, 3] = new MillSpot(new[] { 0, 3 }, null, new[] { 1, 3 }, new[] { 0, 6 }, new[] { 0, 0 }, new CCPoint(100, 500));
                _millSpots[1, 3] = new MillSpot(new[] { 1, 3 }, new[] { 0, 3 }, new[] { 2, 3 }, new[] { 0, 5 }, new[] { 0, 1 }, new CCPoint(233, 500));
                _millSpots[2, 3] = new MillSpot(new[] { 2, 3 }, new[] { 1, 3 }, null, new[] { 0, 4 }, new[] { 0, 2 }, new CCPoint(366, 500));
                // No entry links [2,3] with [3,3], so row 3 forms two separate lines of three, and
                // the point (500,500) holds no spot.
                _millSpots[3, 3] = new MillSpot(new[] { 3, 3 }, null, new[] { 4, 3 }, new[] { 2, 4 }, new[] { 2, 2 }, new CCPoint(633, 500));
                _millSpots[4, 3] = new MillSpot(new[] { 4, 3 }, new[] { 3, 3 }, new[] { 5, 3 }, new[] { 2, 5 }, new[] { 2, 1 }, new CCPoint(766, 500));
                _millSpots[5, 3] = new MillSpot(new[] { 5, 3 }, new[] { 4, 3 }, null, new[] { 2, 6 }, new[] { 2, 0 }, new CCPoint(900, 500));
                _millSpots[0, 4] = new MillSpot(new[] { 0, 4 }, null, new[] { 1, 4 }, null, new[] { 2, 3 }, new CCPoint(366, 633));
                _millSpots[1, 4] = new MillSpot(new[] { 1, 4 }, new[] { 0, 4 }, new[] { 2, 4 }, new[] { 1, 5 }, null, new CCPoint(500, 633));
                _millSpots[2, 4] = new MillSpot(new[] { 2, 4 }, new[] { 1, 4 }, null, null, new[] { 3, 3 }, new CCPoint(633, 633));
                _millSpots[0, 5] = new MillSpot(new[] { 0, 5 }, null, new[] { 1, 5 }, null, new[] { 1, 3 }, new CCPoint(233, 766));
                _millSpots[1, 5] = new MillSpot(new[] { 1, 5 }, new[] { 0, 5 }, new[] { 2, 5 }, new[] { 1, 6 }, new[] { 1, 4 }, new CCPoint(500, 766));
                _millSpots[2, 5] = new MillSpot(new[] { 2, 5 }, new[] { 1, 5 }, null, null, new[] { 4, 3 }, new CCPoint(766, 766));
                _millSpots[0, 6] = new MillSpot(new[] { 0, 6 }, null, new[] { 1, 6 }, null, new[] { 0, 3 }, new CCPoint(100, 900));
                _millSpots[1, 6] = new MillSpot(new[] { 1, 6 }, new[] { 0, 6 }, new[] { 2, 6 }, null, new[] { 1, 5 }, new CCPoint(500, 900));
                _millSpots[2, 6] = new MillSpot(new[] { 2, 6 }, new[] { 1, 6 }, null, null, new[] { 5, 3 }, new CCPoint(900, 900));
            });
        }

        /// <summary>
        /// Rebuilds all spot states from Game.Turns, redraws every spot, optionally animates the
        /// last move, then marks the spots the player may use.
        /// </summary>
        private async Task MakeBoard(bool animate)
        {
            // The 1-based index of the turn being replayed; turns without valid data are counted
            // too.
            var counter = 0;
            // The board is rebuilt from the turns alone: every spot starts empty, then every turn
            // is replayed in order. A later turn's SetMan, MovedMan or RemovedMan overwrites
            // earlier states of the same spot.
            foreach (var millSpot in _millSpots)
            {
                if (millSpot != null)
                    millSpot.Status = MillSpotStatus.None;
            }
            foreach (var turn in Game.Turns.Cast<MillTurn>())
            {
                counter++;
                // Turns without valid data change no spot but still advance counter.
                if (turn.HasValidData)
                {
                    var setManSpot = _millSpots[turn.SetMan[0], turn.SetMan[1]];
                    // With 10 turns, turns 9 and 10 are drawn activated; if turn 10 has no valid
                    // data, only turn 9 gets the highlight.
                    if (counter == Game.Turns.Count || counter == Game.Turns.Count - 1) //last 2 turns
                    {
                        setManSpot.Status = turn.IsUser ? MillSpotStatus.ActivatedPlayer1 : MillSpotStatus.ActivatedPlayer2;
                    }
                    else
                    {
                        setManSpot.Status = turn.IsUser ? MillSpotStatus.Player1 : MillSpotStatus.Player2;
                    }

                    // The origin of a moved man and the spot of a removed man are cleared after
                    // the target is set, so the replayed board shows the end state of each turn.
                    if (turn.MovedMan != null)
                    {
                        _millSpots[turn.MovedMan[0], turn.MovedMan[1]].Status = MillSpotStatus.None;
                    }

                    if (turn.RemovedMan != null)
                    {
                        _millSpots[turn.RemovedMan[0], turn.RemovedMan[1]].Status = MillSpotStatus.None;
                    }
                }
            }

            // Every spot is redrawn once the whole replay has fixed its final status.
            for (int column = 0; column < Columns; column++)
            {
                for (int row = 0; row < Rows; row++)
                {
                    var millSpot = _millSpots[column, row];
                    if (millSpot != null)
                    {
                        millSpot.RefreshSprite(this, SpriteSheet);
                    }
                }
            }

            // With animate set and the last data turn being a move, the man's sprite is put back
            // at its origin and slid to its target, so the stored state is shown as a motion.
            if (Game.Turns.Count > 0 & animate)
            {
                if (Game.LastTurnWithData is MillTurn lastTurnWithData && lastTurnWithData.MovedMan != null)
                {
                    var fromMillSpot = _millSpots[lastTurnWithData.MovedMan[0], lastTurnWithData.MovedMan[1]];
                    if (fromMillSpot != null)
                    {
                        var toMillSpot = _millSpots[lastTurnWithData.SetMan[0], lastTurnWithData.SetMan[1]];
                        toMillSpot.Sprite.Position = fromMillSpot.Location;
                        await MoveChip(toMillSpot.Sprite, toMillSpot.Location);
                    }
                }
            }

            // Runs after the replay, because the markers depend on the replayed statuses.
            ShowMoveableMillSpots();
        }

        /// <summary>
        /// Clears old Moveable markers and, on the local player's turn, marks where the next tap
        /// may go: every empty spot while putting or flying, or the empty neighbours of the
        /// selected man while moving. Select, Take and Confirm mark none.
        /// </summary>
        private void ShowMoveableMillSpots()
        {
            //delete old
            for (int column = 0; column < Columns; column++)
            {
                for (int row = 0; row < Rows; row++)
                {
                    var millSpot = _millSpots[column, row];
                    // Moveable spots are empty spots that carry a marker sprite, so clearing sets
                    // them back to None and drops that sprite.
                    if (millSpot != null && millSpot.Status == MillSpotStatus.Moveable)
                    {
                        millSpot.Status = MillSpotStatus.None;
                        if (millSpot.Sprite != null)
                        {
                            millSpot.Sprite.RemoveFromParent();
                        }
                    }
                }
            }

            if (Game.Status == GameStatus.MyTurn)
            {
                switch (Turn)
                {
                    case OneMillTurn.Put:
                    case OneMillTurn.Fly:
                        for (int column = 0; column < Columns; column++)
                        {
                            for (int row = 0; row < Rows; row++)
                            {
                                var millSpot = _millSpots[column, row];
                                if (millSpot != null && millSpot.Status == MillSpotStatus.None)
                                {
                                    millSpot.Status = MillSpotStatus.Moveable;
                                    millSpot.RefreshSprite(this, SpriteSheet);
                                }
                            }
                        }
                        break;
                    case OneMillTurn.Move:
                        // SelectedSpot has a value here, since Turn only returns Move while it is
                        // set.
                        var selectedSpot = _millSpots[SelectedSpot[0], SelectedSpot[1]];

                        MillSpot neighbourSpot;
                        // Every neighbour pair in the spot table names a filled cell, so
                        // neighbourSpot is never null.
                        if (selectedSpot.LeftPosition != null)
                        {
                            neighbourSpot = _millSpots[selectedSpot.LeftPosition[0], selectedSpot.LeftPosition[1]];
                            if (neighbourSpot.Status == MillSpotStatus.None)
                            {
                                neighbourSpot.Status = MillSpotStatus.Moveable;
                                neighbourSpot.RefreshSprite(this, SpriteSheet);
                            }
                        }
                        if (selectedSpot.RightPosition != null)
                        {
                            neighbourSpot = _millSpots[selectedSpot.RightPosition[0], selectedSpot.RightPosition[1]];
                            if (neighbourSpot.Status == MillSpotStatus.None)
                            {
                                neighbourSpot.Status = MillSpotStatus.Moveable;
                                neighbourSpot.RefreshSprite(this, SpriteSheet);
                            }
                        }
                        if (selectedSpot.TopPosition != null)
                        {
                            neighbourSpot = _millSpots[selectedSpot.TopPosition[0], selectedSpot.TopPosition[1]];
                            if (neighbourSpot.Status == MillSpotStatus.None)
                            {
                                neighbourSpot.Status = MillSpotStatus.Moveable;
                                neighbourSpot.RefreshSprite(this, SpriteSheet);
                            }
                        }
                        if (selectedSpot.BottomPosition != null)
                        {
                            neighbourSpot = _millSpots[selectedSpot.BottomPosition[0], selectedSpot.BottomPosition[1]];
                            if (neighbourSpot.Status == MillSpotStatus.None)
                            {
                                neighbourSpot.Status = MillSpotStatus.Moveable;
                                neighbourSpot.RefreshSprite(this, SpriteSheet);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the first sprite frame whose texture name starts with onemillboard, anchored at its
        /// lower-left corner to the layer origin, at z-order 0.
        /// </summary>
        private void SetBoardBackground()
        {
            //add Board
            var background = new CCSprite(SpriteSheet.Frames.Find(x => x.TextureFilename.StartsWith("onemillboard")))
            {
                AnchorPoint = new CCPoint(0, 0),
                Position = new CCPoint(0, 0)
            };
            AddChild(background, 0);
        }

        /// <summary>
        /// Only the first touch is used; its start point feeds swipe detection when the touch ends.
        /// </summary>
        private void OnTouchesBegan(List<CCTouch> ccTouches, CCEvent ccEvent)
        {
            TouchBegin = ccTouches[0].Location;
        }

        /// <summary>
        /// The touch callback returns void, so this async void method wraps the awaitable handler.
        /// </summary>
        private async void OnTouchesEnded(List<CCTouch> ccTouches, CCEvent ccEvent)
        {
            await OnTouchesEndedTask(ccTouches, ccEvent);
        }

        /// <summary>
        /// Handles a lifted finger: reads the phase from Turn, applies the first spot under the
        /// touch that fits that phase, redraws and returns. Nothing happens when it is not the
        /// local player's turn.
        /// </summary>
        private async Task OnTouchesEndedTask(List<CCTouch> ccTouches, CCEvent ccEvent)
        {
            if (Game.Status == GameStatus.MyTurn)
            {
                // While a put or move is staged, further taps are ignored; only a pending take may
                // still be played.
                if (UnconfirmedMillSpot == null || MustTake)
                {
                    var turn = Turn;
                    var touchPosition = ccTouches[0].Location;

                    DebugHelper.Log("Start Location: " + TouchBegin);
                    DebugHelper.Log("End Location: " + ccTouches[0].Location);

                    // In the select phase, a swipe from an own man to a free neighbour selects
                    // that man and turns the touch into a tap on the neighbour. Turn is read again
                    // because SelectedSpot is now set, so the same touch is handled as a Move or
                    // Fly tap on the spot the swipe marked Moveable.
                    if(turn == OneMillTurn.Select)
                    {
                        var swipedMillSpotLocation = await GetSwipedMillSpotLocation(TouchBegin, ccTouches[0].Location).ConfigureAwait(true);
                        if(swipedMillSpotLocation != null)
                        {
                            touchPosition = (CCPoint) swipedMillSpotLocation;
                        }

                        turn = Turn;
                    }

                    // Spots are scanned column by column and the first matching spot wins. Spots
                    // 133 apart have overlapping 150-wide boxes: a touch at (430,366) lies in the
                    // boxes of [0,2] at (366,366) and [1,2] at (500,366), and [0,2] is checked
                    // first.
                    for (int column = 0; column < Columns; column++)
                    {
                        for (int row = 0; row < Rows; row++)
                        {
                            var millSpot = _millSpots[column, row];
                            if (millSpot != null)
                            {
                                switch (turn)
                                {
                                    case OneMillTurn.Put:
                                        // Only marked spots accept a put; the man is staged as the
                                        // current player's activated man.
                                        if (millSpot.Status == MillSpotStatus.Moveable)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                CocosHelper.PlayEffect(SoundEffect.drop, OneScene.Callback);
                                                millSpot.Status = Game.LastTurn.IsUser ? MillSpotStatus.ActivatedPlayer1 : MillSpotStatus.ActivatedPlayer2;
                                                UnconfirmedMillSpot = millSpot;
                                                UnconfirmedMillSpot.RefreshSprite(this, SpriteSheet);

                                                // A closed mill asks for a take when the opponent
                                                // has a man outside a mill, and confirmation then
                                                // waits for the take; otherwise the turn goes
                                                // straight to confirmation.
                                                if (await IsInMill(millSpot))
                                                {
                                                    await SetMustTake();
                                                    if (!MustTake)
                                                    {
                                                        await ShowConfirmWhenNeeded();
                                                    }
                                                }
                                                else
                                                {
                                                    await ShowConfirmWhenNeeded();
                                                }

                                                // With NeedsConfirm or MustTake set, Turn is Confirm
                                                // or Take and no markers are drawn, so this call
                                                // only clears the old ones.
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }
                                        break;
                                    case OneMillTurn.Select:
                                        // Player 1 men belong to the local user. Player 2 men may
                                        // only be touched in the local game, when the second
                                        // player's turn is played on this device.
                                        if (millSpot.Status == MillSpotStatus.Player1 && Game.LastTurn.IsUser)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                millSpot.Status = MillSpotStatus.ActivatedPlayer1;
                                                SelectedSpot = millSpot.Position;
                                                millSpot.RefreshSprite(this, SpriteSheet);
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }

                                        if (millSpot.Status == MillSpotStatus.Player2 && !Game.LastTurn.IsUser && Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                millSpot.Status = MillSpotStatus.ActivatedPlayer2;
                                                SelectedSpot = millSpot.Position;
                                                millSpot.RefreshSprite(this, SpriteSheet);
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }

                                        break;
                                    // A tap here either completes the move on a Moveable spot,
                                    // deselects the selected man, or moves the selection to
                                    // another own man.
                                    case OneMillTurn.Move:
                                    case OneMillTurn.Fly:
                                        if (millSpot.Status == MillSpotStatus.Moveable)
                                        {
                                            var rect = CenteredRectangle(millSpot);
                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                // The selected spot becomes the staged origin, and
                                                // the selection is cleared.
                                                UnconfirmedPreviousMillSpot = _millSpots[SelectedSpot[0], SelectedSpot[1]];
                                                SelectedSpot = null;

                                                UnconfirmedPreviousMillSpot.Status = MillSpotStatus.None;
                                                millSpot.Status = Game.LastTurn.IsUser ? MillSpotStatus.ActivatedPlayer1 : MillSpotStatus.ActivatedPlayer2;
                                                UnconfirmedMillSpot = millSpot;

                                                // The moving man's sprite is handed to the target
                                                // and the target's marker sprite is removed, so
                                                // MoveChip slides the same sprite instead of drawing
                                                // a new one.
                                                var sprite = UnconfirmedPreviousMillSpot.Sprite;
                                                UnconfirmedPreviousMillSpot.Sprite = null;
                                                UnconfirmedMillSpot.Sprite?.RemoveFromParent();
                                                UnconfirmedMillSpot.Sprite = sprite;

                                                await MoveChip(sprite, UnconfirmedMillSpot.Location);

                                                // The statuses are updated first, so the mill check
                                                // no longer counts the origin and counts the target
                                                // as the mover's.
                                                if (await IsInMill(UnconfirmedMillSpot))
                                                {
                                                    await SetMustTake();
                                                    if (!MustTake)
                                                    {
                                                        await ShowConfirmWhenNeeded();
                                                    }
                                                }
                                                else
                                                {
                                                    await ShowConfirmWhenNeeded();
                                                }

                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;

                                            }
                                        }
                                        else if (millSpot.Status == MillSpotStatus.ActivatedPlayer1 && Game.LastTurn.IsUser)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                millSpot.Status = MillSpotStatus.Player1;
                                                SelectedSpot = null;
                                                millSpot.RefreshSprite(this, SpriteSheet);
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }
                                        else if (millSpot.Status == MillSpotStatus.ActivatedPlayer2 && !Game.LastTurn.IsUser && Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                millSpot.Status = MillSpotStatus.Player2;
                                                SelectedSpot = null;
                                                millSpot.RefreshSprite(this, SpriteSheet);
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }
                                        else if (millSpot.Status == MillSpotStatus.Player1 && Game.LastTurn.IsUser)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                var previousMillSpot = _millSpots[SelectedSpot[0], SelectedSpot[1]];
                                                previousMillSpot.Status = MillSpotStatus.Player1;
                                                previousMillSpot.RefreshSprite(this, SpriteSheet);

                                                millSpot.Status = MillSpotStatus.ActivatedPlayer1;
                                                SelectedSpot = millSpot.Position;
                                                millSpot.RefreshSprite(this, SpriteSheet);
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }
                                        else if (millSpot.Status == MillSpotStatus.Player2 && !Game.LastTurn.IsUser && Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)
                                        {
                                            var rect = CenteredRectangle(millSpot);

                                            if (rect.ContainsPoint(touchPosition))
                                            {
                                                var previousMillSpot = _millSpots[SelectedSpot[0], SelectedSpot[1]];
                                                previousMillSpot.Status = MillSpotStatus.Player2;
                                                previousMillSpot.RefreshSprite(this, SpriteSheet);

                                                millSpot.Status = MillSpotStatus.ActivatedPlayer2;
                                                SelectedSpot = millSpot.Position;
                                                millSpot.RefreshSprite(this, SpriteSheet);
                                                ShowMoveableMillSpots();
                                                RefreshStatusText();
                                                return;
                                            }
                                        }
                                        break;
                                    // Player 2 men are taken by the user; Player 1 men only in the
                                    // local game on the second player's turn.
                                    case OneMillTurn.Take:
                                        if (millSpot.Status == MillSpotStatus.Player2 || millSpot.Status == MillSpotStatus.ActivatedPlayer2)
                                        {
                                            if (Game.LastTurn.IsUser)
                                            {
                                                var rect = CenteredRectangle(millSpot);
                                                if (rect.ContainsPoint(touchPosition))
                                                {
                                                    // The mill check runs on the tapped man while it
                                                    // still carries the opponent's status.
                                                    if (!await IsInMill(millSpot).ConfigureAwait(true))
                                                    {
                                                        CocosHelper.PlayEffect(SoundEffect.drop, OneScene.Callback);
                                                        // The man is removed at once and staged as the taken
                                                        // man for confirmation.
                                                        millSpot.Status = MillSpotStatus.None;
                                                        millSpot.RefreshSprite(this, SpriteSheet);
                                                        UnconfirmedRemovedMillSpot = millSpot;
                                                        // ShowConfirmWhenNeeded runs while MustTake is still
                                                        // set; with auto-confirm, the turn is confirmed
                                                        // inside that call.
                                                        await ShowConfirmWhenNeeded().ConfigureAwait(true);
                                                        // MustTake is cleared after confirmation is
                                                        // requested, and the status text is refreshed
                                                        // afterwards so it shows the cleared flag.
                                                        MustTake = false;
                                                        RefreshStatusText();
                                                        return;
                                                    }

                                                    // A man in a mill cannot be taken; the message is
                                                    // shown and the phase stays Take.
                                                    OneScene.Callback.Message(AppResources.You_can_t_take_a_man_in_a_mill_);
                                                    return;
                                                }
                                            }
                                        }

                                        if (millSpot.Status == MillSpotStatus.Player1 || millSpot.Status == MillSpotStatus.ActivatedPlayer1)
                                        {
                                            if (!Game.LastTurn.IsUser && Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)
                                            {
                                                var rect = CenteredRectangle(millSpot);
                                                if (rect.ContainsPoint(touchPosition))
                                                {
                                                    if (!await IsInMill(millSpot).ConfigureAwait(true))
                                                    {
                                                        CocosHelper.PlayEffect(SoundEffect.drop, OneScene.Callback);
                                                        millSpot.Status = MillSpotStatus.None;
                                                        millSpot.RefreshSprite(this, SpriteSheet);
                                                        UnconfirmedRemovedMillSpot = millSpot;
                                                        await ShowConfirmWhenNeeded().ConfigureAwait(true);
                                                        MustTake = false;
                                                        RefreshStatusText();
                                                        return;
                                                    }

                                                    OneScene.Callback.Message(AppResources.You_can_t_take_a_man_in_a_mill_);
                                                    return;
                                                }
                                            }
                                        }

                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts turns that recorded a removed man and were played by anyone but userId, that is,
        /// men taken from userId. If the other side has taken 4 men, the result is 4 and userId has
        /// 9 - 4 = 5 left.
        /// </summary>
        private int GetAmountOfStolenChipsFrom(string userId)
        {
            return Game.Turns.Cast<MillTurn>().Count(t => t.RemovedMan != null && t.UserId != userId);
        }

        /// <summary>
        /// Tells whether the player after the current one still has a move on the present board:
        /// yes while they still place men, yes when they fly, otherwise yes only if one of their
        /// men has a free neighbour.
        /// </summary>
        private async Task<bool> CheckIfOpponentCanMove()
        {
            return await Task.Run(() =>
            {
                // The opponent is the first player whose UserId differs from that of the turn
                // being played.
                var opponentId = Game.Players.First(p => p.UserId != Game.LastTurn.UserId).UserId;
                // The same placement rule as in Turn, applied to the opponent.
                if (Game.Turns.Take(18).Where(t => t.UserId == opponentId).Count(ot => ot.Status == TurnStatus.Finished) < 9)
                {
                    return true;
                }

                // With three men left the opponent flies, and flying needs no empty neighbour.
                if (9 - GetAmountOfStolenChipsFrom(opponentId) <= 3)
                {
                    return true;
                }

                for (int column = 0; column < Columns; column++)
                {
                    for (int row = 0; row < Rows; row++)
                    {
                        var millSpot = _millSpots[column, row];
                        if (millSpot != null)
                        {
                            // These are the opponent's men. Player 1 men count as the opponent
                            // only in the local game, because only there this layer acts for
                            // Player 2 too.
                            if (((millSpot.Status == MillSpotStatus.Player2 || millSpot.Status == MillSpotStatus.ActivatedPlayer2) && Game.LastTurn.IsUser) ||
                               ((millSpot.Status == MillSpotStatus.Player1 || millSpot.Status == MillSpotStatus.ActivatedPlayer1) && (!Game.LastTurn.IsUser && Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)))
                            {
                                // Moveable spots are empty spots with a marker, so they count as
                                // free.
                                if (millSpot.LeftPosition != null)
                                {
                                    var spot = _millSpots[millSpot.LeftPosition[0], millSpot.LeftPosition[1]];
                                    if (spot.Status == MillSpotStatus.None || spot.Status == MillSpotStatus.Moveable)
                                    {
                                        return true;
                                    }
                                }
                                if (millSpot.RightPosition != null)
                                {
                                    var spot = _millSpots[millSpot.RightPosition[0], millSpot.RightPosition[1]];
                                    if (spot.Status == MillSpotStatus.None || spot.Status == MillSpotStatus.Moveable)
                                    {
                                        return true;
                                    }
                                }
                                if (millSpot.TopPosition != null)
                                {
                                    var spot = _millSpots[millSpot.TopPosition[0], millSpot.TopPosition[1]];
                                    if (spot.Status == MillSpotStatus.None || spot.Status == MillSpotStatus.Moveable)
                                    {
                                        return true;
                                    }
                                }
                                if (millSpot.BottomPosition != null)
                                {
                                    var spot = _millSpots[millSpot.BottomPosition[0], millSpot.BottomPosition[1]];
                                    if (spot.Status == MillSpotStatus.None || spot.Status == MillSpotStatus.Moveable)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                // No opponent man has a free neighbour, so the opponent cannot move.
                return false;
            });
        }

        /// <summary>
        /// Marks the turn as needing confirmation; with the user's AutoConfirm setting it confirms
        /// at once, otherwise it shows the confirm button and Confirm runs later.
        /// </summary>
        private async Task ShowConfirmWhenNeeded()
        {
            NeedsConfirm = true;

            if (User.Current.AutoConfirm)
            {
                await Confirm();
            }
            else
            {
                OneScene.Callback.ShowConfirmButton(true);
            }
        }

        /// <summary>
        /// Sets MustTake as soon as one opponent man outside a mill is found, and leaves it
        /// unchanged otherwise, so no take is asked for when every opponent man sits in a mill.
        /// Opponent men are Player 2 for the user, and Player 1 only in the local game.
        /// </summary>
        private async Task SetMustTake()
        {
            for (int column = 0; column < Columns; column++)
            {
                for (int row = 0; row < Rows; row++)
                {
                    var millSpot = _millSpots[column, row];
                    if (millSpot != null)
                    {
                        if (Game.LastTurn.IsUser)
                        {
                            if (millSpot.Status == MillSpotStatus.Player2 || millSpot.Status == MillSpotStatus.ActivatedPlayer2)
                            {
                                if (!await IsInMill(millSpot).ConfigureAwait(true))
                                {
                                    MustTake = true;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)
                            {
                                if (millSpot.Status == MillSpotStatus.Player1 || millSpot.Status == MillSpotStatus.ActivatedPlayer1)
                                {
                                    if (!await IsInMill(millSpot).ConfigureAwait(true))
                                    {
                                        MustTake = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private CCRect CenteredRectangle(MillSpot millSpot)
        {
            // The box runs 75 to each side of the spot. For the spot at (500, 500), that covers
            // 425..575 on both axes.
            return new CCRect(millSpot.Location.X - 75, millSpot.Location.Y - 75, 150, 150);
        }

        /// <summary>
        /// Selects a man for the current player like a select tap, but without redrawing markers or
        /// status text; the swipe path relies on the tap handling that follows it.
        /// </summary>
        private void SelectMillSpot(MillSpot millSpot)
        {
            millSpot.Status = Game.LastTurn.IsUser ? MillSpotStatus.ActivatedPlayer1 : MillSpotStatus.ActivatedPlayer2;
            SelectedSpot = millSpot.Position;
            millSpot.RefreshSprite(this, SpriteSheet);
        }

        /// <summary>
        /// Returns the location of the free neighbour a swipe moved an own man towards, or null
        /// when the drag is no such swipe; the caller then treats the end point as a plain tap.
        /// </summary>
        private async Task<CCPoint?> GetSwipedMillSpotLocation(CCPoint startPoint, CCPoint endPoint)
        {
            // This selects the man and changes spots and sprites, so it runs on the main thread.
            return await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            { 
                // Both distances are truncated to whole units before the threshold checks.
                var xDifference = (int)Math.Abs(startPoint.X - endPoint.X);
                var yDifference = (int)Math.Abs(startPoint.Y - endPoint.Y);

                // From (240,505) to (160,480), x moves 80 and y 25: one axis is within 150 and one
                // exceeds 50, so it is a swipe. From (500,500) to (700,690) both axes exceed 150,
                // so it is not one.
                if (xDifference <= SwipeToleranceThreshold || yDifference <= SwipeToleranceThreshold)
                {
                    if (xDifference > SwipeThreshold || yDifference > SwipeThreshold)
                    {
                        for (int column = 0; column < Columns; column++)
                        {
                            for (int row = 0; row < Rows; row++)
                            {
                                var millSpot = _millSpots[column, row];
                                if (millSpot != null)
                                {
                                    if (((millSpot.Status == MillSpotStatus.Player1 || millSpot.Status == MillSpotStatus.ActivatedPlayer1) && Game.LastTurn.IsUser) ||
                                        ((millSpot.Status == MillSpotStatus.Player2 || millSpot.Status == MillSpotStatus.ActivatedPlayer2) && (!Game.LastTurn.IsUser && Game.MultiplayerVariant == MultiplayerVariant.MultiLocal)))
                                    {
                                        // The swipe must start inside the box of a man of the
                                        // player at hand.
                                        if (CenteredRectangle(millSpot).ContainsPoint(startPoint))
                                        {
                                            // Horizontal is tried first; if that direction has no
                                            // free neighbour and y moved more than 50, the
                                            // vertical direction is tried next.
                                            if (xDifference > SwipeThreshold)
                                            {
                                                // A negative x change counts as a swipe to the left
                                                // neighbour; a positive or zero change counts as a
                                                // swipe to the right.
                                                if (endPoint.X - startPoint.X < 0)
                                                {
                                                    DebugHelper.Log("Swipe to left");
                                                    if (millSpot.LeftPosition != null)
                                                    {
                                                        var leftFromMillSpot = _millSpots[millSpot.LeftPosition[0], millSpot.LeftPosition[1]];
                                                        if (leftFromMillSpot.Status == MillSpotStatus.None ||
                                                            leftFromMillSpot.Status == MillSpotStatus.Moveable)
                                                        {
                                                            SelectMillSpot(millSpot);

                                                            // Marking the neighbour Moveable lets the Move or
                                                            // Fly branch accept the tap on its location.
                                                            leftFromMillSpot.Status = MillSpotStatus.Moveable;
                                                            return leftFromMillSpot.Location;
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    DebugHelper.Log("Swipe to right");
                                                    if (millSpot.RightPosition != null)
                                                    {
                                                        var rightFromMillSpot = _millSpots[millSpot.RightPosition[0], millSpot.RightPosition[1]];
                                                        if (rightFromMillSpot.Status == MillSpotStatus.None ||
                                                            rightFromMillSpot.Status == MillSpotStatus.Moveable)
                                                        {
                                                            SelectMillSpot(millSpot);

                                                            rightFromMillSpot.Status = MillSpotStatus.Moveable;
                                                            return rightFromMillSpot.Location;
                                                        }
                                                    }
                                                }
                                            }

                                            if (yDifference > SwipeThreshold)
                                            {
                                                // In Cocos y grows upward, so a negative y change
                                                // goes to the bottom neighbour.
                                                if (endPoint.Y - startPoint.Y < 0)
                                                {
                                                    DebugHelper.Log("Swipe to bottom");
                                                    if (millSpot.BottomPosition != null)
                                                    {
                                                        var bottomFromMillSpot = _millSpots[millSpot.BottomPosition[0], millSpot.BottomPosition[1]];
                                                        if (bottomFromMillSpot.Status == MillSpotStatus.None ||
                                                            bottomFromMillSpot.Status == MillSpotStatus.Moveable)
                                                        {
                                                            SelectMillSpot(millSpot);

                                                            bottomFromMillSpot.Status = MillSpotStatus.Moveable;
                                                            return bottomFromMillSpot.Location;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    DebugHelper.Log("Swipe to top");
                                                    if (millSpot.TopPosition != null)
                                                    {
                                                        var topFromMillSpot = _millSpots[millSpot.TopPosition[0], millSpot.TopPosition[1]];
                                                        if (topFromMillSpot.Status == MillSpotStatus.None ||
                                                            topFromMillSpot.Status == MillSpotStatus.Moveable)
                                                        {
                                                            SelectMillSpot(millSpot);

                                                            topFromMillSpot.Status = MillSpotStatus.Moveable;
                                                            return topFromMillSpot.Location;
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // No own man under the start point had a free neighbour in the swiped direction.
                return (CCPoint?)null;
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Tells whether the man on millSpot is part of a line of three with the same owner.
        /// ownedBy is true for a Player 1 man and false otherwise, so the spot passed in must hold
        /// a man.
        /// </summary>
        private async Task<bool> IsInMill(MillSpot millSpot)
        {
            return await Task.Run(() => 
            {
                var ownedBy = millSpot.Status == MillSpotStatus.Player1 || millSpot.Status == MillSpotStatus.ActivatedPlayer1;

                // Three horizontal cases are checked (the spot at one end, in the middle, or at
                // the other end), and the vertical cases below mirror them. Each case follows
                // neighbour links, so a null link ends the line.
                if (millSpot.RightPosition != null)
                {
                    var rightSpot = _millSpots[millSpot.RightPosition[0], millSpot.RightPosition[1]];
                    if (rightSpot.OwnedBy(ownedBy) && rightSpot.RightPosition != null &&
                        _millSpots[rightSpot.RightPosition[0], rightSpot.RightPosition[1]].OwnedBy(ownedBy))
                    {
                        return true;
                    }
                }

                // Middle case: both direct horizontal neighbours hold the owner's men, which
                // neither end case sees from this spot.
                if (millSpot.LeftPosition != null && _millSpots[millSpot.LeftPosition[0], millSpot.LeftPosition[1]].OwnedBy(ownedBy) &&
                    millSpot.RightPosition != null && _millSpots[millSpot.RightPosition[0], millSpot.RightPosition[1]].OwnedBy(ownedBy))
                {
                    return true;
                }

                if (millSpot.LeftPosition != null)
                {
                    var leftSpot = _millSpots[millSpot.LeftPosition[0], millSpot.LeftPosition[1]];
                    if (leftSpot.OwnedBy(ownedBy) && leftSpot.LeftPosition != null &&
                        _millSpots[leftSpot.LeftPosition[0], leftSpot.LeftPosition[1]].OwnedBy(ownedBy))
                    {
                        return true;
                    }
                }

                if (millSpot.BottomPosition != null)
                {
                    var bottomSpot = _millSpots[millSpot.BottomPosition[0], millSpot.BottomPosition[1]];
                    if (bottomSpot.OwnedBy(ownedBy) && bottomSpot.BottomPosition != null &&
                        _millSpots[bottomSpot.BottomPosition[0], bottomSpot.BottomPosition[1]].OwnedBy(ownedBy))
                    {
                        return true;
                    }
                }

                if (millSpot.TopPosition != null && _millSpots[millSpot.TopPosition[0], millSpot.TopPosition[1]].OwnedBy(ownedBy) &&
                    millSpot.BottomPosition != null && _millSpots[millSpot.BottomPosition[0], millSpot.BottomPosition[1]].OwnedBy(ownedBy))
                {
                    return true;
                }

                if (millSpot.TopPosition != null)
                {
                    var topSpot = _millSpots[millSpot.TopPosition[0], millSpot.TopPosition[1]];
                    if (topSpot.OwnedBy(ownedBy) && topSpot.TopPosition != null &&
                        _millSpots[topSpot.TopPosition[0], topSpot.TopPosition[1]].OwnedBy(ownedBy))
                    {
                        return true;
                    }
                }

                return false;
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Revert clears the staged spots, the flags and the confirm button; MakeBoard then
        /// rebuilds every status from the confirmed turns.
        /// </summary>
        internal override async Task Refresh(bool animate)
        {
            await Revert();
            await MakeBoard(animate);
        }

        /// <summary>
        /// Replays the last turn with data: shows the board as it was before that turn for two
        /// seconds, slides a moved man to its target, then restores the statuses it saved.
        /// </summary>
        internal override async Task Redo()
        {
            if (Game.LastTurnWithData is MillTurn lastTurn)
            {
                var actualChipStatus = MillSpotStatus.None;
                var actualRemovedStatus = MillSpotStatus.None;
                var actualMovedStatus = MillSpotStatus.None;

                // The saved statuses are the ones the board holds now, so the board ends where it
                // started.
                if (lastTurn.SetMan != null)
                {
                    actualChipStatus = _millSpots[lastTurn.SetMan[0], lastTurn.SetMan[1]].Status;
                    _millSpots[lastTurn.SetMan[0], lastTurn.SetMan[1]].Status = MillSpotStatus.None;
                    _millSpots[lastTurn.SetMan[0], lastTurn.SetMan[1]].RefreshSprite(this, SpriteSheet);
                }

                if (lastTurn.RemovedMan != null)
                {
                    actualRemovedStatus = _millSpots[lastTurn.RemovedMan[0], lastTurn.RemovedMan[1]].Status;
                    // A removed man belonged to the other side: Player 2 if the user played the
                    // turn, otherwise Player 1.
                    _millSpots[lastTurn.RemovedMan[0], lastTurn.RemovedMan[1]].Status = lastTurn.IsUser? MillSpotStatus.Player2: MillSpotStatus.Player1;
                    _millSpots[lastTurn.RemovedMan[0], lastTurn.RemovedMan[1]].RefreshSprite(this, SpriteSheet);
                }

                if (lastTurn.MovedMan != null)
                {
                    actualMovedStatus = _millSpots[lastTurn.MovedMan[0], lastTurn.MovedMan[1]].Status;
                    // The origin shows the man, highlighted, before it moves.
                    _millSpots[lastTurn.MovedMan[0], lastTurn.MovedMan[1]].Status = lastTurn.IsUser? MillSpotStatus.ActivatedPlayer1: MillSpotStatus.ActivatedPlayer2;
                    _millSpots[lastTurn.MovedMan[0], lastTurn.MovedMan[1]].RefreshSprite(this, SpriteSheet);
                }

                // Waits two seconds on a worker task while the pre-turn board is visible.
                await Task.Run(async () =>
                {
                    await Task.Delay(2000);
                });

                if (lastTurn.SetMan != null)
                {
                    if (lastTurn.MovedMan != null)
                    {
                        // The origin's sprite is slid to the target and then removed; the target's
                        // own sprite is redrawn from its restored status.
                        var sprite = _millSpots[lastTurn.MovedMan[0], lastTurn.MovedMan[1]].Sprite;
                        _millSpots[lastTurn.MovedMan[0], lastTurn.MovedMan[1]].Status = actualMovedStatus;

                        await MoveChip(sprite, _millSpots[lastTurn.SetMan[0], lastTurn.SetMan[1]].Location);
                        sprite.RemoveFromParent();
                    }

                    _millSpots[lastTurn.SetMan[0], lastTurn.SetMan[1]].Status = actualChipStatus;
                    _millSpots[lastTurn.SetMan[0], lastTurn.SetMan[1]].RefreshSprite(this, SpriteSheet);
                }

                if (lastTurn.RemovedMan != null)
                {
                    _millSpots[lastTurn.RemovedMan[0], lastTurn.RemovedMan[1]].Status = actualRemovedStatus;
                    _millSpots[lastTurn.RemovedMan[0], lastTurn.RemovedMan[1]].RefreshSprite(this, SpriteSheet);
                }
            }
        }

        /// <summary>
        /// Undoes the staged change and leaves the layer ready for a new tap; SelectedSpot is left
        /// as it is.
        /// </summary>
        internal override async Task Revert()
        {
            NeedsConfirm = false;
            MustTake = false;

            // A staged move: the man's status loses its highlight, is copied back to the origin,
            // and its sprite is handed back and slid home.
            if (UnconfirmedPreviousMillSpot != null)
            {
                if (UnconfirmedMillSpot.Status == MillSpotStatus.ActivatedPlayer1)
                {
                    UnconfirmedMillSpot.Status = MillSpotStatus.Player1;
                    UnconfirmedMillSpot.RefreshSprite(this, SpriteSheet);
                }
                else if (UnconfirmedMillSpot.Status == MillSpotStatus.ActivatedPlayer2)
                {
                    UnconfirmedMillSpot.Status = MillSpotStatus.Player2;
                    UnconfirmedMillSpot.RefreshSprite(this, SpriteSheet);
                }

                UnconfirmedPreviousMillSpot.Status = UnconfirmedMillSpot.Status;
                UnconfirmedMillSpot.Status = MillSpotStatus.None;

                var sprite = UnconfirmedMillSpot.Sprite;
                UnconfirmedMillSpot.Sprite = null;
                UnconfirmedPreviousMillSpot.Sprite = sprite;
                await MoveChip(sprite, UnconfirmedPreviousMillSpot.Location);

                UnconfirmedMillSpot = null;
                UnconfirmedPreviousMillSpot = null;
            }
            else if (UnconfirmedMillSpot != null)
            {
                UnconfirmedMillSpot.Status = MillSpotStatus.None;
                UnconfirmedMillSpot.RefreshSprite(this, SpriteSheet);
                UnconfirmedMillSpot = null;
            }

            // A staged take: the opponent man comes back as Player 2 when the user played,
            // otherwise as Player 1.
            if (UnconfirmedRemovedMillSpot != null)
            {
                UnconfirmedRemovedMillSpot.Status = Game.LastTurn.IsUser ? MillSpotStatus.Player2 : MillSpotStatus.Player1;
                UnconfirmedRemovedMillSpot.RefreshSprite(this, SpriteSheet);
                UnconfirmedRemovedMillSpot = null;
            }

            ShowMoveableMillSpots();
            RefreshStatusText();
            OneScene.Callback.ShowConfirmButton(false);
        }

        /// <summary>
        /// Slides a sprite at the fixed Speed, so the duration grows with distance, and plays the
        /// drop sound on arrival. StopAllActions first ends any earlier action on the sprite, such
        /// as an unfinished slide.
        /// </summary>
        private async Task MoveChip(CCSprite sprite, CCPoint targetPoint)
        {
            var distance = Math.Abs(Math.Sqrt(Math.Pow(targetPoint.X - sprite.PositionX, 2) + Math.Pow(targetPoint.Y - sprite.PositionY, 2)));
            var moveAction = new CCMoveTo((float)distance / Speed, targetPoint);
            sprite.StopAllActions();
            await sprite.RunActionAsync(moveAction);
            CocosHelper.PlayEffect(SoundEffect.drop, OneScene.Callback);
        }

        /// <summary>
        /// Writes the staged spots into Game.LastTurn as MovedMan, RemovedMan and SetMan, decides a
        /// win, hides the button and saves the game. Nothing happens unless a confirmation is
        /// pending.
        /// </summary>
        internal override async Task Confirm()
        {
            if (Unconfirmed)
            {
                NeedsConfirm = false;

                var turn = (MillTurn)Game.LastTurn;

                // The placed man loses its highlight before the blocking check reads the board.
                UnconfirmedMillSpot.Status = turn.IsUser ? MillSpotStatus.Player1 : MillSpotStatus.Player2;
                UnconfirmedMillSpot.RefreshSprite(this, SpriteSheet);

                var opponentId = Game.Players.First(p => p.UserId != Game.LastTurn.UserId).UserId;

                if (UnconfirmedPreviousMillSpot != null)
                {
                    turn.MovedMan = UnconfirmedPreviousMillSpot.Position;
                }
                UnconfirmedPreviousMillSpot = null;

                if (UnconfirmedRemovedMillSpot != null)
                {
                    turn.RemovedMan = UnconfirmedRemovedMillSpot.Position;

                    // More than 6 means at least 7 of the opponent's 9 men are gone, leaving 2 at
                    // most.
                    if (GetAmountOfStolenChipsFrom(opponentId) > 6)
                    {
                        turn.SpecialTurn = SpecialTurn.Win;
                        CocosHelper.PlayEffect(SoundEffect.won, OneScene.Callback);
                    }

                    UnconfirmedRemovedMillSpot = null;
                }

                // A blocked opponent also loses; the check uses the board as it stands after this
                // turn.
                if (!await CheckIfOpponentCanMove())
                {
                    turn.SpecialTurn = SpecialTurn.Win;
                    CocosHelper.PlayEffect(SoundEffect.won, OneScene.Callback);
                }

                // SetMan is written last, after both win checks.
                turn.SetMan = UnconfirmedMillSpot.Position;

                UnconfirmedMillSpot = null;
                OneScene.Callback.ShowConfirmButton(false);
                RefreshStatusText();
                await OneScene.Callback.TrySafeGame();
            }
        }

        internal override bool Unconfirmed => NeedsConfirm;

        /// <summary>
        /// Builds the status line from Turn. Put uses the same count of finished placements as
        /// Turn: with 3 finished, the fourth-man text is shown.
        /// </summary>
        protected override async Task<string> GetTurnText()
        {
            var sb = new StringBuilder();
            switch (Turn)
            {
                case OneMillTurn.Put:
                    var usersTurn = Game.Turns.Take(18).Count(t => t.UserId == Game.LastTurn.UserId && t.Status == TurnStatus.Finished);
                    switch (usersTurn)
                    {
                        case 0:
                            sb.Append(AppResources.Put_your_first_man);
                            break;
                        case 1:
                            sb.Append(AppResources.Put_your_second_man);
                            break;
                        case 2:
                            sb.Append(AppResources.Put_your_third_man);
                            break;
                        case 3:
                            sb.Append(AppResources.Put_your_4th_man);
                            break;
                        case 4:
                            sb.Append(AppResources.Put_your_5th_man);
                            break;
                        case 5:
                            sb.Append(AppResources.Put_your_6th_man);
                            break;
                        case 6:
                            sb.Append(AppResources.Put_your_7th_man);
                            break;
                        case 7:
                            sb.Append(AppResources.Put_your_8th_man);
                            break;
                        case 8:
                            sb.Append(AppResources.Put_your_last_man);
                            break;
                    }
                    break;
                case OneMillTurn.Move:
                    sb.Append(AppResources.Move_your_man);
                    break;
                case OneMillTurn.Fly:
                    sb.Append(AppResources.Fly_with_your_man);
                    break;
                case OneMillTurn.Take:
                    sb.Append(AppResources.Mill_created__Take_a_man_from_your_opponent);
                    break;
                case OneMillTurn.Select:
                    sb.Append(AppResources.Select_your_man);
                    break;
                // Confirm returns its text alone, without the player name.
                case OneMillTurn.Confirm:
                    return AppResources.Confirm_your_turn_;
            }

            // Every other phase appends the current player's name, or only a period in the AppleTV
            // variant.
            sb.Append(Game.MultiplayerVariant == MultiplayerVariant.AppleTV ? "." :
                $", {Game.LastTurn.GetName(Game)}.");

            return sb.ToString();
        }
    }
}
