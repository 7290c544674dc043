/*
 * Lists the alert kinds, with None first and so the default.
 */
namespace DwarfInn
{
    public enum GuestAlertKind
    {
        None,
        Investigating,
        Fleeing,
    }
}
