/*
 * Wraps an application object and its online counterpart, and presents the online side as display
 * values: localised login and state text, a background brush, and a RunningStatus value. Every
 * property asks onlineApplication again on each read, so nothing is cached. Only Name and
 * GetDeviceGuid check applicationObject for null, and they fall back to an empty string or
 * Guid.Empty; the online members use onlineApplication directly. The three state members follow
 * one pattern: while logged in they map the five known states, and otherwise they fall back on
 * login status alone.
 */
using System;
using System.Windows.Media;

using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core.Online;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
    public class OnlineApplication
    {
        /// <summary>
        /// May be null; see Name and GetDeviceGuid.
        /// </summary>
        private readonly IApplicationObject applicationObject;
        private readonly IOnlineApplication onlineApplication;

        public OnlineApplication(IApplicationObject applicationObject, IOnlineApplication onlineApplication)
        {
            this.applicationObject = applicationObject;
            this.onlineApplication = onlineApplication;
        }

        public string Name { get { return applicationObject != null ? applicationObject.MetaObject.Name : string.Empty; } }

        public Guid ApplicationGuid {
            get { return onlineApplication.ApplicationGuid; }
        }

        /// <summary>
        /// Localised text chosen from login status only; ApplicationStateText reuses it as its
        /// fallback.
        /// </summary>
        public String LoggedIn
        {
            get { return onlineApplication.IsLoggedIn ? new Loc("Commissioning:Logged_In").Text : new Loc("Commissioning:Not_Logged_In").Text; }
        }

        public String ApplicationStateText
        {
            get
            {
                // State is read only while logged in; every other case ends at the LoggedIn text
                // below.
                if (onlineApplication.IsLoggedIn)
                {
                    switch (onlineApplication.ApplicationState)
                    {
                        case _3S.CoDeSys.Core.Online.ApplicationState.run:
                            return new Loc("Commissioning:Online_ApplicationState_Run").Text;
                        case _3S.CoDeSys.Core.Online.ApplicationState.stop:
                            // A stopped application is reported as an exception when the exception
                            // flag is set among the operating state bits. Stop plus exception
                            // therefore yields the exception text rather than the stop text, and
                            // any other flags are ignored.
                            OperatingState processorStatus = onlineApplication.OperatingState;
                            if ((processorStatus & OperatingState.exception) == OperatingState.exception)
                            {
                                return new Loc("Commissioning:Online_ApplicationState_Exception").Text;
                            }
                            return new Loc("Commissioning:Online_ApplicationState_Stop").Text;
                        case _3S.CoDeSys.Core.Online.ApplicationState.halt_on_bp:
                            return new Loc("Commissioning:Online_ApplicationState_Halt_On_Bp").Text;
                        case _3S.CoDeSys.Core.Online.ApplicationState.debug_step:
                            return new Loc("Commissioning:Online_ApplicationState_Debug_Step").Text;
                        case _3S.CoDeSys.Core.Online.ApplicationState.single_cycle:
                            return new Loc("Commissioning:Online_ApplicationState_Single_Cycle").Text;
                    }
                }

                // Reached when logged out, which gives the Not_Logged_In text, or when logged in
                // with a state outside the five cases, which gives the Logged_In text.
                return LoggedIn;
            }
        }

        public Brush BackColor
        {
            get
            {
                // Run shows green-yellow; each other mapped state, including stop with or without
                // an exception, shows red.
                if (onlineApplication.IsLoggedIn)
                {
                    switch (onlineApplication.ApplicationState)
                    {
                        case _3S.CoDeSys.Core.Online.ApplicationState.run:
                            return Brushes.GreenYellow;
                        case _3S.CoDeSys.Core.Online.ApplicationState.stop:
                        case _3S.CoDeSys.Core.Online.ApplicationState.halt_on_bp:
                        case _3S.CoDeSys.Core.Online.ApplicationState.debug_step:
                        case _3S.CoDeSys.Core.Online.ApplicationState.single_cycle:
                            return Brushes.Red;
                    }    
                }
                // Fallback colours: logged in with an unmapped state gives orange, and logged out
                // gives yellow.
                return onlineApplication.IsLoggedIn ? Brushes.Orange : Brushes.Yellow;
            }
        }

        /// <summary>
        /// Any state not mapped here falls through: logged in gives logged_in and logged out
        /// gives not_logged_in, as the brush colours tell the two apart.
        /// </summary>
        public OnlineState.RunningStatus RunningState {
            get {
                if (onlineApplication.IsLoggedIn) {
                    switch (onlineApplication.ApplicationState) {
                        case ApplicationState.run:
                            return OnlineState.RunningStatus.run;
                        case ApplicationState.stop:
                            return OnlineState.RunningStatus.stop;
                        case ApplicationState.halt_on_bp:
                            return OnlineState.RunningStatus.halt_on_bp;
                        case ApplicationState.debug_step:
                            return OnlineState.RunningStatus.debug_step;
                        case ApplicationState.single_cycle:
                            return OnlineState.RunningStatus.single_cycle;
                        default:
                            break;
                    }
                }
                return onlineApplication.IsLoggedIn ? OnlineState.RunningStatus.logged_in : OnlineState.RunningStatus.not_logged_in;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no application object was supplied.
        /// </summary>
        public Guid GetDeviceGuid()
        {
            return applicationObject != null ? applicationObject.DeviceGuid : Guid.Empty;
        }

        public bool IsLoggedIn()
        {
            return onlineApplication.IsLoggedIn;
        }
        
        public IOnlineApplication GetOnlineApplication()
        {
            return onlineApplication;
        }
    }
}
