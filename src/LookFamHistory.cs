// Family history look-up: the icon kinds of the history entries (ExtendScrollFamHistory picks
// sprIcons[(int)kind], so the sprites follow this order).
public static class LookFamHistory
{
    public enum HistoryIconType
    {
        Special,
        Hallhoe,
        General,
        Mudal,
        Purchase,
        Festival,
    }
}
