using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using UdPluginApi.Utilities;

namespace ZalvaRel
{
  /// <summary>
  /// Small helpers shared by the framework and the plug-ins.
  /// </summary>
  public static class Utilities
  {
    /// <summary>
    /// Runs the callback on a thread-pool thread; a failure is written to the log under the
    /// operation's name instead of ending the process.
    /// </summary>
    public static void FireAndForget(IUdFailureLog failureLog, string operation, WaitCallback callback, object state)
    {
      ThreadPool.QueueUserWorkItem(callbackState =>
      {
        try
        {
          callback(callbackState);
        }
        catch (Exception ex)
        {
          if (failureLog != null && failureLog.LogOn)
            failureLog.Write(string.Format("{0} failed: {1}", operation, ex));
        }
      }, state);
    }

    /// <summary>
    /// Runs the task to its end on the thread pool and returns its result; a failure is logged
    /// (when a log is given) and gives the default value.
    /// </summary>
    public static T FromTask<T>(Func<Task<T>> task, IUdFailureLog failureLog)
    {
      try
      {
        return Task.Run(task).GetAwaiter().GetResult();
      }
      catch (Exception ex)
      {
        if (failureLog != null && failureLog.LogOn)
          failureLog.Write(string.Format("Task failed: {0}", ex));
        return default(T);
      }
    }

    public static void FromTask(Func<Task> task, IUdFailureLog failureLog)
    {
      try
      {
        Task.Run(task).GetAwaiter().GetResult();
      }
      catch (Exception ex)
      {
        if (failureLog != null && failureLog.LogOn)
          failureLog.Write(string.Format("Task failed: {0}", ex));
      }
    }

    /// <summary>
    /// A serializable object as bytes, for passing it as a command argument.
    /// </summary>
    public static byte[] ObjectToByteArray(object value)
    {
      using (var stream = new MemoryStream())
      {
        new BinaryFormatter().Serialize(stream, value);
        return stream.ToArray();
      }
    }

    public static object ByteArrayToObject(byte[] bytes)
    {
      using (var stream = new MemoryStream(bytes))
      {
        return new BinaryFormatter().Deserialize(stream);
      }
    }

    /// <summary>
    /// A device's connection parameters as stored in the database: UTF-8 text. Null stays null.
    /// </summary>
    public static byte[] EncodeStringParameters(string parameters)
    {
      return parameters == null ? null : Encoding.UTF8.GetBytes(parameters);
    }

    public static string DecodeStringParameters(byte[] buffer, int offset, int length)
    {
      return Encoding.UTF8.GetString(buffer, offset, length);
    }

    /// <summary>
    /// What a report element is matched by between two reports: its element name and its name
    /// attribute.
    /// </summary>
    public static string GetName(XElement element)
    {
      XAttribute name = element.Attribute("name");
      return element.Name.LocalName + ":" + (name == null ? string.Empty : name.Value);
    }

    /// <summary>
    /// As GetName, within the elements of the given kind (for example "Timeline").
    /// </summary>
    public static string GetName(XElement element, string kind)
    {
      return kind + "/" + GetName(element);
    }
  }
}
