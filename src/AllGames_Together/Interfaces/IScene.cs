#region USING_DIRECTIVES
using System.Threading.Tasks;
using AllGames_Together.Models;
#endregion

namespace AllGames_Together.Interfaces
{
    /// <summary>
    /// Scene.
    /// </summary>
    public interface IScene
    {
        /// <summary>
        /// Refresh the specified currentGame and animate.
        /// </summary>
        /// <returns>The refresh.</returns>
        /// <param name="currentGame">Current game.</param>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        Task Refresh(CocosGame currentGame, bool animate);
        /// <summary>
        /// Back this instance.
        /// </summary>
        Task Back();
        /// <summary>
        /// Confirm this instance.
        /// </summary>
        Task Confirm();
        /// <summary>
        /// Redo this instance.
        /// </summary>
        Task Redo();
    }
}
