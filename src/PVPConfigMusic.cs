/*
 * Handles music selection in the PVP room config popup through random-music toggles, a music grid
 * and a search field. BuildElement runs on enable once OnInitialize has set the popup. It wires
 * the toggles, the search button and the grid, then matches the toggles to RoomMusic and clears
 * the search. Turning a toggle on sets RoomMusic from MUSIC_RNDS and MusicBPM to index+1, while
 * picking from the grid clears the toggles. Whenever a random track is chosen but no toggle is on,
 * NewRandMusic turns on a default one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;

public class PVPConfigMusic : UIBehaviour {

    #region Editor Property
    [SerializeField] ExtendScrollPvpMusic gridMusic;
    [SerializeField] NInputFieldCtrl inputFind;
    [SerializeField] CustomToggle[] toggleRands;

    [SerializeField] Button btnFind;
    [SerializeField] Image imgFind;

    [SerializeField] GameObject [] objFinds;
    #endregion

    // Properties
    PopPvpRoomConfig parentPop;
	bool isInit;

	// Functions
    public void OnInitialize (PopPvpRoomConfig pPop) {
		inputFind.SetCompleteTextListenner (new NKeyboard.OnCallbackTextResult (OnFindMusic));
		parentPop = pPop;
		isInit = false;
    }

    // Messages Event
    protected override void OnEnable() {
        BuildElement();
    }

    #region Stack Level 1
    // Functions
    public void BuildElement() {
        if(parentPop == null) {
            return;
        }

		string[] strRands = PVPRoomHelper.MUSIC_RNDS;

		// 초보자 고정 음악 처리
		bool isLockedCategory = (parentPop.RoomCategory == UIHelper.PvpCategory.Beginner);

		// 설정
		for(int idx = 0; idx < toggleRands.Length; idx ++) {
			// A per-iteration copy, so each listener closure keeps its own index instead of the
			// shared loop variable.
			int capture = idx;

			// In the Beginner category only toggles 0 and 1 stay visible, so with four toggles, 2
			// and 3 are hidden and switched off.
			bool visibleToggle = !(isLockedCategory && capture >= 2);

			if (!visibleToggle && toggleRands [capture].isOn) {
				toggleRands [capture].isOn = false;
			}

			toggleRands[capture].Idx = capture;
			toggleRands [capture].gameObject.SetActive (visibleToggle);

			// Clearing before adding keeps repeated enables from stacking handlers.
			toggleRands [capture].onValueChanged.RemoveAllListeners ();
			toggleRands [capture].CustomEvent ();
			toggleRands [capture].onValueChanged.AddListener (delegate(bool pOn) {
				if (pOn) {
					parentPop.RoomMusic = strRands [capture];
					gridMusic.SetEmptySelected ();
					// For example, toggle 0 gives MusicBPM 1.
					parentPop.MusicBPM = capture + 1;
				} else {
					CheckToggleOff ();
				}
			});
		}
        btnFind.onClick.RemoveAllListeners();
        btnFind.onClick.AddListener(() => {
            // objFinds[1] is shown only while a search is active, so the button clears only a
            // non-empty search.
            bool capIsShow = objFinds[1].activeInHierarchy;
            if (capIsShow) {
                OnFindMusic(string.Empty);
            }
        });

		// 리스트 정보 구성
		gridMusic.InitData(parentPop.RoomMusic, parentPop.RoomCategory, parentPop.RoomMode, CheckSeletedMusic);
		// Must be set before SetRandomMusic, which returns early otherwise.
		isInit = true;

		SetRandomMusic ();
		OnFindMusic (string.Empty);
    }
    #endregion

    #region Stack Level 2
    public void SetRandomMusic() {
		bool isSingleMusic = false;
       
        if(!isInit) {
            return;
        }
		if (!IsRandBgm ()) {						// 랜덤 체크
			return;
		}

		string [] strRands = PVPRoomHelper.MUSIC_RNDS;

		// 체크 설정
		for (int capture = 0; capture < toggleRands.Length; capture ++) {
			// MUSIC_RNDS is indexed by toggle index, so it needs at least toggleRands.Length
			// entries.
			if (strRands [capture].Equals (parentPop.RoomMusic)) {
				// If the matching toggle is hidden, as for Beginner with a later random entry, the
				// default toggle is chosen instead.
				isSingleMusic = !toggleRands [capture].gameObject.activeSelf;
				if (!isSingleMusic) {
					toggleRands [capture].isOn = true;
				}
			} else {
				if (toggleRands[capture].isOn) {
					toggleRands[capture].isOn = false;
				}
			}
		}

		if(isSingleMusic) {
			NewRandMusic ();
		}
    }
    #endregion

	public void NewRandMusic ()
	{
		bool isLockedCategory = (parentPop.RoomCategory == UIHelper.PvpCategory.Beginner);
		// Both indexes stay visible under the Beginner rule in BuildElement.
		int idx = isLockedCategory ? 1 : 2;
		toggleRands[idx].isOn = true;
	}

	bool IsRandBgm() {
		return parentPop.RoomMusic.StartsWith ("RND_");
	}

	void CheckToggleOff () {
		if(IsRandBgm()) {
			// Turning the default toggle on fires its listener, which rewrites RoomMusic and
			// MusicBPM.
			if(!toggleRands.Any(t => t.isOn)) {
				NewRandMusic ();
			}
		}
	}

	#region Callback
	void CheckSeletedMusic (string pMusic, float pBPM) {
		parentPop.RoomMusic = pMusic;

		// An empty pick from the grid means deselection, so a random default is selected. When
		// that toggle was off, its listener replaces the empty RoomMusic.
		if (string.IsNullOrEmpty (pMusic)) {
			NewRandMusic ();
			return;
		}
		for (int capture = 0; capture < toggleRands.Length; capture++) {
			toggleRands [capture].isOn = false;
		}

		// The +1 matches the toggles' index+1 BPM scale.
		parentPop.MusicBPM = PVPRoomHelper.GetMusicRandomIndexByBpm (pBPM) + 1;
	}

	void OnFindMusic (string pText) {
		bool isEmpty = string.IsNullOrEmpty (pText);

		// Switches the two search-state objects and lets imgFind take raycasts only while search
		// text is present.
		objFinds [0].SetActive (isEmpty);
		objFinds [1].SetActive (!isEmpty);
		imgFind.raycastTarget = !isEmpty;

        inputFind.text = pText;
		gridMusic.FindMusic (pText);
	}
    #endregion
}
