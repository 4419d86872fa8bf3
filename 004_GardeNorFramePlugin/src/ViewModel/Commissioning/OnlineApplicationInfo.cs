/*
 * Holds one application's display data as a plain record. Each property reads and writes its own
 * backing field, with no validation and no event raised on change. Values shown together, such as
 * state text, colour, running state and command flag, stay consistent only as the caller sets
 * them. Instances order by Name through CompareTo, so a list of them can be sorted with the
 * non-generic comparer, for example by Array.Sort.
 */
using System;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning {
	/// <summary>
	/// Simple props for a online 
	/// </summary>
	public class OnlineApplicationInfo : IComparable {

        /// <summary>
        /// Backing store for Name
        /// </summary>
        private string _name;

        /// <summary>
        /// The name of the application
        /// </summary>
		public string Name {
            // Read by CompareTo, so it must be non-null on any entry that calls CompareTo during
            // sorting.
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Backing store for DeviceGuid
        /// </summary>
        private Guid _guid;

        /// <summary>
        /// The device guid to which the application belongs
        /// </summary>
        public Guid DeviceGuid {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Backing store for ApplicationGuid
        /// </summary>
        private Guid _appGuid;

        /// <summary>
        /// The application guid
        /// </summary>
        public Guid ApplicationGuid {
            get { return _appGuid; }
            set { _appGuid = value; }
        }

        /// <summary>
        /// Backing store for BackColor
        /// </summary>
        private Brush _backColor;

        /// <summary>
        /// The ApplicationState backcolor
        /// </summary>
        public Brush BackColor {
            // Stored as given; nothing here derives it from RunningState, so the caller must set
            // both together.
            get { return _backColor; }
            set { _backColor = value; }
        }

        /// <summary>
        /// Backing store for RunningState
        /// </summary>
        private OnlineState.RunningStatus _runState;

        /// <summary>
        /// The running state of the application
        /// </summary>
        public OnlineState.RunningStatus RunningState {
            get { return _runState; }
            set { _runState = value; }
        }

        /// <summary>
        /// Backing store for ApplicationStateText
        /// </summary>
        private String _state;

        /// <summary>
        /// The device application state
        /// </summary>
        public String ApplicationStateText {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Backing store for IsActiveApplication
        /// </summary>
        private bool _isActiveApp;

        /// <summary>
        /// True if the application is the current active application
        /// </summary>
        public bool IsActiveApplication {
            // Nothing here clears this flag on other entries; keeping at most one entry active is
            // up to the caller.
            get { return _isActiveApp; }
            set { _isActiveApp = value; }
        }

        /// <summary>
        /// Try to compare this object to a object.
        /// </summary>
        /// <param name="obj">Object to compare to.</param>
        /// <returns>The result of the compare to.</returns>
        public int CompareTo(object obj) {
            // Any other type, including a null argument, fails this type test and reaches the
            // throw below.
            if (obj is OnlineApplicationInfo) {
                OnlineApplicationInfo x = (OnlineApplicationInfo)obj;

                // Uses the instance string comparison, which is culture-sensitive; "Alpha" against
                // "Beta" gives a negative value, so Alpha sorts first. A null Name here throws,
                // while a null x.Name returns a positive value and places x before this entry.
                return this.Name.CompareTo(x.Name);
            }

            throw new ArgumentException("Object is not an OnlineApplicationInfo");
        }

        /// <summary>
        /// Backing store for HasCommand
        /// </summary>
        private bool _hasCommand;

        /// <summary>
        /// True if there is a command registered for the application
        /// </summary>
        public bool HasCommand {
            // Kept separately from Command: assigning Command leaves this false until it is set as
            // well.
            get { return _hasCommand; }
            set { _hasCommand = value; }
        }

        /// <summary>
        /// Backing store for Command
        /// </summary>
        private SimpleDelegateCommand _command;

        /// <summary>
        /// The command to execute for this user command
        /// </summary>
        public SimpleDelegateCommand Command {
            get { return _command; }
            set { _command = value; }
        }

        /// <summary>
        /// Backing store for CommandTitle
        /// </summary>
        private String _cmdTitle;

        /// <summary>
        /// The command button tooltip
        /// </summary>
        public String CommandTitle {
            // Only meaningful alongside Command; it is stored as given and may stay null when
            // there is no command.
            get { return _cmdTitle; }
            set { _cmdTitle = value; }
        }

	}
}
