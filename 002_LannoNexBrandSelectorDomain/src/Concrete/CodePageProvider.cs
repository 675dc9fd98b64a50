/*
 * Uses the code page number of Encoding.Default as the location identifier for routing.
 */
using System.Text;
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class CodePageProvider : ICurrentLocationProvider
    {
        public int GetLocation()
        {
            return Encoding.Default.CodePage;
        }
    }
}
