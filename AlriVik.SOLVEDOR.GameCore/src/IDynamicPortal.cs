/*
 * Describes a portal whose two ends can be placed, with an open flag and events raised when it
 * opens, closes or either end changes.
 */
using System;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IDynamicPortal: IPortal<IDynamicPortalEnd>
    {
        bool IsOpen { get; }

        event EventHandler<PortalEventArgs> Opened;

        event EventHandler<PortalEventArgs> Closed;

        event EventHandler<PortalEventArgs> PortalEnd1Changed;

        event EventHandler<PortalEventArgs> PortalEnd2Changed;
    }
}
