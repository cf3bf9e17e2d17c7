/*
 * Holds one scheduled task's definition (its name, metadata, plugin identifier and lists of
 * actions, devices and triggers) and turns its state into display strings. A task is built in one
 * of three ways: empty with defaults, by XmlSerializer through the attributed properties, or from
 * an XML node. In the XML case PluginType is read first so that child actions, devices and
 * triggers can be built against the matching running plugin. Runtime values such as Identifier,
 * ExecutionTime and ExecutionStatus are not serialized, and they feed InternalStatus, StatusString
 * and ExecutionTimeString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using RalroLin.Api;
using UdPluginApi.Framework;
using System.Windows.Forms;
using ZalvaRel.Extensions;


namespace Scheduler.Config
{
	public class TaskData
	{
		/// <summary>
		/// Always held with Kind Utc; see the Date setter.
		/// </summary>
		private DateTime date;

		private DateTime? executionTime;

		private string autoDelete;

		private List<TaskAction> actionList;

		private string author;

		private string description;

		private List<Device> deviceList;

		private string documentation;

		private bool enabled;

		private TaskExecutionStatus executionStatus;

		private int identifier;

		private string name;

		private Guid pluginType;

		private string source;

		private TaskType taskType;

		private List<Trigger> triggerList;

		private string version;

		[XmlIgnore]
		public string AutoDelete
		{
			get
			{
				return autoDelete;
			}
			set
			{
				autoDelete = value;
			}
		}

		/// <summary>
		/// Serialized as a TaskActions element with one Action child per entry; the device and
		/// trigger lists follow the same pattern.
		/// </summary>
		[XmlArrayItem("Action", typeof(TaskAction))]
		[XmlArray(ElementName = "TaskActions")]
		public List<TaskAction> ActionList 
		{
			get
			{
				return actionList;
			}
			set
			{
				actionList = value;
			}
		}

		[XmlElement(ElementName = "Author")]
		public string Author
		{
			get
			{
				return author;
			}
			set
			{
				author = value;
			}
		}

		[XmlElement(ElementName = "Date")]
		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				// SpecifyKind only relabels the value as UTC and does not shift the clock time, so
				// callers must pass a UTC value; 10:00 local stays 10:00 and is then read as 10:00
				// UTC.
				date = DateTime.SpecifyKind(value, DateTimeKind.Utc);
			}
		}

		[XmlElement(ElementName = "Description")]
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		[XmlArrayItem("Device", typeof(Device))]
		[XmlArray(ElementName = "TaskDevices")]
		public List<Device> DeviceList
		{
			get
			{
				return deviceList;
			}
			set
			{
				deviceList = value;
			}
		}

		[XmlElement(ElementName = "Documentation")]
		public string Documentation
		{
			get
			{
				return documentation;
			}
			set
			{
				documentation = value;
			}
		}

		[XmlElement(ElementName = "Enabled")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		[XmlIgnore]
		public DateTime? ExecutionTime
		{
			get
			{
				return executionTime;
			}
			// Null clears the time, which InternalStatus reads as expired for an enabled DateTime
			// task.
			set
			{
				if (value.HasValue)
				{
					executionTime = value.Value;
				}
				else
				{
					executionTime = null;
				}
			}
		}

		[XmlIgnore]
		public TaskExecutionStatus ExecutionStatus
		{
			get
			{
				return executionStatus;
			}
			set
			{
				executionStatus = value;
			}
		}

		[XmlIgnore]
		public string ExecutionTimeString
		{
			get
			{
				// The stored UTC time is shown in local time and formatted by Convert.ToString
				// with the current culture; a missing time shows as a dash.
				if (ExecutionTime.HasValue)
				{
					return Convert.ToString(ExecutionTime.Value.ToLocalTime());
				}
				return "-";
			}
		}

		[XmlIgnore]
		public int Identifier
		{
			get
			{
				return identifier;
			}
			set
			{
				identifier = value;
			}
		}

		[XmlElement(ElementName = "Name")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		[XmlElement(ElementName = "PluginType")]
		public Guid PluginType
		{
			get
			{
				return pluginType;
			}
			set
			{
				pluginType = value;
			}
		}

		[XmlElement(ElementName = "Source")]
		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		[XmlIgnore]
		public string StatusString
		{
			// Execution states win over the configured state: Running, Canceling, Waiting and
			// Starting are reported first, and InternalStatus is consulted only otherwise.
			get
			{
				if (ExecutionStatus == TaskExecutionStatus.Running)
				{
					return LocalizedStrings.StringResource30();
				}
				if (ExecutionStatus == TaskExecutionStatus.Canceling)
				{
					return LocalizedStrings.StringResource27();
				}
				if (ExecutionStatus == TaskExecutionStatus.Waiting)
				{
					return LocalizedStrings.StringResource32();
				}
				if (ExecutionStatus == TaskExecutionStatus.Starting)
				{
					return LocalizedStrings.StringResource31();
				}
				// Reached only for other execution statuses such as None or Active; an enabled
				// DateTime task with no ExecutionTime shows the expired text.
				if (InternalStatus == TaskStatus.Expired)
				{
					return LocalizedStrings.StringResource28();
				}
				if (InternalStatus == TaskStatus.Active)
				{
					return LocalizedStrings.StringResource26();
				}
				if (InternalStatus == TaskStatus.Inactive)
				{
					return LocalizedStrings.StringResource29();
				}
				return string.Empty;
			}
		}

		[XmlElement(ElementName = "TaskType")]
		public TaskType TaskType
		{
			get
			{
				return taskType;
			}
			set
			{
				taskType = value;
			}
		}

		[XmlArrayItem("Trigger", typeof(Trigger))]
		[XmlArray("TaskTriggers")]
		public List<Trigger> TriggerList
		{
			get
			{
				return triggerList;
			}
			set
			{
				triggerList = value;
			}
		}

		[XmlIgnore]
		public string TriggerString
		{
			get
			{
				List<string> list = new List<string>();
				// Tasks started by an incoming panel connection get a single label, and their
				// trigger list is not read.
				if (TaskType == TaskType.IncomingPanelConnection)
				{
					list.Add(LocalizedStrings.StringResource22());
				}
				else
				{
					// One label per enabled trigger, in list order; disabled triggers and unlisted
					// types add nothing, and two Daily triggers give the daily label twice.
					foreach (Trigger triggerList in TriggerList)
					{
						if (!triggerList.Enabled)
						{
							continue;
						}
						switch (triggerList.Type)
						{
							case TriggerType.Daily:
							{
								list.Add(LocalizedStrings.StringResource02());
								break;
							}
							case TriggerType.Monthly:
							{
								list.Add(LocalizedStrings.StringResource23());
								break;
							}
							case TriggerType.OneTime:
							{
								list.Add(LocalizedStrings.StringResource24());
								break;
							}
							case TriggerType.Weekly:
							{
								list.Add(LocalizedStrings.StringResource34());
								break;
							}
						}
					}
				}
				// The labels are joined by ToDelimitedString, and the whole text is lowercased
				// before being passed to FirstToUpper.
				return list.ToDelimitedString().ToLower().FirstToUpper();
			}
		}

		[XmlElement(ElementName = "Version")]
		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		[XmlIgnore]
		public TaskStatus InternalStatus
		{
			// Running comes only from ExecutionStatus; otherwise Enabled chooses between Active
			// and Inactive, except that an enabled DateTime task with no ExecutionTime counts as
			// Expired. A disabled task is Inactive whether or not it has a time.
			get
			{
				if (ExecutionStatus == TaskExecutionStatus.Running)
				{
					return TaskStatus.Running;
				}
				if (Enabled)
				{
					if (!ExecutionTime.HasValue && TaskType == TaskType.DateTime)
					{
						return TaskStatus.Expired;
					}
				}
				if (Enabled)
				{
					return TaskStatus.Active;
				}
				return TaskStatus.Inactive;
			}
		}

		/// <summary>
		/// Used by XmlSerializer; the default Date comes from the machine UTC clock, not from the
		/// environment's current time.
		/// </summary>
		[Obsolete("This default constructor is available only for serialization purposes")]
		public TaskData()
			: this(DateTime.UtcNow)
		{
		}

		/// <summary>
		/// Sets the defaults every other constructor relies on. The three lists start empty so
		/// loading code can Add to them, and the task is enabled, of DateTime type and version 1.0.
		/// Source comes from the WinForms ProductName.
		/// </summary>
		protected TaskData(DateTime date)
		{
			actionList = new List<TaskAction>();
			deviceList = new List<Device>();
			triggerList = new List<Trigger>();
			identifier = 0;
			enabled = true;
			version = "1.0";
			Date = date;
			name = string.Empty;
			taskType = TaskType.DateTime;
			source = Application.ProductName;
			author = string.Empty;
		}

		public TaskData(IRunningPlugins plugins, IUdEnvironmentInfo environmentInfo, XmlNode node)
			: this(environmentInfo.GetCurrentTime())
		{
			// PluginType gets its own first pass because actions, devices and triggers are built
			// with plugins.GetPlugin(PluginType), and that element may come after them in the XML.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name.Equals("PluginType", StringComparison.InvariantCultureIgnoreCase))
				{
					PluginType = new Guid(childNode.InnerText);
				}
			}
			// Names match case-insensitively and unknown elements are ignored. A repeated scalar
			// element overwrites the earlier value, while repeated list elements keep appending.
			// Identifier and the execution fields are never read here.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name.Equals("Author", StringComparison.InvariantCultureIgnoreCase))
				{
					Author = child.InnerText;
					continue;
				}
				if (child.Name.Equals("Date", StringComparison.InvariantCultureIgnoreCase))
				{
					// Parsed with the current culture, converted to UTC, then marked UTC by the
					// setter.
					Date = Convert.ToDateTime(child.InnerText).ToUniversalTime();
					continue;
				}
				if (child.Name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
				{
					Description = child.InnerText;
					continue;
				}
				if (child.Name.Equals("Documentation", StringComparison.InvariantCultureIgnoreCase))
				{
					Documentation = child.InnerText;
					continue;
				}
				if (child.Name.Equals("Enabled", StringComparison.InvariantCultureIgnoreCase))
				{
					// Convert.ToBoolean accepts only true or false text in any letter case and
					// throws otherwise.
					Enabled = Convert.ToBoolean(child.InnerText);
					continue;
				}
				if (child.Name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
				{
					Name = child.InnerText;
					continue;
				}
				if (child.Name.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
				{
					Source = child.InnerText;
					continue;
				}
				if (child.Name.Equals("TaskType", StringComparison.InvariantCultureIgnoreCase))
				{
					// Stored as the enum's integer; the cast applies no range check.
					TaskType = (TaskType)Convert.ToInt32(child.InnerText);
					continue;
				}
				if (child.Name.Equals("Version", StringComparison.InvariantCultureIgnoreCase))
				{
					Version = child.InnerText;
					continue;
				}
				if (child.Name.Equals("TaskActions", StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (XmlNode actionNode in child.ChildNodes)
					{
						TaskAction action = new TaskAction(actionNode, plugins.GetPlugin(PluginType));
						ActionList.Add(action);
					}
					continue;
				}
				if (child.Name.Equals("TaskDevices", StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (XmlNode deviceNode in child.ChildNodes)
					{
						Device device = new Device(plugins.GetPlugin(PluginType), deviceNode);
						DeviceList.Add(device);
					}
					continue;
				}
				if (child.Name.Equals("TaskTriggers", StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (XmlNode triggerNode in child.ChildNodes)
					{
						Trigger trigger = new Trigger(triggerNode, plugins.GetPlugin(PluginType));
						TriggerList.Add(trigger);
					}
				}
			}
		}

		public TaskData(IUdEnvironmentInfo environmentInfo)
			: this(environmentInfo.GetCurrentTime())
		{
		}

		/// <summary>
		/// Builds a new CommandDictionary from the running plugins on every call and asks it to
		/// describe ActionList for this task's plugin type.
		/// </summary>
		public string GetActionString(IRunningPlugins plugins)
		{
			CommandDictionary commandDictionary = new CommandDictionary(plugins);
			return commandDictionary.GetDescriptions(PluginType, ActionList);
		}

		/// <summary>
		/// None gives null rather than an empty string, and a value outside the listed members
		/// throws ArgumentException. Active shares its text with the active label in StatusString.
		/// </summary>
		public static string GetStatusString(TaskExecutionStatus status)
		{
			switch (status)
			{
			case TaskExecutionStatus.None:
				return null;
			case TaskExecutionStatus.Active:
				return LocalizedStrings.StringResource26();
			case TaskExecutionStatus.Canceling:
				return LocalizedStrings.StringResource27();
			case TaskExecutionStatus.Running:
				return LocalizedStrings.StringResource30();
			case TaskExecutionStatus.Starting:
				return LocalizedStrings.StringResource31();
			case TaskExecutionStatus.Waiting:
				return LocalizedStrings.StringResource32();
			default:
				throw new ArgumentException();
			}
		}
	}
}
