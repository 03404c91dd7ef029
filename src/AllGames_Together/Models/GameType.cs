/*
 * The ten game kinds, numbered from zero in declared order, starting with Locate.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// All Games functions
    /// </summary>
    public enum GameType : int
    {
        Locate,
        ConnectFour,
        Chess,
        Mill,
        Ship,
        TicTacToe,
        Backgammon,
        Steady,
        Louder,
        React
    }
}
