using System;
using JaldaRel;

namespace OLToolbox.Layers.OutlookCommandsVMItems
{
    // SKELETON: to be completed
    internal class Item : ViewModel
    {
        public OutlookCommandsVM Parent { get; private set; }
        public OutlookCmd Cmd { get; private set; }
        public string Title { get { return Cmd.ToString(); } }
        public bool IsSupported { get { return true; } }
        public bool IsChecked { get; set; }
        public virtual EItemValidStatus ValidStatus { get { return EItemValidStatus.Valid; } }
        public bool IsOutlookMustBeClosed { get { return false; } }
        public bool IsValid { get { return ValidStatus == EItemValidStatus.Valid; } }

        public Item(OutlookCommandsVM parent, EOutlookCmd eCmd)
        {
            Parent = parent;
            Cmd = OutlookCmd.MapV[eCmd];
        }

        public virtual string ToCmdLine() { return Cmd.ToCmdLine(); }
        public virtual void Clear() { IsChecked = false; }

        public static int SortCmpByTitle(Item a, Item b)
        {
            return string.Compare(a.Title, b.Title, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    internal class ItemFilebox : Item
    {
        public ItemFilebox(OutlookCommandsVM parent, EOutlookCmd eCmd) : base(parent, eCmd) { }
    }

    internal class ItemTextbox : Item
    {
        public ItemTextbox(OutlookCommandsVM parent, EOutlookCmd eCmd) : base(parent, eCmd) { }
    }

    internal class ItemSafe : Item
    {
        public ItemSafe(OutlookCommandsVM parent) : base(parent, EOutlookCmd._safe_) { }
    }

    internal class ItemCreateMessage : Item
    {
        public ItemCreateMessage(OutlookCommandsVM parent) : base(parent, EOutlookCmd._create_item_) { }
    }
}
