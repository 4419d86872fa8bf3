/*
 * Holds a labelled, checkable group of machines and its selection command. Assigning Command also
 * points that command's HasMachines back at this group, so the value must not be null.
 */
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class HasMachines
    {
        private MachineSelectionCommand command;

        public string Text { get; set; }

        public bool IsChecked { get; set; }

        public MachineSelectionCommand Command
        {
            get { return this.command;  }
            set { command = value;
                this.command.HasMachines = this;
            }
        }
        public IList<Machine> Machines { get; set; }
    }
}
