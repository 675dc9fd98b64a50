/*
 * Location provider that ignores the machine, so the routing table's -1 fallback entry is always
 * chosen.
 */
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class FakeLocationProvider : ICurrentLocationProvider
    {
        public int GetLocation()
        {
            // always return default location ID.
            return -1;
        }
    }
}
