// Stand-in for the maker's engine (Quasar.*): volumes, sound effects and sound managers (they play nothing; they keep volumes and state).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Quasar.Audios;
using Quasar.Global;

namespace Quasar
{
    /// <summary>The global volumes, 0..1.</summary>
    public static class Audio
    {
        public static float SoundVolume = 1f, MusicVolume = 1f;
    }
}
namespace Quasar.Audios
{
    public static class SoundEffectManager
    {
        /// <summary>Blank SoundEffect placeholders, made without an audio device.</summary>
        public static Placeholders<SoundEffect> SoundEffects { get; } = new Placeholders<SoundEffect>(n => Placeholders<SoundEffect>.Blank());
    }

    public partial class SimpleAudio : IDisposable
    {
        public bool Loop { get; set; }
        public float Volume { get; set; } = 1f;
        /// <summary>A looping sound plays until stopped; a single one has no length here, so it is over at once.</summary>
        public bool Playing { get; private set; }
        public SimpleAudio(SoundEffect effect) { }
        public void Start(float volume) { Volume = volume; Start(); }
        public void Start() { Playing = Loop; }
        public void Stop() { Playing = false; }
        public void Dispose() { Playing = false; }
    }

    public class PooledAudio
    {
        public PooledAudio(SoundEffect effect, int count) { }
        public void Start() { }
        public void Start(float volume) { }
    }
}
namespace Quasar.GameUtils.Audio
{
    public partial class SoundManager : IDisposable
    {
        public float OuterRadius { get; set; }
        public float InnerRadius { get; set; }
        public Transform Listener { get; set; } = new Transform();

        public void AddSoundsFromDefinition(string name) { }
        public void AddSound(string id) { }
        public void AddPooledSound(string id, int count) { }
        public void Play(string id) { }
        public void Play(string id, Vector3 position) { }

        /// <summary>Sets the audio's volume by its distance to the listener: full inside InnerRadius, none past OuterRadius.</summary>
        public void ApplyLocation(SimpleAudio audio, Vector3 position) =>
            audio.Volume = MathHelper.Clamp(1f - (Vector3.Distance(position, Listener.WorldTranslation) - InnerRadius) / (OuterRadius - InnerRadius), 0f, 1f);
        public void Dispose() { }
    }
}
