#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Interfaces
{
    /// <summary>
    /// Display service.
    /// </summary>
    public interface IDisplayService
    {
        /// <summary>
        /// Gets the scale factor.
        /// </summary>
        /// <returns>The scale factor.</returns>
        float GetScaleFactor();
        /// <summary>
        /// Requests awake.
        /// </summary>
        void RequestAwake();
        /// <summary>
        /// Releases awake.
        /// </summary>
        void ReleaseAwake();
    }
}
