/*
 * Loads a byte array into a read-only XPath document once, in the constructor, and exposes user
 * data from it through GetUserData, which returns what GetExportedResults yields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using UdPluginApi.Utilities.C4;

internal sealed partial class C4CardLoader
{
	private readonly XPathDocument document;

	internal C4CardLoader(byte[] bytes)
	{
		MemoryStream memoryStream = new MemoryStream(bytes, false);
		try
		{
			// XPathDocument reads the whole stream while it is constructed, so the stream can be
			// disposed right afterwards.
			this.document = new XPathDocument(memoryStream);
		}
		finally
		{
			((IDisposable)memoryStream).Dispose();
		}
	}

	internal IEnumerable<UdC4UserData> GetUserData()
	{
		return GetExportedResults();
	}

	[Serializable]
	private sealed class PredicateCache
	{
		public static Predicate<int> CachedPredicate;

		public static readonly PredicateCache Instance = new PredicateCache();

		public PredicateCache()
		{
		}
	}
}
