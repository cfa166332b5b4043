// Hit effect kinds of a judged note, written from its caller (FamStage). Their order matches
// FamHelper.BuffType, which FamStage indexes with them.
public class HitEffect
{
    public enum EffType
    {
        perfect = 0,
        great = 1,
        cool = 2,
        bad = 3,
    }
}
