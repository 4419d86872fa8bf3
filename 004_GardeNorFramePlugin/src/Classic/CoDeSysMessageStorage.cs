/*
 * Sends plain information and error texts to the CODESYS message storage, all filed under one
 * shared category. Each text is wrapped in a message object that points at no project object: its
 * project handle and position are -1, its object GUID is empty and its offset and length are 0.
 * The category has fixed text and the standard information icon, and it carries a type GUID
 * attribute.
 */
#region Using

using System;
using System.Drawing;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Messages;


#endregion

namespace GardeNor.Frame.Plugin.Classic
{
    public class CoDeSysMessageStorage : ICoDeSysMessageStorage
    {
        public void AddInfo(string message)
        {
            // The same category instance is used for every call, so info and error messages appear
            // together in one category and differ only in severity.
            SystemInstances.MessageStorage.AddMessage(MessageCategory.Singleton, new Message(message, Severity.Information));
        }

        public void AddError(string message)
        {
            SystemInstances.MessageStorage.AddMessage(MessageCategory.Singleton, new Message(message, Severity.Error));
        }

        [TypeGuid("{1DED1137-21FC-4b1b-A1D2-0853A23B5BFC}")]
        private class MessageCategory : IMessageCategory
        {
            /// <summary>
            /// Both add methods use this one instance.
            /// </summary>
            public static readonly MessageCategory Singleton = new MessageCategory();

            public string Text { get { return "GardeNor"; } }
            public Icon Icon { get { return SystemIcons.Information; } }
        }

        private class Message : IMessage
        {
            private readonly string text;
            private readonly Severity severity;

            public Message(string text, Severity severity)
            {
                this.text = text;
                this.severity = severity;
            }

            #region IMessage Members

            /// <summary>
            /// A value of -1 here and for Position means the message is not tied to any project.
            /// </summary>
            public int ProjectHandle { get { return -1; } }
            public Guid ObjectGuid { get { return Guid.Empty; } }
            public long Position { get { return -1; } }
            public short PositionOffset { get { return 0; } }
            public short Length { get { return 0; } }
            public string Text { get { return text; } }
            public Severity Severity { get { return severity; } }
            
            #endregion
        }
    }
}
