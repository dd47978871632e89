/*
 * Defines container commands that group related Outlook command-line switches under one parent
 * command. Each container keeps child commands, taken from OutlookCmd.Map in its constructor, both
 * in an ordered list and in named properties. It builds command-line text by handing work to those
 * children's ToCmdLine. The open-file container picks one child by file extension. The create-item
 * and safe containers join several children's output with single spaces, dropping children that
 * the requested version does not support. When nothing is produced the result is null rather than
 * an empty string.
 */
namespace JaldaRel
  {
  //*************************************************************************
  //*************************************************************************
  //*************************************************************************

  #region Classes: Commands

  //*************************************************************************************
  internal class OutlookCmdContainer : OutlookCmd
  {
  //========================= REF =========================

  public System.Collections.Generic.IReadOnlyList<OutlookCmd> cmds
    {
      // Returns the same list object that the subclasses fill, typed as read-only, so children
      // added in a constructor are visible through it.
      get
      {
        return this.m_cmds;
      }
    }

  //========================= PUB =========================

  public override bool IsContainer { get{ return true; } }
    
  /// <summary>
  /// Filled only by subclass constructors; the order of the Add calls is the order that both Find
  /// overloads scan.
  /// </summary>
  protected System.Collections.Generic.List<OutlookCmd> m_cmds { get; private set; }

  //==========================================================================================
  protected OutlookCmdContainer(EOutlookCmd id,
                                EOutlookVersion min,
                                EOutlookVersion? max,
                                EOutlookCmdArg eArg = EOutlookCmdArg.None,
                                EOutlookCmdFlags flags = EOutlookCmdFlags.None,
                                EOutlookCmd[] arIncompatible = null) : base(id, min, max, eArg, flags, arIncompatible)
  {
    // The base constructor body runs before any derived constructor body, so the list exists
    // before subclasses start adding children.
    this.m_cmds = new System.Collections.Generic.List<OutlookCmd>();
  }

  //==========================================================================================
  // returns NULL, or reference to the command contained in the container
  public OutlookCmd Find(EOutlookCmd id)
  {
    // Linear scan in insertion order; if two children share an ID, the earlier one is returned.
    foreach (var i in this.m_cmds)
    {
      if (i.ID == id)
        return i;
    }

    // Reached when no child matches, including when the container is empty.
    return null;
  }

  //==========================================================================================
  public override bool IsSupported(EOutlookVersion ver)
  {
    // The container counts as supported if any one child is; the min/max versions passed to the
    // base constructor are not consulted here.
    foreach (var i in this.cmds)
    {
      if (i.IsSupported(ver))
        return true;
    }

    // An empty container is never supported.
    return false;
  }
}

  //*************************************************************************************
  // outlook.exe file_name.ext
  internal class OutlookCmdOpenFile : OutlookCmdContainer
  {
  //========================= PUB =========================

  public OutlookCmd cmdMsg  { get; private set; }
  /// <summary>
  /// Each property refers to the same object that the constructor appends to m_cmds, so callers can
  /// reach a child by name or through cmds.
  /// </summary>
  public OutlookCmd cmdHol { get; private set; }
  public OutlookCmd cmdIcs { get; private set; }
  public OutlookCmd cmdOft { get; private set; }
  public OutlookCmd cmdVcf { get; private set; }
  public OutlookCmd cmdVcs { get; private set; }
  public OutlookCmd cmdXnk { get; private set; }
  public OutlookCmd cmdOtm { get; private set; }
  public OutlookCmd cmdPrf { get; private set; }
  public OutlookCmd cmdPrf_with_prompt { get; private set; }
  public OutlookCmd cmdEml { get; private set; }

  //==========================================================================================
  public OutlookCmdOpenFile() : base(EOutlookCmd._open_file_, EOutlookVersion.n2002, null, EOutlookCmdArg.File, EOutlookCmdFlags.None, null )
  {
    // The assignment expression yields the assigned child, so one statement both stores it in its
    // property and appends it to the list.
    this.m_cmds.Add(this.cmdMsg           = OutlookCmd.Map[EOutlookCmd.open_msg]);
    this.m_cmds.Add(this.cmdHol          = OutlookCmd.Map[EOutlookCmd.open_hol]);
    this.m_cmds.Add(this.cmdIcs          = OutlookCmd.Map[EOutlookCmd.open_ics]);
    this.m_cmds.Add(this.cmdOft          = OutlookCmd.Map[EOutlookCmd.open_oft]);
    this.m_cmds.Add(this.cmdVcf          = OutlookCmd.Map[EOutlookCmd.open_vcf]);
    this.m_cmds.Add(this.cmdVcs          = OutlookCmd.Map[EOutlookCmd.open_vcs]);
    this.m_cmds.Add(this.cmdXnk          = OutlookCmd.Map[EOutlookCmd.open_xnk]);
    this.m_cmds.Add(this.cmdOtm          = OutlookCmd.Map[EOutlookCmd.open_otm]);
    this.m_cmds.Add(this.cmdPrf          = OutlookCmd.Map[EOutlookCmd.open_prf]);
    this.m_cmds.Add(this.cmdPrf_with_prompt = OutlookCmd.Map[EOutlookCmd.open_prf_with_prompt]);
    this.m_cmds.Add(this.cmdEml          = OutlookCmd.Map[EOutlookCmd.open_eml]);
  }

  //==========================================================================================
  // Null IFF not supported
  public OutlookCmd Find(string extOrPath, bool bPrompt = false)
  {
    OutlookCmd cmd = null;

    // Path.GetExtension keeps the leading dot and handles both forms, e.g. "C:\x\a.MSG" gives
    // ".MSG" and ".msg" gives ".msg"; input with no dot gives an empty string, and null gives
    // null.
    var extOfPath = System.IO.Path.GetExtension(extOrPath);

    // Without an extension there is nothing to match, so the result stays null.
    if (string.IsNullOrEmpty(extOfPath))
      cmd = null;
    else
    {
      // The prf extension is tested before the loop so that bPrompt can choose between the two prf
      // children; bPrompt has no effect for any other extension.
      if (string.Compare(extOfPath, this.cmdPrf.ArgTypeAsFileExt, true) == 0)
        cmd = bPrompt == false ? this.cmdPrf : this.cmdPrf_with_prompt;
      else
      {
        foreach (var o in this.cmds)
        {
          // A case-insensitive comparison (third argument true), so ".MSG" matches the same child
          // as ".msg".
          if (string.Compare(extOfPath, o.ArgTypeAsFileExt, true) == 0)
          {
            cmd = o;
            // Stops at the first match, so list order decides between children that share an
            // extension.
            break;
          }
        }
      }
    }

    return cmd;
  }

  //==========================================================================================
  public bool IsSupportedArg(string extOrPath, EOutlookVersion? version = default(EOutlookVersion?))
  {
    // Called without a prompt flag, so a prf file resolves to cmdPrf, and that child's version
    // support is what gets checked.
    var cmd = this.Find(extOrPath);

    // Without a version, any recognised extension counts as supported.
    return cmd != null && (version == default(EOutlookVersion?) || cmd.IsSupported(version.Value));
  }

  //==========================================================================================
  // arArgs[0] = whole_path, arArgs[1] = bWithPrompt
  // RETURNED arg contains preceding space
  public override string ToCmdLineEx(EOutlookVersion? ver, params object[] arArgs)
  {
    // arArgs can be null when a caller passes null explicitly, so its length is read defensively.
    var nArgs = arArgs == null ? 0 : arArgs.Length;
    string wholePath = nArgs == 0 ? null : (string)arArgs[0];
    // A missing second argument means no prompt.
    bool bWithPrompt = nArgs < 2 ? false : (bool)arArgs[1];

    // ver takes no part here: the child is chosen only by extension, and a null path passes
    // through Find and gives a null result.
    OutlookCmd cmd = this.Find(wholePath, bWithPrompt);

    // The child receives the whole path, not just the extension that selected it.
    return cmd == null ? null : cmd.ToCmdLine(wholePath);
  }
}

  //*************************************************************************************
  // outlook.exe  /c ipm.note  /m <recipient>&subject=ahoj man   /a c:\aaa.txt
  internal class OutlookCmdCreateItem : OutlookCmdContainer
  {
  //========================= PUB =========================

  public OutlookCmd cmdAttach { get; private set; }
  public OutlookCmd cmdMessageClass { get; private set; }
  public OutlookCmd cmdRecipient { get; private set; }

  //==========================================================================================
  public OutlookCmdCreateItem() : base(EOutlookCmd._create_item_, EOutlookVersion.n2000, null, EOutlookCmdArg.File, EOutlookCmdFlags.None, null )
  {
    // Unlike OutlookCmdOpenFile, the output order below comes from the fixed sequence of checks in
    // ToCmdLineEx, not from this list.
    this.m_cmds.Add(this.cmdAttach        = OutlookCmd.Map[EOutlookCmd.create_item__attach]);
    this.m_cmds.Add(this.cmdMessageClass  = OutlookCmd.Map[EOutlookCmd.create_item__message_class]);
    this.m_cmds.Add(this.cmdRecipient     = OutlookCmd.Map[EOutlookCmd.create_item__recipient]); 
  }

  //==========================================================================================
  public override string ToString()
  {
    // Produces the container ID, followed by each child's name with its argument type in angle
    // brackets, in attach, class, recipient order.
    return string.Format("{0} ({1} <{2}> {3} <{4}> {5} <{6}>)",
                         this.ID.ToString(),
                         EOutlookCmdToString(this.cmdAttach.ID), this.cmdAttach.ArgType.ToString(),
                         EOutlookCmdToString(this.cmdMessageClass.ID), this.cmdMessageClass.ArgType.ToString(),
                         EOutlookCmdToString(this.cmdRecipient.ID), this.cmdRecipient.ArgType.ToString()
                         );
  }

  //==========================================================================================
  // arArgs[0] = attach_file, arArgs[1] = item (mail) class, arArgs[2] = recipient
  // RETURNED arg contains preceding space
  public override string ToCmdLineEx(EOutlookVersion? ver, params object[] arArgs)
  {
    string cmdLn = string.Empty;
    int nArgs = arArgs == null ? 0 : arArgs.Length;
    // Missing trailing arguments become null and are skipped below, so a caller can pass only the
    // attachment, for example.
    string attachPath  = nArgs < 1 ? null : (string)arArgs[0];
    string messageClass = nArgs < 2 ? null : (string)arArgs[1];
    string recipient   = nArgs < 3 ? null : (string)arArgs[2];

    if (!string.IsNullOrEmpty(attachPath))
    {
      // A null version disables filtering; otherwise an unsupported child is omitted silently
      // while the other parts are still emitted. A space is added only between parts, e.g.
      // attachment A plus recipient R gives "A R".
      if (ver == null || this.cmdAttach.IsSupported(ver.Value) == true)
        cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", this.cmdAttach.ToCmdLine(attachPath));
    }

    if (!string.IsNullOrEmpty(messageClass))
    {
      if (ver == null || this.cmdMessageClass.IsSupported(ver.Value) == true)
        cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", this.cmdMessageClass.ToCmdLine(messageClass));
    }

    if (!string.IsNullOrEmpty(recipient))
    {
      if (ver == null || this.cmdRecipient.IsSupported(ver.Value) == true)
        cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", this.cmdRecipient.ToCmdLine(recipient));
    }

    // null instead of "" tells the caller that no switch applied.
    return cmdLn.Length == 0 ? null : cmdLn;
  }
}

  //*************************************************************************************
  // outlook.exe /safe[:<1|2|3|4>]
  internal class OutlookCmdSafe : OutlookCmdContainer
  {
  //========================= PUB =========================

  public OutlookCmd cmdSafe { get; private set; }
  public OutlookCmd cmdSafe1_no_preview { get; private set; }
  public OutlookCmd cmdSafe2_no_poll_mail { get; private set; }
  public OutlookCmd cmdSafe3_no_extensions { get; private set; }
  public OutlookCmd cmdSafe4_no_customize { get; private set; }

  //==========================================================================================
  public OutlookCmdSafe() : base(EOutlookCmd._safe_, EOutlookVersion.n2000, null, EOutlookCmdArg.SafeFlag, EOutlookCmdFlags.OutlookMustBeClosed, null)
  {
    // These children are emitted in the fixed 1-to-4 order of the checks in ToCmdLineEx, whatever
    // order the flags are combined in.
    this.m_cmds.Add(this.cmdSafe               = OutlookCmd.Map[EOutlookCmd.safe]);
    this.m_cmds.Add(this.cmdSafe1_no_preview   = OutlookCmd.Map[EOutlookCmd.safe1_no_preview]);
    this.m_cmds.Add(this.cmdSafe2_no_poll_mail = OutlookCmd.Map[EOutlookCmd.safe2_no_poll_mail]);
    this.m_cmds.Add(this.cmdSafe3_no_extensions= OutlookCmd.Map[EOutlookCmd.safe3_no_extensions]);
    this.m_cmds.Add(this.cmdSafe4_no_customize = OutlookCmd.Map[EOutlookCmd.safe4_no_customize]);
  }

  //==========================================================================================
  public override string ToString()
  {
    // A fixed usage text showing the accepted /safe forms.
    return string.Format("{0} (/safe[:<1|2|3|4>])", this.ID.ToString());
  }

  //==========================================================================================
  // arArgs[0] = safe flag(s) -- type is EOutlookCmdSafeFlag!!
  public override string ToCmdLineEx(EOutlookVersion? ver, params object[] arArgs)
  {
    // arArgs[0] must hold a boxed EOutlookCmdSafeFlag for this cast; with no argument the literal
    // 0 converts to the enum and is passed on.
    var arg = arArgs != null && arArgs.Length > 0 ? (EOutlookCmdSafeFlag)arArgs[0] : 0;

    // arg is typed EOutlookCmdSafeFlag, so overload resolution picks the non-params overload below
    // rather than calling this method again.
    return this.ToCmdLineEx(ver, arg);
  }

  //==========================================================================================
  // arg can be combination of EOutlookCmdSafeFlag
  // RETURNED arg contains preceding space
  public string ToCmdLineEx(EOutlookVersion? ver, EOutlookCmdSafeFlag arg)
  {
    string cmdLn = string.Empty;

    // Only an exact match with all yields the plain switch; any other value is split into its
    // individual flags below.
    if (arg == EOutlookCmdSafeFlag.all)
      cmdLn = this.cmdSafe.ToCmdLineEx(ver);
    else
    {
      // Each flag is tested on its own. For no_preview combined with no_extensions, the output is
      // the no_preview child's text, one space, then the no_extensions child's text.
      if ((arg & EOutlookCmdSafeFlag.no_preview) == EOutlookCmdSafeFlag.no_preview)
      {
        var o = this.cmdSafe1_no_preview;

        // As in OutlookCmdCreateItem, a null version skips filtering, and flags the version does
        // not support are dropped without error.
        if (ver == null || o.IsSupported(ver.Value) == true)
          cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", o.ToCmdLine(null));
      }

      if ((arg & EOutlookCmdSafeFlag.no_poll_mail) == EOutlookCmdSafeFlag.no_poll_mail)
      {
        var o = this.cmdSafe2_no_poll_mail;

        if (ver == null || o.IsSupported(ver.Value) == true)
          cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", o.ToCmdLine(null));
      }

      if ((arg & EOutlookCmdSafeFlag.no_extensions) == EOutlookCmdSafeFlag.no_extensions)
      {
        var o = this.cmdSafe3_no_extensions;

        if (ver == null || o.IsSupported(ver.Value) == true)
          cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", o.ToCmdLine(null));
      }

      if ((arg & EOutlookCmdSafeFlag.no_customize) == EOutlookCmdSafeFlag.no_customize)
      {
        var o = this.cmdSafe4_no_customize;

        if (ver == null || o.IsSupported(ver.Value) == true)
          cmdLn += string.Format("{0}{1}", cmdLn.Length == 0 ? "" : " ", o.ToCmdLine(null));
      }
    }

    // null when no flag was set or every set flag was filtered out by version.
    return cmdLn.Length == 0 ? null : cmdLn;
  }
}
  #endregion Classes: Commands
}
