using System;

namespace RENRILIO.Harmony.UserConfig
{
   /// <summary>
   /// Constants shared by the UserConfig classes.
   /// </summary>
   public static class Constants
   {
      /// <summary>
      /// The Exchange versions, consecutive and oldest first: callers compare with >= and
      /// subtract them.
      /// </summary>
      public enum ExchangeVersion
      {
         verNone,
         Ex2007,
         ver2010,
         ver2013,
         ver2016,
         ver2019,
         E15Plus
      }
   }
}
