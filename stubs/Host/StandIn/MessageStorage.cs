// Stand-in for the host's API: the store behind the host's message view keeps the messages in
// memory, in the order they were added, and writes each one to the standard output as the
// message view would show it.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Messages;

namespace _3S.CoDeSys.StandIn
{
    public class MessageStorage : IMessageStorage
    {
        private readonly List<KeyValuePair<IMessageCategory, IMessage>> _messages = new List<KeyValuePair<IMessageCategory, IMessage>>();

        /// <summary>Stand-in's own: the messages added so far with their categories.</summary>
        public IList<KeyValuePair<IMessageCategory, IMessage>> Messages
        {
            get { return _messages.AsReadOnly(); }
        }

        public void AddMessage(IMessageCategory category, IMessage message)
        {
            _messages.Add(new KeyValuePair<IMessageCategory, IMessage>(category, message));
            Console.WriteLine("[{0}] {1}: {2}", category.Text, message.Severity, message.Text);
        }
    }
}
