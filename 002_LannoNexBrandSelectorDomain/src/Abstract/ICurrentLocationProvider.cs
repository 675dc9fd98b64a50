/*
 * Supplies an integer location identifier used as the routing table key.
 */
namespace LannoNex.BrandSelector.Domain.Abstract
{
    public interface ICurrentLocationProvider
    {
        int GetLocation();
    }
}
