/*
 * Abstract base for one-player games drawn with CocosSharp. Subclasses supply a design resolution,
 * and the board's hex colour string is turned into a CocosSharp colour, with black as the
 * fallback.
 */
using CocosSharp;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace AllGames_Together.Models
{
    public abstract class CocosGame : Game
    {
        [JsonIgnore]
        public abstract Size DesignResolution { get; }
        [JsonIgnore]
        public CCColor4B CCBoardColor
        {
            get
            {
                // A null or empty colour, or one of six or fewer characters, gives black.
                if (!String.IsNullOrEmpty(BoardColor) &&
                    BoardColor.Length > 6)
                {
                    string hex = BoardColor;

                    // A seven-character value such as "#000f17" gets an opaque "FF" prefix, giving
                    // "FF#000f17". Stripping "#" leaves "FF000f17", which is read in pairs as
                    // alpha FF, red 00, green 0f and blue 17.
                    if (hex.Length == 7)
                        hex = "FF" + hex;

                    hex = hex.Replace("#", string.Empty);

                    var a = (byte)Convert.ToUInt32(hex.Substring(0, 2), 16);
                    var r = (byte)Convert.ToUInt32(hex.Substring(2, 2), 16);
                    var g = (byte)Convert.ToUInt32(hex.Substring(4, 2), 16);
                    var b = (byte)Convert.ToUInt32(hex.Substring(6, 2), 16);
                    return new CCColor4B(r, g, b, a);
                }
                return CCColor4B.Black;
            }
        }
        [JsonIgnore]
        public override int MaxPlayers => 1;
        [JsonIgnore]
        public override bool IsCocosGame => true;
    }
}
