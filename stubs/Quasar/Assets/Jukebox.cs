// Stand-in for the maker's engine (Quasar.*): the Jukebox (BaseGame's music player; plays nothing).
namespace Quasar.GameUtils.Audio
{
    public class Jukebox
    {
        public float Volume { get; set; } = 1f;
        public void StartSonglist(string name) { }
        public void Stop() { }
        public void UpdateVolume() { }
    }
}
