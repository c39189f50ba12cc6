/*
 * A single value, Neutral, which is also the default (0).
 */
namespace SolveTec
{
    public enum Personality
    {
        Neutral
    }
}
