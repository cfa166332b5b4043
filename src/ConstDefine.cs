// Switches shared by the stage scripts. VS_2x: the versus intro runs at double speed, so the VS
// effect is taken down as soon as it shows (FamAvatars.WALK_TO_CENTER).
public static class ConstDefine
{
    public static bool VS_2x;
}
