/*
 * Keeps an ordered list of menu items and the index of the focused one, moves that focus with
 * wraparound, and fires the focused item's Selected event. Each action method throws
 * InvalidOperationException unless its Can method returns true, so callers check first. Focus
 * changes raise FocusedItemChanged with the old and new items, and moves and selects play a sound
 * through the shared Sound instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal abstract class MenuScreenBase : ScreenBase
    {
        private readonly List<MenuItem> menuItems;
        private readonly ReadOnlyCollection<MenuItem> itemsReadOnly;
        /// <summary>
        /// Index of the focused item in menuItems, or -1 when nothing is focused, as in a new or
        /// empty menu.
        /// </summary>
        private int focusedIndex;
        private Sound s = Sound.Instance;

        public IEnumerable<MenuItem> MenuItems
        {
            get { return this.itemsReadOnly; }
        }

        public event EventHandler<PropertyChangedEventArgs<MenuItem>> FocusedItemChanged;

        public MenuScreenBase(IModelFacade facade)
            : base(facade)
        {
            this.menuItems = new List<MenuItem>();
            this.itemsReadOnly = new ReadOnlyCollection<MenuItem>(this.menuItems);
            this.focusedIndex = -1;
        }

        public MenuItem FocusedItem
        {
            get
            {
                if (this.focusedIndex != -1)
                    return this.menuItems[this.focusedIndex];

                return null;
            }
        }

        protected void AddItem(MenuItem item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            this.menuItems.Add(item);

            // Searches from the current focus, or from 0 when there is none, for a focusable item,
            // so an existing focus is kept; adding an unfocusable title and then a focusable item
            // moves the index from -1 to 1. If no focusable item is found, the index becomes -1.
            this.focusedIndex = menuItems.FindIndex(
                Math.Max(focusedIndex, 0),
                p => p.Focusable);
        }

        /// <summary>
        /// Wraps past the end: with three focusable items and focus on 2, the field is reset to -1
        /// and the loop returns 0. That reset writes focusedIndex directly, which is why Increment
        /// reads the old index before calling this.
        /// </summary>
        int NextIndex()
        {
            // Verify that the last index is not focused.
            if (focusedIndex >= menuItems.Count - 1)
            {
                // Reset the focused index
                focusedIndex = -1;
            }

            for (int i = focusedIndex + 1; i < menuItems.Count; i++)
            {
                if (menuItems[i].Focusable)
                {
                    return i;
                }
            }

            return focusedIndex;
        }

        /// <summary>
        /// Mirror of NextIndex going backwards: with focus on 0 of two focusable items, the field
        /// becomes Count, which is 2, and the loop returns 1.
        /// </summary>
        int PrevIndex()
        {
            // Verify that the first index is not focused.
            if (focusedIndex <= 0)
            {
                // Reset the focused index
                focusedIndex = menuItems.Count;
            }

            for (int i = focusedIndex - 1; i >= 0; i--)
            {
                if (menuItems[i].Focusable)
                {
                    return i;
                }
            }

            return focusedIndex;
        }

        private bool CanIncrement()
        {
            return true;
        }

        private bool CanDecrement()
        {
            return true;
        }

        public bool CanFocus(MenuItem item)
        {
            return item != null && item.Focusable;
        }

        public void Focus(MenuItem item)
        {
            int index = this.menuItems.IndexOf(item);

            int oldFocusedIndex = this.focusedIndex;

            this.focusedIndex = index;

            var lpe = this.FocusedItemChanged;

            // Both the old and the new index are used to read the list, so item must be in the
            // menu and some item must already be focused before this call.
            if (lpe != null)
                lpe(this, new PropertyChangedEventArgs<MenuItem>(this.menuItems[oldFocusedIndex], this.menuItems[this.focusedIndex]));
        }

        private void Increment()
        {
            int oldIndex = this.focusedIndex;

            this.focusedIndex = this.NextIndex();

            var lpe = this.FocusedItemChanged;

            if (lpe != null)
                lpe(this, new PropertyChangedEventArgs<MenuItem>(this.menuItems[oldIndex], this.menuItems[this.focusedIndex]));
        }

        private void Decrement()
        {
            int oldIndex = this.focusedIndex;

            this.focusedIndex = this.PrevIndex();

            var lpe = this.FocusedItemChanged;

            if (lpe != null)
                lpe(this, new PropertyChangedEventArgs<MenuItem>(this.menuItems[oldIndex], this.menuItems[this.focusedIndex]));
        }

        /// <summary>
        /// Always true, because CanIncrement returns true; NextIndex handles the last item by
        /// wrapping to the first.
        /// </summary>
        public bool CanMoveSelectedItemDown()
        {
            return CanIncrement();
        }

        public bool CanMoveSelectedItemUp()
        {
            return CanDecrement();
        }

        public bool CanSelect()
        {
            return FocusedItem != null && FocusedItem.Focusable;
        }

        public void MoveSelectedItemDown()
        {
            if (!CanMoveSelectedItemDown())
            {
                throw new System.InvalidOperationException();
            }
            s.PlaySelect();
            this.Increment();
        }

        public void MoveSelectedItemUp()
        {
            if (!CanMoveSelectedItemUp())
            {
                throw new System.InvalidOperationException();
            }
            s.PlayEnter();
            this.Decrement();
        }

        public void Select()
        {
            if (!CanSelect())
            {
                throw new System.InvalidOperationException();
            }
            s.PlayEnter();
            this.FocusedItem.FireSelected();
        }
    }
}
