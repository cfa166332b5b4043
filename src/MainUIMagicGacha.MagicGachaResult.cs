// Constructor of MainUIMagicGacha.MagicGachaResult, a partial class of src/MainUIMagicGacha.cs; written from
// its caller (one result per obtained reward) and from the helpers the class declares for it. The result
// shows four cards: as many as GetMatchCount gives carry the reward, at random places, and the others get
// filler thumbs that differ from the reward and from each other.
using System.Collections.Generic;
using GameLib;

public partial class MainUIMagicGacha
{
    public partial class MagicGachaResult
    {
        public static readonly int CARD_COUNT = 4;

        public MagicGachaResult(NetData.ObtainObj pObtain)
        {
            rand = new System.Random();
            thumbList = new List<string>();

            thumbs = new string[CARD_COUNT];
            parts = new UIHelper.PartsCostume[CARD_COUNT];
            gender = new string[CARD_COUNT];
            matches = new bool[CARD_COUNT];

            SetCostumeID(pObtain);
            SetResultSprIdx(pObtain.qty_days);

            // Tickets and reforms have no costume row; their icon is found by the id itself.
            if (obtainType == UIHelper.ObtainType.ticket || obtainType == UIHelper.ObtainType.reform)
            {
                pickThumb = costumeID;
                pickParts = UIHelper.PartsCostume.none;
                pickGender = string.Empty;
            }
            else
            {
                SetThumb(costumeID, out pickParts, out pickGender, out pickThumb);
            }
            thumbList.Add(pickThumb);

            List<int> places = new List<int>();
            for (int i = 0; i < CARD_COUNT; i++)
            {
                places.Add(i);
            }

            int matchCount = GetMatchCount(pObtain.qty_days);
            for (int i = 0; i < matchCount && places.Count > 0; i++)
            {
                int pick = rand.Next(places.Count);
                matches[places[pick]] = true;
                places.RemoveAt(pick);
            }

            for (int i = 0; i < CARD_COUNT; i++)
            {
                if (matches[i])
                {
                    thumbs[i] = pickThumb;
                    parts[i] = pickParts;
                    gender[i] = pickGender;
                }
                else
                {
                    SetRandomThumb(out parts[i], out gender[i], out thumbs[i]);
                    thumbList.Add(thumbs[i]);
                }
            }
        }
    }
}
