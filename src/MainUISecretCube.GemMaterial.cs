// Constructor of MainUISecretCube.GemMaterial, a partial class of src/MainUISecretCube.cs; written from its
// callers, which build one entry from a gem key and the number of gems it holds.
public partial class MainUISecretCube
{
    public partial class GemMaterial
    {
        public GemMaterial(string pKey, int pMatCount)
        {
            key = pKey;
            matCount = pMatCount;
        }
    }
}
