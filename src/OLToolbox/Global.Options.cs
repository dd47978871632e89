/*
 * Two option enums: a received-time window whose values are day counts, and a selection mode.
 */
using JaldaRel;
using Microsoft.Win32;
using Redemption;

namespace OLToolbox
{
    public enum UnifiedInboxReceived
    {
        LastWeek = 7,
        Last2Weeks = 14,
        LastMonth = 31,
        Last3Months = 93,
        Last6Months = 186,
        LastYear = 365,

        /// <summary>
        /// Shares value 7 with LastWeek, so the two compare equal.
        /// </summary>
        _default = LastWeek,
    }

    public enum UnifiedInboxSelection
    {
        inboxes = 0,
        custom = 1,

        _default = inboxes,
    }
}
