/*
 * Shows world servers in a scrolling list sorted by name and reports which one the player taps.
 * SetCondition must come first: it stores the list and sizes the grid before reinitializing. The
 * base class then calls OnUpdateItemControll for each visible row to wire and fill it, and a tap
 * passes the chosen server and true to the listener.
 */
using GameLib;
using static GameLib.Connecter.WorldServerResult;
using System.Collections.Generic;

public class ExtendScrollServerGroup : ScrollLimitedController {

    public delegate void OnCallbackSelectServer(WorldInformation pResult, bool pKeepServerName);

    private List<WorldInformation> serverList = new List<WorldInformation>();

    private OnCallbackSelectServer callback = null;

    public void SetListenner(OnCallbackSelectServer pCallback) {
        this.callback = pCallback;
    }

    public void SetCondition(List<WorldInformation> pServerList) {
        // ソート
        pServerList.Sort((x, y) => x.name.CompareTo(y.name));
        // 格納
        this.serverList = pServerList;
        this.gridMaxAmount = serverList.Count;

        this.Init(true);
    }

    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj) {
        var _itemScript = obj.GetComponent<ItemServerModule>();
        _itemScript.SetListenner(_pIndex => {
            if (serverList.Count <= _pIndex || _pIndex < 0) {
                return;
            }

            if (this.callback != null) {
                this.callback(this.serverList[_pIndex],true);
            }
        });

        _itemScript.Index = itemIdx;

        if (serverList.Count <= itemIdx || itemIdx < 0) {
            return;
        }

        _itemScript.OnUpdate(this.serverList[itemIdx]);
            
    }
}
