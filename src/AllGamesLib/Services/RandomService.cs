namespace AllGamesLib.Services
{
    public class RandomService
    {
    }
}
