/*
 * A selectable leaf node for a port manager. It keeps a fixed id and reads the device name through
 * a supplied delegate at the moment the name is read, so the name follows whatever port manager
 * the delegate returns then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    internal class PortManagerModel : Selectable
    {
        private readonly Func<IPortManager> getPortManager;
        private readonly string id;

        public PortManagerModel(Func<IPortManager> portManager, string id)
        {
            getPortManager = portManager;
            this.id = id;
        }

        public override ICollection<ISelectable> AllMyChildren()
        {
            // A new empty collection is returned on each call, so this node never has children in
            // the selection tree.
            return new Collection<ISelectable>();
        }

        public override string Id
        {
            get
            {
                return id;
            }
        }

        public string OriginalDeviceName
        {
            get
            {
                // Calls the delegate twice, once for the null check and once to read the name; a
                // null port manager yields a null name.
                return getPortManager.Invoke() != null ? getPortManager.Invoke().OriginalDeviceName : null;
            }
        }
    }
}
