/*
 * Holds bot and stage references; Awake schedules its own GameObject for destruction on waking.
 */
using UnityEngine;

public class WeddingBotMgr : MonoBehaviour
{
    public GameObject Comps;
    public WeddingBot component_Bot;
    public WeddingStage stage;
    public bool _isInGame;
    static WeddingBotMgr Instance;
    public long botID = 1000;

    void Awake()
    {
        Destroy(gameObject);
    }
}
