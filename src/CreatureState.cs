namespace SolveTec
{
    /// <summary>
    /// The states CreatureAI maps to its behaviours.
    /// </summary>
    public enum CreatureState
    {
        Idle,
        Seeking,
        Fleeing
    }
}
