/*
 * Models an Ethernet port with a main port manager and an optional second one, taken from the
 * managers that getManagers returns for this port. AllPortManagers reports both.
 * OnPortManagerChanged re-raises change notices for the computed second-manager properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class EthernetConnectionPort : BaseEthernetConnectionPort
    {
        readonly Func<IConnectionPort, ICollection<IPortManager>> getManagers;

        public EthernetConnectionPort(IExplicitAndImplicitConnector connector, IPortManager portManager)
            : base(connector, portManager)
        {
        }

        public EthernetConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }

        /// <summary>
        /// The port's managers come from getManagers: the first is its port manager, a second one
        /// its additional port manager.
        /// </summary>
        public EthernetConnectionPort(IExplicitAndImplicitConnector connector, Func<IConnectionPort, ICollection<IPortManager>> getManagers)
            : base(connector, port => getManagers(port).FirstOrDefault())
        {
            this.getManagers = getManagers;
        }
        public override List<IPortManager> AllPortManagers()
        {
            // The list always has two entries, and the second is null when there is no second
            // manager.
            var list = new List<IPortManager>(){PortManager, AdditionalPortManager};
            return list;
        }
        public IPortManager AdditionalPortManager
        {
            get
            {
                // A port built without a manager lookup has no second manager.
                if (getManagers == null)
                    return null;

                ICollection<IPortManager> managers = getManagers(this);
                // A second manager exists only when exactly two managers are returned; with one,
                // none or three it is null.
                if (managers.Count != 2)
                    return null;

                return managers.Last();
            }
        }

        public Func<IPortManager> AdditionalPortManagerLambda
        {
            // The delegate reads AdditionalPortManager each time it is called, so a caller holding
            // it always gets the current manager.
            get {return () => AdditionalPortManager; }
        }

        public override void OnPortManagerChanged()
        {
            // The base runs first. The two derived properties raise no notice of their own, so
            // bound views would show a stale second manager without these calls.
            base.OnPortManagerChanged();
            NotifyPropertyChanged("AdditionalPortManager");
            NotifyPropertyChanged("AdditionalPortManagerLambda");
        }
    }
}
