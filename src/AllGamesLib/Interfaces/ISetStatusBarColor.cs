namespace AllGamesLib.Interfaces
{
    public interface ISetStatusBarColor
    {
        void SetColor(string hex);
    }
}
