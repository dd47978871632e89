// Stand-in for the Google Analytics client, which cannot reach its service here: it builds each
// event's Measurement Protocol payload as the client would post it, and writes it to the log
// instead of posting. SkipPosting4Debug is honoured: nothing is written then.
using System;
using System.Diagnostics;
using System.Threading;
using JaldaRel.IO;
using Microsoft.Win32;

namespace JaldaRel
{
    internal class GoogleAnalytics
    {
        const string MODULENAME = "GoogleAnalytics";

        public class CEvent
        {
            public readonly string Payload;

            public CEvent(string tid, string cid, string category, string action, string label)
                : this(tid, cid, category, action, label, null)
            {
            }

            public CEvent(string tid, string cid, string category, string action, string label, int value)
                : this(tid, cid, category, action, label, (int?)value)
            {
            }

            CEvent(string tid, string cid, string category, string action, string label, int? value)
            {
                Payload = string.Format("v=1&tid={0}&cid={1}&t=event&ec={2}&ea={3}&el={4}",
                    Uri.EscapeDataString(tid ?? ""), Uri.EscapeDataString(cid ?? ""), Uri.EscapeDataString(category ?? ""),
                    Uri.EscapeDataString(action ?? ""), Uri.EscapeDataString(label ?? ""));
                if (value != null)
                    Payload += "&ev=" + value.Value;
            }
        }

        public string TID { get; private set; }
        public string CID { get; private set; }
        public string ProductVersion { get; private set; }
        protected Log Log { get; private set; }

        public virtual bool SkipPosting4Debug { get { return false; } }

        public GoogleAnalytics(string sTID, string sAssemblyLocation, string sCompany, string sProduct, Log log)
        {
            TID = sTID;
            Log = log;
            ProductVersion = FileVersionInfo.GetVersionInfo(sAssemblyLocation).ProductVersion;
            using (var rk = Registry.CurrentUser.OpenSubKey(@"Software\" + sCompany + @"\" + sProduct))
                CID = rk == null ? null : rk.GetValue("GUID") as string;
            if (string.IsNullOrEmpty(CID))
                CID = Guid.NewGuid().ToString();
        }

        public bool PostEvent(CEvent ev, bool bMultiThread)
        {
            if (SkipPosting4Debug)
                return false;

            if (bMultiThread)
                ThreadPool.QueueUserWorkItem(state => Post(ev));
            else
                Post(ev);
            return true;
        }

        void Post(CEvent ev)
        {
            Log.Info1(MODULENAME + ".PostEvent", ev.Payload);
        }
    }
}
