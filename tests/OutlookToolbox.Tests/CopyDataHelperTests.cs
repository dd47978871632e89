/*
 * Round-trips one command with two arguments, one holding quotes and one empty, through
 * AllocCopyData and OnCopyData, and frees the buffer in finally.
 */
using System;
using JaldaRel.Windows;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class CopyDataHelperTests
    {
        [Fact]
        public void OnCopyData_GivesBackTheCommandAndItsArgumentsAsSent()
        {
            var hwndFrom = new IntPtr(0x1234);
            IntPtr lParam = CopyDataHelper.AllocCopyData(new[] { "GetAddinSessionName.Reply", "My \"Work\" profile", "" });
            try
            {
                bool bHandled = false;
                var ea = CopyDataHelper.OnCopyData(hwndFrom, lParam, ref bHandled);

                Assert.True(bHandled);
                Assert.Equal(hwndFrom, ea.hwndFrom);
                Assert.Equal("GetAddinSessionName.Reply", ea.Cmd);
                Assert.Equal(new[] { "My \"Work\" profile", "" }, ea.arArgs);
                Assert.Equal(2, ea.cArgs);
                // CmdAndArgs quotes every part and doubles any inner quotes, so the empty argument
                // shows up as "".
                Assert.Equal("\"GetAddinSessionName.Reply\" \"My \"\"Work\"\" profile\" \"\"", ea.CmdAndArgs);
            }
            finally
            {
                CopyDataHelper.FreeCopyData(lParam);
            }
        }
    }
}
