namespace GameLib
{
	/// <summary>
	/// Per-play score and judgement counts.
	/// </summary>
	public class SCORE_INFO
	{
		public ShieldInt score	= 0; // 최종 스코어
		public ShieldInt xPefect= 0; // Exellent 퍼팩트 비율
		public ShieldInt Perfect= 0;
		public ShieldInt Great	= 0;
		public ShieldInt Cool	= 0;
		public ShieldInt Bad	= 0;
		public ShieldInt Miss	= 0;
	}
}
