/*
 * Holds the row types for the game's data tables, all marked Serializable. Costume rows (avatar,
 * motion, emoticon, pet and DJ box) share BaseCostumeParam. Each subclass overrides ID, fileName
 * and convertParts, so the NetTable, UIHelper and ShopHelper lookups can resolve text, icons and
 * shop types without knowing the concrete row. Most text properties query NetTable again on every
 * access; only RankRewwardParam caches its result. Several rows unpack delimited strings ('|', ','
 * and ':') into arrays on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Base for rows that name a bundled asset. fileName returns an empty string here; subclasses
    /// override it to point at whichever field names their asset, such as thumbs, motion_key or
    /// value.
    /// </summary>
    [Serializable]
    public class BundleBaseDivision
    {
        public string loadFolder;
        public virtual string fileName => string.Empty;
    }
    
    [Serializable]
    public class BaseCostumeParam : BundleBaseDivision
    {
        public int view;
        // Thumnail
        public string thumbs;
        public string set_motion_id; //모션셋
        public string revalue_type;
        public int revalue;
        public UIHelper.PartsCostume parts;
        public virtual string ID => string.Empty;
        public override string fileName => thumbs;
        /// <summary>
        /// A row that reports isSet is treated as part s whatever its stored parts value is. The
        /// base isSet is false, so only a subclass override such as AvatarCostumeParam's set_id
        /// &gt; 0 can switch a row to s.
        /// </summary>
        public virtual UIHelper.PartsCostume convertParts => isSet ? UIHelper.PartsCostume.s : parts;
        public virtual bool isSet => false;
        public virtual bool isEmoticon => false;
        
        public string itemName
        {
            get
            {
                // Costume parts (below c, and v) take their title from the "costume_{ID}" text row;
                // pets, DJ boxes, effects, emoticons, motions and later parts use the raw ID as the text key.
                if(convertParts < UIHelper.PartsCostume.c || convertParts == UIHelper.PartsCostume.v) {
                    return NetTable.GetObjectTextParam(string.Format("costume_{0}", ID)).title;
                }
                return NetTable.GetObjTxtTitle(ID);
            }
        }

        /// <summary>
        /// The key is prefixed for every part ordered before v and is the raw ID for v and later.
        /// For example, an avatar row with costume_id "top_565" gives "costume_top_565", the form
        /// used by ObjectTextParam keys.
        /// </summary>
        public string itemNameKey
        {
            get
            {
                if(convertParts < UIHelper.PartsCostume.v) {
                    return string.Format("costume_{0}", ID);
                }
                return ID;
            }
        }
        /// <summary>
        /// Passes the whole row to UIHelper, so the icon can depend on the overridden ID, fileName
        /// and convertParts.
        /// </summary>
        public string iconPath => UIHelper.GetCostumeIconPath(this);
        
        public ShopHelper.CostumeType GetCostumeType()
        {
            // Uses convertParts rather than parts, so a set avatar row maps to the shop type for
            // s.
            return ShopHelper.GetCostumeType(convertParts);
        }

        /// <summary>
        /// Returns null for a null or empty ID before any table is read. c, d, e and m each go to
        /// their own table, and a DJ box ID missing from the dictionary also yields null. o and
        /// every other part, including s, fall through to the avatar costume table.
        /// </summary>
        public static BaseCostumeParam GetCostumeParam(UIHelper.PartsCostume pParts, string pID)
        {
            if (string.IsNullOrEmpty(pID)) return null;
            switch (pParts)
            {
                case UIHelper.PartsCostume.c:
                    return NetTable.GetPetParam(pID);
                case UIHelper.PartsCostume.d:
                    return NetTable.djboxListDictionary.ContainsKey(pID) ? NetTable.djboxListDictionary[pID] : null;
                case UIHelper.PartsCostume.e:
                    return NetTable.GetEmoticonParamKey(pID);
                case UIHelper.PartsCostume.m:
                    return NetTable.GetMotionParam(pID);
                case UIHelper.PartsCostume.o:
                default:
                    return NetTable.GetAvatarCostumeParam(pID);
            }

        }
        
        /// <summary>
        /// A null array returns false without touching ShopHelper. set_id is declared on
        /// AvatarCostumeParam, not on this base class, so it is read by name through GetValue.
        /// </summary>
        public bool UpdateSetParts(GameObject[] pGoArr)
        {
            if(pGoArr == null) return false;
            int pValue = this.GetValue<int>("set_id");
            return ShopHelper.UpdateSetParts(pValue, pGoArr);
        }

        /// <summary>
        /// Checks the stored parts field, not convertParts. It is false for an empty set_motion_id,
        /// for the value "n" and for v parts. For example, "n" gives false even when parts is o.
        /// </summary>
        public bool hasMotion => !string.IsNullOrEmpty(set_motion_id) && parts != UIHelper.PartsCostume.v && !set_motion_id.Equals("n");
    }

    /// <summary>
    /// Avatar clothing row keyed by costume_id. A positive set_id makes isSet true, which makes the
    /// inherited convertParts report s.
    /// </summary>
    [Serializable]
    public class AvatarCostumeParam : BaseCostumeParam
    {
        public string costume_id;
        public string gender;
        public int set_id;
        // 새 코디북 데이터
        public int grade;
        
        public override string ID => costume_id;
        /// <summary>
        /// Always uses the "costume_" prefix, unlike the inherited itemName, which chooses its key
        /// from convertParts.
        /// </summary>
        public string title => NetTable.GetObjectTextParam(string.Format("costume_{0}", costume_id)).title;

        public ShopHelper.CostumeShopParam ConvertCostumeShopParamData()
        {
            return new ShopHelper.CostumeShopParam(this, true);
        }
        
        public override bool isSet => set_id > 0;
    }
    
    /// <summary>
    /// Motion row. convertParts is fixed to m whatever its parts field holds, and fileName comes
    /// from motion_key instead of thumbs. The constants are aliases of MotionType members.
    /// </summary>
    [Serializable]
    public class MotionParam : BaseCostumeParam
    {
        public const MotionType BaseMotion = MotionType.c;
        public const MotionType NormalMotion = MotionType.d;
        public const MotionType FinishMotion = MotionType.f;
        public const MotionType SenarioMotion = MotionType.s;
        public const MotionType ShopMotion = MotionType.e;
        public const MotionType VehicleMotion = MotionType.v;
        
        /// <summary>
        /// c through e take 0 to 4 implicitly, so the explicit v = 5 continues the same sequence.
        /// </summary>
        public enum MotionType
        {
            c = 0,      // 기본모션(base_motion). view 가 666 제외
            d,          // 일반출연무대게임하던 모션
            f,          // 모든 캐릭터 인터랙트 끝나는 모션 (view가 666)
            s,          // 시나리오 출연
            e,          // 시착실
            v = 5,      // 탈것
        }
        
        public string motion_id;
        public MotionType motion_type;
        public string motion_key;

        public override string ID => motion_id;
        public override string fileName => motion_key;
        public override UIHelper.PartsCostume convertParts => UIHelper.PartsCostume.m;
    }
    
    /// <summary>
    /// Emoticon sprite row. convertParts is fixed to e and the asset name comes from value.
    /// </summary>
    [Serializable]
    public class EmoticonParam : BaseCostumeParam
    {
        public string key;
        public int max_frame;             // 스프라이트 이미지의 가로 프레임 수
        public int fps;                 // 1초 동안 애니메이션 프레임 수 (초당 프레임 수)
        public string value;         // 스프라이트 이미지의 총 파일명
        public string uvcode;

        public override string ID => key;
        public override string fileName => this.value;
        public override UIHelper.PartsCostume convertParts => UIHelper.PartsCostume.e;
        /// <summary>
        /// An emoticon row counts as animated emoticon only when fps is positive, so a row with fps
        /// 0 reports false.
        /// </summary>
        public override bool isEmoticon => fps > 0;
    }

    /// <summary>
    /// Pet row keyed by pet_id, with convertParts fixed to c so GetCostumeParam and itemName treat
    /// it as a pet.
    /// </summary>
    [Serializable]
    public class PetParam : BaseCostumeParam
    {
        public string pet_id;
        public int add_exp;
        public string ani_stand;
        public string ani_unique1;
        public string ani_unique2;
        public string ani_walk;

        public override string ID => pet_id;
        public override UIHelper.PartsCostume convertParts => UIHelper.PartsCostume.c;
    }
    
    /// <summary>
    /// DJ box row keyed by djbox_id, with convertParts fixed to d.
    /// </summary>
    [Serializable]
    public class DJBoxParam : BaseCostumeParam
    {
        public string djbox_id;
        public int add_room_exp1;
        public int add_room_exp4;

        public override string ID => djbox_id;
        public override UIHelper.PartsCostume convertParts => UIHelper.PartsCostume.d;
    }
    
    [Serializable]
    public class StageParam
    {
        public string stage_key;
        public string stage_model;
        public int use;
    }

    [Serializable]
    public class BaseMusicParam
    {
        public string key;   //	// Path
        public float bpm;    //	// BPM
        public int time;    //	// 기본난이도
        public int build;

        /// <summary>
        /// Only the exact value 1 counts as built; 0, 2 or -1 all give false.
        /// </summary>
        public bool isBuild
        {
            get { return build == 1; }
        }
    }
    
    [Serializable]
    public class MusicParam : BaseMusicParam
    {
        public int id;    //	// 음원 ID
        public int startmadi;//	// 음원시작 마디
        public int endmadi;//	// 음원끝 마디
        public int harfmadi;//	// 기본 플레이 마디임.
        public int music_tag;//	// 보컬태그
        public int music_level;//	// 난이도(별) 최대는 5임....
        public int beatup;//	// 멜론차트 최대는 100
        public int bgm;   //	// 옵션 : 홀에서 배경음악으로 쓸 수 있는 음원 
        public bool license;// 라이센스가 있느냐?
        
        
        /// <summary>
        /// Looks up the music text row by key on each read. A missing row yields an empty string
        /// rather than null, and artist behaves the same way.
        /// </summary>
        public string songname
        {
            get
            {
                MusicTextParam lMusicTextParam = NetTable.GetMusicTextParam(string.Format("{0}", key));
                return lMusicTextParam is not null ? lMusicTextParam.songname : string.Empty;
            }
        }

        public string artist
        {
            get
            {
                MusicTextParam lMusicTextParam = NetTable.GetMusicTextParam(string.Format("{0}", key));
                return lMusicTextParam is not null ? lMusicTextParam.artist : string.Empty;
            }
        }

        /// <summary>
        /// Only bgm == 1 marks a track usable as hall background music.
        /// </summary>
        public bool IsBGM
        {
            get { return bgm == 1; }
        }
    }

    [Serializable]
    public class NPCParam
    {
        public string key;
        public string gender;
        public string starsign;
        public string face;
        public string hair;
        public string jacket;
        public string pants;
        public string shose;
        public string back;
        public string hands;
        public string emotion;

        /// <summary>
        /// Uses key directly as the text key, with no prefix.
        /// </summary>
        public string title => NetTable.GetObjectTextParam(key).title;

    }
    
    [Serializable]
    public class StoryParam
    {
        public string storytype;
        public string music;           // 음원
        public string map;  // 쓰레기통 모양 번호입니다.
        public int episode;          // 에피소드  // Path
        public int stage;            // 스테이지 // Name
        public int level;            // 레벨 (시나리오가 아니면 스테이지 레벨입니다)
        public int mode;             // 라운드 번호
        public int difficulty;       // 난이도
        public int energy;           // 에너지
        public string npc1sn;       // 엔피시 S/N
        public string npc2sn;       // 엔피시 S/N
        public string npc3sn;       // 엔피시 S/N
        public int resultscore1;     // 그레이드 1 결과점수
        public int resultscore2;     // 그레이드 2 결과점수
        public int resultscore3;     // 그레이드 3 결과점수
        public int exp;              // 경험치
        public int den;              // 블루베리
        public string drop;         // 드롭정보
        public string lose_msg;     // 실패조건 메세지

        /// <summary>
        /// Requires drop to be non-null and to contain at least one '|'. Only the segment after the
        /// first '|' is split on commas. For example, "a|b,c|d" gives ["b", "c"].
        /// </summary>
        public string[] dropDetailList
        {
            get
            {
                string[] temp = drop.Split('|');
                return temp[1].Split(',');
            }
        }
        
        /// <summary>
        /// The text key is built from episode and stage. For example, episode 2 and stage 3 read
        /// the row "stage_2_3"; des uses the same key.
        /// </summary>
        public string title
        {
            get { return NetTable.GetObjectTextParam($"stage_{episode}_{stage}").title; }
        }
        
        public string des
        {
            get { return NetTable.GetObjectTextParam($"stage_{episode}_{stage}").des; }
        }
    }

    [Serializable]
    public class EventStoryParam
    {
        public int episode;          //	// 에피소드
        public string mode;      // 모드 ( 파티스트릿, 파티룰, 아레나 ) "PartyStreet", "PartyRule", "Arena"
        public string heroine;   //히로인 S/N
        public string map;          //릿홀일경우는 맵 인덱스, 아레나일경우 남여2개, 파스룰 x_p 번호를참조
        public string bpm;       //파티스트릿
        public string npc;       //파티룰, 아레나일경우 남여2개
        public int stage;            //		// 스테이지
        public int mode_level;            // 	// 모드레벨
        public int energy;           //		// 에너지
        public int boss;             //		// 릿홀 보스 정보 ( long 인터넷 최대 숫자 2개 씀(64개) )
        public int grade;            //		// 누른 횟수에 따른 등급. 아레나에서는 승급이 됨
        public int x_p;              //	// 파티스트릿 : 에피소드2
        public int p;                //	// 파티스트릿 : 에피소드3
        public int g;                //  // 파티스트릿 : 에피소드4
        public int c;                //	// 파티스트릿 : 에피소드5
        public int b;                //  // 파티스트릿 : 에피소드6
        public int exp;              //	// 일단 수치 입력해주시면 됩니다.
        public int den;              //	// 일단 수치 입력해주시면 됩니다.
        public string drop;    //		// 여기는 쉼표로 여러개를 줄수있습니다.
        public string lose_msg;      // 	// 실패조건 메세지
    }
    
    [Serializable]
    public class StoryMissionParam
    {
        public string id;
        public string type;     //type=mission_c_1 : 미션 종류
        public string txt;      //txt=mission_txt_1 : text 에서 사용할 key
        public int mode;         //mode=1 : 스테이지/에피소드 코드
        public int objective;    //objective=1 : 미션 목표
        public string reward_type; //reward_type=blueberries : 보상종류
        public int reward_value; //reward_value=100 : 보상수량
        
        /// <summary>
        /// The mission text's des is used as a composite format string with objective as argument
        /// {0}, so the looked-up row must exist for txt.
        /// </summary>
        public string des => string.Format(NetTable.GetMissionTxtParam(txt).des, objective);
    }
    
    [Serializable]
    public class MissionTxtParam
    {
        public string id;    //mission_txt_1 : 미션 텍스트 아이디
        public string des;   //%d개의 콤보를 달성해라. : 미션 설명
        public string title; //콤보미션 : 미션 이름
    }
    
    [Serializable]
    public class SystemTextParam
    {
        public string key;// 인디게임 코디홀
        public string content_for_service;// <color=#E00456>'코디의 방'</color>을 시작으로 하여 다양한
    }
    
    [Serializable]
    public class UITextParam
    {
        public string key;// RhythmGame.partystreet.CodyTime.cmd1
        public string content;// 코디타임
    }
    
    [Serializable]
    public class ObjectTextParam
    {
        public string key;// costume_top_565
        public string title;// 코랄 스윗 로라 쨍민
        public string des;// 군살없이 날씬한 스타일의 반팔 티셔츠 타이입니다. 
    }
    
    [Serializable]
    public class MusicTextParam
    {
        public string key; // 11
        public string songname; // 크러쉬 온 유 (Crush On You)
        public string artist;// 2PM
        public string composer;// Ron Fair
        public string lyricists; // Antonina Armato, Tim James
    }
    
    [Serializable]
    public class NpcMentTextParam
    {
        public string id;
        public int state;
        public string des;
    }
    
    [Serializable]
    public class KeynoteParam
    {
        public int id;
        public int keytype;
        public int level; // 스테이지 레벨
        public int difficulty;
        public string note;
    }

    [Serializable]
    public class LoadingSceneParam
    {
        public int type;
        public string msg;
        public string imgs;
        public string anim;
        public int flag;
        public string loca;

        /// <summary>
        /// msg holds the ment and tip separated by '|'. For example, "Hi|Tip" gives ment "Hi" and
        /// tip "Tip", while "Hi" alone gives an empty tip. An empty msg returns an empty string
        /// from both methods.
        /// </summary>
        public string GetTip()
        {
            string[] tempString = GetStrings();
            return tempString is {Length: > 1} ? tempString[1] : string.Empty;
        }
        
        public string GetMent()
        {
            string[] tempString = GetStrings();
            return tempString is {Length: > 0} ? tempString[0] : string.Empty;
        }

        /// <summary>
        /// Returns null rather than an empty array for an empty msg; GetTip and GetMent handle that
        /// through their length patterns.
        /// </summary>
        private string[] GetStrings()
        {
            return !string.IsNullOrEmpty(msg) ? msg.Split('|') : null;
        }

        /// <summary>
        /// Returns null, not an empty array, when anim is null or empty, so callers must check
        /// before indexing.
        /// </summary>
        public string[] GetAnims()
        {
            return !string.IsNullOrEmpty(anim) ? anim.Split('|') : null;
        }
        
        /// <summary>
        /// Entries that fail to parse become -1, keeping positions aligned. For example, "1|x|3"
        /// gives [1, -1, 3]. Null or empty loca returns null.
        /// </summary>
        public int[] GetViewerIndexs()
        {
            if (string.IsNullOrEmpty(loca))
            {
                return null;
            }
            string[] temp = loca.Split('|');
            int[] result = new int[temp.Length];
            for (int i = 0; i < result.Length; i++)
            {
                if (int.TryParse(temp[i], out int it))
                {
                    result[i] = it;
                }
                else
                {
                    result[i] = -1;
                }
            }
            return result;
        }
    }
    
    [Serializable]
    public class QuestParam
    {
        public string arch_id;
        public string rewar_type;
        public string reward_id;
        public int arch_no;
        public int reward_qty;
    }
    
    [Serializable]
    public class VipParam
    {
        public string vip;
        public int require;
        public int macro_slot;
        public int cody_slot;
        public int nick_color;
    }
    
    [Serializable]
    public class AttendParam
    {
        public int attend_type;
        public int days;
        public int vip;
        public int reward_qty;
        public string reward_type;
        public string reward_id;
    }
    
    [Serializable]
    public class ExchangeParam
    {
        public string prod_id;
        public string prod_type;
        public string goods;
        public string image;
        public string store_prod_id;
        public string buy_information;
        public string package_type;
        public string package_id;
        public string package_qty;
        public float price;
        public int amount;
        public int amount_bonus;
        public int twice;
        public int store;
        public int fam_event;
        public int buy_number;
        public int remain_days;
        public int rb_event;
        public DateTime prom_bonus_time;

        //Util
        public NetData.ObtainObj[] GetObtainList()
        {
            // Gives null when package_id is empty; otherwise package_type, package_id and
            // package_qty are passed to NetTable together.
            return string.IsNullOrEmpty(package_id) ? null : NetTable.GetObtainArrayList(package_type, package_id, package_qty);
        }
    }
    
    [Serializable]
    public class AvatarGradeParam
    {
        public int grade;
        public int npc_score_inc;   //포인트
        public int perfect_inc;     //코디글자
        public int great_inc;       //코디락
        public int cool_inc;        //이즈미
        public int bad_inc;         //오진다이
        public int finish_inc;      //박수
        public int upgrade_price;       //비용
        public string require_jewel;    //보유젬
        public string open_costume;     //해금의상

        /// <summary>
        /// The index order differs from the field order: 0 npc_score_inc, 1 finish_inc, then 2 to 5
        /// perfect, great, cool and bad. Any other index returns 0.
        /// </summary>
        public int this[int idx]=>idx switch
        {
            0=> npc_score_inc,
            1=> finish_inc,
            2=> perfect_inc,
            3=> great_inc,
            4=> cool_inc,
            5=> bad_inc,
            _=> 0,
        };

        /// <summary>
        /// require_jewel must be non-null and takes the form "type:amount,type:amount". Strings of
        /// two characters or fewer, or strings without ':', give an empty array. For example,
        /// "a:3,b:5" gives (a, 3) and (b, 5). Every comma-separated entry must contain ':' followed
        /// by an integer, or indexing or int.Parse throws.
        /// </summary>
        public AvatarGradeUpgradeJewel[] GetRequireJewelForUpgrade()
        {
            string[] temp = require_jewel.Length > 2 && require_jewel.IndexOf(":") >= 0 ? require_jewel.Split(',') : new string[0];
            AvatarGradeUpgradeJewel[] result = new AvatarGradeUpgradeJewel[temp.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                string[] detail = temp[i].Split(':');
                result[i]         = new AvatarGradeUpgradeJewel();
                result[i].type = detail[0].ToString();
                result[i].amount   = int.Parse(detail[1].ToString());
            }
            return result;
        }
        
        public class AvatarGradeUpgradeJewel
        {
            public string type;
            public int amount;
        }
	}

    [Serializable]
    public class RankRewwardParam
    {
        public int top100;
        public int rank_fr;
        public int rank_to;
        public string rank_type;
        public string reward_type;
        public string reward_id;
        public string reward_qty;
        /// <summary>
        /// Cache filled on the first successful read of rewards and reused afterwards.
        /// </summary>
        private List<NetData.ObtainObj> _rewards;

        /// <summary>
        /// Only top100 == 1 means absolute ranks; any other value, including 0, treats rank_fr and
        /// rank_to as percentages.
        /// </summary>
        public bool IsPercent => (top100 == 1) ? false : true;

        /// <summary>
        /// Builds the list once and returns the same instance on later reads, so changes to the
        /// reward fields after the first read are not reflected. An empty reward_type returns null
        /// without caching, so the check repeats on each access.
        /// </summary>
        public List<NetData.ObtainObj> rewards
        {
            get
            {
                if(_rewards != null) {
                    return _rewards;
                }
                if(string.IsNullOrEmpty(reward_type)) return null;
                _rewards = NetTable.GetObtainList(reward_type, reward_id, reward_qty);
                return _rewards;
            }
        }
    }

    [Serializable]
    public class TicketParam
    {
        public string ticket_key;

        public int revalue;
    }
}
