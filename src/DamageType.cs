namespace SolveTec
{
    /// <summary>
    /// One bit per kind of attack; an armorType lets through the kinds whose bits it has.
    /// </summary>
    [System.Flags]
    public enum DamageType
    {
        Bite = 1,
        Spin = 2,
        Blaster = 4,
        Explosion = 8
    }
}
