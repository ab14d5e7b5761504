// Stand-in for Xamarin.Forms: MessagingCenter (subscriptions keyed by subscriber, message, sender type and
// argument type; a message reaches the subscriptions made with the same sender and argument types as it is sent
// with; an optional source limits a subscription to one sender).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Routes messages from Send to the callbacks registered by Subscribe, keeping every
    /// subscription in one static dictionary guarded by a single lock; Send copies the matching
    /// entries under the lock and checks each one again just before calling it, so callbacks run
    /// outside the lock.
    /// </summary>
    public class MessagingCenter
    {
        sealed class Subscription
        {
            /// <summary>
            /// This is held as a strong reference, so a subscriber that never unsubscribes stays
            /// reachable in this stub, whereas Xamarin.Forms holds subscribers through weak
            /// references so they can still be garbage-collected.
            /// </summary>
            public object Subscriber;
            public Type SenderType;
            public Type ArgsType;
            public Action<object, object> Callback;
        }

        static readonly object gate = new object();
        static readonly Dictionary<string, List<Subscription>> subscriptions = new Dictionary<string, List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            InnerSend(message, typeof(TSender), sender, typeof(TArgs), args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            InnerSend(message, typeof(TSender), sender, null, null);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null)
            where TSender : class
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            InnerSubscribe(subscriber, message, typeof(TSender), typeof(TArgs), (sender, args) =>
            {
                if (source == null || ReferenceEquals(sender, source))
                    callback((TSender)sender, (TArgs)args);
            });
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null)
            where TSender : class
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            InnerSubscribe(subscriber, message, typeof(TSender), null, (sender, args) =>
            {
                if (source == null || ReferenceEquals(sender, source))
                    callback((TSender)sender);
            });
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            InnerUnsubscribe(subscriber, message, typeof(TSender), typeof(TArgs));
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            InnerUnsubscribe(subscriber, message, typeof(TSender), null);
        }

        static void InnerSubscribe(object subscriber, string message, Type senderType, Type argsType, Action<object, object> callback)
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            lock (gate)
            {
                if (!subscriptions.TryGetValue(message, out var list))
                    subscriptions[message] = list = new List<Subscription>();
                list.Add(new Subscription
                {
                    Subscriber = subscriber,
                    SenderType = senderType,
                    ArgsType = argsType,
                    Callback = callback,
                });
            }
        }

        static void InnerUnsubscribe(object subscriber, string message, Type senderType, Type argsType)
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            lock (gate)
            {
                if (!subscriptions.TryGetValue(message, out var list))
                    return;
                list.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber) && s.SenderType == senderType && s.ArgsType == argsType);
                if (list.Count == 0)
                    subscriptions.Remove(message);
            }
        }

        static void InnerSend(string message, Type senderType, object sender, Type argsType, object args)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            List<Subscription> targets;
            lock (gate)
            {
                if (!subscriptions.TryGetValue(message, out var list))
                    return;
                targets = list.Where(s => s.ArgsType == argsType && s.SenderType == senderType).ToList();
            }
            foreach (var subscription in targets)
            {
                // A callback may have unsubscribed a later one.
                bool stillSubscribed;
                lock (gate)
                    stillSubscribed = subscriptions.TryGetValue(message, out var list) && list.Contains(subscription);
                if (stillSubscribed)
                    subscription.Callback(sender, args);
            }
        }
    }
}
