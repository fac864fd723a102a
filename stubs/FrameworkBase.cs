// Stand-in for the host application's framework (Dorrinex.Framework.Base, Dorrinex.Diagnostics):
// the application object with its named-object store, the control contracts and the C++ event
// arguments that the parts' pages use.
using System;
using System.Collections.Generic;

namespace Dorrinex.Framework.Base
{
    public static class ApplicationFactory
    {
        public static Application Application { get; } = new Application();
    }

    public class Application
    {
        private readonly Dictionary<Guid, object> _namedObjects = new Dictionary<Guid, object>();

        /// <summary>The context in which a control is created; it names the requesting view.</summary>
        public CreationContext GetCreationContext(string name) => new CreationContext(this, name);

        public void AddNamedObject(Guid id, object value) => _namedObjects[id] = value;

        public object GetNamedObject(Guid id) => _namedObjects.TryGetValue(id, out var value) ? value : null;
    }

    public class CreationContext
    {
        public CreationContext(Application application, string name) { Application = application; Name = name; }
        public Application Application { get; }
        public string Name { get; }
    }

    public class CppEventArgs : EventArgs
    {
        public string EventName { get; set; }
        public string EventData { get; set; }
        public string URI { get; set; }
        public string ReturnValue { get; set; }
    }

    public enum SaveMode { Save, NoSave }

    public interface ISupportControlNotification
    {
        void BuildUp();
        bool CanClose(SaveMode parentSaveMode);
        void TearDown();
    }

    public enum ViewNames { Any, InternalView, Property, PropertyPage, PropertyPageView, QualifiersView }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor)]
    public class NavigationAttribute : Attribute
    {
        public string Uri { get; set; }
        public ViewNames PreferredView { get; set; }
    }
}

namespace Dorrinex.Diagnostics
{
    public class TraceSource : System.Diagnostics.TraceSource
    {
        public TraceSource(string name) : base(name) { }
    }
}
