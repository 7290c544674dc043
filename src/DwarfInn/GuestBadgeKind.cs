/*
 * Lists the badge kinds, with None first and so the default.
 */
namespace DwarfInn
{
    public enum GuestBadgeKind
    {
        None,
        Generous,
        Asleep,
    }
}
