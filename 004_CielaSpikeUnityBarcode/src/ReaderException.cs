using System;

namespace CielaSpike.Unity.Barcode
{
   /// <summary> The general exception class throw when something goes wrong during decoding of a barcode.
   /// This includes, but is not limited to, failing checksums / error correction algorithms, being
   /// unable to locate finder timing patterns, and so on.
   /// </summary>
   [Serializable]
internal class ReaderException:System.Exception
   {
      /// <summary>
      /// One shared instance is thrown every time, so it carries no stack trace for the throw site.
      /// </summary>
      public static ReaderException Instance
      {
         get
         {
            return instance;
         }
      }

   /// <summary>
   /// Protected, so only subclasses such as FormatException add more shared instances.
   /// </summary>
   protected ReaderException()
      {
      }

      private static readonly ReaderException instance = new ReaderException();
   }
}
