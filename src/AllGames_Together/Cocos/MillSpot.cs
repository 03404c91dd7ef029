/*
 * Represents one point on the mill board: its board coordinates, the coordinates of its four
 * neighbours, its screen location, an occupancy status and the sprite that shows that status.
 * Changing Status only marks the sprite stale. A later RefreshSprite call, given the parent node
 * and sprite sheet, swaps the sprite on screen and then clears the mark, so repeated refreshes
 * without a status change do nothing. OwnedBy treats a player's normal and activated chips as the
 * same owner.
 */
using CocosSharp;
using System;
using System.ComponentModel;

namespace AllGames_Together.Cocos {
    internal class MillSpot {
        private MillSpotStatus _status;
        /// <summary>
        /// Starts true so that the first RefreshSprite call always runs its rebuild, even before
        /// Status has ever been assigned.
        /// </summary>
        private bool _needsRefresh = true;

        internal MillSpot(int[] position, int[] leftPosition, int[] rightPosition, int[] topPosition, int[] bottomPosition, CCPoint location) {
            _needsRefresh = true;

            //Coordinates of game board
            Position = position;

            //Coordinates of spot on the left
            LeftPosition = leftPosition;

            //Coordinates of spot on the right
            RightPosition = rightPosition;

            //Coordinates of spot above
            TopPosition = topPosition;

            //Coordinates of spot below
            BottomPosition = bottomPosition;

            //Location on the screen
            Location = location;
        }

        internal int[] Position { get; set; }

        internal int[] LeftPosition { get; set; }

        internal int[] RightPosition { get; set; }

        internal int[] TopPosition { get; set; }

        internal int[] BottomPosition { get; set; }

        internal CCPoint Location { get; set; }

        internal CCSprite Sprite { get; set; }

        internal MillSpotStatus Status {
            get { return _status; }
            // Writing the value the spot already has leaves the flag untouched, so redundant
            // assignments cause no sprite rebuild.
            set {
                if (_status != value) {
                    _needsRefresh = true;
                }

                _status = value;
            }
        }

        /// <summary>
        /// Passing true checks the player 1 states (brown chips), false the player 2 states (red
        /// chips). Moveable and None belong to neither player, so both calls return false for them.
        /// </summary>
        internal bool OwnedBy(bool user) {
            if (user) {
                return Status == MillSpotStatus.ActivatedPlayer1 || Status == MillSpotStatus.Player1;
            }

            return Status == MillSpotStatus.ActivatedPlayer2 || Status == MillSpotStatus.Player2;
        }

        [Localizable(false)]
        internal void RefreshSprite(CCNode parent, CCSpriteSheet sheet) {
            if (_needsRefresh) {
                _needsRefresh = false;

                // The previous sprite is detached and cleaned up from the parent before a new one
                // is chosen, so a spot never leaves two chips on screen.
                if (Sprite != null) {
                    parent.RemoveChild(Sprite, true);
                    Sprite = null;
                }

                CCSprite sprite = null;
                // Each status takes the first sheet frame whose texture file name starts with the
                // given prefix. None leaves the spot without a sprite, and any status not listed
                // here throws.
                switch (Status) {
                    case MillSpotStatus.Player1:
                        sprite = new CCSprite(sheet.Frames.Find(c => c.TextureFilename.StartsWith("onemillbrownchip_normal")));
                        break;
                    case MillSpotStatus.Player2:
                        sprite = new CCSprite(sheet.Frames.Find(c => c.TextureFilename.StartsWith("onemillredchip_normal")));
                        break;
                    case MillSpotStatus.ActivatedPlayer1:
                        sprite = new CCSprite(sheet.Frames.Find(c => c.TextureFilename.StartsWith("onemillbrownchip_activated")));
                        break;
                    case MillSpotStatus.ActivatedPlayer2:
                        sprite = new CCSprite(sheet.Frames.Find(c => c.TextureFilename.StartsWith("onemillredchip_activated")));
                        break;
                    case MillSpotStatus.Moveable:
                        sprite = new CCSprite(sheet.Frames.Find(c => c.TextureFilename.StartsWith("onemillmoveable")));
                        break;
                    case MillSpotStatus.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (sprite != null) {
                    sprite.Position = Location;
                }

                Sprite = sprite;
                if (Sprite != null) {
                    // A centred anchor puts the middle of the chip on Location instead of its
                    // lower-left corner.
                    Sprite.AnchorPoint = new CCPoint(.5f, .5f);
                    parent.AddChild(Sprite);
                }
            }
        }
    }
}
