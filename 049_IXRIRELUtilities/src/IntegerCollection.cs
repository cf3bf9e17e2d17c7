using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// A collection of integers that supports enumeration.
	/// </summary>
	public sealed class IntegerCollection : IEnumerable<Int32>
	{
		/// <summary>
		/// Encapsules a range of int values.
		/// Defines the range by upper and lower boundaries (both included).
		/// </summary>
		private struct IntegerRange
		{
			/// <summary>
			/// The lower boundary.
			/// </summary>
			private readonly Int32 lower;
			/// <summary>
			/// The upper boundary.
			/// </summary>
			private readonly Int32 upper;

			/// <summary>
			/// Initializes a new instance of the <see cref="IntegerRange"/> struct.
			/// </summary>
			/// <param name="lower">The lower.</param>
			/// <param name="upper">The upper.</param>
			internal IntegerRange(Int32 lower, Int32 upper)
			{
				this.lower = lower;
				this.upper = upper;
			}

            /// <summary>
            /// Gets the count.
            /// </summary>
            /// <returns></returns>
			internal Int32 GetCount()
			{
				// Count is the same for either direction; for example, 5-2 and 2-5 both give 4.
				if (this.upper > this.lower)
					return this.upper - this.lower + 1;
				if (this.lower > this.upper)
					return this.lower - this.upper + 1;
				return 1;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="IntegerRange"/> struct.
			/// Determines upper and lower boundaries by parsing a string representing an int 
			/// value (single value -> upper and lower boundaries are the same) or two int values
			/// (lower - upper) concatenated by a seperator char.
			/// </summary>
			/// <param name="range">The range.</param>
			/// <param name="rangeSeparator">The range separator.</param>
			/// <exception cref="System.ArgumentException">Thrown when the range parameter could 
			/// not be converted into two int values and has no range seperator (//)</exception>
			/// <exception cref="System.ArgumentException">Thrown when the range could 
			/// not be converted into two int values but has a range seperator (2//3)</exception>
			internal IntegerRange(String range, Char rangeSeparator)
			{
				// Split always returns at least one element, so case 0 is never reached. An empty
				// chunk gives Int32.Parse an empty string, which throws FormatException. A leading
				// minus also splits, because '-' is the default range separator, so negative
				// numbers cannot be written.
				var boundaries = range.Split(rangeSeparator);
				switch (boundaries.Length)
				{
					case 0:
						throw new ArgumentException(StrRes.IDXC_MSG1);
					case 1:
						this.lower = this.upper = Int32.Parse(boundaries[0],
						                                      CultureInfo.InvariantCulture);
						break;
					case 2:
						this.lower = Int32.Parse(boundaries[0], CultureInfo.InvariantCulture);
						this.upper = Int32.Parse(boundaries[1], CultureInfo.InvariantCulture);
						break;
					default:
						throw new ArgumentException(StrRes.IDXC_MSG2);
				}
			}

			/// <summary>
			/// Iterates through the range.
			/// </summary>
			/// <returns></returns>
			internal IEnumerator<Int32> GetEnumerator()
			{
				if (this.lower == this.upper)
				{
					//Single value
					yield return this.lower;
					yield break;
				}

				// A descending range such as "5-2" yields 5, 4, 3, 2 in that order.
				if (this.lower < this.upper)
				{
					//Range from lower to upper boundary
					for (var i = this.lower; i <= this.upper; ++i)
						yield return i;
				}
				else
				{
					//Range from upper to lower boundary
					for (var i = this.lower; i >= this.upper; --i)
						yield return i;
				}
			}
		}

		/// <summary>
		/// Array of ranges.
		/// </summary>
		private readonly IntegerRange[] ranges;

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerCollection"/> class.
		/// Constructs the integer collection (by defining one range).
		/// </summary>
		/// <param name="first">First index of the range returned by this collection.</param>
		/// <param name="last">Last index of the range returned by this collection.</param>
		public IntegerCollection(Int32 first, Int32 last)
		{
			this.ranges = new[] {new IntegerRange(first, last)};
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerCollection"/> class.
		/// Builds the integer collection by parsing a string which contains multiple ranges.
		/// Each range is seperated using ','. If a range only contains one index it is translated
		/// into a range containing only one value (the index itself). If a range contains two
		/// index values (minus as the range separator to seperate the two
		/// values of the range) the first value of the indexes defines the first returned value of
		/// the range while the second index value defines the last.
		/// </summary>
		/// <param name="indexValues">
		/// String to be parsed with the following structure:
		/// Seperate multiple ranges by commas. Range structure defined by the following
		/// ABNF: [NUMBER *(MINUS NUMBER)]
		/// </param>
		public IntegerCollection(String indexValues) : this(indexValues, ',', '-')
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerCollection"/> class.
		/// Builds the integer collection by parsing a string which contains multiple ranges.
		/// Each range is seperated using the chunk seperator. If a range only contains one 
		/// index it is translated into a range containing only one value (the index itself).
		/// If a range contains two index values (which are seperated by using the range seperator) 
		/// the first value of the indexes defines the first returned value of the range
		/// while the second index value defines the last.
		/// </summary>
		/// <param name="indexValues">
		/// String to be parsed with the following structure:
		/// Seperate multiple ranges with chunkSeparator. Range structure defined by the following
		/// ABNF: [NUMBER *(rangeSeparator NUMBER)]
		/// </param>
		/// <param name="chunkSeparator">The character which seperates the ranges of the list.
		/// Must be unequal to the rangeSeparator and not be a digit at the same time
		/// (Must not be digit!).</param>
		/// <param name="rangeSeparator">The character which seperates the two index values
		/// of range containing two values.
		/// Must be unequal to the chunkSeparator and not be a digit at the same time
		/// (Must not be digit!).</param>
		/// <exception cref="System.ArgumentNullException">Thrown if indexValues is null</exception>
		/// <exception cref="System.ArgumentException">Thrown if chunkSeparator equals the range
		/// separator</exception>
		/// <exception cref="System.ArgumentException">Thrown if the chunk separator represents a
		/// digit</exception>
		/// <exception cref="System.ArgumentException">Thrown if the range separator represents a
		/// digit</exception>
		public IntegerCollection(String indexValues, Char chunkSeparator, Char rangeSeparator)
		{
			if (indexValues == null)
				throw new ArgumentNullException(StrRes.IDXC_MSG5);
			
			if (chunkSeparator == rangeSeparator)
				throw new ArgumentException(StrRes.IDXC_MSG6);
			
			if (Char.IsDigit(chunkSeparator))
				throw new ArgumentException(StrRes.IDXC_MSG7);
			
			if (Char.IsDigit(rangeSeparator))
				throw new ArgumentException(StrRes.IDXC_MSG7);

			// Ranges keep their input order and duplicates are kept; for example, "1-3,2" yields
			// 1, 2, 3, 2, and TotalCount counts 4.
			var chunks = indexValues.Split(chunkSeparator);
			this.ranges = new IntegerRange[chunks.Length];

			for (var i = 0; i < chunks.Length; ++i)
			{
				this.ranges[i] = new IntegerRange(chunks[i], rangeSeparator);
			}
		}

		/// <summary>
		/// Gets the total count of values that would be returned by iterating through this
		/// collection.
		/// </summary>
		public Int32 TotalCount
		{
			get
			{
				var count = 0;
				foreach (IntegerRange range in this.ranges)
					count += range.GetCount();
				return count;
			}
		}

	    /// <summary>
	    /// Ranges are enumerated lazily in stored order, so a range near Int32.MaxValue would
	    /// overflow the ++i loop.
	    /// </summary>
	    IEnumerator<Int32> IEnumerable<Int32>.GetEnumerator()
		{
			foreach (var range in this.ranges)
				using (var e = range.GetEnumerator())
					while (e.MoveNext())
						yield return e.Current;
		}

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	    {
	        return ((IEnumerable<int>)this).GetEnumerator();
	    }
	}
}
