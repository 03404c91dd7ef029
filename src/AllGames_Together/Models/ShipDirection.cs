/*
 * Four directions, numbered zero to three in declared order.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// Ship direction.
    /// </summary>
    enum ShipDirection
    {
        Right,
        Left,
        Down,
        Up
    }
}
