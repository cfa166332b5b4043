// Project class missing from src/, written from its caller: PopMyFan prices one fan gift at
// FANSERVICE_GOODS_COST (the send-all confirmation quotes count * cost; its comment gives 10 each).
public static class UIDefine
{
    public const int FANSERVICE_GOODS_COST = 10;
}
