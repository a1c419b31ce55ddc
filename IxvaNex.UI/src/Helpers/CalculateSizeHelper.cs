/*
 * Formats a byte count as a size string, choosing the largest unit from GB down to bytes whose
 * threshold the count reaches.
 */
using System;
using ALREVIO.ProgramShell.Helpers;

namespace IxvaNex.UI.Helpers
{
	public class CalculateSizeHelper
	{
		public string GetOutputObjectSize(long totalSize)
		{
			double size = Convert.ToDouble(totalSize);
			// Zero and negative counts match no branch and keep this default; "##.##" keeps at
			// most two decimals and drops trailing zeros, so 1536 gives "1.5 KB".
			var itemsSize = $"0 Bytes";
			if (size >= 1073741824)
			{
				itemsSize = string.Format("{0:##.##}", size / 1073741824) + " GB";
			}
			else if (size >= DirHelper.BytesInMegabyte)
			{
				itemsSize = string.Format("{0:##.##}", size / DirHelper.BytesInMegabyte) + " MB";
			}
			else if (size >= 1024)
			{
				itemsSize = string.Format("{0:##.##}", size / 1024) + " KB";
			}
			else if (size > 0 && size < 1024)
			{
				itemsSize = $"{size} Bytes";
			}

			return itemsSize;
		}
	}
}
