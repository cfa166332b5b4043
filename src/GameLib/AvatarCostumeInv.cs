/*
 * Keeps a list-backed costume inventory keyed by costume part, plus an avatar class that keeps
 * that inventory in step with the string IDs in the inherited costume record. Reset rebuilds the
 * inventory and the pet, DJ box and effect slots from those IDs. Equip and Unequip then edit the
 * inventory, where a set costume fills or clears every part of its set at once. Commit writes the
 * inventory and slots back into the record. Motion keys are gathered per part from equipped
 * costumes or the costume table, and grade-based score multipliers come from a lazily cached grade
 * parameter.
 */
using System.Collections.Generic;

namespace GameLib
{
    [System.Serializable] //with unity.serialization
    public class AvatarCostumeInv
    {
        /// <summary>
        /// One part-to-costume pair; the inventory holds these in a list rather than a dictionary,
        /// so every lookup below is a linear scan.
        /// </summary>
        [System.Serializable]
        public class InvCostumeItem
        {
            public UIHelper.PartsCostume key;
            public NetData.Costume value;
        }

        /// <summary>
        /// Nothing stops two entries sharing a key: Add appends without checking, the indexer
        /// returns the first match and Remove drops every match.
        /// </summary>
        public List<InvCostumeItem> list = new List<InvCostumeItem>();

        /// <summary>
        /// Returns the costume of the first entry whose part equals pKey, or null when there is
        /// none, which is why Commit and GetCostumeParam test ContainsKey first.
        /// </summary>
        public NetData.Costume this[UIHelper.PartsCostume pKey] {
            get {
                for (int i = 0; i < list.Count; i++) {
                    InvCostumeItem item = list[i];
                    if (item.key == pKey) {
                        return item.value;
                    }
                }
                return null;
            }
        }

        public bool ContainsKey(UIHelper.PartsCostume pKey) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].key == pKey) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by costume ID regardless of part; Equip uses it to refuse a costume that is
        /// already in the inventory.
        /// </summary>
        public bool ContainsID(string pID) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].value.ID.Equals(pID)) {
                    return true;
                }
            }
            return false;
        }

        public void Add(UIHelper.PartsCostume pKey, NetData.Costume pValue) {
            list.Add(new InvCostumeItem() { key = pKey, value = pValue });
        }

        public void Remove(UIHelper.PartsCostume pKey) {
            // Removes every entry for the part, not just the first one.
            list.RemoveAll(x => x.key == pKey);
        }

        /// <summary>
        /// Groups costumes belonging to a set (set_id above zero) into one inner list per set, with
        /// the groups in ascending set_id order; costumes with no set are left out.
        /// </summary>
        public List<List<NetData.Costume>> GetSetCostumeList() {
            List<InvCostumeItem> itemSetList = new List<InvCostumeItem>();
            for (int i = 0; i < list.Count; i++) {
                InvCostumeItem item = list[i];
                if (item.value.param.set_id > 0) {
                    itemSetList.Add(item);
                }
            }
            // List.Sort is not stable, so within one set the costumes may not keep their inventory
            // order.
            itemSetList.Sort(delegate(InvCostumeItem x, InvCostumeItem y) { return x.value.param.set_id.CompareTo(y.value.param.set_id); });

            List<List<NetData.Costume>> costumeSetList = new List<List<NetData.Costume>>();
            // _saveSetId starts at 0, which no kept item can have, so the first item always opens
            // a new group. Example: set_ids 5, 3, 5 sort to 3, 5, 5 and give two groups, [3] and
            // [5, 5].
            int _saveSetId = 0;
            int _saveSetIndex = -1;
            for (int i = 0; i < itemSetList.Count; i++) {
                if (itemSetList[i].value.param.set_id != _saveSetId) {
                    _saveSetId = itemSetList[i].value.param.set_id;
                    _saveSetIndex++;
                    costumeSetList.Add(new List<NetData.Costume>());
                }
                costumeSetList[_saveSetIndex].Add(itemSetList[i].value);
            }
            return costumeSetList;
        }
    }

    [System.Serializable] //with unity.serialization
    public partial class AvatarBase : NetData.User
    {
        /// <summary>
        /// Working copy of the equipped part costumes; Reset rebuilds it from the costume record
        /// and Commit copies it back.
        /// </summary>
        public AvatarCostumeInv costumeInv;

        public NetData.Pet petBase;
        public NetData.DJBox djboxBase;

        public NetData.CostumeEffect costumeEffectBase;

        public AvatarGradeParam param;

        NetData.CostumeEffect defaultCostumeEffect;

        /// <summary>
        /// Returns empty when the record's ID for the part, read through GetValue by the part's
        /// enum name, is empty. An equipped costume with its own motion wins. Otherwise, the motion
        /// is looked up from the table entry for the record's ID through its set_motion_id. Parts
        /// not named in the switch keep an empty _id for that lookup.
        /// </summary>
        string GetCostumeMotionKey(UIHelper.PartsCostume pParts) {
            string _key = string.Empty;

            if (string.IsNullOrEmpty(costume.GetValue<string>(pParts.ToString()))) {
                return _key;
            }

            NetData.Costume _costume = costumeInv[pParts];
            bool _hasCostume = _costume != null;
            if (_hasCostume && _costume.hasMotion) {
                _key = _costume.MOTION;
                return _key;
            }

            string _id = string.Empty;

            switch (pParts) {
                case UIHelper.PartsCostume.a:
                    _id = costume.a;
                    break;
                case UIHelper.PartsCostume.b:
                    _id = costume.b;
                    break;
                case UIHelper.PartsCostume.y:
                    _id = costume.y;
                    break;
                case UIHelper.PartsCostume.z:
                    _id = costume.z;
                    break;
                case UIHelper.PartsCostume.w:
                    _id = costume.w;
                    break;
                case UIHelper.PartsCostume.x:
                    _id = costume.x;
                    break;
            }

            AvatarCostumeParam _param = NetTable.GetAvatarCostumeParam(_id);
            // Requires no equipped costume: a part whose equipped costume has no motion of its own
            // yields empty rather than the table motion.
            if (!_hasCostume && _param != null && _param.hasMotion) {
                MotionParam _mparam = NetTable.GetMotionParam(_param.set_motion_id);
                if (_mparam != null) {
                    _key = _mparam.motion_key;
                }
            }

            return _key;
        }

        /// <summary>
        /// Visits part indices 0 through 6 through AVATAR_PARTS.GetParts, skipping the face and any
        /// part that yields no key, then appends the motion of the emotion slot costume.m when it
        /// is set.
        /// </summary>
        public string[] GetCostumeMotion() {
            List<string> _result = new List<string>();
            for (int i = 0; i < 7; i++) {
                UIHelper.PartsCostume _costumeParts = AVATAR_PARTS.GetParts(i);
                if (_costumeParts == AVATAR_PARTS.FACE) continue;
                string _motionKey = GetCostumeMotionKey(_costumeParts);
                if (!string.IsNullOrEmpty(_motionKey)) {
                    _result.Add(_motionKey);
                }
            }
            if (!string.IsNullOrEmpty(costume.m)) {
                _result.Add(NetTable.GetMotionParam(costume.m).motion_key);
            }
            return _result.ToArray();
        }

        /// <summary>
        /// 수정된 코스튬데이터 적용
        /// </summary>
        public void Commit() {
            // Each slot gets the equipped costume's ID or empty; the ContainsKey guard matters
            // because the indexer returns null for a part that is not equipped.
            costume.f = (!costumeInv.ContainsKey(AVATAR_PARTS.FACE)) ? string.Empty : costumeInv[AVATAR_PARTS.FACE].ID;
            costume.a = (!costumeInv.ContainsKey(AVATAR_PARTS.HAND_ACC)) ? string.Empty : costumeInv[AVATAR_PARTS.HAND_ACC].ID;
            costume.b = (!costumeInv.ContainsKey(AVATAR_PARTS.BACK_ACC)) ? string.Empty : costumeInv[AVATAR_PARTS.BACK_ACC].ID;

            costume.w = (!costumeInv.ContainsKey(AVATAR_PARTS.HAIR)) ? string.Empty : costumeInv[AVATAR_PARTS.HAIR].ID;
            costume.x = (!costumeInv.ContainsKey(AVATAR_PARTS.JACKET)) ? string.Empty : costumeInv[AVATAR_PARTS.JACKET].ID;
            costume.y = (!costumeInv.ContainsKey(AVATAR_PARTS.PANTS)) ? string.Empty : costumeInv[AVATAR_PARTS.PANTS].ID;
            costume.z = (!costumeInv.ContainsKey(AVATAR_PARTS.SHOES)) ? string.Empty : costumeInv[AVATAR_PARTS.SHOES].ID;

            costume.v = (!costumeInv.ContainsKey(AVATAR_PARTS.VEHICLE)) ? string.Empty : costumeInv[AVATAR_PARTS.VEHICLE].ID;

            // Pet, DJ box and effect are not in the inventory; their IDs come from the separate
            // slot fields, empty when unset.
            costume.c = (petBase == null) ? string.Empty : petBase.ID;
            costume.d = (djboxBase == null) ? string.Empty : djboxBase.ID;
            
            costume.o = GetCostumeEffectID;
        }

        /// <summary>
        /// 커스튬을 기본상태로 리셋시킴
        /// </summary>
        public void Reset() {
            // Starting from a fresh inventory drops any uncommitted Equip or Unequip changes;
            // parts with an empty ID in the record stay unequipped.
            costumeInv = new AvatarCostumeInv();

            EquipOnly(costume.f, AVATAR_PARTS.FACE);
            EquipOnly(costume.a, AVATAR_PARTS.HAND_ACC);
            EquipOnly(costume.b, AVATAR_PARTS.BACK_ACC);

            EquipOnly(costume.w, AVATAR_PARTS.HAIR);
            EquipOnly(costume.x, AVATAR_PARTS.JACKET);
            EquipOnly(costume.y, AVATAR_PARTS.PANTS);
            EquipOnly(costume.z, AVATAR_PARTS.SHOES);

            EquipOnly(costume.v, AVATAR_PARTS.VEHICLE);

            // Pet, DJ box and effect are rebuilt from costume.c, d and o, or cleared through their
            // unset callbacks when the ID is empty.
            EquipOnly<PetParam, NetData.Pet>(costume.c, SetPet, UnsetPet);
            EquipOnly<DJBoxParam, NetData.DJBox>(costume.d, SetDJBox, UnsetDJBox);
            EquipOnly<AvatarCostumeParam, NetData.CostumeEffect>(costume.o, SetCostumeEffect, UnsetCostumeEffect);
        }

        public bool isChangedPet {
            get {
                if (costume == null)
                    return false;
                // Null and empty are treated alike on both sides. For example, with costume.c null
                // and no pet set, empty is compared with empty, so this reports no change.
                return !(string.IsNullOrEmpty(costume.c)?string.Empty:costume.c).Equals((petBase == null) ? string.Empty : petBase.ID);
            }
        }

        public bool isChangedDJBox {
            get {
                if (costume == null)
                    return false;
                return !(string.IsNullOrEmpty(costume.d)?string.Empty:costume.d).Equals((djboxBase == null) ? string.Empty : djboxBase.ID);
            }
        }

        /// <summary>
        /// An empty ID is skipped, so that part is simply absent from the inventory.
        /// </summary>
        void EquipOnly(string pConstume, UIHelper.PartsCostume pParts) {
            if (string.IsNullOrEmpty(pConstume)) return;
            costumeInv.Add(pParts, new NetData.Costume(pConstume, pParts));
        }

        /// <summary>
        /// Builds a new K, loads it from the ID with SetData and hands it to the set callback; an
        /// empty ID calls the unset callback instead.
        /// </summary>
        void EquipOnly<T, K>(string pConstume, System.Action<K> pSetAction, System.Action pUnsetAction)
            where T : BaseCostumeParam
            where K : NetData.ExpireItem<T>, new() {
            if (!string.IsNullOrEmpty(pConstume)) {
                K item = new K();
                item.SetData(pConstume, string.Empty, true);
                pSetAction(item);
            }else {
                pUnsetAction();
            }
        }

        /// <summary>
        /// Returns false if a costume with the same ID is already held, otherwise true. For a set
        /// costume, every table entry with that set_id is added as a newly built costume, each
        /// after clearing its part; pCostumeBase itself is not stored. A costume with no set
        /// replaces whatever occupies its part.
        /// </summary>
        public bool Equip(NetData.Costume pCostumeBase) {
            if (costumeInv.ContainsID(pCostumeBase.ID)) {
                return false;
            }
            
            if (pCostumeBase.param.set_id > 0) {
                List<AvatarCostumeParam> _paramList = NetTable.GetAvatarCostumeParamListSetID(pCostumeBase.param.set_id);
                for (int i = 0; i < _paramList.Count; i++) {
                    NetData.Costume _costume = new NetData.Costume(_paramList[i]);
                    // Unequip removes a whole set when the part holds a set piece, so equipping
                    // here can also empty parts outside the new set.
                    Unequip(_costume);
                    costumeInv.Add(_costume.PARTS, _costume);
                }
            }
            else {
                Unequip(pCostumeBase);
                costumeInv.Add(pCostumeBase.PARTS, pCostumeBase);
            }
            return true;
        }

        /// <summary>
        /// Returns false when the part is empty. The set check uses the costume already on the
        /// part, not pCostumeBase. If that costume belongs to a set, every entry sharing its set_id
        /// is removed, whatever its part; otherwise only that part is cleared.
        /// </summary>
        public bool Unequip(NetData.Costume pCostumeBase) {
            if (!costumeInv.ContainsKey(pCostumeBase.PARTS))
                return false;
            NetData.Costume _costumeBase = costumeInv[pCostumeBase.PARTS];
            if (_costumeBase.param.set_id > 0) {
                costumeInv.list.RemoveAll(x => x.value.param.set_id == _costumeBase.param.set_id);
            }
            else {
                costumeInv.Remove(pCostumeBase.PARTS);
            }
            return true;
        }

        public void SetPet(NetData.Pet pPetBase) {
            petBase = pPetBase;
        }

        public void UnsetPet() {
            petBase = null;
        }

        public void SetDJBox(NetData.DJBox pDJBoxBase) {
            djboxBase = pDJBoxBase;
        }

        public void UnsetDJBox() {
            djboxBase = null;
        }

        public void SetCostumeEffect(NetData.CostumeEffect pCostumeEffectBase) {
            costumeEffectBase = pCostumeEffectBase;
        }

        public void UnsetCostumeEffect() {
            costumeEffectBase = null;
        }

        public string NICKNAME_COLOR {
            get {
                return "#FFFFFF";
            }
        }

        /// <summary>
        /// 이모션: 코스튬에 포함되어 있는 모션명과 로컬서버에 설정된 값을 기준으로 모션명을 만든다.
        /// </summary>
        public string[] EMOTION {
            get {
                // Combines part motions and the emotion slot motion; when both give nothing, the
                // table motion stored under a fixed key is used so the result is never empty.
                string[] _motionKeyList = GetCostumeMotion();
                if (_motionKeyList.Length == 0) {
                    return new string[] { NetTable.GetMotionParam("m0014").motion_key };
                }
                else {
                    return _motionKeyList;
                }
            }
        }

        /// <summary>
        /// 상점 컨텐츠에 출력에 사용하는 코스튬 이모션 (상점에 등록되어있는 이모션 * 상점에 등록되어 있지 않을 때 기본이 되는 이모션 1개)
        /// </summary>
        public string[] SHOP_EMOTION {
            get {
                // Unlike EMOTION, ignores part motions and shows only the emotion slot, or the
                // same fallback motion.
                if (!string.IsNullOrEmpty(costume.m)) {
                    return new string[] { NetTable.GetMotionParam(costume.m).motion_key };
                }
                else {
                    return new string[] { NetTable.GetMotionParam("m0014").motion_key };
                }
            }
        }

        public AvatarGradeParam PARAM {
            // Looks up the grade parameter on first use and caches it in param. While the lookup
            // returns null, it is retried on each access, and a cached value stays until param is
            // reassigned.
            get { return param ?? (param = NetTable.GetAvatarGradeParam(grade)); }
        }

        public float NPC_SCORE_INC {
            // Each multiplier here is 0 when no grade parameter exists for the avatar's grade.
            get { return (PARAM != null) ? PARAM.npc_score_inc : 0f; }
        }

        public float FINISH_INC {
            get { return (PARAM != null) ? PARAM.finish_inc : 0f; }
        }

        public float PERFECT_INC {
            get { return (PARAM != null) ? PARAM.perfect_inc : 0f; }
        }

        public float GREAT_INC {
            get { return (PARAM != null) ? PARAM.great_inc : 0f; }
        }

        public float COOL_INC {
            get { return (PARAM != null) ? PARAM.cool_inc : 0f; }
        }

        public float BAD_INC {
            get { return (PARAM != null) ? PARAM.bad_inc : 0f; }
        }

        public string COUPLE_RING {
            get { return ring_id; }

        }

        public int COUPLE_RING_ENCHANT {
            get { return ring_enchant; }
        }
        public string COUPLE_RING_TYPE {
            get { return ring_type; }
        }

        /// <summary>
        /// An unequipped part falls back to a default table entry whose ID joins sex, the part's
        /// enum name and "0000". For example, sex formatting as "1" and part x give "1x0000".
        /// </summary>
        public AvatarCostumeParam GetCostumeParam(UIHelper.PartsCostume pParts) {
            if (costumeInv.ContainsKey(pParts)) {
                return costumeInv[pParts].param;
            }
            else {
                string _id = string.Format("{0}{1}0000", sex, pParts);
                return NetTable.GetAvatarCostumeParam(_id);
            }
        }

        public NetData.CostumeEffect THUMB_COSTUME {
            get {
                // Falls back to defaultCostumeEffect when no effect has been set.
                return (costumeEffectBase != null) ? costumeEffectBase : defaultCostumeEffect;
            }
        }

        public string GetCostumeEffectID {
            get { return (costumeEffectBase == null) ? string.Empty : costumeEffectBase.ID; }
        }

        public string GetCostumeEffectTHUMB {
            get { return (costumeEffectBase == null) ? string.Empty : costumeEffectBase.THUMB; }
        }

        public int FAM_NPC_BUFF {
            get { return npc_buf; }
        }

        /// <summary>
        /// Writes an item ID straight into the costume record's slot for its part without touching
        /// costumeInv, so the inventory does not show it until Reset rebuilds it from the record.
        /// </summary>
        public void SetPartsBaseData(string pItemId) {
            UIHelper.ObtainType _type = UIHelper.IdToEnumObtain(pItemId, true, true);
            // A set-type ID is expanded into the table entries for that set and the avatar's sex,
            // and each member ID is applied by recursion.
            if (_type == UIHelper.ObtainType.set) {
                int _setId;
                bool _isset = int.TryParse(pItemId, out _setId);
                // A set ID that does not parse as an integer is ignored.
                if (!_isset) return;
                List<AvatarCostumeParam> _costumeList = NetTable.GetAvatarCostumeParamListSetIDAndGender(_setId, sex);
                for (int i = 0; i < _costumeList.Count; i++) {
                    if (_costumeList[i] != null) {
                        SetPartsBaseData(_costumeList[i].ID);
                    }
                }
                return;
            }

            UIHelper.PartsCostume _parts;
            // The part is derived from the item ID; parts not listed in the switch leave the
            // record unchanged.
            UIHelper.GetCostumeID(pItemId, out _parts, null);
            switch (_parts) {
            case UIHelper.PartsCostume.w:
                costume.w = pItemId;
                break;
            case UIHelper.PartsCostume.x:
                costume.x = pItemId;
                break;
            case UIHelper.PartsCostume.y:
                costume.y = pItemId;
                break;
            case UIHelper.PartsCostume.z:
                costume.z = pItemId;
                break;
            case UIHelper.PartsCostume.b:
                costume.b = pItemId;
                break;
            case UIHelper.PartsCostume.a:
                costume.a = pItemId;
                break;
            case UIHelper.PartsCostume.f:
                costume.f = pItemId;
                break;
            case UIHelper.PartsCostume.v:
                costume.v = pItemId;
                break;
            case UIHelper.PartsCostume.c:
                costume.c = pItemId;
                break;
            case UIHelper.PartsCostume.d:
                costume.d = pItemId;
                break;
            case UIHelper.PartsCostume.o:
                costume.o = pItemId;
                break;
            case UIHelper.PartsCostume.e:
                costume.e = pItemId;
                break;
            case UIHelper.PartsCostume.m:
                costume.m = pItemId;
                break;
            }
            
        }
    }
}
