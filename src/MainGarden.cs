/// <summary>
/// Sets the garden scene, the MAIN transition and the garden page, then runs base startup.
/// </summary>
public class MainGarden : BaseMain<MainGarden> {

	protected override void Start()
	{
		sceneType = UISceneController.Scene.Garden;
		netType = GameLib.NET_UDP_CONTROLLER_TRANSITION.MAIN;
		defaultPage = UISceneController.Page.MAIN_PAGE_GARDEN;
		base.Start();
    }
}
