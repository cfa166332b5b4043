/*
 * Holds a result's final score and its per-judgement values, from xPefect down to Miss, each in
 * its own ShieldInt.
 */
namespace GameLib
{
	public class SCORE_INFO
	{
		public ShieldInt score	= new ShieldInt(); // 최종 스코어
		public ShieldInt xPefect= new ShieldInt(); // Exellent 퍼팩트 비율
		public ShieldInt Perfect= new ShieldInt();
		public ShieldInt Great	= new ShieldInt();
		public ShieldInt Cool	= new ShieldInt();
		public ShieldInt Bad	= new ShieldInt();
		public ShieldInt Miss	= new ShieldInt();
	}
}
