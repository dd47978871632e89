/*
 * Shared enums: process launch flags, product ids numbered from one, and the two windows that can
 * own a product view.
 */
using Microsoft.Win32;
using System;
using System.IO.Compression;
using System.ServiceProcess;
using System.Windows;
using JaldaRel;
using OLToolbox.Resources.Texts;

namespace OLToolbox
{
    [Flags]
    public enum EExecFlags
    {
        None = 0,
        UseShellExec = 1,
        /// <summary>
        /// Value 3 also sets bit 1, so a test for UseShellExec is true whenever RunAsAdmin is set.
        /// </summary>
        RunAsAdmin = 3,     // implies UseShellExec
        CloseProcess = 4,
    }

    public enum EProduct
    {
        /// <summary>
        /// Numbering starts at 1, so default(EProduct), which is 0, names no product.
        /// </summary>
        Sync2 = 1,
        Sync2Cloud,
        SyncGene,
        Mergix,
        DuplicateRemover,
        DuplicateKiller,
        SafePSTBackup,
        OstPstViewer,
        OST2,
        PSTSplitter,
        PSTMerger,
        PSTMover,
        vCardWizard,
        SendLater,
        PremiumSupport,
    }

    public enum EWnd
    {
        Main,
        Products,
    }
}
