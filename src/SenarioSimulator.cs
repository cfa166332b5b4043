/*
 * Plays a scenario through the UISenario base: Start passes senarioType to the base Init, and the
 * overridden loader prepares fonts and tables, then decodes the scenario JSON and loads its
 * background.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib.ScriptableData;
using GameLib;

public class SenarioSimulator : UISenario
{
    public string EpisodeStr;
    public int Stage;
    private CalledScene senarioType;
    
	void OnDisable()
	{
		// Stops every running LeanTween tween, not only this object's, whenever the component is
		// disabled.
		LeanTween.cancelAll();
	}

    // Use this for initialization
    void Start()
    {
        base.Init(senarioType);
    }

    protected override void LoadSenarioData()
    {
		SingletonWithMono<FontManager>.Instance.Init();
        NetTable.LoadForce(true);

        // EpisodeStr and Stage fill STAGE_PREFIX's two format slots to name the scenario resource.
        senario = NJson.Decode<Senario>(ResourceManager.LoadSenario(string.Format(STAGE_PREFIX, EpisodeStr, Stage)).text);
        bg.sprite = ResourceManager.LoadSenarioTexture(senario.bgName);
        txtDialogue.text = string.Empty;
    }
    protected override void OnFinishTalk()
    {
    }
}
