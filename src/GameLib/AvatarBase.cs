// Constructors of AvatarBase (declared in AvatarCostumeInv.cs), written from their callers: an avatar is made from a
// user record (copied, so that editing and Commit on the avatar leave the source user untouched until it is sent) or
// from an NPC table row.
using System.Reflection;

namespace GameLib
{
    public partial class AvatarBase
    {
        public AvatarBase(NetData.User pUser)
        {
            foreach (FieldInfo f in typeof(NetData.User).GetFields(BindingFlags.Public | BindingFlags.Instance))
                f.SetValue(this, f.GetValue(pUser));

            costume = new Costume(pUser.costume);
            if (pUser.rank != null) rank = new Rank(pUser.rank);
            if (pUser.utourn != null) utourn = new Tournament(pUser.utourn);
            if (pUser.photo != null) photo = new NetData.Photo(pUser.photo);
            if (pUser.deco != null) { deco = new NetData.Deco(); deco.Copy(pUser.deco); }

            Init();
        }

        public AvatarBase(NPCParam pParam)
        {
            ObjectTextParam _text = NetTable.GetObjectTextParam(pParam.key);
            nickname = _text != null ? _text.title : pParam.key;
            sex = pParam.gender;
            costume = new Costume() {
                f = pParam.face, w = pParam.hair, x = pParam.jacket, y = pParam.pants, z = pParam.shose,
                b = pParam.back, a = pParam.hands, m = pParam.emotion, c = "", d = "", o = "", e = "", v = ""
            };
            deco = new NetData.Deco { p = "", r = "", u = "", n = "", k = "", h = "", i = "", j = "", g = "", nice_s = "", score_m = "" };

            Init();
        }

        void Init()
        {
            defaultCostumeEffect = new NetData.CostumeEffect();
            Reset();
        }
    }
}
