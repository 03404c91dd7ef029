namespace AllGamesLib.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
