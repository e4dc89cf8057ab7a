/*
 * Carries a value before and after a change as an event payload, set once by the constructor and
 * exposed through read-only properties.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class PropertyChangedEventArgs<T> : EventArgs
    {
        private readonly T oldValue;
        private readonly T newValue;

        public T OldValue
        {
            get
            {
                return oldValue;
            }
        }

        public T NewValue
        {
            get
            {
                return newValue;
            }
        }

        /// <summary>
        /// No check is made that the two values differ.
        /// </summary>
        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
    }
}
