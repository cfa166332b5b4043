/*
 * Renders one server row with its name, a load status icon and a label for the player's characters
 * there, and calls the listener set by SetListenner with this row's Index on click.
 */
using GameLib;
using static GameLib.Connecter.WorldServerResult;
using UnityEngine;
using UnityEngine.UI;

public class ItemServerModule : ScrollItem {
    public Button btn;
    public Text txtServer;
    public Text ownAsset;
    public Image statusICO;
    public Sprite[] patternStatus;

    private OnCallSetServer callback;

    public delegate void OnCallSetServer(int pIndex);

    public void OnUpdate(WorldInformation _pResult) {
        // A closed server takes the last sprite; otherwise SERVER_PHASE picks the icon index from
        // ccu and max.
        int _status = !string.IsNullOrEmpty(_pResult.closed) ? patternStatus.Length - 1
                        : BuildConfiguration.SERVER_PHASE(_pResult.ccu, _pResult.max);
        //メンテ中なら遊べない人数（一番左の状態の日本人）。それ意外はexistsを利用
        int _exists = !string.IsNullOrEmpty(_pResult.closed) ? patternStatus.Length : (_pResult.exists + 1);

		this.txtServer.text = _pResult.name;

        if (this.ownAsset != null) {
            // _exists picks both text key and color: exists 0 gives server_login_character_1, and
            // a closed server with four status sprites gives suffix 4.
            this.ownAsset.text = NetTable.GetUITxt(string.Format("server_login_character_{0}", _exists));
            this.ownAsset.color = IntroGameServer.COLORS[_exists];
        }

		this.statusICO.sprite = this.patternStatus[_status];
        
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => {
            if (callback != null) {
                callback(Index);
            }
        });
	}

    public void SetListenner(OnCallSetServer pCallback) {
        callback = pCallback;
    }
}
