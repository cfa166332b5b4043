using UnityEngine;
using UnityEngine.UI;

// The lobby's pop-ups.
public static partial class Scenes
{
    // The settings pop-up: one toggle (drawn with an Image) per receive setting (a, f, x) and per push setting (y, n) of each option.
    private static void RegisterLobbyPopups()
    {
        EngineHost.RegisterBlank<PopOption>(pop =>
        {
            pop.tgWhis = Toggles(pop, Names<PopOption.RecvSetting>("tgWhis_"));
            pop.tgMail = Toggles(pop, Names<PopOption.RecvSetting>("tgMail_"));
            pop.tgPvpRoom = Toggles(pop, Names<PopOption.RecvSetting>("tgPvpRoom_"));
            pop.tgProfile = Toggles(pop, Names<PopOption.PushSetting>("tgProfile_"));
            pop.tgEvent = Toggles(pop, Names<PopOption.PushSetting>("tgEvent_"));
            pop.tgNight = Toggles(pop, Names<PopOption.PushSetting>("tgNight_"));
            pop.tgEnergy = Toggles(pop, Names<PopOption.PushSetting>("tgEnergy_"));
        });
        RegisterProfilePhoto();
    }

    // The profile's photo panel (shown by its photo button): avatar, camera and album buttons, and one toggle per
    // photo visibility (a, f, m).
    private static void RegisterProfilePhoto()
    {
        EngineHost.RegisterBlank<PopProfile>(pop =>
        {
            pop.objPopChangePhoto.SetActive(false);
            var panel = pop.objPopChangePhoto.AddComponent<PopProfileChangePhoto>();
            panel.parent = pop;
            panel.tgPublicType = Toggles(panel, Names<GameLib.NetData.Photo.PublicPhotoType>("tgPublic_"));
        });
    }

    private static Toggle[] Toggles(Component owner, string[] names)
    {
        Toggle[] row = Row<Toggle>(owner, names);
        Each<Image>(row);
        return row;
    }
}
