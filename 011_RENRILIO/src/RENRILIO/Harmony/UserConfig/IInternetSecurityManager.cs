using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Permissions;

namespace RENRILIO.Harmony.UserConfig {
   /// <summary>
   /// The COM interface of the Internet security manager.
   /// </summary>

   [Guid("79EAC9EE-BAF9-11CE-8C82-00AA004BA90B")]
   [ComImport()]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IInternetSecurityManager
   {

      /// <summary>
      /// The methods must stay in this exact order, because COM calls through the vtable by
      /// position. Reordering, inserting or removing a method calls the wrong native function.
      /// </summary>
      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 SetSecuritySite([In] IntPtr pSite);


      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 GetSecuritySite([Out] IntPtr pSite);


      /// <summary>
      /// PreserveSig returns the HRESULT as Int32 instead of turning failures into exceptions,
      /// which lets callers compare codes directly.
      /// </summary>
      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 MapUrlToZone([In] [MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
             /* [out] */ out UInt32 pdwZone,
             /* [in] */  UInt32 dwFlags);


      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 GetSecurityId(/* [in] */  [MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
      /* [out] */ [MarshalAs(UnmanagedType.LPArray)] byte[] pbSecurityId,
            /* [out] */  ref UInt32 pcbSecurityId,
            /* [in] */  UInt32 dwReserved);


      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 ProcessUrlAction([In] [MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
            /* [in] */ UInt32 dwAction,
            /* [out] */   out byte pPolicy,
            /* [in] */  UInt32 cbPolicy,
            /* [in] */  byte pContext,
            /* [in] */  UInt32 cbContext,
            /* [in]  */ UInt32 dwFlags,
            /* [in] */  UInt32 dwReserved);

      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 QueryCustomPolicy([In] [MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
            /* [in] */ ref Guid guidKey,
            /* [out] */ out IntPtr ppPolicy,
            /* [out] */ ref UInt32 pcbPolicy,
            /* [in] */  ref byte pContext,
            /* [in]  */ UInt32 cbContext,
            /* [in] */  UInt32 dwReserved);


      /// <summary>
      /// The dwFlags argument selects add or delete behaviour, so the same method both adds and
      /// removes a pattern for the given zone.
      /// </summary>
      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 SetZoneMapping(/* [in] */     UInt32 dwZone,   // Zone to update the mapping against.
      [In] [MarshalAs(UnmanagedType.LPWStr)] string lpszPattern,    // Pattern to add to the specified zone
      /* [in] */  UInt32 dwFlags);

      /// <summary>
      /// The returned enumerator is a COM object that the caller must release after use.
      /// </summary>
      [PreserveSig]
      [return: MarshalAs(UnmanagedType.I4)]
      Int32 GetZoneMappings(/* [in] */      UInt32 dwZone,   // Zone to retrieve Mappings for
      /* [out */  out System.Runtime.InteropServices.ComTypes.IEnumString ppenumString,
            /* [in] */ UInt32 dwFlags);      // Reserved
   }
}
