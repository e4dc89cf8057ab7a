/*
 * Pairs two portal ends of one type T, which must implement IPortalEnd.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IPortal<T> where T : IPortalEnd
    {
        T PortalEnd1 { get; }

        T PortalEnd2 { get; }
    }
}
