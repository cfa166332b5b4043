using System;

namespace GameLib
{
    [Serializable]
    public class GradeJumpParam
    {
        //[이펙트를 찾을 때 사용하는 키. 그라와 왕복 반복 입니다.]
        public string item_id;

        //[스킬파라미터쪽 뭉치 묶는 용. 그라 숫자.]
        public int grade;

        //[그라 변화를 체크 해야하는 스킬 이름 또는 숏킷]
        public string thumb;

        //[그라랑은 별개로 쓰는 특별 이펙트. 무쌍이랑 파트너 효과 등]
        public string color;
    }
}
