using System;


namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    #region DynamicPortal
    /// <summary>
    /// Represents a portal between two dynamic portal ends.
    /// </summary>
    internal sealed class DynamicPortal : IDynamicPortal
    {
        #region Private Fields
        private DynamicPortalEnd portalEnd1;
        private DynamicPortalEnd portalEnd2;
        #endregion

        #region Events
        /// <summary>
        /// Occurs when this portal changes from a closed state to an open state.
        /// </summary>
        public event EventHandler<PortalEventArgs> Opened;

        /// <summary>
        /// Occurs when this portal changes from an open state to a closed state.
        /// </summary>
        public event EventHandler<PortalEventArgs> Closed;

        /// <summary>
        /// Occurs when the first portal end changes.
        /// </summary>
        public event EventHandler<PortalEventArgs> PortalEnd1Changed;

        /// <summary>
        /// Occurs when the second portal end changes.
        /// </summary>
        public event EventHandler<PortalEventArgs> PortalEnd2Changed;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether this portal is open.
        /// </summary>
        public bool IsOpen
        {
            // The portal counts as open only while both ends are set; clearing either end closes
            // it.
            get { return portalEnd1 != null && portalEnd2 != null; }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Gets the first portal end.
        /// </summary>
        internal DynamicPortalEnd PortalEnd1
        {
            get { return portalEnd1; }
            set
            {
                // Reassigning the same end fires nothing, so handlers only ever see real changes.
                if (portalEnd1 != value)
                {
                    // Open state is captured before the assignment so the transition can be
                    // detected afterwards.
                    bool wasOpen = IsOpen;

                    portalEnd1 = value;
                    // The end-changed event fires before Opened or Closed, so handlers of the
                    // change see the new end but no open/close notification yet.
                    FirePortalEnd1Changed();

                    if (wasOpen && !IsOpen)
                    {
                        FireClosed();
                    }
                    else if (!wasOpen && IsOpen)
                    {
                        FireOpened();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the second portal end.
        /// </summary>
        internal DynamicPortalEnd PortalEnd2
        {
            get { return portalEnd2; }
            set
            {
                if (portalEnd2 != value)
                {
                    // Same rule as the first end: capture open state, assign, fire the change,
                    // then at most one of Closed or Opened.
                    bool wasOpen = IsOpen;

                    portalEnd2 = value;
                    FirePortalEnd2Changed();

                    if (wasOpen && !IsOpen)
                    {
                        FireClosed();
                    }
                    else if (!wasOpen && IsOpen)
                    {
                        FireOpened();
                    }
                }
            }
        }
        #endregion

        #region Private Explicit Properties
        /// <summary>
        /// Gets the first portal end.
        /// </summary>
        IDynamicPortalEnd IPortal<IDynamicPortalEnd>.PortalEnd1
        {
            // The interface view exposes the ends read-only; only internal code can set them and
            // raise the events.
            get { return portalEnd1; }
        }

        /// <summary>
        /// Gets the second portal end.
        /// </summary>
        IDynamicPortalEnd IPortal<IDynamicPortalEnd>.PortalEnd2
        {
            get { return portalEnd2; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fires the opened event.
        /// </summary>
        private void FireOpened()
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<PortalEventArgs> temp = Opened;

            if (temp != null)
            {
                temp(this, new PortalEventArgs(this));
            }
        }

        /// <summary>
        /// Fires the closed event.
        /// </summary>
        private void FireClosed()
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<PortalEventArgs> temp = Closed;

            if (temp != null)
            {
                temp(this, new PortalEventArgs(this));
            }
        }

        /// <summary>
        /// Fires the portal end 1 changed event.
        /// </summary>
        private void FirePortalEnd1Changed()
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<PortalEventArgs> temp = PortalEnd1Changed;

            if (temp != null)
            {
                temp(this, new PortalEventArgs(this));
            }
        }

        /// <summary>
        /// Fires the portal end 2 changed event.
        /// </summary>
        private void FirePortalEnd2Changed()
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<PortalEventArgs> temp = PortalEnd2Changed;

            if (temp != null)
            {
                temp(this, new PortalEventArgs(this));
            }
        }
        #endregion
    }
    #endregion
}
