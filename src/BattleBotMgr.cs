/*
 * Groups bot ids and their BattleBot components with a stage and an in-game flag, yet destroys its
 * own GameObject on Awake.
 */
using UnityEngine;
using GameLib.ScriptableData;
using GameLib;
using System.Collections.Concurrent;

public class BattleBotMgr : MonoBehaviour
{
    public GameObject Comps;
    public long[] botIDs;
    public BattleBot[] component_Bot;
    public BattlePartyStage stage;
    public bool _isInGame;

    static BattleBotMgr Instance;

    void Awake()
    {
        Destroy(this.gameObject);
    }

}
