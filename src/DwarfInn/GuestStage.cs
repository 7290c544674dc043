/*
 * Two guest stages, with Waiting first and so the default.
 */
namespace DwarfInn
{
    public enum GuestStage
    {
        Waiting,
        AwaitingPayment,
    }
}
