/*
 * Resolves editor or converter types by name and creates instances of them. A name is looked up
 * first in a private copy of the given table, and names the table lacks fall back to Type.GetType.
 */
using System;
using System.Collections.Generic;

namespace ZalvaRel.Configuration
{
	public sealed class TypeEditorClass
	{
		private readonly IServiceProvider serviceProvider;
		private readonly IDictionary<string, Type> typeEditorList;

		public TypeEditorClass(IDictionary<string, Type> typeEditorListParam, IServiceProvider serviceProvider)
		{
			// Copying means later changes to the caller's dictionary aren't seen; the copy uses
			// the default string comparer, whatever comparer the source used.
			this.typeEditorList = new Dictionary<string, Type>(typeEditorListParam);
			this.serviceProvider = serviceProvider;
		}

		internal object GetEditor(string typeName)
		{
			var foundType = this.GetEditorType(typeName);
			// An instance comes from the service provider when one is set and it returns non-null
			// for the type; otherwise Activator.CreateInstance builds a new one, which needs a
			// public parameterless constructor. An unknown name yields null.
			return foundType == null
			       	? null
			       	: this.serviceProvider?.GetService(foundType) ?? Activator.CreateInstance(foundType);
		}

		internal Type GetEditorType(string typeName)
		{
			Type found;
			if (!this.typeEditorList.TryGetValue(typeName, out found))
			{
				// Type.GetType returns null for a name it can't resolve, and GetEditor then
				// returns null as well.
				return Type.GetType(typeName);
			}
			return found;
		}
	}
}
