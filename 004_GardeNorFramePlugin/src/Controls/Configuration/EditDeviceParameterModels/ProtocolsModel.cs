/*
 * View models for the protocol settings of one controller port in a selection tree. ProtocolsModel
 * wraps the port, creates a child PortManagerModel from the port's port-manager factory, and
 * re-raises the port's property changes as its own. Its command opens the protocol settings dialog
 * if a port manager exists; otherwise it first lets the user add one through the project's
 * add-object dialog. DoubleManagerProtocolsModel adds a second child for an Ethernet port's
 * additional manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.Domain.Configuration;
using EthernetConnectionPort = GardeNor.Frame.Plugin.Domain.Configuration.EthernetConnectionPort;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
	class ProtocolsModel : Selectable
	{
        private readonly IConnectionPort port;
        private readonly string id;
	    private readonly IPLCParameterControl plcParameterControl;
	    private readonly PortManagerModel portManagerModel;
	    
	    public ProtocolsModel(IConnectionPort port, string id, IPLCParameterControl plcParameterControl)
	    {
	        this.port = port;
	        this.id = id;
	        this.plcParameterControl = plcParameterControl;
            // The cast does not stop virtual dispatch, so this calls the sealed Id override. That
            // override returns the id field assigned just above, so an id of "Eth1" gives a child
            // id of "Eth1.PortManager".
            portManagerModel = new PortManagerModel(PortManagerLambda, ((Selectable)this).Id + ".PortManager")
            {
                Parent = this
            };
	        
	        // Only ports that implement INotifyPropertyChanged are observed. The property name is
	        // forwarded unchanged, so bindings on this model refresh when the port changes. The
	        // handler is never removed.
	        var args = port as INotifyPropertyChanged;
            if (args != null)
                args.PropertyChanged += (sender, args1) => NotifyPropertyChanged(args1.PropertyName);
	    }
	    public override ICollection<ISelectable> AllMyChildren()
	    {
	        // A new collection is built on every call, so the subclass can append to the result
	        // without changing shared state.
	        return new System.Collections.ObjectModel.Collection<ISelectable> {portManagerModel};
	    }

	    public sealed override String Id
	    {
	        get { return id; }
	    }
	    
	    public PortManagerModel PortManager
	    { 
            get { return portManagerModel; }
	    }
	    
	    public Func<IPortManager> PortManagerLambda
	    {
	        get{ return port.PortManagerLambda; }
	    }
	    
	    public ICommand Command
        {
            get
            {
                // A new command object is built each time Command is read. The getPortManager
                // argument is supplied by PortManagerCommand when the command runs.
                return new PortManagerCommand(getPortManager =>
                {
                    try
                    {
                        if (getPortManager() != null)
                        {
                            plcParameterControl.ShowProtocolSettingDialog(port, getPortManager);
                            return;
                        }
                        //otherwise
                        plcParameterControl.SaveCurrentEditorValues();
                        plcParameterControl.CloseCurrentEditor();
                        plcParameterControl.ProjectService.PrimaryProject.OpenAddObjectDialog(port.ConnectorGuid, "Add protocol", false);
                        // The factory is queried again after the dialog closes. If the user added
                        // nothing, it still returns null and no settings dialog opens.
                        if(getPortManager()!=null)
                            plcParameterControl.ShowProtocolSettingDialog(port, getPortManager);
                    }
                    finally
                    {
                            // This runs on every path, including the early return and any
                            // exception, so the port always reports that its manager may have
                            // changed.
                            port.OnPortManagerChanged();
                    }

                });
            }
        }
	    
	}
    class DoubleManagerProtocolsModel : ProtocolsModel
    {
        private readonly EthernetConnectionPort ethernetPort;
        private readonly PortManagerModel model;

        public DoubleManagerProtocolsModel(EthernetConnectionPort port, String id, IPLCParameterControl plcParameterControl):
            base(port, id, plcParameterControl)
        {
            ethernetPort = port;
            // Id is read after the base constructor has set it, so "Eth1" gives
            // "Eth1.AdditionalPortManager".
            model = new PortManagerModel(AdditionalPortManagerLambda, Id + ".AdditionalPortManager"){Parent = this};
           
        }

        public PortManagerModel AdditionalPortManager
        {
            get { return model; }
        }

        public override ICollection<ISelectable> AllMyChildren()
        {
            // The base class returns a fresh collection, so the children come out in the order
            // PortManager, AdditionalPortManager.
            var allMyChildren = base.AllMyChildren();
            allMyChildren.Add(AdditionalPortManager);
            return allMyChildren;
        }
        public Func<IPortManager> AdditionalPortManagerLambda
        {
            get{ return ethernetPort.AdditionalPortManagerLambda; }
        }
    }
}
