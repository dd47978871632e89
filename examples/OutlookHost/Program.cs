// Does Outlook's part for the add-in: creates the stand-in Outlook and the add-in's Connect,
// and calls what Outlook calls, in Outlook's order. Like Outlook, it calls the add-in late-bound,
// by member name (the interop types are embedded in the add-in and not visible from here).
// Usage: OutlookHost.exe [profile] [outlook version] [inbox folder name ...]
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using OLToolbox;
using OutlookStandIn;

namespace OutlookHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string sProfile = args.Length > 0 ? args[0] : "Outlook";
            string sVersion = args.Length > 1 ? args[1] : "16.0.0.17328";
            string[] arInboxes = args.Length > 2 ? args.Skip(2).ToArray() : new[] { "Inbox" };

            var app = new OutlookStandIn.Application(sProfile, sVersion, arInboxes);
            var addin = new Connect();
            Array custom = new object[0];
            const int ext_cm_Startup = 1, ext_dm_HostShutdown = 0;

            Call(addin, "OnConnection", app, ext_cm_Startup, null, custom);

            string sXml = (string)Call(addin, "GetCustomUI", "Microsoft.Outlook.Explorer");
            Console.WriteLine(sXml);

            Call(addin, "Ribbon_OnLoad", new RibbonUI());
            Call(addin, "OnStartupComplete", custom);

            foreach (Match m in Regex.Matches(sXml, "<(group|button) id\\s*=\"([^\"]+)\""))
            {
                var control = new RibbonControl(m.Groups[2].Value);
                Console.WriteLine("{0,-30} label=\"{1}\" screentip=\"{2}\" visible={3} enabled={4}",
                    control.Id, Call(addin, "Control_GetLabel", control),
                    m.Groups[1].Value == "button" ? Call(addin, "Button_GetScreentip", control) : "",
                    Call(addin, "Control_GetVisible", control), Call(addin, "Control_GetEnabled", control));
            }

            Console.WriteLine("Button_Action OLToolbox.btnUnifiedInboxM");
            Call(addin, "Button_Action", new RibbonControl("OLToolbox.btnUnifiedInboxM"));

            Call(addin, "OnBeginShutdown", custom);
            Call(addin, "OnDisconnection", ext_dm_HostShutdown, custom);
            Console.WriteLine("done");
            return 0;
        }

        /// <summary>Calls the add-in's public member by name, as Outlook does through IDispatch.</summary>
        static object Call(object target, string sName, params object[] args)
        {
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .First(mi => mi.Name == sName && mi.GetParameters().Length == args.Length);
            var parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
                if (type.IsEnum)
                    args[i] = Enum.ToObject(type, args[i]);
            }
            return method.Invoke(target, args);
        }
    }
}
