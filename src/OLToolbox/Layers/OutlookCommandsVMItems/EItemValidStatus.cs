/*
 * Validation result codes grouped by the input that failed: text, filename and extension, share
 * URL and attachment; Valid is 0 and so the default.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using JaldaRel;

namespace OLToolbox.Layers.OutlookCommandsVMItems
{
    internal enum EItemValidStatus
    {
        Valid,
        TextEmpty,

        FilenameEmpty,
        FilenameExtEmpty,
        FilenameExtUnknown,

        FilenameExtUnsupported,

        ShareUrlEmpty,
        ShareUrlNoValidProtocol,
        ShareUrlNoValue,

        AttachEmpty,

        NoteWithAttach,
    }
}
