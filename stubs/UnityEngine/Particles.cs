// Stand-in for the Unity engine: particle systems. Nothing is emitted; there are never particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float lifetime { get; set; }
            public float remainingLifetime { get { return lifetime; } set { lifetime = value; } }
            public float startLifetime { get; set; }
            public float size { get; set; }
            public float startSize { get { return size; } set { size = value; } }
            public float rotation { get; set; }
            public Color32 color { get; set; }
            public Color32 startColor { get { return color; } set { color = value; } }
        }

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped { get { return !isPlaying && !isPaused; } }
        public bool IsAlive() { return false; }
        public bool IsAlive(bool withChildren) { return false; }
        public int particleCount { get { return 0; } }
        public int maxParticles { get; set; } = 1000;
        public float time { get; set; }
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float gravityModifier { get; set; }
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Pause() { isPaused = true; isPlaying = false; }
        public void Pause(bool withChildren) { Pause(); }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
    }

    public class ParticleSystemRenderer : Renderer { }
}
