/*
 * Declares an open/closed state enum nested in the ad location class.
 */
namespace BelviNia.EvviTec.Ads
{
    /// <summary>广告位</summary>
    public class AdLocation
    {
        public enum AdLocState
        {
            Open,
            Close,
        }
    }
}
