/*
 * Contract for choosing a brand name from a location-keyed routing table.
 */
using System.Collections.Generic;

namespace LannoNex.BrandSelector.Domain.Abstract
{
    public interface IBrandForLocationSelector
    {
        string GetBrandForCurrentLocation(Dictionary<int, string> brandToLocationRouting);
    }
}
