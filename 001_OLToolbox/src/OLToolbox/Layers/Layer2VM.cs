using System;

namespace OLToolbox.Layers
{
    // SKELETON: to be completed
    public class Layer2VM : ViewModel
    {
        public enum EType
        {
            None = 0,
            OutlookFiles,
            OfficeOutlook,
            OutlookShortcuts,
            Synchronize,
            MoveMigrate,
            Backup,
            ManageFiles,
            RemoveDuplicates,
        }

        public enum EItem
        {
            RepairPST = 1,
            RepairOffice,
            RebuildIndex,
            UnifiedInbox,
            UpdateOffice,
            OutlookVisualStyle,
            RunOutlook,
            AddinLoadBehavior,
            OutlookMailCpl,
            ComAddins,
            DataFileManager,
            OutlookFileLocation,
            OutlookFileLocationPst,
            OutlookFileLocationOst,
            Product,
        }

        public class Item : ViewModel
        {
            public EItem eType { get; private set; }
            public EProduct? peProduct { get; private set; }

            public Item(EItem eType, EProduct? peProduct, bool bDesignMode)
            {
                this.eType = eType;
                this.peProduct = peProduct;
            }

            public static bool IsVisible(EItem eType, EProduct? peProduct)
            {
                return true;
            }
        }

        public EType eType { get; private set; }

        public void Init(EType eType)
        {
            this.eType = eType;
        }

        public void OnEnter() { }
        public void OnWindowClosing(ref bool bCancel) { }
        public void OnWindowClosed() { }
    }
}
