/*
 * Plain data: promotion chance, delay and random-video flag.
 */
namespace LansaTo
{ 
	public class PromotionParameters
	{
		public int ChanceToShowPromotion;
		public float ShowPromotionDelay;
		public bool RandomVideos;
	}
}
