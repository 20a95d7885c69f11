using Com.Ixnotec.SmartDialog.Student.Models;
using CommunityToolkit.Mvvm.Messaging;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// Wraps a CommunityToolkit.Mvvm messenger. Subscriptions are held per recipient, so
    /// UnsubscribeAll removes everything that recipient registered. The TArgs overloads require
    /// TMessage to derive from MessageBase&lt;TArgs&gt;, and the handler receives a TArgs value.
    /// Publish returns the message instance itself, as the toolkit's Send does, so the sender can
    /// read what handlers put on it.
    /// </summary>
    public interface IMessengerService
    {
        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="recipient"></param>
        /// <param name="handler"></param>
        /// <param name="keepAlive"></param>
        public void Subscribe<TMessage>(object recipient, MessageHandler<object, TMessage> handler, bool keepAlive = false) where TMessage : class;

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <typeparam name="TArgs"></typeparam>
        /// <param name="recipient"></param>
        /// <param name="handler"></param>
        /// <param name="keepAlive"></param>
        public void Subscribe<TMessage, TArgs>(object recipient, Action<TArgs> handler, bool keepAlive = false) where TMessage : MessageBase<TArgs>;

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <typeparam name="TArgs"></typeparam>
        /// <param name="recipient"></param>
        /// <param name="handler"></param>
        /// <param name="keepAlive"></param>
        /// <param name="filter"></param>
        public void Subscribe<TMessage, TArgs>(object recipient, Action<TArgs> handler, bool keepAlive, Predicate<TArgs> filter) where TMessage : MessageBase<TArgs>;

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="recipient"></param>
        public void Unsubscribe<TMessage>(object recipient) where TMessage : class;

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="recipient"></param>
        public void UnsubscribeAll(object recipient);

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        public TMessage Publish<TMessage>() where TMessage : class, new();

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="message"></param>
        public TMessage Publish<TMessage>(TMessage message) where TMessage : class;
    }
}
