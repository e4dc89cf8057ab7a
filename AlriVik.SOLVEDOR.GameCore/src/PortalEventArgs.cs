/*
 * Event data carrying one dynamic portal; its constructor is internal, so only this assembly can
 * create it.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
	using System;

	public class PortalEventArgs : EventArgs
	{
		private readonly IDynamicPortal portal;

		internal PortalEventArgs(IDynamicPortal portal)
		{
			this.portal = portal;
		}

		public IDynamicPortal Portal
		{
			get { return this.portal; }
		}
	}
}
