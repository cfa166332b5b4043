// Project class missing from src/, written from its callers (MainUIMailBox builds AlertBox.AlertParam
// with (int)UIConst.AlertFontSize.X32 as the font size; the AlertParam presets use 32).
public static class UIConst
{
    public enum AlertFontSize
    {
        X32 = 32,
    }
}
