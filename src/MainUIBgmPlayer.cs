/// <summary>
/// States of the lobby BGM player, in the order of PopBgmPlayer's control buttons.
/// </summary>
public class MainUIBgmPlayer
{
    public enum BgmState { PREV, PLAY, NEXT }
}
