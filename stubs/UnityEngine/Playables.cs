// Stand-in for the Unity engine (UnityEngine.Playables): PlayableDirector whose time advances while it plays.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public double time { get; set; }

        public PlayState state { get; private set; } = PlayState.Paused;

        public void Play() { state = PlayState.Playing; }

        public void Pause() { state = PlayState.Paused; }

        public void Resume() { state = PlayState.Playing; }

        internal override void EngineAwake() { Play(); }

        /// <summary>Called by Host.Frame with the scaled delta time (game-time update mode).</summary>
        internal void Advance(float deltaTime)
        {
            if (enabled && state == PlayState.Playing) time += deltaTime;
        }
    }
}
