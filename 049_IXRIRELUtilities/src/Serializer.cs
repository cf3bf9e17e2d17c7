/*
 * Saves an object graph to a file with BinaryFormatter, creating or overwriting the file, and
 * loads a graph back. Save errors reach the caller unchanged, while any load error yields null.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXRIREL.Utilities
{
    public static class Serializer
    {
        #region Public methods

        public static void SerializeData(object deviceDataList, String fileName)
        {
            try
            {
                using (System.IO.Stream stream = System.IO.File.Open(fileName, System.IO.FileMode.Create))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, deviceDataList);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static object DeserializeData(String fullPath)
        {
            try
            {
                using (Stream stream = File.Open(fullPath, FileMode.Open))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    return formatter.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                // A missing file, a format error and a type that no longer deserializes all give
                // the same null.
                return null;
            }
        }
        #endregion
    }
}
