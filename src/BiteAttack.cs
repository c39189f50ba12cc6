namespace SolveTec
{
    /// <summary>
    /// The player's mouth and spin attacks.
    /// </summary>
    public class BiteAttack : Attack
    {
    }
}
