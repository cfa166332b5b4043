// Constructors of MainUIDecoShop.DecoSkinData and MainUIDecoShop.ScoreMark, partial classes of
// src/MainUIDecoShop.cs; written from their callers (the shop row with its optional server product, and a
// score mark's mode, rank type and rank).
using GameLib;

public partial class MainUIDecoShop
{
    public partial class DecoSkinData
    {
        public DecoSkinData(UIHelper.PartsCostume pParts, string pDecoId, string pRevalueType, int pRevalue, int pView, NetData.DecoItemProduct pDecoItemProduct)
        {
            parts = pParts;
            deco_id = pDecoId;
            revalue_type = pRevalueType;
            revalue = pRevalue;
            view = pView;
            decoItemProduct = pDecoItemProduct;
        }
    }

    public partial class ScoreMark
    {
        public ScoreMark(UIHelper.ScoreBattleRankMode pMode, UIHelper.ScoreBattleRankType pType, int pRank)
        {
            mode = pMode;
            type = pType;
            rank = pRank;
        }
    }
}
