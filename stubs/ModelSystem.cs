// Stand-in for the host application's model system (Dorrinex.ModelSystem.*): model elements and
// fields with their data origin, object lists, the form registry with its form instances and
// index hints, and the version sessions that hold a client's model.
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Core.Version;

namespace Dorrinex.ModelSystem.Core
{
    /// <summary>Where a field's value came from.</summary>
    public enum Datenherkunft { UI, Anlagenbuchhaltung, Other, EstA }

    public enum ModelEditState { Viewing, Editing }

    public abstract class ModelElement
    {
        /// <summary>The id of the element's definition, the same in every instance of its model.</summary>
        public string Id { get; set; }

        public ModelObject Parent { get; internal set; }

        public ModelRoot Root
        {
            get
            {
                ModelElement element = this;
                while (element.Parent != null) element = element.Parent;
                return element as ModelRoot;
            }
        }
    }

    public abstract class ModelField : ModelElement
    {
        public Datenherkunft? Origin { get; private set; }
        public bool ReadOnly { get; set; }
        public abstract bool HasValue { get; }

        public void SetActiveOrigin(Datenherkunft origin) => Origin = origin;

        /// <summary>A field never written has no origin; a written value takes the origin pushed on the model, otherwise UI.</summary>
        protected void OnWritten() => Origin = Root?.ActiveOrigin ?? Datenherkunft.UI;
    }

    public class ModelField<T> : ModelField
    {
        private T _value;
        public T Value
        {
            get => _value;
            set { _value = value; OnWritten(); }
        }
        public override bool HasValue => _value != null;
        public override string ToString() => Convert.ToString(_value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class StringField : ModelField<string> { }

    public class DecimalField : ModelField<decimal?> { }

    public class EnumField<T> : ModelField<T?> where T : struct { }

    /// <summary>
    /// An object of the model. The model elements that a subclass declares as properties are its
    /// elements, named after the property.
    /// </summary>
    public class ModelObject : ModelElement
    {
        private readonly List<ModelElement> _elements = new List<ModelElement>();

        public ModelObject()
        {
            foreach (var property in GetType().GetProperties())
                if (property.DeclaringType.Namespace != typeof(ModelObject).Namespace && property.GetValue(this) is ModelElement element)
                    Add(element, property.Name);
        }

        public IEnumerable<ModelElement> Elements => _elements;
        public IEnumerable<ModelField> Fields => _elements.OfType<ModelField>();
        public IEnumerable<ModelObject> SubObjects => _elements.OfType<ModelObject>();
        public IEnumerable<ModelObject> AllSubObjects => SubObjects.SelectMany(o => new[] { o }.Concat(o.AllSubObjects));

        public T Add<T>(T element, string id) where T : ModelElement
        {
            element.Id = id;
            element.Parent = this;
            _elements.Add(element);
            return element;
        }

        protected void Remove(ModelElement element) => _elements.Remove(element);

        public T FindElementInHierachy<T>() where T : class
        {
            for (var o = this; o != null; o = o.Parent)
                if (o is T found) return found;
            return null;
        }

        /// <summary>The index hint that places a child in this object; null where it has no index.</summary>
        internal virtual FormInstanceIndexHint HintFor(ModelObject child) => null;

        internal virtual ModelObject ItemFor(int indexHint) => null;
    }

    public class ModelObjectList<T> : ModelObject where T : ModelObject, new()
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;
        public T this[int index] => _items[index];

        public T AddNew()
        {
            var item = Add(new T(), null);
            _items.Add(item);
            return item;
        }

        public void RemoveAt(int index)
        {
            Remove(_items[index]);
            _items.RemoveAt(index);
        }

        internal override FormInstanceIndexHint HintFor(ModelObject child) =>
            new FormInstanceIndexHint(Id, _items.IndexOf((T)child), null);

        internal override ModelObject ItemFor(int indexHint) => _items[indexHint];
    }

    public interface IQualifiedModelObjectList
    {
        ModelRoot RootObject { get; }
        string Id { get; }
        string InstanceName { get; }
        Type QualifierType { get; }
        ModelObject this[int qualifier] { get; }
    }

    /// <summary>One object for each value of the qualifier enum.</summary>
    public class QualifiedModelObjectList<T> : ModelObject, IQualifiedModelObjectList where T : ModelObject, new()
    {
        private readonly Dictionary<int, T> _items = new Dictionary<int, T>();

        public QualifiedModelObjectList(Type qualifierType)
        {
            QualifierType = qualifierType;
            foreach (var value in Enum.GetValues(qualifierType))
                _items[Convert.ToInt32(value)] = Add(new T(), null);
        }

        public ModelRoot RootObject => Root;
        public string InstanceName => Id;
        public Type QualifierType { get; }
        public ModelObject this[int qualifier] => _items[qualifier];

        internal override FormInstanceIndexHint HintFor(ModelObject child) =>
            new FormInstanceIndexHint(Id, _items.First(i => i.Value == child).Key, QualifierType);

        internal override ModelObject ItemFor(int indexHint) => _items[indexHint];
    }

    public class ModelRoot : ModelObject
    {
        private readonly Stack<Datenherkunft> _origins = new Stack<Datenherkunft>();

        public ModelRoot(FormGroup group) { Forms = new FormsManager(this, group); }

        public FormsManager Forms { get; }
        public ModelEditState EditState { get; set; }

        /// <summary>How many updates are open; the model is consistent again when it is 0.</summary>
        public int UpdateLevel { get; private set; }

        public Datenherkunft ActiveOrigin => _origins.Count > 0 ? _origins.Peek() : Datenherkunft.UI;

        public T GetModelElement<T>(string id) where T : ModelElement =>
            AllSubObjects.Prepend(this).SelectMany(o => o.Elements).OfType<T>().FirstOrDefault(e => e.Id == id);

        public void BeginUpdate() => UpdateLevel++;
        public void EndUpdate() => UpdateLevel--;
        public void PushOrigin(Datenherkunft origin) => _origins.Push(origin);
        public void PopOrigin() => _origins.Pop();
    }

    public static class ApplicationInstance
    {
        public static string Id { get; } = Guid.NewGuid().ToString("N");
    }

    public class FormInstanceIndexHint
    {
        public FormInstanceIndexHint(string id, int indexHint, Type qualifierType)
        {
            Id = id;
            IndexHint = indexHint;
            QualifierType = qualifierType;
        }

        /// <summary>The id of the list that the hint indexes.</summary>
        public string Id { get; }
        public int IndexHint { get; }
        public Type QualifierType { get; }

        public override bool Equals(object obj) => obj is FormInstanceIndexHint other && other.Id == Id && other.IndexHint == IndexHint;
        public override int GetHashCode() => (Id ?? "").GetHashCode() ^ IndexHint;
    }

    public static class ModelElementHelper
    {
        /// <summary>The index hints that lead from the model root to the object, outermost first.</summary>
        public static IEnumerable<FormInstanceIndexHint> CreateIndexHints(ModelObject modelObject)
        {
            var hints = new List<FormInstanceIndexHint>();
            for (var o = modelObject; o.Parent != null; o = o.Parent)
            {
                var hint = o.Parent.HintFor(o);
                if (hint != null) hints.Insert(0, hint);
            }
            return hints;
        }
    }

    public class FormCommand
    {
        public FormCommand(int commandId, string caption, string mainFormRoot, params FormInstanceIndexHint[] requiredIndexHints)
        {
            CommandId = commandId;
            Caption = caption;
            MainFormRoot = mainFormRoot;
            RequiredIndexHints = requiredIndexHints;
        }

        public int CommandId { get; }
        public string Caption { get; }
        /// <summary>The id of the list whose objects the form shows.</summary>
        public string MainFormRoot { get; }
        public IEnumerable<FormInstanceIndexHint> RequiredIndexHints { get; }
    }

    public class FormInfo
    {
        /// <param name="rootType">The model class that the form shows.</param>
        public FormInfo(Enum form, FormCommand command, Type rootType)
        {
            Form = form;
            Command = command;
            RootType = rootType;
        }

        public Enum Form { get; }
        public FormCommand Command { get; }
        public Type RootType { get; }
        public FormsManager FormsManager { get; internal set; }
        public FormInfoInstanceCollection AllInstanceInfos { get; } = new FormInfoInstanceCollection();

        public class FormInfoInstanceCollection : List<FormInstanceInfo> { }
    }

    public class FormInstanceInfo
    {
        public FormInstanceInfo(string runtimeName, FormInfo formInfo, string parentId, FormInstanceIndexHint[] indexHints)
        {
            Id = Guid.NewGuid().ToString("N");
            RuntimeName = runtimeName;
            FormInfo = formInfo;
            ParentId = parentId;
            IndexHints = indexHints;
        }

        public string Id { get; }
        public string ParentId { get; }
        public string RuntimeName { get; }
        public FormInfo FormInfo { get; }
        public FormInstanceIndexHint[] IndexHints { get; }

        /// <summary>The object that the instance shows: the one its index hints lead to, or the
        /// nearest object below it of the form's model class.</summary>
        public ModelObject FindMainFormRoot(ModelRoot model)
        {
            ModelObject found = model;
            foreach (var hint in IndexHints)
                found = found.AllSubObjects.First(o => o.Id == hint.Id).ItemFor(hint.IndexHint);
            return found.AllSubObjects.Prepend(found).FirstOrDefault(o => FormInfo.RootType.IsInstanceOfType(o));
        }
    }

    public class FormsManager
    {
        private readonly List<FormInfo> _forms = new List<FormInfo>();

        public FormsManager(ModelRoot model, FormGroup group)
        {
            ManagingFormsFor = model;
            Group = group;
        }

        public FormGroup Group { get; }
        public ModelRoot ManagingFormsFor { get; }

        public void AddFormInfo(FormInfo formInfo)
        {
            formInfo.FormsManager = this;
            _forms.Add(formInfo);
        }

        public FormInfo GetFormInfoOrDefault(Enum form) => _forms.FirstOrDefault(f => f.Form.Equals(form));

        /// <summary>Hands back the instance of the same form, parent and index hints, or registers the given one.</summary>
        public void GetOrCreateFormInstance(ref FormInstanceInfo instance)
        {
            var wanted = instance;
            var existing = wanted.FormInfo.AllInstanceInfos.FirstOrDefault(i => i.ParentId == wanted.ParentId && i.IndexHints.SequenceEqual(wanted.IndexHints));
            if (existing != null)
                instance = existing;
            else
                wanted.FormInfo.AllInstanceInfos.Add(wanted);
        }

        public IEnumerable<FormInfo.FormInfoInstanceCollection> GetChildFormInstances(FormInstanceInfo parent)
        {
            foreach (var form in _forms)
            {
                var children = new FormInfo.FormInfoInstanceCollection();
                children.AddRange(form.AllInstanceInfos.Where(i => i.ParentId == parent.Id));
                if (children.Count > 0) yield return children;
            }
        }
    }
}

namespace Dorrinex.ModelSystem.Core.Version
{
    public class VersionInfo
    {
        public VersionInfo(ModelRoot model) { Model = model; }
        public ModelRoot Model { get; }
    }

    public class ModelMetaData
    {
        public ModelMetaData(int year) { Year = year; }
        public int Year { get; }
    }
}

namespace Dorrinex.ModelSystem.Contracts.Core
{
    public interface IAutoCalcSessionService
    {
        void WaitForCalculationRunCompletion(string reason);
    }

    public interface ISettingsPropertyPage
    {
        object Control { get; }
        void ReadValues(IModelSettingsInfo settingsInfo);
        void WriteValues(IModelSettingsInfo settingsInfo);
        void SettingsSaved(IModelSettingsInfo settingsInfo);
    }

    public interface ISettingsPropertyPageFactory
    {
        ISettingsPropertyPage CreatePropertyPage(string propertyPageKey);
    }

    public interface IModelSettingsProvider
    {
        Common.Core.Repository.SettingConfigRepository ConfigRepository { get; }
        IEnumerable<Setting> GetSettings(IModelSettingsInfo settingsInfo);
    }
}

namespace Dorrinex.ModelSystem.Runtime.Core
{
    public enum PredefinedState { CurrentVersion, Closed }

    /// <summary>A session's state; the predefined states convert to it.</summary>
    public enum ModelSessionState { }

    /// <summary>
    /// The host's calculation service. The stand-in host runs no calculations in the background,
    /// so there is never a run to wait for.
    /// </summary>
    public class AutoCalcSessionService : IAutoCalcSessionService
    {
        public void WaitForCalculationRunCompletion(string reason) { }
    }

    public class VersionSession
    {
        private readonly List<object> _providers = new List<object>();
        private readonly List<object> _services = new List<object> { new AutoCalcSessionService() };

        public VersionSession(string clientId, int year, ModelRoot model)
        {
            ClientId = clientId;
            ModelMetaData = new ModelMetaData(year);
            VersionInfo = new VersionInfo(model);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string ClientId { get; }
        public ModelMetaData ModelMetaData { get; }
        public VersionInfo VersionInfo { get; }
        public ModelRoot Model => VersionInfo.Model;
        public ModelSessionState State { get; internal set; } = (ModelSessionState)PredefinedState.CurrentVersion;

        public void RequireState(ModelSessionState state, string operation)
        {
            if (State != state)
                throw new InvalidOperationException(operation + ": the session is in state " + (PredefinedState)State);
        }

        public void AddProvider(object provider) => _providers.Add(provider);
        public T GetProviderOrDefault<T>() where T : class => _providers.OfType<T>().FirstOrDefault();
        public T GetSessionServiceOrDefault<T>() where T : class => _services.OfType<T>().FirstOrDefault();
    }

    public static class ModelSessionManager
    {
        private static readonly List<VersionSession> Sessions = new List<VersionSession>();

        public static VersionSession OpenVersionSession(string clientId, int year, ModelRoot model)
        {
            var session = new VersionSession(clientId, year, model);
            Sessions.Add(session);
            return session;
        }

        public static void CloseVersionSession(VersionSession session) => session.State = (ModelSessionState)PredefinedState.Closed;

        public static VersionSession GetVersionSessionById(Guid id) => Sessions.FirstOrDefault(s => s.Id == id);

        public static IEnumerable<VersionSession> OpenSessions(string clientId) =>
            Sessions.Where(s => s.ClientId == clientId && s.State == (ModelSessionState)PredefinedState.CurrentVersion);
    }
}
