#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Cocos
{
    /// <summary>
    /// Different kinds of sound effects.
    /// </summary>
	internal enum SoundEffect
	{
		/// <summary>
		/// Lower-case member names; any lookup by name must match this case.
		/// </summary>
		drop,
        won,
        dice
	}
}
