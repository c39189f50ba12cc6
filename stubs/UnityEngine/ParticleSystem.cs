// Stand-in for the Unity engine (UnityEngine): ParticleSystem with its module handles (structs that
// write through to the system). No particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        int maxParticles = 1000;
        float shapeRadius = 1f;
        MinMaxCurve rateOverTime = 10f;
        MinMaxGradient colorOverLifetimeColor = Color.white;
        bool playing;

        public bool isPlaying { get { return playing; } }

        /// <summary>Plays this system and the ones below it, as Unity's Play() does.</summary>
        public void Play()
        {
            playing = true;
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps.playing = true;
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient color { get { return ps.colorOverLifetimeColor; } set { ps.colorOverLifetimeColor = value; } }
        }

        /// <summary>
        /// Holds only a constant, unlike Unity's MinMaxCurve, which also has a mode and curve and
        /// two-constant forms.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Carries no mode, unlike Unity's MinMaxGradient, so nothing marks whether color or
        /// gradient is in use.
        /// </summary>
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }
}
