/*
 * Kinds for a Collectable's type; the pearl and the QuestCollect quest both use Item.
 */
namespace SolveTec
{
    public enum CollectableType
    {
        Item,
        Fragment
    }
}
