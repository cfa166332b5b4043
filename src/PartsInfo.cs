/*
 * Plain inspector data naming a root bone, bone list and shader flag.
 */
using UnityEngine;

public class PartsInfo : MonoBehaviour
{
    public string   RootboneName;
    public string[] BoneNames;
    public bool     bUseWantShader;
}
