/*
 * Reads cached panel entries from an XPath document and exposes each entry's parts as lazily
 * evaluated sequences. GetEntries selects entry nodes from the document held by DocumentCache,
 * keeps those that IsIncluded accepts for the current configuration, and wraps each in an
 * XmlCacheEntry that carries the same owner, settings and configuration. Each public XmlCacheEntry
 * method selects nodes under its entry node and applies the same IsIncluded filter to every
 * candidate. It then turns the nodes that pass into pairs, counts, typed names, field descriptors
 * or panel definitions. The public methods are iterators, so no XPath query or parsing runs until
 * the caller enumerates, and lookup or parse errors surface at that point.
 */
using System.Collections.Generic;
using System.Xml.XPath;

using SYTELOR.Utilities.Cache;

internal sealed partial class CacheEntryReader
{
	/// <summary>
	/// DocumentCache's Value is read again on each enumeration, so two enumerations each walk the
	/// document from the start; entries that IsIncluded rejects are skipped silently.
	/// </summary>
	public IEnumerable<IPanelInfo> GetEntries()
	{
		foreach (XPathNavigator entryNode in ((LazyWeakReference<XPathDocument>)CacheEntryReader.DocumentCache).Value.CreateNavigator().Select(StringTable.Get(-1149617382)))
		{
			if (!CacheEntryReader.IsIncluded(configuration, entryNode))
				continue;
			// The wrapper keeps this entry node as the root for all of its later queries.
			yield return new XmlCacheEntry(owner, settings, configuration, entryNode);
		}
	}

	private sealed partial class XmlCacheEntry : IPanelInfo
	{
		/// <summary>
		/// Both halves of each pair pass through configuration.TryLoadIntegerValue before
		/// int.Parse, so the node text is not parsed directly; int.Parse throws FormatException if
		/// the returned text is not an integer, which ends the enumeration.
		/// </summary>
		public IEnumerable<KeyValuePair<int, int>> GetIntPairs()
		{
			foreach (XPathNavigator pairNode in node.Select(StringTable.Get(-1149617311)))
			{
				if (!CacheEntryReader.IsIncluded(configuration, pairNode))
					continue;
				int key = int.Parse(configuration.TryLoadIntegerValue(ReadValue(pairNode, -1149617294)));
				int value = int.Parse(configuration.TryLoadIntegerValue(ReadValue(pairNode, -1149617330)));
				yield return new KeyValuePair<int, int>(key, value);
			}
		}

		/// <summary>
		/// Returns the raw child texts with no conversion, unlike GetIntPairs.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> GetStringPairs()
		{
			foreach (XPathNavigator pairNode in node.Select(StringTable.Get(-1149622994)))
			{
				if (!CacheEntryReader.IsIncluded(configuration, pairNode))
					continue;
				string key = ReadValue(pairNode, -1149622990);
				string value = ReadValue(pairNode, -1149623026);
				yield return new KeyValuePair<string, string>(key, value);
			}
		}

		/// <summary>
		/// Walks the element children of the same container that GetTypedNames and GetFields use.
		/// The five names in the second branch are exactly the kinds for which GetFields calls
		/// ReadOptionalCount.
		/// </summary>
		public IEnumerable<int> GetCounts()
		{
			foreach (XPathNavigator child in node.SelectSingleNode(StringTable.Get(-1149617320)).SelectChildren(XPathNodeType.Element))
			{
				if (!CacheEntryReader.IsIncluded(configuration, child))
					continue;
				string name = child.Name;
				if (name == StringTable.Get(-1149617321))
				{
					// This kind must carry a count child, and its value is yielded even when zero
					// or negative; if the child is missing, ValueAsInt is read from null and
					// throws NullReferenceException.
					yield return child.SelectSingleNode(StringTable.Get(-1149623069)).ValueAsInt;
				}
				else if (name == StringTable.Get(-1149623133) || name == StringTable.Get(-1149623108) || name == StringTable.Get(-1149623159) || name == StringTable.Get(-1149623163) || name == StringTable.Get(-1149623152))
				{
					XPathNavigator countNode = child.SelectSingleNode(StringTable.Get(-1149623069));
					int? count = countNode == null ? (int?)null : countNode.ValueAsInt;
					// The lifted comparison is false for null, so a missing count, 0 or -3 yields
					// nothing, while 4 yields 4.
					if (count > 0)
						yield return count.Value;
				}
			}
		}

		public IEnumerable<KeyValuePair<string, string>> GetNamePairs()
		{
			foreach (XPathNavigator pairNode in node.Select(StringTable.Get(-1149623042)))
			{
				if (!CacheEntryReader.IsIncluded(configuration, pairNode))
					continue;
				string key = ReadValue(pairNode, -1149623101);
				string value = ReadValue(pairNode, -1149623075);
				yield return new KeyValuePair<string, string>(key, value);
			}
		}

		/// <summary>
		/// Children lacking either a name or a type child are skipped, and a type text matching
		/// neither known string yields nothing, so the only column types produced are Text and
		/// Number.
		/// </summary>
		public IEnumerable<KeyValuePair<string, ColumnType>> GetTypedNames()
		{
			foreach (XPathNavigator child in node.SelectSingleNode(StringTable.Get(-1149617320)).SelectChildren(XPathNodeType.Element))
			{
				if (!CacheEntryReader.IsIncluded(configuration, child))
					continue;
				XPathNavigator nameNode = child.SelectSingleNode(StringTable.Get(-1149623208));
				XPathNavigator typeNode = child.SelectSingleNode(StringTable.Get(-1149622816));
				if (nameNode == null || typeNode == null)
					continue;
				string type = typeNode.Value;
				if (type == StringTable.Get(-1149622786))
					yield return new KeyValuePair<string, ColumnType>(nameNode.Value, ColumnType.Text);
				else if (type == StringTable.Get(-1149622834))
					yield return new KeyValuePair<string, ColumnType>(nameNode.Value, ColumnType.Number);
			}
		}

		/// <summary>
		/// Dispatches on each child's element name, testing branches in order; a name matching no
		/// branch yields nothing. ReadValue throws when a required child is missing.
		/// </summary>
		public IEnumerable<IFieldDescriptor> GetFields()
		{
			foreach (XPathNavigator child in node.SelectSingleNode(StringTable.Get(-1149617320)).SelectChildren(XPathNodeType.Element))
			{
				if (!CacheEntryReader.IsIncluded(configuration, child))
					continue;
				string name = child.Name;
				if (name == StringTable.Get(-1149625799))
				{
					yield return default(EmptyEntry);
				}
				else if (name == StringTable.Get(-1149623254))
				{
					XPathNavigator valueNode = child.SelectSingleNode(StringTable.Get(-1149623224));
					IFieldDescriptor field;
					// The value child is optional here: without it the field becomes a valueless
					// KindEntry instead of a ValueEntry.
					if (valueNode == null)
						field = new KindEntry(ReadValue(child, -1149623208), FieldKind.Valueless);
					else
						field = new ValueEntry(ReadValue(child, -1149623208), valueNode.Value);
					yield return field;
				}
				else if (name == StringTable.Get(-1149623258))
				{
					yield return new KindEntry(ReadValue(child, -1149623208), FieldKind.Simple);
				}
				else if (name == StringTable.Get(-1149617311))
				{
					yield return new KeyedEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224));
				}
				else if (name == StringTable.Get(-1149629724))
				{
					XPathNavigator nameNode = child.SelectSingleNode(StringTable.Get(-1149623208));
					XPathNavigator valueNode = child.SelectSingleNode(StringTable.Get(-1149623224));
					// The name child is required and the value child optional; its presence
					// decides between LinkedEntry and NameEntry.
					if (valueNode != null)
						yield return new LinkedEntry(nameNode.Value, valueNode.Value);
					else
						yield return new NameEntry(nameNode.Value);
				}
				else if (name == StringTable.Get(-1149623246))
				{
					yield return new MappedEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224));
				}
				else if (name == StringTable.Get(-1149623281))
				{
					yield return new BoundEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224));
				}
				else if (name == StringTable.Get(-1149617321))
				{
					// Unlike the optional-count branches, the count child here is mandatory and
					// must parse as an integer.
					yield return new CountedEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224), child.SelectSingleNode(StringTable.Get(-1149623069)).ValueAsInt);
				}
				else if (name == StringTable.Get(-1149623272))
				{
					yield return new PairedEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224));
				}
				else if (name == StringTable.Get(-1149623133))
				{
					// ReadOptionalCount turns a missing count into 0, so this entry is always
					// built.
					yield return new OptionalCountEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224), ReadOptionalCount(child));
				}
				else if (name == StringTable.Get(-1149629477))
				{
					XPathNavigator nameNode = child.SelectSingleNode(StringTable.Get(-1149623208));
					XPathNavigator indexNode = child.SelectSingleNode(StringTable.Get(-1149623210));
					XPathNavigator valueNode = child.SelectSingleNode(StringTable.Get(-1149623224));
					// All three children are required, and a non-integer index makes ValueAsInt
					// throw.
					yield return new IndexedEntry(nameNode.Value, indexNode.ValueAsInt, valueNode.Value);
				}
				else if (name == StringTable.Get(-1149623278))
				{
					XPathNavigator nameNode = child.SelectSingleNode(StringTable.Get(-1149623208));
					XPathNavigator indexNode = child.SelectSingleNode(StringTable.Get(-1149623210));
					XPathNavigator valueNode = child.SelectSingleNode(StringTable.Get(-1149623224));
					// The only branch that passes owner and settings into a field descriptor.
					yield return new ContextEntry(owner, settings, nameNode.Value, indexNode.ValueAsInt, valueNode.Value);
				}
				else if (name == StringTable.Get(-1149623188))
				{
					yield return new TaggedEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224));
				}
				else if (name == StringTable.Get(-1149623108))
				{
					// Reads three further keys in place of the value key used by most branches.
					yield return new CompositeEntry(ReadValue(child, -1149623208), ReadValue(child, -1149622878), ReadValue(child, -1149622850), ReadValue(child, -1149622899), ReadOptionalCount(child));
				}
				else if (name == StringTable.Get(-1149623159))
				{
					// RangeEntry and AlternateRangeEntry read the same keys and differ only in the
					// type built.
					yield return new RangeEntry(ReadValue(child, -1149623208), ReadValue(child, -1149622906), ReadValue(child, -1149622894), ReadOptionalCount(child));
				}
				else if (name == StringTable.Get(-1149623163))
				{
					yield return new AlternateRangeEntry(ReadValue(child, -1149623208), ReadValue(child, -1149622906), ReadValue(child, -1149622894), ReadOptionalCount(child));
				}
				else if (name == StringTable.Get(-1149623152))
				{
					yield return new CountedValueEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224), ReadOptionalCount(child));
				}
				else if (name == StringTable.Get(-1149623175))
				{
					// The count is required, as in the CountedEntry branch, and this kind is not
					// reported by GetCounts.
					yield return new FixedCountEntry(ReadValue(child, -1149623208), ReadValue(child, -1149623224), child.SelectSingleNode(StringTable.Get(-1149623069)).ValueAsInt);
				}
			}
		}

		/// <summary>
		/// Selects with the key that GetFields compares element names against in its value-optional
		/// branch, and converts start and end the same way GetIntPairs converts its pairs,
		/// FormatException included.
		/// </summary>
		public IEnumerable<KeyValuePair<int, int>> GetRanges()
		{
			foreach (XPathNavigator rangeNode in node.Select(StringTable.Get(-1149623254)))
			{
				if (!CacheEntryReader.IsIncluded(configuration, rangeNode))
					continue;
				int start = int.Parse(configuration.TryLoadIntegerValue(ReadValue(rangeNode, -1149617294)));
				int end = int.Parse(configuration.TryLoadIntegerValue(ReadValue(rangeNode, -1149617330)));
				yield return new KeyValuePair<int, int>(start, end);
			}
		}

		/// <summary>
		/// Definitions receive only the configuration, not owner or settings.
		/// </summary>
		public IEnumerable<IPanelDefinition> GetDefinitions()
		{
			foreach (XPathNavigator definitionNode in node.Select(StringTable.Get(-1149622831)))
			{
				if (!CacheEntryReader.IsIncluded(configuration, definitionNode))
					continue;
				yield return new PanelDefinitionEntry(configuration, definitionNode);
			}
		}

		/// <summary>
		/// The matching child must exist: SelectSingleNode returns null when nothing matches, and
		/// reading Value then throws NullReferenceException; for an element the result is its
		/// concatenated text.
		/// </summary>
		private static string ReadValue(XPathNavigator parent, int keyId)
		{
			return parent.SelectSingleNode(StringTable.Get(keyId)).Value;
		}

		/// <summary>
		/// Unlike ReadValue, a missing count child is allowed and gives 0; a count child whose text
		/// is not an integer still throws from ValueAsInt.
		/// </summary>
		private static int ReadOptionalCount(XPathNavigator parent)
		{
			XPathNavigator countNode = parent.SelectSingleNode(StringTable.Get(-1149623069));
			return countNode == null ? 0 : countNode.ValueAsInt;
		}
	}
}
