/*
 * Operation of kind UpdateAppVersion for a game id, whose error text comes from app resources and
 * whose Execute completes at once with a null result.
 */
using System.Threading.Tasks;
using AllGamesLib;

namespace AllGames_Together.Models.Operations
{
    public class UpdateAppVersionOperation : Operation
    {
        public UpdateAppVersionOperation()
        {
        }

        public UpdateAppVersionOperation(string gameId) : base(gameId)
        {
        }

        public override OperationKind Kind => OperationKind.UpdateAppVersion;

        public override string ErrorMessage => AppResources.ErrorUpdateAppVersionOperation;

        public override async Task<string> Execute()
        {
            return null;
        }
    }
}
