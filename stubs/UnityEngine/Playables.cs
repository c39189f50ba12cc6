// Stand-in for the Unity engine (UnityEngine.Playables): PlayableDirector whose time advances while it plays.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public bool playOnAwake = true;

        public double time { get; set; }

        public PlayState state { get; private set; } = PlayState.Paused;

        public void Play() { state = PlayState.Playing; }

        public void Pause() { state = PlayState.Paused; }

        public void Resume() { state = PlayState.Playing; }

        public void Stop() { state = PlayState.Paused; time = 0; }

        internal override void EngineAwake() { if (playOnAwake) Play(); }

        /// <summary>Called by Host.Frame with the scaled delta time (game-time update mode).</summary>
        internal void Advance(float deltaTime)
        {
            if (enabled && state == PlayState.Playing) time += deltaTime;
        }
    }
}
