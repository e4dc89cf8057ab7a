/*
 * Describes a portal whose two ends are static portal ends and which has a color.
 */
using AlriVik.SOLVEDOR.DataContracts;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IStaticPortal: IPortal<IStaticPortalEnd>
    {
        StaticPortalData.StaticPortalColor Color { get; }
    }
}
