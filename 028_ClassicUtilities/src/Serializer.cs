/*
 * Saves an object graph to a file and loads it back with BinaryFormatter, and the using block
 * closes the file in both directions.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Classic.Utilities
{
    public static class Serializer
    {
        public static object DeserializeData(string fullPath)
        {
            IFormatter formatter;
            Stream stream;
            try
            {
                using (stream = File.Open(fullPath, FileMode.Open))
                {
                    formatter = new BinaryFormatter();
                    return (formatter.Deserialize(stream));
                }
            }
            catch (Exception)
            {
                // Every failure, including a missing file or an unreadable stream, becomes null,
                // which callers cannot tell apart from a stored null.
                return null;
            }
        }
        public static void SerializeData(object deviceDataList, string fileName)
        {
            IFormatter formatter;
            Stream stream;
            try
            {
                // FileMode.Create overwrites an existing file; a failure is rethrown to the
                // caller.
                using (stream = File.Open(fileName, FileMode.Create))
                {
                    formatter = new BinaryFormatter();
                    formatter.Serialize(stream, deviceDataList);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
