/*
 * Event data that carries one added item of any type, fixed at creation and read through Item.
 */
using System;

namespace AlriVik.SOLVEDOR.GameCore
{
    public class ItemAddedEventArgs<T> : EventArgs
    {
        private readonly T item;

        public T Item
        {
            get
            {
                return item;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create these event arguments.
        /// </summary>
        internal ItemAddedEventArgs(T item)
        {
            this.item = item;
        }
    }
}
