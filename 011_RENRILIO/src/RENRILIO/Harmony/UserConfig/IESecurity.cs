using System;
using System.Runtime.InteropServices;

namespace RENRILIO.Harmony.UserConfig
{
   /// <summary>
   /// Edits the IE trusted sites zone through the Internet security manager (COM).
   /// </summary>
   public class IESecurity
   {
      private const UInt32 URLZONE_TRUSTED = 2;
      private const UInt32 SZM_CREATE = 0;
      private const UInt32 SZM_DELETE = 1;

      private IInternetSecurityManager m_manager = (IInternetSecurityManager)Activator.CreateInstance(
         Type.GetTypeFromCLSID(new Guid("7b8a2d94-0ac9-11d1-896c-00c04fb6bfc4")));

      /// <summary>
      /// Adds the pattern to the trusted zone; returns the HRESULT.
      /// </summary>
      public Int32 AddToTrustedZone(string zonePattern)
      {
         return m_manager.SetZoneMapping(URLZONE_TRUSTED, zonePattern, SZM_CREATE);
      }

      /// <summary>
      /// Removes the pattern from the trusted zone.
      /// </summary>
      public bool RemoveFromTrustedZone(string zonePattern)
      {
         return m_manager.SetZoneMapping(URLZONE_TRUSTED, zonePattern, SZM_DELETE) == 0;
      }

      /// <summary>
      /// Releases the security manager.
      /// </summary>
      public void Close()
      {
         Marshal.ReleaseComObject(m_manager);
      }
   }
}
