namespace GameLib
{
    /// <summary>
    /// 아바타의 애니메이션 분류를 할 때 필요한 임시값
    /// </summary>
    public enum AvatarAnimationType
    {
        /// <summary>
        /// No values are pinned. Basic is 0 and Wedding is 8 by position.
        /// </summary>
        Basic,
        Boss,
        Club,
        Dance,
        Emotion,
        Fam,
        Riding,
        Talk,
        Wedding
    }
}
