namespace SolveTec
{
    /// <summary>
    /// Boss fight phases, in order.
    /// </summary>
    public enum Phase
    {
        First,
        Second,
        Third
    }
}
