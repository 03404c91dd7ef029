namespace AllGamesLib.Interfaces
{
    public interface ISoundLevel
    {
        void Start();
        double GetLevel();
        void Stop();
    }
}
