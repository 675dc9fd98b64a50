/*
 * Uses the current user's default locale identifier from Windows GetUserDefaultLCID as the
 * location, so routing keys must be LCIDs.
 */
using System.Runtime.InteropServices;
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class CurrentUserLcidProvider : ICurrentLocationProvider
    {
        [DllImport("kernel32.dll")]
        static extern int GetUserDefaultLCID();

        public int GetLocation()
        {
            return GetUserDefaultLCID();
        }
    }
}
