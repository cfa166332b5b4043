/*
 * Holds text fields for a stage-ready screen: stage number, name, NPC name and description.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlapSenarioReady : MonoBehaviour
{
    public Text txtStageNum;
    public Text txtStageName;
    public Text txtNpcName;
    public Text txtStageDesc;
}
