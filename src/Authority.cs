// Family ranks as held in the users' `auth` field: a lower value is a higher rank, and every
// value below NONE is an officer (see the ribbon texts in ItemFamPost: 0, 1, 2; members are 8).
public static class Authority
{
    public const int LEADER = 0;
    public const int SUB_MASTER = 1;
    public const int MANAGER = 2;
    public const int NONE = 8;
}
