using UnityEngine;
using System;

namespace GameLib
{
    [Serializable]
    public class GradeEffectParam
    {
        //[등급]
        public int grade;

        //필 이펙트 방법 1:회전, 2:직선
        public int fill_method;

        //필 이펙트 시작 방향 1:상, 2:하, 3:좌, 4:우
        public int fill_origin;

        //필 이펙트 그릴 때 시작 값  (0.01 단위. 80% 값 0.8)
        public float from_value;

        //필 이펙트 그릴 때 종료 값 (0.01 단위. 80% 값 0.8)
        public float to_value;

        //필 이펙트 그리는데 걸리는 시간 (초 단위입니다.)
        public float move_time;

        //필 이펙트 그리고 나서 다시 그리기까지 대기 시간 (초 단위입니다.)
        public float wait_time;

        //대기 이펙트 경로 (90프레임정도 필요한 연속 이펙트입니다.)
        public string eff_1;

        //끝/변경 이펙트 경로 (바스스 부서지는 1회성 이펙트입니다.)
        public string eff_2;
    }
}
