/*
 * Extends a portal end with a flag telling whether it has been placed.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IDynamicPortalEnd: IPortalEnd
    {
        bool Placed { get; }
    }
}
