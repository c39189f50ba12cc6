namespace SolveTec {
    public enum Personality {
        Neutral,
        Friendly,
        Aggressive
    }
}
