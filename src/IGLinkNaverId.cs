using UnityEngine;

/// <summary>
/// 네이버 아이디 연동.
/// </summary>
public interface IGLinkNaverId
{
    void init(string clientId, string clientSecret);
    void login();
    void logout();
    bool isLogin();
    /// <summary>
    /// getProfile returns void, so any profile data has to reach the caller by another path.
    /// </summary>
    void getProfile();
}
