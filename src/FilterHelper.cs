/*
 * Masks and detects banned words in chat and login text, and checks nicknames and messages against
 * ban lists from the game configuration. InitializeBanwordDic fills the lower-cased banword
 * dictionary and SetUserBanLists loads the cutoff lists, so both must run before the checks give
 * results. ReplaceBanword strips spaces, commas and periods, masks rich-text tags, emoji and
 * banwords with hearts of equal length, then puts the stripped characters back. RemoveBlank and
 * AddBlank share the static blankList, so any RemoveBlank call between them would overwrite the
 * positions AddBlank restores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using GameLib;
using UnityEngine;

public class FilterHelper
{
    public enum CutoffType
    {
        NONE = 0,
        NICKNAME,
        MESSAGE
    }

    public enum FilterType
    {
        BOTH = 0,
        CHAT,
        LOGIN
    }

    #region Private Fields

    private static readonly string richtextPattern;
    private static readonly string numberPattern;
    private static readonly string emojiPattern;

    /// <summary>
    /// Holds each stripped character with its index in the string as it stood when it was removed,
    /// in removal order.
    /// </summary>
    private static List<KeyValuePair<int, char>> blankList;
    private static Dictionary<string, FilterType> banwordList;
    private static string[] removedStr;

    // 욕설 필터 사용 유무
    private static bool bSignBanWord = true;

    // 설정에서 받아오는 차단 닉네임/메시지 목록
    private static List<string> banUserList = new List<string>();
    private static List<string> banMsgList = new List<string>();
    #endregion

    #region Static constructor

    static FilterHelper()
    {
        richtextPattern = @"<color|<\/color>|<b>|<\/b>|<i>|<\/i>";
        blankList = new List<KeyValuePair<int, char>>();
        banwordList = new Dictionary<string, FilterType>();
        removedStr = new string[] { " ", ",", "." };

        numberPattern = @"(?:\d*\.)?\d";
        // Used both to mask emoji in ReplaceBanword and to reject input in IsBanword. The surrogate
        // pair range matches the emoji outside the basic plane.
        emojiPattern = @"‼|⁉|‍|⃣|ℹ|[⌚-▟]|[☀-☄]|[☐-☛]|☝|☟|[☠-☿]|[♃-♟]|[♰-⯿]|〰|〽|[㊗-㊙]|[\uD800-\uDBFF][\uDC00-\uDFFF]|[\uFE0F]|[#|*|0-9]\uFE0F";
    }

    #endregion

    public static void InitializeBanwordDic(List<BanwordParam> filterList)
    {
        banwordList.Clear();

        for (int i = 0; i < filterList.Count; i++)
        {
            FilterType filterType = FilterType.BOTH;

            // An unrecognised type keeps the BOTH default.
            if (filterList[i].type.ToLower().Equals("both"))
                filterType = FilterType.BOTH;
            else if (filterList[i].type.ToLower().Equals("chat"))
                filterType = FilterType.CHAT;
            else if (filterList[i].type.ToLower().Equals("login"))
                filterType = FilterType.LOGIN;

            string banword = filterList[i].banword.ToLower();
            // Keys are lower-cased, so for duplicates differing only in case the first entry's
            // type wins.
            if (!banwordList.ContainsKey(banword))
                banwordList.Add(banword, filterType);
        }
    }

    public static void SetUserBanLists()
    {
        // Before the configuration is initialised the defaults stay: filtering on and both lists
        // empty.
        if (GameConfiguration.IsInit() == true)
        {
            bSignBanWord = GameConfiguration.Instance.AllowBanUser;
            // The configuration's lists are assigned directly, not copied.
            banUserList = GameConfiguration.Instance.BanUserList;
            banMsgList = GameConfiguration.Instance.BanWordList;
        }
    }

    public static FilterType ToEnumFilterType(string pType)
    {
        FilterType result = FilterType.BOTH;

        // Only all-lower or all-upper spellings match, so "Chat" falls through to BOTH.
        switch (pType)
        {
            case "BOTH":
            case "both":
                result = FilterType.BOTH;
                break;
            case "CHAT":
            case "chat":
                result = FilterType.CHAT;
                break;
            case "LOGIN":
            case "login":
                result = FilterType.LOGIN;
                break;
        }

        return result;
    }

    public static string ReplaceBanword(string input, FilterType pFilterType = FilterType.CHAT)
    {
        if (string.IsNullOrEmpty(input))
            return string.Empty;

        // Scanning without blanks lets "b a d" match the banword "bad"; the hearts replace the
        // joined letters and AddBlank restores the gaps.
        input = RemoveBlank(input);

        Regex regex = new Regex(richtextPattern, RegexOptions.IgnoreCase);

        // Every match is replaced by as many hearts as it has characters, so the length stays the
        // same for AddBlank.
        StringBuilder stringBuilder = new StringBuilder(regex.Replace(input, m => new string('♥', m.Length)));

        regex = new Regex(emojiPattern, RegexOptions.IgnoreCase);

        stringBuilder = new StringBuilder(regex.Replace(stringBuilder.ToString(), m => new string('♥', m.Length)));

        string subString = string.Empty;
        string lowerString = string.Empty;
        FilterType banwordFilterType = FilterType.BOTH;

        // From each start index every substring is tried, longest first. For "xbad" with "bad" and
        // "ba" banned, both are tried from index 1, and "ad" alone is tried from index 2.
        for (int i = 0; i < input.Length; i++)
        {
            int subLength = input.Length - i;

            while (subLength >= 1)
            {
                subString = input.Substring(i, subLength);
                lowerString = subString.ToLower();

                if (banwordList.ContainsKey(lowerString))
                {
                    banwordFilterType = banwordList[lowerString];

                    if (banwordFilterType == FilterType.BOTH || banwordFilterType == pFilterType)
                        stringBuilder.Replace(subString, new string('♥', subString.Length));
                }

                subLength--;
            }
        }

        return AddBlank(stringBuilder);
    }

    public static string GetObtainNumEng(string pStr)
    {
        string pattern = "[0-9]|[A-Za-z]";
        // Keeps ASCII digits and Latin letters in order, so "a-1 b" gives "a1b".
        MatchCollection mc = Regex.Matches(pStr, pattern);

        StringBuilder resultSB = new StringBuilder();
        for (int i = 0; i < mc.Count; i++)
        {
            resultSB.Append(mc[i].Value);
        }
        return resultSB.ToString();
    }


    public static bool IsSignUserBanWord()
    {
        return bSignBanWord;
    }

    public static bool IsInEmoji(string str)
    {
        return Regex.IsMatch(str, emojiPattern);
    }

    public static bool IsNumber(string str)
    {
        // The pattern is not anchored, so any string containing a digit, such as "abc1", counts as
        // a number.
        return Regex.IsMatch(str, numberPattern);
    }

    public static bool IsBanword(string str, FilterType pFilterType = FilterType.LOGIN)
    {
        // Null or empty input is treated as banned.
        if (string.IsNullOrEmpty(str))
            return true;

        if (IsRichText(str))
            return true;

        if (IsInEmoji(str))
            return true;

        // Space, comma and period can themselves be banwords; they are checked on the raw string
        // here because RemoveBlank deletes them before the substring scan.
        for (int i = 0; i < removedStr.Length; i++)
        {
            string language = removedStr[i];

            if (banwordList.ContainsKey(language))
            {
                if (banwordList[language] == pFilterType || banwordList[language] == FilterType.BOTH)
                {
                    if (str.Contains(language))
                        return true;
                }
            }
        }

        string checkString = RemoveBlank(str);
        string subString = string.Empty;
        string lowerString = string.Empty;
        FilterType banwordFilterType = FilterType.BOTH;

        for (int i = 0; i < checkString.Length; i++)
        {
            int subLength = checkString.Length - i;

            while (subLength >= 1)
            {
                subString = checkString.Substring(i, subLength).ToLower();
                lowerString = subString.ToLower();

                if (banwordList.ContainsKey(lowerString))
                {
                    banwordFilterType = banwordList[lowerString];

                    if (banwordFilterType == FilterType.BOTH || banwordFilterType == pFilterType)
                        return true;
                }

                subLength--;
            }
        }
        return false;
    }

    public static bool IsRichText(string str)
    {
        // Lower-casing after blank removal turns "< B >" into "<b>" so it still matches. This call
        // also resets blankList.
        string checkString = RemoveBlank(str).ToLower();
        return Regex.IsMatch(checkString, richtextPattern);
    }

    public static bool IsInBlank(string str)
    {
        // Only the space character counts; commas and periods do not.
        return !(str.IndexOf(' ') == -1);
    }

    private static string RemoveBlank(string input)
    {
        char[] removeRule = new char[] { ' ', ',', '.' };

        // Each index is taken after the earlier removals. For "a b c" the list becomes (1,'
        // '),(2,' ') and the result is "abc".
        int index = input.IndexOfAny(removeRule);

        blankList.Clear();
        while (index != -1)
        {
            blankList.Add(new KeyValuePair<int, char>(index, input[index]));
            input = input.Remove(index, 1);
            index = input.IndexOfAny(removeRule);
        }
        return input;
    }

    private static string AddBlank(StringBuilder input)
    {
        // Inserting in reverse undoes the removals. Continuing the "abc" example, inserting at 2
        // gives "ab c" and then at 1 gives "a b c". This depends on the builder having the same
        // length as the stripped string.
        for (int i = blankList.Count - 1; i >= 0; i--)
        {
            input.Insert(blankList[i].Key, blankList[i].Value);
        }
        return input.ToString();
    }

    // [채팅 금칙어 체크]
    public static CutoffType IsContainCutoffList(string pUserNick, string pUserMsg)
    {
        if (!string.IsNullOrEmpty(pUserNick))
        {
            string checkName = RemoveBlank(pUserNick);

            for (int i = 0; i < banUserList.Count; i++)
            {
                // Exact, case-sensitive equality after blank removal; a nickname that only
                // contains a listed name does not match.
                if (checkName.Equals(banUserList[i]) == true)
                    return CutoffType.NICKNAME;
            }
        }

        if (!string.IsNullOrEmpty(pUserMsg))
        {
            // A nickname match returns first, so a message is checked only when the nickname
            // passes.
            string checkMsg = RemoveBlank(pUserMsg);

            for (int i = 0; i < banMsgList.Count; i++)
            {
                if (checkMsg.Equals(banMsgList[i]) == true)
                    return CutoffType.MESSAGE;
            }
        }

        return CutoffType.NONE;
    }
}
