/*
 * Event data that carries an untyped information model object to handlers.
 */
using System;

namespace GardeNor.Frame.Plugin.Domain
{
    public class InformationEventArgs : EventArgs
    {
        public object InformationModel { get; set; }
    }
}
