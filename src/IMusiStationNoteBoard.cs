using GameLib;
using UnityEngine;

/// <summary>
/// GetTotalCorrectCount returns a float. GetBunusScore maps a MUSICSTATION_TOUCH_TEMPO_JUDGE to an
/// int bonus, and NONE is one of the inputs it can receive.
/// </summary>
public interface IMusiStationNoteBoard
{
    /// <summary>
    /// 성공한 노트리스트의 위치를 리턴
    /// </summary>
    Vector3[] GetSuccessNotesPos();
    
    
    /// <summary>
    /// 초기화
    /// </summary>
    void Init();

    /// <summary>
    /// 데코 스킨 설정
    /// </summary>
    /// <param name="pNoteSkinAssets">노트 스킨</param>
    /// <param name="pNoteBgAsset">노트 배경</param>
    /// <param name="pSkinType">스킨 타입</param>
    void SetDecoSkin(NoteSkinAsset[] pNoteSkinAssets, DecoSkinAsset pNoteBgAsset, MUSICSTATION_NOTE_SKIN pSkinType);

    /// <summary>
    /// 보드 노트 표시
    /// </summary>
    void Show(string pNoteData, bool isFinish, MusicStation pMusicStation);

    /// <summary>
    /// 노트를 터치했다
    /// </summary>
    void SetNoteTouch(string pKey);
    
    /// <summary>
    /// 리듬을 터치했다.
    /// </summary>
    void SetTempoTouch();

    /// <summary>
    /// 보드 노트 감추기
    /// </summary>
    void Hide(bool pIsShowHideEffect);

    /// <summary>
    /// 토탈 목표지점 도착수
    /// </summary>
    float GetTotalCorrectCount();

    /// <summary>
    /// 프로퍼티 목표지점 도착유무
    /// </summary>
    bool GetIsCorrect();
    /// <summary>
    /// 리듬버튼 보너스점수
    /// </summary>
    int GetBunusScore(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge);
}
