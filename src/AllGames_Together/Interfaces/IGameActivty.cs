#region USING_DIRECTIVES
using System.Threading.Tasks;
#endregion

namespace AllGames_Together.Interfaces
{
    /// <summary>
    /// Game activty interface.
    /// </summary>
    public interface IGameActivty
    {
        /// <summary>
        /// Shows the confirm button.
        /// </summary>
        /// <param name="show">If set to <c>true</c> show.</param>
        void ShowConfirmButton(bool show);
        /// <summary>
        /// Back this instance.
        /// </summary>
        void Back();
        /// <summary>
        /// Refreshs the status text.
        /// </summary>
        /// <param name="text">Text.</param>
        void RefreshStatusText(string text);
        /// <summary>
        /// Trys the safe game.
        /// </summary>
        Task TrySafeGame();
        /// <summary>
        /// Message the specified message.
        /// </summary>
        /// <param name="message">Message.</param>
        void Message(string message);
        /// <summary>
        /// Vibrate this instance.
        /// </summary>
        void Vibrate();
    }
}
