/*
 * Delegate type for activation-change callbacks; the reason enum's zero value is Other.
 */
namespace JaldaRel.Licensing.Wrapper 
{
    internal  delegate void  Lib4TeamActivationChangeHandler (ELib4TeamActivationChange eReason);
    
    internal enum ELib4TeamActivationChange
    {
        Other = 0,
        Auto = 1
    }
}
