using UnityEngine;

/// <summary>
/// Guide topics; the numbers are the guideType values that ExtendScrollGuideBtns compares with the
/// selected index.
/// </summary>
public class TheGuide
{
    /// <summary>
    /// Values are compared as numbers, so renumbering an entry changes which button is shown
    /// selected.
    /// </summary>
    public enum GUIDETYPE
    {
        /* HH */
        STORY = 0,
        /* 등급제 */
        DANCERGRADE = 1,
        /* 친구 */
        FRIEND = 2,
        /* 커플 */
        COUPLE = 3,
        /* 랭킹 */
        RANKING = 4,
        /* 상점 */
        SHOP = 5,
        /* 댄싱홀 */
        DANCINGHALL = 6,
        /* 댄스배틀 */
        DANCEBATTLE = 7,
        /* 커플댄스 */
        COUPLEDANCE = 8,
        /* 버블팡 */
        BUBBLEPANG = 9,
        /* 팸 */
        FAM = 10,
        /* 클럽댄스 */
        CLUBDANCE = 11,
        /* 나이스 */
        NICE = 12,
        /* 배틀파티 */
        BATTLEPARTY = 13,
        /* 웨딩 */
        WEDDING = 14,
        /* 스코어배틀 */
        SCOREBATTLE = 15,
        /* 찬스타임 */
        CHANCE = 16,
        /* 패션 */
        FASHION = 17,
        /* 가드닝 */
        GARDEN = 18,
        /* 가드닝 꾸미기 */
        DECO = 19,
        /* 가드닝 밴드 */
        CROWN = 20,
        /* 이벤트 스토리 */
        EVENTSTORY = 21,
        /* 클래식 스테이지 */
        CLASSIC = 22,
        /* 비트업 갤러리 */
        BEATUP = 23,
        /* 토너먼트 */
        TOURNAMENT = 24
    }
    public TheGuide()
    {
    }
}
