#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// Ship part.
    /// </summary>
    enum ShipPart
    {
        /// <summary>
        /// middle is 0, so an unset part reads as middle, not begin.
        /// </summary>
        middle,
        begin,
        end
    }
}
