/*
 * Wraps the CommunityToolkit messengers. Publishing goes through the weak-reference messenger.
 * Subscribing uses the strong messenger when keepAlive is set, which keeps the recipient alive
 * until it unsubscribes. The TArgs overloads wrap a plain action in a handler that reads the
 * message's Args and can drop messages through a filter.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public class MessengerService : IMessengerService
    {
        public TMessage Publish<TMessage>()
            where TMessage : class, new()
        {
            // Creates a new message, delivers it and returns it, so handlers can write results
            // into it.
            return WeakReferenceMessenger.Default.Send<TMessage>();
        }

        public TMessage Publish<TMessage>(TMessage message)
            where TMessage : class
        {
            return WeakReferenceMessenger.Default.Send(message);
        }

        public void Subscribe<TMessage>(object recipient, MessageHandler<object, TMessage> messageHandler, bool keepAlive = false)
            where TMessage : class
        {
            if (keepAlive)
            {
                // The toolkit throws if this recipient is already registered for this message type
                // on the same messenger.
                StrongReferenceMessenger.Default.Register(recipient, messageHandler);
            }
            else
            {
                WeakReferenceMessenger.Default.Register(recipient, messageHandler);
            }
        }
        public void Subscribe<TMessage, TArgs>(object recipient, Action<TArgs> eventHandler, bool keepAlive = false)
            where TMessage : MessageBase<TArgs>
        {
            Subscribe<TMessage, TArgs>(recipient, eventHandler, keepAlive, null);
        }

        public void Subscribe<TMessage, TArgs>(object recipient, Action<TArgs> eventHandler, bool keepAlive, Predicate<TArgs>? filter)
            where TMessage : MessageBase<TArgs>
        {
            var messageHandler = new MessageHandler<object, TMessage>((r, m) =>
            {
                // A null filter lets every message through.
                if (filter == null || filter(m.Args))
                {
                    eventHandler(m.Args);
                }
            });

            Subscribe(recipient, messageHandler, keepAlive);
        }

        public void Unsubscribe<TMessage>(object recipient)
            where TMessage : class
        {
            // Each call removes the recipient from only one messenger, and the strong one is
            // checked first.
            if (StrongReferenceMessenger.Default.IsRegistered<TMessage>(recipient))
            {
                StrongReferenceMessenger.Default.Unregister<TMessage>(recipient);
                return;
            }

            if (WeakReferenceMessenger.Default.IsRegistered<TMessage>(recipient))
            {
                WeakReferenceMessenger.Default.Unregister<TMessage>(recipient);
            }
        }

        public void UnsubscribeAll(object recipient)
        {
            // Clears the recipient from both messengers, for all message types.
            StrongReferenceMessenger.Default.UnregisterAll(recipient);
            WeakReferenceMessenger.Default.UnregisterAll(recipient);
        }
    }
}
