/*
 * Runs the Connect add-in through the same calls Outlook makes, against an OutlookStandIn
 * application built for a fresh random profile name. Load calls OnConnection, GetCustomUI for the
 * Explorer ribbon, Ribbon_OnLoad and OnStartupComplete in that order, and returns the ribbon XML.
 * Shutdown calls OnBeginShutdown and then OnDisconnection. Every call goes through Call, which
 * finds a public Connect method by name and argument count and converts arguments to enum values
 * where needed. The assembly attribute runs all test classes one after another, so the static
 * Globals fields the host resets are never shared between tests running at the same time.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using OLToolbox;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookToolbox.Tests
{
    /// <summary>
    /// Drives the add-in as Outlook does: late-bound calls on Connect with the stand-in Outlook.
    /// Removes the profile's options from the registry when disposed.
    /// </summary>
    sealed class AddinHost : IDisposable
    {
        public readonly OutlookStandIn.Application App;
        public readonly Connect Addin = new Connect();
        public readonly string Profile;
        Array m_custom = new object[0];

        public AddinHost(string sVersion = "16.0.0.1", params string[] arInboxes)
        {
            // A new GUID for each host gives each test its own profile, and so its own options
            // subkey, which Dispose deletes.
            Profile = "Test." + Guid.NewGuid().ToString("N");
            App = new OutlookStandIn.Application(Profile, sVersion, arInboxes.Length == 0 ? new[] { "Inbox" } : arInboxes);
            // Sets the private static m_nOutlookVersion of Globals back to 0 before each host
            // loads; the older-version tests expect the schema of the version passed here.
            typeof(Globals).GetField("m_nOutlookVersion", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        }

        public string Load()
        {
            Call("OnConnection", App, 1 /*ext_cm_Startup*/, null, m_custom);
            string sXml = (string)Call("GetCustomUI", "Microsoft.Outlook.Explorer");
            Call("Ribbon_OnLoad", new OutlookStandIn.RibbonUI());
            Call("OnStartupComplete", m_custom);
            return sXml;
        }

        public void Shutdown()
        {
            Call("OnBeginShutdown", m_custom);
            Call("OnDisconnection", 0 /*ext_dm_HostShutdown*/, m_custom);
        }

        public object Control(string sCallback, string sId)
        {
            return Call(sCallback, new OutlookStandIn.RibbonControl(sId));
        }

        public object Call(string sName, params object[] args)
        {
            // First takes the first public instance method with this name and argument count, so
            // overloads that differ only in parameter types are not told apart; when nothing
            // matches, it throws.
            var method = typeof(Connect).GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .First(mi => mi.Name == sName && mi.GetParameters().Length == args.Length);
            var parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
                // An int passed for an enum parameter, including one passed by ref, is converted
                // with Enum.ToObject to that enum type; for example, 1 for OnConnection's connect
                // mode. The args array is changed in place.
                if (type.IsEnum)
                    args[i] = Enum.ToObject(type, args[i]);
            }
            return method.Invoke(Addin, args);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Globals.Options.RegPath + @"\" + Profile, false);
        }
    }
}
