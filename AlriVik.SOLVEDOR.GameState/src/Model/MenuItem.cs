/*
 * Holds a menu entry's editable text and a focusable flag fixed at construction, and raises
 * Selected only when code in the same assembly calls FireSelected.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    class MenuItem
    {
        string text;
        readonly bool focusable;

        public event EventHandler Selected;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public bool Focusable
        {
            get { return focusable; }
        }

        /// <summary>
        /// Null text is rejected here; isSelectable becomes Focusable.
        /// </summary>
        public MenuItem(string text, bool isSelectable = true)
        {
            if (text is null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            this.text = text;
            this.focusable = isSelectable;
        }

        internal void FireSelected()
        {
            // Read once, so the check and the call use the same delegate; with no subscribers
            // nothing happens.
            EventHandler handler = Selected;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
