/*
 * Event data holding one item of type T, set once by an assembly-internal constructor.
 */
using System;

namespace AlriVik.SOLVEDOR.GameCore
{
	public class ItemRemovedEventArgs<T> : EventArgs
	{
		private readonly T item;

		public T Item
		{
			get
			{
				return item;
			}
		}

		internal ItemRemovedEventArgs(T item)
		{
			this.item = item;
		}
	}
}
