/*
 * Game states: unset, still playable, or ended as won, even or lost.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Cocos
{
    internal enum CocosGameStatus
    {
        None,
        Playable,
        Won,
        Even,
        Lost,
    }
}
