using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Builds enum types from configuration streams into a dynamic assembly, shared by all
	/// instances with the same inputs.
	/// </summary>
	public class TypeMaker
	{
		private static readonly IDictionary<Guid,Assembly> assemblyCache = new Dictionary<Guid,Assembly>();

		// The type names of the Classic DGP sensor editor (025 DGPSensor_PID): its sensor type and the sub-types of each.
		public const string CN_TYPE_DGP_Panel_Type1 = "DGP_Panel_Type1";
		public const string CN_TYPE_DGP_Panel_Type2 = "DGP_Panel_Type2";
		public const string CN_TYPE_DGP_Panel_Type3 = "DGP_Panel_Type3";
		public const string CN_TYPE_DGP_Panel_Type4 = "DGP_Panel_Type4";
		public const string CN_TYPE_DGP_Panel_Type5 = "DGP_Panel_Type5";
		public const string CN_TYPE_DGP_Panel_Type6 = "DGP_Panel_Type6";
		public const string CN_TYPE_DGP_Panel_Type7 = "DGP_Panel_Type7";
		public const string CN_TYPE_DGP_SENSORTYPE = "DGP_SensorType";

		private readonly Assembly assembly;

		public TypeMaker
		(
			IUdFailureLog failureLog,
			XmlLocationParser locationParser,
			ILoaderContext loaderContext,
			GetTextDelegate getTextFunParam,
			string nameSpace,
			params Stream[] dataStreams
		)
		{
			var typeDeclarationList = new List<XmlConfigLoader>(dataStreams.Length);
			// The parser guid and context hash come first, then one hash per stream, so stream
			// order changes the key.
			var hashes = new List<Guid>(dataStreams.Length + 1);
			hashes.Add(locationParser.GetGuid());
			hashes.Add(loaderContext.GetGuidHash());
			foreach (var stream in dataStreams)
			{
				var configLoader = new XmlConfigLoader(failureLog, stream, loaderContext, locationParser, getTextFunParam, nameSpace);
				typeDeclarationList.Add(configLoader);
				hashes.Add(configLoader.Hash());
			}
			var aggregateHash = UdHash.CalculateAggregateHash(hashes.ToArray());
			// The cache is static and shared by threads; lookup and build happen under one lock so
			// the same inputs are never built twice.
			lock(assemblyCache)
			{
				if (assemblyCache.TryGetValue(aggregateHash,out assembly)) return;

				var pluginAssemblyName = new AssemblyName(StringTable.mp(-649234479));
				var aggregateAssembly = AppDomain.CurrentDomain.DefineDynamicAssembly(pluginAssemblyName, AssemblyBuilderAccess.Run);
				var udBuilderModule = aggregateAssembly.DefineDynamicModule(StringTable.mp(-649234458));
				foreach (var parser in typeDeclarationList)
				{
					string typeName;
					string[] values;
					int[] codes;
					while (parser.TryGetEntries(out typeName, out values, out codes))
					{
						// The first definition of a type name wins; later duplicates are skipped.
						if (udBuilderModule.GetType(typeName) != null) continue;
						if (values == null || codes == null) continue;
						// Entries with more names than codes are skipped; extra codes are ignored.
						if (values.Length > codes.Length) continue;
						var enumBuilder = udBuilderModule.DefineEnum(typeName, TypeAttributes.Public, typeof (int));
						for (int i = 0; i < values.Length; i++)
						{
							// A literal comma is swapped for a look-alike character so enum text
							// with commas is not split as a flags list.
							var propValueName = values[i].Replace(',', '‚');
							enumBuilder.DefineLiteral(propValueName, codes[i]);
						}
						enumBuilder.CreateType();
					}
				}
				assemblyCache.Add(aggregateHash,aggregateAssembly);
				assembly = aggregateAssembly;
			}
		}


		/// <summary>
		/// The name a table or type is known by in the definitions: the enum member's name.
		/// </summary>
		public static string GetName(Enum table)
		{
			return table.ToString();
		}

		public Type GetDefType(string sTypeName)
		{
			// An empty name gives null; a null name throws.
			return sTypeName.Length <= 0
			       	? null
			       	: assembly.GetType(sTypeName);
		}

		/// <summary>
		/// The given name when the definitions define a type by it, else null (036's FunctionTypeEditor hands
		/// it to its dialog, which looks up its enum types only by the names it returns).
		/// </summary>
		public string GetMethod(string sTypeName)
		{
			return assembly.GetType(sTypeName) != null ? sTypeName : null;
		}
	}
}
