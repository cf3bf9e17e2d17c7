/*
 * Orders report items ascending by sortOrder; equal values compare as 0.
 */
using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;

internal struct ReportItemComparer : IComparer<ReportItem>
{
	Int32 IComparer<ReportItem>.Compare(ReportItem x, ReportItem y)
	{
		return x.sortOrder > y.sortOrder
			? 1
			: x.sortOrder != y.sortOrder
				? -1
				: 0;
	}
}
