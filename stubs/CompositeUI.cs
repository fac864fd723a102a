// Stand-in for the CompositeUI event broker (Microsoft.Practices.CompositeUI.EventBroker, not
// served): the two attributes that mark a control's event topics.
using System;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope { WorkItem }

    public enum ThreadOption { UserInterface }

    [AttributeUsage(AttributeTargets.Event)]
    public class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic, PublicationScope scope) { Topic = topic; Scope = scope; }
        public string Topic { get; }
        public PublicationScope Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic, ThreadOption thread) { Topic = topic; Thread = thread; }
        public string Topic { get; }
        public ThreadOption Thread { get; }
    }
}
