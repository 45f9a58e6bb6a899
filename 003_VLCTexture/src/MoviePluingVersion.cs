/*
 * Formats the three fixed constants as a dotted version string, giving 1.1.5.
 */
using System;

namespace VLCTexture
{
	public static class MoviePluingVersion
	{
		private const Int32 Major = 1;
		private const Int32 Minor = 1;
		private const Int32 Patch = 5;

		public static String GetVersionFormatted()
		{
			return string.Format("{0}.{1}.{2}", Major, Minor, Patch);
		}
	}
}
