namespace SolveTec
{
    /// <summary>
    /// Ready, the default, is the state before a level has started.
    /// </summary>
    public enum GameState
    {
        Ready,
        Active,
        Paused,
        GameOver,
        LevelCompleted
    }
}
