/*
 * Reads and writes task lists as XML files. LoadFromFile deserializes a whole Tasks object with
 * XmlSerializer, while Load finds every Task element by XPath and builds each TaskData from its
 * node with the running plugins. Failures inside the try blocks are logged when the log is on and
 * shown in a message box instead of being thrown; the loaders then return what they had built, and
 * SaveToFile returns false.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UdPluginApi.Utilities;
using System.Windows.Forms;
using Scheduler.Config.Properties;
using RalroLin.Api;
using UdPluginApi.Framework;

namespace Scheduler.Config
{
	public class TaskSerializer
	{
		#region LoadFromFile
		static public Tasks LoadFromFile(IUdFailureLog failureLog, string fileName)
		{
			// On failure, this empty Tasks is what the caller receives.
			Tasks newObject = new Tasks();

			try
			{
				var serializer = new XmlSerializer(typeof(Tasks));
				using (var reader = new StreamReader(fileName))
				{
					newObject = (Tasks)serializer.Deserialize(reader);
				}
			} catch (Exception ex)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format(Resources.ErrMessageSerialize, fileName, ex));
				}
				MessageBox.Show(LocalizedStrings.StringResource07() + Environment.NewLine + ex.Message);
			}

			return newObject;
		}	
		#endregion

		public static Tasks Load(IRunningPlugins plugins, IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo, string fileName)
		{
			var newObject = new Tasks();
			try
			{
				var doc = new XmlDocument();
				XmlNodeList taskNodeList;

				try
				{
					doc.Load(fileName);
				} catch (Exception ex)
				{
					if (failureLog.LogOn)
					{
						failureLog.Write(string.Format(Resources.ErrMessageLoadFile, fileName, ex));
					}
					// A load error is logged here and again by the outer catch, which also shows
					// the message.
					throw new Exception(LocalizedStrings.StringResource19());
				}

				try
				{
					taskNodeList = doc.SelectNodes("//Task");
				} catch (System.Xml.XPath.XPathException ex)
				{
					if (failureLog.LogOn)
					{
						failureLog.Write(string.Format(Resources.ErrMessageLoadFile, fileName, ex));
					}
					throw new Exception(LocalizedStrings.StringResource19());
				}

				// "//Task" matches Task elements at any depth. If one node fails, the tasks added
				// before it are still returned.
				foreach (XmlNode taskNode in taskNodeList)
				{
					var task = new TaskData(plugins, environmentInfo, taskNode);
					newObject.Add(task);
				}
			} catch (Exception ex)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format(Resources.ErrMessageLoadFile, fileName, ex));
				}
				MessageBox.Show(LocalizedStrings.StringResource07() + Environment.NewLine + ex.Message);
			}

			return newObject;
		}

		#region SaveToFile
		public Boolean SaveToFile(IUdFailureLog failureLog, string fileName)
		{
			string path = Path.GetDirectoryName(fileName);
			// Directory creation runs outside the try, so its exceptions reach the caller.
			Directory.CreateDirectory(path);

			try
			{
				var serializer = new XmlSerializer(typeof(Tasks));
				using (var writer = new StreamWriter(fileName))
				{
					serializer.Serialize(writer, this);
					// Returning inside the using block disposes the writer, which flushes the file
					// before true is returned.
					return true;
				}
			} catch (Exception ex)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format(Resources.ErrMessageSave, fileName, ex));
				}
				MessageBox.Show(LocalizedStrings.StringResource16() + Environment.NewLine + ex.Message);
				return false;
			}
		}		
		#endregion
	}
}
