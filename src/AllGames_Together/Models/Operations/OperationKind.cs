/*
 * Operation kinds covering games (create, invite, join, turn, delete), messages, user and username
 * changes, app version updates, and connected-player and subscribed-game lists.
 */
#region USING_DIRECTIVES
#endregion

namespace AllGames_Together.Models.Operations
{
    /// <summary>
    /// Operation kind.
    /// </summary>
    public enum OperationKind
    {
        Create,
        Invite,
        Join,
        MakeTurn,
        SendMessage,
        CreateUser,
        DeleteSubscribedGame,
        ConfirmUsername,
        UpdateAppVersion,
        ChangeUsername,
        AddConnectedPlayer,
        DeleteConnectedPlayer,
        AddSubscribedGame,
        DeleteGame
    }
}
