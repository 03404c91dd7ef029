/*
 * One cell of a ship-battle grid drawn with CocosSharp. Its grid position gives a cell centre 100
 * units apart, and changing State marks the cell for redrawing. RefreshSprite redraws only marked
 * cells, picking a sprite-sheet frame from the state, the ship part and the direction. Callers set
 * State, Direction and ShipPart and then call RefreshSprite; IsHit reports the states that count
 * as struck.
 */
using AllGamesLib;
using CocosSharp;
using System;

namespace AllGames_Together.Models
{
    class ShipSpot
    {
        public ShipSpot(int[] position)
        {
            Position = position;
            // Cells are 100 units square and centred, so position {2, 3} lands at (250, 350).
            Location = new CCPoint(100 * position[0] + 50, 100 * position[1] + 50);
        }
        private ShipSpotState _state;
        /// <summary>
        /// Starts true so that the first RefreshSprite draws the cell even if State keeps its
        /// default value.
        /// </summary>
        private bool _needsRefresh = true;

        internal ShipSpotState State
        {
            get { return _state; }
            set
            {
                // Setting the same state leaves the flag alone. Only State changes set it, so
                // changing Direction or ShipPart on its own does not trigger a redraw.
                if (_state != value)
                {
                    _needsRefresh = true;
                    _state = value;
                }
            }
        }

        internal ShipDirection Direction { get; set; }
        internal bool HiddenShip { get; set; }
        internal int[] Position { get; set; }
        internal CCPoint Location { get; set; }
        internal CCSprite Sprite { get; set; }
        /// <summary>
        /// The cell's bounds are rebuilt from its centre; for example, centre (250, 350) gives
        /// origin (200, 300) with size 100 by 100.
        /// </summary>
        internal CCRect CenteredRectangle => new CCRect(
            Location.X - 50, Location.Y - 50, 100, 100);
        internal ShipPart ShipPart { get; set; }

        internal void Draw(string name, ShipDirection direction, CCNode parent, CCSpriteSheet sheet)
        {
            // The previous sprite is removed first, so a redraw replaces it rather than stacking a
            // second sprite on the parent.
            if (Sprite != null)
            {
                parent.RemoveChild(Sprite);
                Sprite = null;
            }
            // This takes the first frame, in sheet order, whose texture file name begins with
            // name, so frame order decides between names that share a prefix.
            var spriteFrame = sheet.Frames.Find(c => c.TextureFilename.StartsWith(name));
            Sprite = new CCSprite(spriteFrame)
            {
                Position = Location
            };
            Sprite.AnchorPoint = new CCPoint(0.5f, 0.5f);

            // Right uses the frame as drawn. The other directions rotate it by 180, 90 or 270
            // degrees about the centred anchor.
            switch (direction)
            {
                case ShipDirection.Left:
                    Sprite.Rotation = 180;
                    break;
                case ShipDirection.Down:
                    Sprite.Rotation = 90;
                    break;
                case ShipDirection.Up:
                    Sprite.Rotation = 270;
                    break;
                case ShipDirection.Right:
                    break;
            }
            // Z-order 5 draws the sprite above siblings added with a lower order.
            parent.AddChild(Sprite, 5);
        }

        internal void RefreshSprite(CCNode parent, CCSpriteSheet sheet)
        {
            // The flag is cleared before drawing, so later calls do nothing until State changes
            // again.
            if (_needsRefresh)
            {
                _needsRefresh = false;
                switch (State)
                {
                    case ShipSpotState.Water:
                        Draw("water", Direction, parent, sheet);
                        break;
                    case ShipSpotState.GrayedOutWater:
                        Draw("graywater", Direction, parent, sheet);
                        break;
                    case ShipSpotState.MissedShot:
                        Draw("missedshot", Direction, parent, sheet);
                        break;
                    case ShipSpotState.ActivatedMissedShot:
                        Draw("amissedshot", Direction, parent, sheet);
                        break;
                    case ShipSpotState.HitShot:
                        Draw("hitshot", Direction, parent, sheet);
                        break;
                    case ShipSpotState.ActivatedHitShot:
                        Draw("ahitshot", Direction, parent, sheet);
                        break;
                    case ShipSpotState.Sunken:
                        // Sunken and intact ship frames append the ShipPart value as text, so each
                        // part of a ship maps to its own frame name.
                        Draw("sunkenship" + ShipPart, Direction, parent, sheet);
                        break;
                    case ShipSpotState.ActivatedSunken:
                        Draw("asunkenship" + ShipPart, Direction, parent, sheet);
                        break;
                    case ShipSpotState.Target:
                        Draw("target", Direction, parent, sheet);
                        break;
                    case ShipSpotState.Ship:
                        Draw("ship" + ShipPart, Direction, parent, sheet);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Hit and sunken states count as hit, whether activated or not. Water, targets, missed
        /// shots and intact ships do not.
        /// </summary>
        internal bool IsHit => State == ShipSpotState.Sunken || State == ShipSpotState.ActivatedSunken
                               || State == ShipSpotState.ActivatedHitShot || State == ShipSpotState.HitShot;
    }
}
