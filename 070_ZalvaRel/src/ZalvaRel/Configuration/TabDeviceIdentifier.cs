/*
 * Identifies a device on a tab of a tree node by value, so it can key dictionaries and sets. It
 * serves both as its own value (IEquatable) and as a comparer for other instances
 * (IEqualityComparer), and both paths end in the same three-field comparison.
 */
using System;
using System.Collections.Generic;

namespace ZalvaRel.Configuration
{
	public sealed class TabDeviceIdentifier : IEquatable<TabDeviceIdentifier>, IEqualityComparer<TabDeviceIdentifier>
	{
		private readonly string treeNode;

		private readonly string tabName;

		private readonly int deviceId;

		public TabDeviceIdentifier(string treeNode, string tabName, int deviceId)
		{
			this.treeNode = treeNode;
			this.tabName = tabName;
			this.deviceId = deviceId;
		}

		public bool Equals(TabDeviceIdentifier other)
		{
			// The static String.Equals is ordinal and case-sensitive, so two ids match only when
			// the device id and both names match exactly.
			return this.deviceId == other.deviceId && String.Equals(this.treeNode, other.treeNode) && String.Equals(this.tabName, other.tabName);
		}

		public bool Equals(TabDeviceIdentifier x, TabDeviceIdentifier y)
		{
			return ReferenceEquals(x, y) || x != null && y != null && x.Equals(y);
		}

		public int GetHashCode(TabDeviceIdentifier obj)
		{
			return obj.GetHashCode();
		}

		public override int GetHashCode()
		{
			// Mixes all three fields, so equal ids hash equally; e.g. deviceId 3, a treeNode hash
			// of 10 and a tabName hash of 4 give (3 + 10) * (4 + 1) = 65.
			return (this.deviceId + this.treeNode.GetHashCode()) * (this.tabName.GetHashCode() + 1);
		}

		public override bool Equals(object obj)
		{
			var otherValue = obj as TabDeviceIdentifier;
			return otherValue != null && this.Equals(otherValue);
		}
	}
}
