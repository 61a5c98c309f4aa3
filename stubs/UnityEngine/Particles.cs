// Stand-in for the Unity engine: the particle system and the legacy particle emitter. No particle
// exists; they keep their settings and count what they are asked to emit.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        internal ParticleSystem() { }

        // Particles asked for with Emit; playing starts on creation (Unity's default playOnAwake).
        internal int EmittedCount;
        public bool isPlaying { get; private set; } = true;

        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;

        public void Emit(int n)
        {
            EmittedCount += n;
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // Removes the live particles: there are none to remove.
        public void Clear() { }
    }

    public class ParticleEmitter : Component
    {
        internal ParticleEmitter() { }

        public bool emit { get; set; } = true;
        public float maxEmission { get; set; } = 50f;
    }
}
