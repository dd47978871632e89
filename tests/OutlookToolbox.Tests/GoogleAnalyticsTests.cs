/*
 * Swaps the private static log in Globals for one that records each line, posts a product login
 * event synchronously, and looks for the line the analytics client logs. The constructor saves the
 * old log. Dispose puts it back and deletes the PostEvents2GoogleAnalytics registry value the test
 * set to false, so later tests see the default again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JaldaRel.IO;
using OLToolbox;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class GoogleAnalyticsTests : IDisposable
    {
        class CapturingLog : Log
        {
            public readonly List<string> Lines = new List<string>();

            public CapturingLog() : base(null, "braveBex", "OutlookToolbox.Tests", null, EMode.None) { }

            /// <summary>
            /// Keeps each message with its source prefix in front. When args is null, the format
            /// string is stored as it is, without formatting.
            /// </summary>
            protected override void log(string sFrom, EType nType, ELevel nLevel, int? pnErrNo, string sDescFormat, params object[] args)
            {
                Lines.Add(sFrom + ": " + (args == null ? sDescFormat : string.Format(sDescFormat, args)));
            }
        }

        readonly FieldInfo m_fieldLog = typeof(Globals).GetField("m_oLog", BindingFlags.Static | BindingFlags.NonPublic);
        readonly object m_oldLog;
        readonly CapturingLog m_log = new CapturingLog();

        public GoogleAnalyticsTests()
        {
            m_oldLog = m_fieldLog.GetValue(null);
            m_fieldLog.SetValue(null, m_log);
        }

        public void Dispose()
        {
            m_fieldLog.SetValue(null, m_oldLog);
            using (var rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Globals.Options.RegPath, true))
                rk?.DeleteValue("PostEvents2GoogleAnalytics", false);
        }

        [Fact]
        public void ProductLoginEvent_ReachesTheAnalyticsClientUnlessPostingIsOff()
        {
            var ga = new GoogleAnalyticsEx(typeof(Globals).Assembly.Location);

            // Passes bMultiThread: false, so the logged line can be checked right after the call
            // returns.
            ga.PostProductEvent(EProduct.Sync2, GoogleAnalyticsEx.EProductAction.Login, bMultiThread: false);

            // Only the start and the end of the line are checked; the cid value between them is
            // not.
            Assert.Contains(m_log.Lines, s => s.StartsWith("GoogleAnalytics.PostEvent: v=1&tid=UA-00000000-0&cid=")
                && s.EndsWith("&t=event&ec=braveBex%20Product&ea=Login&el=Sync2"));

            m_log.Lines.Clear();
            Globals.Options.PostEvents2GoogleAnalytics = false;
            ga.PostProductEvent(EProduct.Sync2, GoogleAnalyticsEx.EProductAction.Login, bMultiThread: false);
            Assert.Empty(m_log.Lines);
        }
    }
}
