using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BraleNix.Utilities
{    
    /// <summary>
    /// Supported serializer.
    /// </summary>
    public static class Serializer
    {
        //************************************************************************
        /// <summary>
        /// Deserializes a device data tree from the binary format.
        /// </summary>
        /// <returns>A device data report.</returns>
        public static object DeserializeData(string fullPath)
        {
            try
            {
                using (var stream = File.Open(fullPath, FileMode.Open))
                {
                    BinaryFormatter data = new BinaryFormatter();
                    // The binder limits which types the stream may create before any object in it
                    // is built.
                    data.Binder = new RestrictedBinder();

                    return data.Deserialize(stream);
                }
            }
            catch (Exception /* Could be ignored due to retry capability. */)
            {
                // Every failure returns null, including a missing file, a locked file or a
                // rejected type.
                return null;
            }
        }

        //************************************************************************
        /// <summary>
        /// Serializes a device data tree the binary format.
        /// </summary>
        public static void SerializeData(object deviceDataList, string fileName)
        {
            try
            {
                // FileMode.Create truncates any existing file first. A failure part way through is
                // passed on to the caller and can leave a partial file behind.
                using (var stream = File.Open(fileName, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();

                    bf.Serialize(stream, deviceDataList);
                }
            }
            catch (Exception /* Passed on to the caller, which may retry. */)
            {
                throw;
            }
        }

        /// <summary>
        /// Restricts the deserialized types to the program's own data and basic framework types.
        /// </summary>
        private sealed class RestrictedBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // An unresolvable name is refused the same way as a disallowed one.
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("The type is not allowed: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Delegate types are refused even when they come from the program's own
                // assemblies.
                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;

                var assembly = type.Assembly.GetName().Name;
                if (assembly.StartsWith("BraleNix", StringComparison.Ordinal) || assembly.StartsWith("Ud", StringComparison.Ordinal))
                    return true;

                // Apart from the assembly prefixes above, only mscorlib types in the listed
                // namespaces pass. DelegateSerializationHolder is refused because it lives in the
                // System namespace.
                if (assembly != "mscorlib" || type.FullName == "System.DelegateSerializationHolder")
                    return false;

                var space = type.Namespace;
                return space == "System" || space == "System.Collections" || space == "System.Collections.Generic"
                    || space == "System.Collections.ObjectModel" || space == "System.Globalization";
            }
        }
    }
}
