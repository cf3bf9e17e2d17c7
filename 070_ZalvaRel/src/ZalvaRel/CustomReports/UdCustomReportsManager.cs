/*
 * Finds a report program by identifier in the map document returned by the provider and wraps the
 * matching map element in a CustomReportProgram, or returns null when no map has that Id. The
 * document is cached through a weak reference, so it can be collected and reloaded. The re-check
 * inside the lock lets only one of several concurrent misses call LoadPrograms.
 */
using System;
using System.Xml.XPath;
using UdPluginApi.Utilities;

namespace ZalvaRel.CustomReports {
	public sealed class UdCustomReportsManager {
		private readonly IUdFailureLog fail;
		private readonly IUdCustomReportsProvider provider;
		private readonly WeakReference programMapCache = new WeakReference(null);

		public UdCustomReportsManager(IUdFailureLog failureLog, IUdCustomReportsProvider provider) {
			this.fail = failureLog;
			this.provider = provider;
		}

		public IUdCustomReportProgram LoadProgram(string identifier) {
			XPathNavigator programElement = GetProgramElement(identifier);
			if (programElement == null) {
				return null;
			}

			return new CustomReportProgram(fail, this.provider, programElement);
		}

		private XPathNavigator GetProgramElement(string id) {
			XPathDocument cache = programMapCache.Target as XPathDocument;
			if(cache == null) {
				lock(programMapCache) {
					cache = programMapCache.Target as XPathDocument;
					if(cache == null) {
						cache = provider.LoadPrograms();
						programMapCache.Target = cache;
					}
				}
			}

			XPathNavigator xpathNavigator = cache.CreateNavigator();
			// No namespace manager is available here, so the query matches elements by local name.
			XPathNodeIterator iterator = xpathNavigator.Select("/*[local-name()='uapc-package']/*[local-name()='technical-schemas']/*[local-name()='map']/@Id");
			while(iterator.MoveNext()) {
				xpathNavigator = iterator.Current;
				if(StringComparer.Ordinal.Equals(xpathNavigator.Value, id)) {
					xpathNavigator = xpathNavigator.Clone();
					// Moves from the matched Id attribute to the map element that owns it, which
					// is what gets returned.
					if(xpathNavigator.MoveToParent()) {
						return xpathNavigator;
					}
				}
			}

			return null;
		}
	}
}
