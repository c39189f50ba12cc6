namespace SolveTec
{
    /// <summary>
    /// Tutorial steps in order; PauseTimeline compares the number of the current step with its
    /// count of pauses.
    /// </summary>
    public enum TutorialStep
    {
        Start,
        Move,
        Eat,
        Grow
    }
}
