/*
 * Holds two small value types. MacroItemData maps a range of raw macro values to one-based offsets
 * within a named item group, and Find picks the group whose range holds a value. PanelVersion
 * parses a major.minor.patch string and derives a variant from the minor number and the patch.
 */
namespace SYTELOR.Utilities
{
	using System.Collections.Generic;
	using System.Linq;

	public class MacroItemData
	{
		private readonly string name;
		private readonly int firstValue;
		/// <summary>
		/// Holds how many values the range covers, taken from p_maxCount.
		/// </summary>
		private readonly int maxOffset;
		private readonly int id;
		private readonly System.Type type;

		internal MacroItemData(int p_id, string p_name, int p_firstValue, int p_maxCount, System.Type p_type)
		{
			this.id = p_id;
			this.type = p_type;
			this.name = p_name;
			this.firstValue = p_firstValue;
			this.maxOffset = p_maxCount;
		}

		/// <summary>
		/// Returns the first item whose range contains value, or null when none does; items must
		/// not be null, since FirstOrDefault throws on a null source.
		/// </summary>
		public static MacroItemData Find(IEnumerable<MacroItemData> items, int value)
		{
			return items.FirstOrDefault(x => x.FromItems(value));
		}

		public int Id
		{
			get { return this.id; }
		}

		/// <summary>
		/// The enum type of the items: macro conditions and outputs are listed per type.
		/// </summary>
		public System.Type Type
		{
			get { return this.type; }
		}

		/// <summary>
		/// Offsets are one-based: with firstValue 10, offset 1 gives 10 and offset 3 gives 12;
		/// GetOffset is the exact inverse, so 12 gives back 3.
		/// </summary>
		public int GetValue(int offset)
		{
			return (this.firstValue + offset) - 1;
		}

		public int GetOffset(int value)
		{
			return (value - this.firstValue) + 1;
		}

		public int GetMaxOffset()
		{
			return this.maxOffset;
		}

		/// <summary>
		/// Half-open range from firstValue up to firstValue plus maxOffset: with firstValue 10 and
		/// maxOffset 5, values 10 through 14 match and 15 does not.
		/// </summary>
		private bool FromItems(int x)
		{
			return x >= this.firstValue && x < (this.firstValue + this.maxOffset);
		}

		public override string ToString()
		{
			return this.name;
		}
	}

	public class PanelVersion
	{
		private readonly int major;
		private readonly int minor;
		private readonly string patchStr;
		private readonly int variant;

		/// <summary>
		/// Throws FormatException when version lacks the digits, dot, digits, dot prefix, because a
		/// failed match leaves empty groups for int.Parse; a null version throws
		/// ArgumentNullException.
		/// </summary>
		public PanelVersion(string version)
		{
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(version, @"^(\d+)\.(\d+)\.(.+)", System.Text.RegularExpressions.RegexOptions.Singleline);

			this.major = int.Parse(m.Groups[1].Value);
			this.minor = int.Parse(m.Groups[2].Value);
			this.patchStr = m.Groups[3].Value;

			int patch;
			// A patch that is not a positive integer counts as zero, so it can never reach the
			// threshold below.
			patch = int.TryParse(this.patchStr, out patch) && patch > 0 ? patch : 0;

			// Minor 2 or 4 with a patch of at least 75296 gives variant 5, and everything else
			// keeps the minor as the variant; for example 1.2.80000 gives 5, 1.2.100 gives 2 and
			// 1.3.80000 gives 3.
			switch (this.minor)
			{
				case 2:
					if (patch >= 75296)
					{
						this.variant = 5;
						return;
					}
					else
					{
						break;
					}

				case 4:
					if (patch >= 75296)
					{
						this.variant = 5;
						return;
					}
					else
					{
						break;
					}
			}

			this.variant = this.minor;
		}

		public int Major
		{
			get { return this.major; }
		}

		public int Minor
		{
			get { return this.minor; }
		}

		public int Variant
		{
			get { return this.variant; }
		}

		public override string ToString()
		{
			// Rebuilds the text from the parsed parts, so leading zeros in major or minor are
			// dropped while the patch text stays exactly as given.
			return string.Format("{0}.{1}.{2}", this.major, this.minor, this.patchStr);
		}
	}
}
