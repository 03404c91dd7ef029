/*
 * Board spot states: plain or grayed water, missed, hit or sunken shots each with an activated
 * form, target, or ship.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// Ship spot state.
    /// </summary>
    enum ShipSpotState
    {
        Water,
        GrayedOutWater,
        MissedShot,
        ActivatedMissedShot,
        HitShot,
        ActivatedHitShot,
        Sunken,
        ActivatedSunken,
        Target,
        Ship
    }
}
