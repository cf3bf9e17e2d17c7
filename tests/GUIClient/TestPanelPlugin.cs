using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using ConfigurationConfig.Customers;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

namespace Tests.GUIClient
{
    /// <summary>
    /// Serves the interfaces it is made for, records each call by name and answers from the given
    /// function (a value type's default, or null, where it gives none).
    /// </summary>
    internal sealed class Fake : RealProxy, IRemotingTypeInfo
    {
        private readonly Type[] served;
        private readonly Func<string, object[], object> answer;
        private readonly List<string> calls;

        private Fake(Type[] served, Func<string, object[], object> answer, List<string> calls) : base(served[0])
        {
            this.served = served;
            this.answer = answer;
            this.calls = calls;
        }

        internal static object Create(Func<string, object[], object> answer, List<string> calls, params Type[] served)
        {
            return new Fake(served, answer, calls).GetTransparentProxy();
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o) => fromType == typeof(object) || served.Any(fromType.IsAssignableFrom);

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            object[] arguments = call.Args;
            object result;
            if (method.DeclaringType == typeof(object))
            {
                result = method.Name == nameof(GetHashCode) ? RuntimeHelpers.GetHashCode(this)
                       : method.Name == nameof(Equals) ? (object)ReferenceEquals(GetTransparentProxy(), arguments[0])
                       : "Fake " + served[0].Name;
            }
            else
            {
                lock (calls) calls.Add(method.Name);
                result = answer(method.Name, arguments);
            }
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
            {
                result = Activator.CreateInstance(method.ReturnType);
            }
            else if (result == null && method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                result = Array.CreateInstance(method.ReturnType.GetGenericArguments()[0], 0);
            }
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type.IsByRef && arguments[i] == null && type.GetElementType().IsValueType)
                {
                    arguments[i] = Activator.CreateInstance(type.GetElementType());
                }
            }
            return new ReturnMessage(result, arguments, arguments.Length, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// A panel plug-in as the GUI client hosts it: made over 069's plug-in services (PluginDataLoader
    /// makes a scanned plug-in the same way) and registered with the running plug-ins. Its own
    /// services record their calls; its panels are the application database's devices of its type.
    /// 069's own device check (IUdDeviceExists) reads by hidden SQL, so the plug-in answers it itself.
    /// </summary>
    internal sealed class TestPanelPlugin : IServiceProvider
    {
        internal const int Identifier = 1;
        internal static readonly Guid Type = new Guid("5b1a4c7e-2f0d-4e59-9c3b-8d7e6f5a4b31");

        private readonly IServiceProvider host;
        private readonly Dictionary<Type, object> own = new Dictionary<Type, object>();

        internal readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Answers a call of the plug-in's services by its method's name; null keeps the default.
        /// </summary>
        internal Func<string, object[], object> Answer = (method, arguments) => null;

        private TestPanelPlugin(IServiceProvider host, ApplicationDatabase database)
        {
            this.host = host;
            Func<string, object[], object> answer = (method, arguments) =>
            {
                object given = Answer(method, arguments);
                if (given != null) return given;
                switch (method)
                {
                    case nameof(IUdPluginInfo.GetDisplayName): return "Test panels";
                    case nameof(IUdActivator.GetCommandsInfo): return new IUdCommandInfo[0];
                    case nameof(IUdResourceDataProvider.Get): return new Bitmap(16, 16);
                    case nameof(IUdActivator.CreateInstance): return Fake.Create(Answer, Calls, typeof(IUdDeviceEvents));
                    case nameof(IUdDeviceExists.Test): return Convert.ToInt32(database.Scalar("SELECT COUNT(*) FROM [UD].[DEVICES] WHERE [TYPE] = " + Identifier + " AND [ID] = " + (int)arguments[0])) == 1;
                    case nameof(IUdGuiProvider.GetView): return new System.Windows.Forms.Panel();
                    case nameof(IUdGuiProvider.GetSupportedGuiTypes): return new[] { UdGuiType.Gui };
                    case nameof(IUdActivator.Configure): return arguments.Length > 1 ? arguments[1] : null;
                    case nameof(IUdExportManager.GetExportFileFilters):
                    case nameof(IUdExportManager.GetExportBackupFileFilters): return new[] { (IUdManagerFormatInfo)Fake.Create(NativeFormat, Calls, typeof(IUdManagerFormatInfo)) };
                    case nameof(IUdExportManager.Export):
                    case nameof(IUdExportManager.ExportBackup): ((System.IO.Stream)arguments[arguments.Length - 2]).WriteByte(42); return null;
                    default: return null;
                }
            };
            foreach (Type service in new[] { typeof(IUdPluginInfo), typeof(IUdActivator), typeof(IUdManager), typeof(IUdGuiProvider), typeof(IUdResourceDataProvider), typeof(IUdDeviceExists), typeof(IUdExportManager) })
            {
                own[service] = Fake.Create(answer, Calls, service);
            }
        }

        /// <summary>
        /// The plug-in's one file format, its native one (*.tpf).
        /// </summary>
        private static object NativeFormat(string property, object[] arguments)
        {
            switch (property)
            {
                case "get_FormatIdentifier": return new Guid("0a4e9c1b-6d3f-4b27-8e51-2c7f9d0b3a64");
                case "get_Native": return true;
                case "get_Description": return "Test panel file";
                case "get_Filter": return "Test panel file (*.tpf)|*.tpf";
                default: return null;
            }
        }

        object IServiceProvider.GetService(Type serviceType) => own.TryGetValue(serviceType, out object service) ? service : host.GetService(serviceType);

        /// <summary>
        /// Adds the plug-in to the database (its PLUGINS row) and to the client's running plug-ins.
        /// </summary>
        internal static TestPanelPlugin Register(IServiceProvider appServices, ApplicationDatabase database)
        {
            database.Execute("INSERT INTO [UD].[PLUGINS] ([ID], [CLASS], [VERSION], [CONTEXT], [DBNAME]) VALUES (" + Identifier + ", '" + Type + "', '1.0', 'AlarmSuite', 'AlarmSuite')");
            Assembly ralroLin = typeof(IAppType).Assembly;
            Type providerType = ralroLin.GetType("RalroLin.Tools.PluginServiceProvider", true);
            object provider = Activator.CreateInstance(providerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { appServices, "AlarmSuite" }, null);
            var plugin = new TestPanelPlugin((IServiceProvider)provider, database);
            var data = new PluginData(plugin, Type, UdCommunicationType.Direct, Guid.Empty, Identifier, "AlarmSuite");
            providerType.GetMethod("SetPluginData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, new object[] { data });
            Type registry = ralroLin.GetType("IPluginRegistry", true);
            registry.GetMethod("AddPlugin").Invoke(appServices.GetService(registry), new object[] { data });
            return plugin;
        }

        /// <summary>
        /// Adds a panel of the plug-in's type to the database, on a site of a customer, and answers
        /// its identifier; its site is assigned through SiteData.
        /// </summary>
        internal static int AddPanel(ApplicationDatabase database, string name)
        {
            database.Execute("INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (" + Identifier + ", N'" + name + "')");
            int panel = Convert.ToInt32(database.Scalar("SELECT MAX([ID]) FROM [UD].[DEVICES]"));
            int site = new SiteData { Name = "North gate" }.Store(database, CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "ACME" }));
            SiteData.AddPanelSiteAssigment(database, panel, site);
            return panel;
        }
    }
}
