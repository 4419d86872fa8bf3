/*
 * Lets listeners receive a LocalizeDictionary's CultureChanged event through WPF's weak event
 * pattern, so subscribing does not keep a listener alive. AddListener and RemoveListener go
 * through one manager registered for this type. WPF calls StartListening when a source gets its
 * first listener and StopListening when it loses its last one. Each raised event is passed on to
 * the listeners through DeliverEvent.
 */
using System;
using System.Windows;

namespace GardeNor.Frame.Plugin.Localisation
{
    internal class CultureChangedEventManager : WeakEventManager
    {
        #region Constructors and Destructors
        private CultureChangedEventManager() { }
        #endregion Constructors and Destructors

        #region Properties
        /// <summary>
        /// Creates and registers the manager on first use; later reads return the registered
        /// instance, so all listeners share one manager.
        /// </summary>
        private static CultureChangedEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(CultureChangedEventManager);
                CultureChangedEventManager manager = (CultureChangedEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new CultureChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }
        #endregion Properties

        #region Methods

        internal static void AddListener(LocalizeDictionary source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        internal static void RemoveListener(LocalizeDictionary source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            // The lock keeps subscribing and unsubscribing on this manager from running at the
            // same time.
            lock(this)
            {
                ((LocalizeDictionary)source).CultureChanged += this.Instance_OnCultureChanged;
            }
        }

        protected override void StopListening(object source)
        {
            lock(this)
            {
                ((LocalizeDictionary)source).CultureChanged -= this.Instance_OnCultureChanged;
            }
        }

        /// <summary>
        /// DeliverEvent forwards the event to each listener still alive that is registered for the
        /// sender.
        /// </summary>
        private void Instance_OnCultureChanged(object sender, EventArgs args)
        {
            this.DeliverEvent(sender, args);
        }

        #endregion
    }
}
