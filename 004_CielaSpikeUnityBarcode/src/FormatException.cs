/*
 * Singleton decode-failure exception: the private constructor leaves Instance as the only object
 * of this type.
 */
namespace CielaSpike.Unity.Barcode
{
   internal sealed class FormatException:ReaderException
   {
      private FormatException()
      {
      }

      public static FormatException Instance
      {
         get
         {
            return instance;
         }
      }

      private static readonly FormatException instance = new FormatException();
   }
}
