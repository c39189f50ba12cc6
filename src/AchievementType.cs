/*
 * Kinds for an Achievement's type field; the cave achievements use only Time and Adapts.
 */
namespace SolveTec
{
    public enum AchievementType
    {
        Time,
        Adapts,
        Size,
        Find
    }
}
