/*
 * Abstract base for a game operation: subclasses give its kind and error text and do the work in
 * Execute, while CanExecute and MustExecute default to true.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace AllGames_Together.Models.Operations
{
    public abstract class Operation
    {
        [JsonProperty]
        public abstract OperationKind Kind { get; }

        [JsonIgnore]
        public abstract string ErrorMessage { get; }

        public abstract Task<string> Execute();

        protected Operation()
        {
        }

        protected Operation(string gameId)
        {
            GameId = gameId;
        }

        [JsonProperty]
        public string GameId { get; set; }

        /// <summary>
        /// Awaits nothing, so the task it returns is already complete with true.
        /// </summary>
        public virtual async Task<bool> CanExecute()
        {
            return true;
        }

        public virtual bool MustExecute()
        {
            return true;
        }
    }
}
