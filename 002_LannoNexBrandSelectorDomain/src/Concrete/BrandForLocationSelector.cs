/*
 * Maps the integer from an injected location provider to a brand name through a routing
 * dictionary. When the current location has no entry of its own, it falls back to the entry keyed
 * -1.
 */
using System;
using System.Collections.Generic;
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class BrandForLocationSelector : IBrandForLocationSelector
    {
        private ICurrentLocationProvider locationProvider;

        /// <summary>
        /// Rejects a null provider up front so that lookups never fail on it later.
        /// </summary>
        public BrandForLocationSelector(ICurrentLocationProvider locationProvider)
        {
            if (locationProvider == null)
            {
                throw new ArgumentNullException("locationProvider");
            }

            this.locationProvider = locationProvider;
        }

        public string GetBrandForCurrentLocation(Dictionary<int, string> brandToLocationRouting)
        {
            if (brandToLocationRouting == null || brandToLocationRouting.Count == 0)
            {
                throw new ApplicationException("Brand to location routing configuration is not defined or empty.");
            }

            string brandName = "";

            // The provider is queried on every call rather than once at construction.
            int currentLocationId = locationProvider.GetLocation();

            // For routing {1033: A, -1: B}, location 1033 gives A and 2057 gives B; without a -1
            // key, 2057 throws.
            if (brandToLocationRouting.ContainsKey(currentLocationId))
            {
                brandName = brandToLocationRouting[currentLocationId];
            }
            else if (brandToLocationRouting.ContainsKey(-1))
            {
                // default trusted location is always -1.
                brandName = brandToLocationRouting[-1];
            }
            else
            {
                throw new ApplicationException(
                    "Cannot find brand configuration for default location ID: -1.");
            }

            return brandName;
        }
    }
}
