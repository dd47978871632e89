using System;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace JaldaRel
{
    /// <summary>
    /// Opens Outlook's own dialogs in the running Outlook, by their ribbon command ids (idMso).
    /// </summary>
    internal static class OutlookDialog
    {
        /// <summary>
        /// Each member name is sent as the idMso through ToString(), so renaming a member changes
        /// the command that runs.
        /// </summary>
        public enum ID
        {
            ComAddInsDialog,
            DataFileManagement
        }

        /// <summary>
        /// Runs the idMso in the active explorer of the running Outlook. FALSE when Outlook is not running
        /// or has no explorer.
        /// </summary>
        public static bool ExecuteMso(ID id)
        {
            Outlook.Application app = null;
            Outlook.Explorer explorer = null;
            Microsoft.Office.Core.CommandBars commandBars = null;

            try
            {
                // This only attaches to an Outlook that is already running. If none is running it
                // throws, and the catch turns that into false.
                app = (Outlook.Application)Marshal.GetActiveObject("Outlook.Application");
                explorer = app.ActiveExplorer();
                if (explorer == null)
                    return false;

                commandBars = explorer.CommandBars;
                // An idMso that Outlook does not know throws here and also ends as false.
                commandBars.ExecuteMso(id.ToString());
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // This releases the wrappers in the reverse order they were obtained, on every
                // path, so this process holds no references to Outlook's objects afterwards.
                foreach (var o in new object[] { commandBars, explorer, app })
                    if (o != null && Marshal.IsComObject(o))
                        Marshal.ReleaseComObject(o);
            }
        }
    }
}
