namespace PelnoRo
{
    /// <summary>
    /// Named by the main program's alias <c>using Playlist = PelnoRo.Playlist;</c>; nothing uses
    /// any member of it.
    /// </summary>
    public class Playlist
    {
    }
}
