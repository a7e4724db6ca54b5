// Stand-in for the maker's engine (Quasar.*): particle systems, placeholders for any name (they emit nothing).
using Microsoft.Xna.Framework;

namespace Quasar.Particles
{
    public partial class ParticleSystem
    {
        public Quasar.Global.Timer Timer { get; set; }
        public bool EnableEmitters { get; set; } = true;
        public static ParticleSystem Load(string name) => new ParticleSystem();
        public BillboardGroup getParticleGroup(string name) => new BillboardGroup();
        public void Burst() { }
        public void Burst(Vector3 position) { }
    }

    public class BillboardGroup { public float globalScale = 1f; }
}
