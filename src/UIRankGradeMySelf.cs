// Project class missing from src/, written from its caller: AvatarCanvasGrade.Show draws the grade card
// only from DEFAULT_DAN_GRADE up. Grades are numbered 1101, 1201, 1202, ... (AvatarCanvasGrade.effectDic),
// so the first dan grade is 1101.
public static class UIRankGradeMySelf
{
    public const int DEFAULT_DAN_GRADE = 1101;
}
