/*
 * Orders pins by a named property, or by Position when none is given, and serves sorting APIs
 * through the IComparer overload. Designator and other properties read by reflection go through
 * CompareFirstAsNumber. That method puts strings that parse as a whole integer ahead of text,
 * orders those numerically, and orders text case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SchLibGenerationTool.Common;
using SchLibGenerationTool.Source_Code.Model;

namespace SchLibGenerationTool.Model
{
	class PinComparer : IComparer<Source_Code.Model.Pin>
	{
		public static int Compare(Source_Code.Model.Pin x, Source_Code.Model.Pin y, string propertyName)
		{
			int result;
			// When CompareHelper can settle the pair by itself, its result wins before any
			// property is read.
			if (CompareHelper.TryCompare(x, y, out result))
			{
				return result;
			}

			if (string.IsNullOrEmpty(propertyName) || propertyName == "Position")
			{
				//start with the sort order in the original list
				return x.Position.CompareTo(y.Position);
			}

			if (propertyName == "Designator")
			{
				return CompareDesignator(x, y);
			}

			//Designator, DisplayName, Description::compare as text
			var prop = typeof(Source_Code.Model.Pin).GetProperty(propertyName);
			// A property name that the Pin type does not have finds nothing here and falls through
			// to Position order.
			if (prop != null)
			{
				var xx = prop.GetValue(x, null);
				var yy = prop.GetValue(y, null);

				int dif;
				if (CompareHelper.TryCompare(xx, yy, out dif))
				{
					return dif;
				}

				// Values fall back to their string forms, so "10" against "9" compares 10 with 9
				// and puts "9" first, while "A" against "9" puts "9" first.
				return CompareFirstAsNumber(xx.ToString(), yy.ToString());
			}

			//keep original order
			return x.Position.CompareTo(y.Position);
		}

		private static int CompareDesignator(Source_Code.Model.Pin x, Source_Code.Model.Pin y)
		{
			return CompareFirstAsNumber(x.Designator, y.Designator);
		}

		internal static int CompareFirstAsNumber(string x, string y)
		{
			var firstDigitX = 0;
			var firstDigitY = 0;
			if (!string.IsNullOrEmpty(x))
			{
				// TryParse needs the whole string to be an integer and leaves 0 on failure, so
				// "A1" is treated as text.
				int.TryParse(x, out firstDigitX);
			}

			if (!string.IsNullOrEmpty(y))
			{
				int.TryParse(y, out firstDigitY);
			}

			if (firstDigitX == firstDigitY)
			{
				//if both are text or numbers are equal compare as text
				if (firstDigitX == 0)
				{
					return String.Compare(x, y, StringComparison.OrdinalIgnoreCase);
				}

				// Equal nonzero numbers such as "01" and "1" count as equal.
				return 0;
			}

			//preferably numeric value at the top
			if (firstDigitX == 0)
			{
				return 1;
			}

			if (firstDigitY == 0)
			{
				return -1;
			}

			return firstDigitX.CompareTo(firstDigitY);
		}

		public int Compare(Source_Code.Model.Pin x, Source_Code.Model.Pin y)
		{
			return Compare(x, y, null);
		}
	}
}
