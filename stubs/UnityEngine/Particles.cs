// Stand-in for the Unity engine: particle systems. Nothing is emitted; there are never particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
        }

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>
        /// IsAlive gives false even after Play, unlike Unity, where a playing system counts as
        /// alive.
        /// </summary>
        public bool IsAlive() { return false; }
        public int particleCount { get { return 0; } }
        public int maxParticles { get; set; } = 1000;
        public float startLifetime { get; set; } = 5f;
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Clear() { }
        public void Emit(int count) { }
    }
}
