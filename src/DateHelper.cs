using System;
using UnityEngine;
using GameLib;
using static GameLib.NetData;
using System.Runtime.CompilerServices;

public static class DateHelper
{

    /// <summary>
    /// Format key for a category title, where {0:00} pads the index to two digits, so category 3
    /// gives "..._00_03".
    /// </summary>
    public const string textTitleKey = "dancinghall_gameroom_date_00_{0:00}";

    /// <summary>
    /// Format key for a single option label, built from the category index and the option index,
    /// both padded to two digits. Category 1, option 2 gives "..._00_01_02".
    /// </summary>
    public const string textCategoryKey = "dancinghall_gameroom_date_00_{0:00}_{1:00}";

    #region ENUM
    /// <summary>
    /// The member order fixes each title key index and each GetCategoryListNum branch. Reordering
    /// these members changes which text is shown.
    /// </summary>
    public enum DateRoomCategory
    {
        age,
        bType,
        area,
        interest,
        gameType,
        accessTime
    }
    /// <summary>
    /// 연령대
    /// </summary>
    public enum AgeCategory
    {
        /// <summary> 10s </summary>
        ager_10,
        /// <summary> 20s </summary>
        ager_20,
        /// <summary> 30s </summary>
        ager_30,
        /// <summary> 40s </summary>
        ager_40,
        /// <summary> 50s </summary>
        ager_50
    }

    /// <summary>
    /// Option indices come from this declaration order, so O is 0 and AB is 3, and the label keys
    /// depend on that order.
    /// </summary>
    public enum BloodCategory
    {
        O,
        A,
        B,
        AB
    }

    /// <summary>
    /// 지역
    /// </summary>
    public enum AreaCategory
    {
        /// <summary> 서울 </summary>
        Seoul,
        /// <summary> 경기도 </summary>
        Gyeonggido,
        /// <summary> 강원도 </summary>
        Gangwondo,
        /// <summary> 충청도 </summary>
        Chungcheongdo,
        /// <summary> 전라도 </summary>
        JeollaProvince,
        /// <summary> 경상도 </summary>
        Kyungsang,
        /// <summary> 제주도 </summary>
        Jeju,
        /// <summary> 해외  타국가 </summary>
        Overseas
    }

    /// <summary>
    /// 관심사
    /// </summary>
    public enum InterestCategory
    {
        /// <summary> 여행 </summary>
        travel,
        /// <summary> 영화 </summary>
        movie,
        /// <summary> 음악 </summary>
        music,
        /// <summary> 게임 </summary>
        game,
        /// <summary> 자동차 </summary>
        car,
        /// <summary> 독서 </summary>
        Reading,
        /// <summary> 쇼핑 </summary>
        shopping,
        /// <summary> 운동 </summary>
        Exercise,
        /// <summary> 스포츠 </summary>
        sports,
        /// <summary> 맛집 </summary>
        restaurant
    }
    /// <summary>
    /// 게임종류
    /// </summary>
    public enum PlayType
    {
        /// <summary> 댄싱홀 </summary>
        dancinghall,
        /// <summary> 스코어배틀 </summary>
        scoreBattle,
        /// <summary> 패밀리 </summary>
        fam,
        /// <summary> 가든 </summary>
        garden,
        /// <summary> 토너먼트 </summary>
        tournament
    }

    /// <summary>
    /// 접속시간
    /// </summary>
    public enum AccessTimeType
    {
        /// <summary> 아침 </summary>
        morning,
        /// <summary> 점심 </summary>
        lunch,
        /// <summary> 저녁 </summary>
        dinner,
        /// <summary> 심야 </summary>
        dawn
    }
    #endregion
    #region BaseEqualityComparer
    public class DateRoomCategoryEqualityComparer : BaseEqualityComparer<DateRoomCategory>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateRoomCategoryEqualityComparer()
        {

        }
    }
    #endregion
    #region method
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Array GetCategoryListNum(DateRoomCategory pCategory)
    {
        switch (pCategory)
        {
            case DateRoomCategory.age:
                return Enum.GetValues(typeof(AgeCategory));

            case DateRoomCategory.bType:

                return Enum.GetValues(typeof(BloodCategory));


            case DateRoomCategory.area:

                return Enum.GetValues(typeof(AreaCategory));


            case DateRoomCategory.interest:

                return Enum.GetValues(typeof(InterestCategory));


            case DateRoomCategory.gameType:

                return Enum.GetValues(typeof(PlayType));

            case DateRoomCategory.accessTime:

                return Enum.GetValues(typeof(AccessTimeType));

            default:
                break;
        }

        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetSomethingUserName(User pUser)
    {
        if (pUser == null)
        {
            return string.Empty;
        }
        // When identities are hidden, no nickname is shown: male players get the "_03" label and
        // every other gender value gets the "_04" label.
        return (isOpenUserData) ? pUser.nickname : ((pUser.GetGender().Equals(AVATAR_GENDER.MALE)) ? NetTable.GetUITxt("dancinghall_gameroom_date_03") : NetTable.GetUITxt("dancinghall_gameroom_date_04"));
    }
    #endregion

    /// <summary>
    /// Static state shared by every caller, and false until it is set. While it is false,
    /// GetSomethingUserName hides nicknames.
    /// </summary>
    public static bool isOpenUserData = default(bool);

    public static bool isAnswer = default(bool);
}
