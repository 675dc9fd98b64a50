/*
 * Uses the Windows GetUserGeoID result for the current user as the location identifier, so routing
 * keys for this provider must be geo IDs rather than locale IDs.
 */
using System.Runtime.InteropServices;
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class CurentUserGeoIdProvider : ICurrentLocationProvider
    {
        [DllImport("kernel32.dll")]
        static extern int GetUserGeoID(int geoClass);

        public int GetLocation()
        {
            return GetCurrentUserGeoId();
        }

        private static int GetCurrentUserGeoId()
        {
            return GetUserGeoID(16);
        }
    }
}
