using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// A registered property of an editable view model: its name, owner, validator, the
    /// properties that change with it and how a new value is merged with the old one.
    /// </summary>
    public interface IDynamicProperty
    {
        string Name { get; }
        Type OwnerType { get; }
        bool IsReadOnly { get; }
        IEnumerable<string> DependentProperties { get; }
        object DefaultValue { get; }
        string Validate(object value);
        object Coalesce(object oldValue, object newValue);
    }

    /// <summary>
    /// Merges a value about to be set with the value held: IgnoreNull keeps the old value when
    /// the new one is null.
    /// </summary>
    public static class Coalesce<T>
    {
        public static readonly Func<T, T, T> IgnoreNull = (oldValue, newValue) => newValue == null ? oldValue : newValue;
    }

    /// <summary>
    /// The stages of an editable model: shown (Up), being edited, being saved.
    /// </summary>
    public enum ViewModelState
    {
        Up,
        Editing,
        Saving
    }

    /// <summary>
    /// The edit life cycle of a model (begin, save, cancel) as others follow it.
    /// </summary>
    public interface IEditableViewModel
    {
        bool IsEditing { get; }
        ViewModelState ModelState { get; }
        event EventHandler EditingStarted;
        event EventHandler EditingFinished;
        event EventHandler EditingCancelled;
        void BeginEdit();
        void Save();
        void CancelEdit();
    }

    /// <summary>
    /// A view model whose properties are registered values: BeginEdit keeps the values, Save
    /// runs OnBeginSave (whose work ends with OnEndSave), CancelEdit puts the kept values back.
    /// Save is allowed while every validator passes.
    /// </summary>
    public class EditableViewModel : ViewModel, IEditableViewModel
    {
        private sealed class DynamicProperty<T> : IDynamicProperty
        {
            public string Name { get; set; }
            public Type OwnerType { get; set; }
            public bool IsReadOnly { get; set; }
            public IEnumerable<string> DependentProperties { get; set; }
            public Func<T, string> Validator { get; set; }
            public Func<T, T, T> Coalescer { get; set; }

            public object DefaultValue
            {
                get { return default(T); }
            }

            public string Validate(object value)
            {
                return Validator == null ? null : Validator((T)(value ?? default(T)));
            }

            public object Coalesce(object oldValue, object newValue)
            {
                return Coalescer == null ? newValue : Coalescer((T)(oldValue ?? default(T)), (T)(newValue ?? default(T)));
            }
        }

        private readonly Dictionary<IDynamicProperty, object> values = new Dictionary<IDynamicProperty, object>();
        private readonly Dictionary<IDynamicProperty, List<Func<object, string>>> validators = new Dictionary<IDynamicProperty, List<Func<object, string>>>();
        private Dictionary<IDynamicProperty, object> original;
        private readonly HashSet<IDynamicProperty> changed = new HashSet<IDynamicProperty>();
        private ViewModelState modelState;

        public EditableViewModel()
            : this(null)
        {
        }

        public EditableViewModel(ViewModel parent)
            : this(parent, false)
        {
        }

        public EditableViewModel(ViewModel parent, bool inheritWorker)
            : base(parent, inheritWorker)
        {
            BeginEditCommand = new DelegateCommand(BeginEdit, () => !IsEditing && !IsBusy && !IsReadOnly);
            SaveCommand = new DelegateCommand(Save, () => IsEditing && ModelState != ViewModelState.Saving && OnCanSave());
            CancelCommand = new DelegateCommand(CancelEdit, () => IsEditing && ModelState != ViewModelState.Saving);
        }

        public event EventHandler EditingStarted;
        public event EventHandler EditingFinished;
        public event EventHandler EditingCancelled;
        public event EventHandler EditingError;

        public ICommand BeginEditCommand { get; private set; }
        public ICommand SaveCommand { get; protected set; }
        public ICommand CancelCommand { get; private set; }

        public ViewModelState ModelState
        {
            get { return modelState; }
            private set
            {
                modelState = value;
                RaisePropertyChangedEvent("ModelState", "IsEditing", "IsNotEditing");
            }
        }

        public bool IsEditing
        {
            get { return modelState != ViewModelState.Up; }
        }

        private bool isReadOnly;

        /// <summary>
        /// A read-only model does not begin an edit.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                RaisePropertyChangedEvent("IsReadOnly");
            }
        }

        public bool IsNotEditing
        {
            get { return !IsEditing; }
        }

        /// <summary>
        /// True while every registered property passes its validators.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return RegisteredProperties().All(p => ValidateProperty(p) == null);
            }
        }

        public static IDynamicProperty RegisterProperty<T>(string name, Type ownerType)
        {
            return RegisterProperty<T>(name, ownerType, false, null, null, (Func<T, T, T>)null);
        }

        public static IDynamicProperty RegisterProperty<T>(string name, Type ownerType, bool isReadOnly)
        {
            return RegisterProperty<T>(name, ownerType, isReadOnly, null, null, (Func<T, T, T>)null);
        }

        public static IDynamicProperty RegisterProperty<T>(string name, Type ownerType, bool isReadOnly, Func<T, string> validator, params string[] dependentProperties)
        {
            return RegisterProperty<T>(name, ownerType, isReadOnly, validator, dependentProperties, null);
        }

        public static IDynamicProperty RegisterProperty<T>(string name, Type ownerType, bool isReadOnly, Func<T, string> validator, string[] dependentProperties, Func<T, T, T> coalesce)
        {
            var property = new DynamicProperty<T>
            {
                Name = name,
                OwnerType = ownerType,
                IsReadOnly = isReadOnly,
                Validator = validator,
                DependentProperties = dependentProperties ?? new string[0],
                Coalescer = coalesce
            };
            lock (registered)
            {
                List<IDynamicProperty> list;
                if (!registered.TryGetValue(ownerType, out list))
                    registered[ownerType] = list = new List<IDynamicProperty>();
                list.Add(property);
            }
            return property;
        }

        private static readonly Dictionary<Type, List<IDynamicProperty>> registered = new Dictionary<Type, List<IDynamicProperty>>();

        private IEnumerable<IDynamicProperty> RegisteredProperties()
        {
            var result = new List<IDynamicProperty>();
            lock (registered)
            {
                for (var type = GetType(); type != null; type = type.BaseType)
                {
                    List<IDynamicProperty> list;
                    if (registered.TryGetValue(type, out list))
                        result.AddRange(list);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a validator to a property of this instance, run besides the registered one.
        /// </summary>
        protected void RegisterValidator<T>(IDynamicProperty property, Func<T, string> validator)
        {
            List<Func<object, string>> list;
            if (!validators.TryGetValue(property, out list))
                validators[property] = list = new List<Func<object, string>>();
            list.Add(o => validator((T)(o ?? default(T))));
        }

        /// <summary>
        /// The first validation message of the property's current value, or null when valid.
        /// </summary>
        public string ValidateProperty(IDynamicProperty property)
        {
            object value;
            values.TryGetValue(property, out value);
            var message = property.Validate(value ?? property.DefaultValue);
            if (message != null)
                return message;
            List<Func<object, string>> list;
            if (validators.TryGetValue(property, out list))
                foreach (var validator in list)
                {
                    message = validator(value ?? property.DefaultValue);
                    if (message != null)
                        return message;
                }
            return null;
        }

        protected T GetPropertyValue<T>(IDynamicProperty property)
        {
            object value;
            if (values.TryGetValue(property, out value) && value != null)
                return (T)value;
            return default(T);
        }

        protected void SetPropertyValue(IDynamicProperty property, object value)
        {
            SetPropertyValue(property, value, true);
        }

        /// <summary>
        /// Sets the value; isChange false sets a loaded value that does not count as changed.
        /// </summary>
        protected void SetPropertyValue(IDynamicProperty property, object value, bool isChange)
        {
            if (isChange)
                changed.Add(property);
            else
                changed.Remove(property);
            object old;
            values.TryGetValue(property, out old);
            values[property] = property.Coalesce(old, value);
            RaisePropertyChangedEvent(property.Name);
            foreach (var dependent in property.DependentProperties)
                RaisePropertyChangedEvent(dependent);
            RaisePropertyChangedEvent("IsValid");
        }

        /// <summary>
        /// True when the property was set since it was loaded or last saved.
        /// </summary>
        protected bool IsPropertyChanged(IDynamicProperty property)
        {
            return changed.Contains(property);
        }

        public void BeginEdit()
        {
            if (IsEditing || IsReadOnly)
                return;
            original = new Dictionary<IDynamicProperty, object>(values);
            ModelState = ViewModelState.Editing;
            OnBeginEdit();
            var handler = EditingStarted;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Save()
        {
            if (!IsEditing || !OnCanSave())
                return;
            ModelState = ViewModelState.Saving;
            OnBeginSave();
        }

        /// <summary>
        /// Ends the edit by saving it.
        /// </summary>
        public void EndEdit()
        {
            Save();
        }

        public void CancelEdit()
        {
            if (!IsEditing)
                return;
            OnCancelEdit();
            var handler = EditingCancelled;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnBeginEdit()
        {
        }

        protected virtual bool OnCanSave()
        {
            return IsValid;
        }

        /// <summary>
        /// Starts the save; a model that sends something calls OnEndSave when it is done.
        /// </summary>
        protected virtual void OnBeginSave()
        {
            OnEndSave();
        }

        /// <summary>
        /// The save is done: the edit ends and EditingFinished is raised.
        /// </summary>
        protected virtual void OnEndSave()
        {
            original = null;
            changed.Clear();
            ModelState = ViewModelState.Up;
            var handler = EditingFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ends the edit of a row whose list saved it.
        /// </summary>
        internal void EndEditAfterSave()
        {
            OnEndSave();
        }

        /// <summary>
        /// The save failed: the model stays in its edit.
        /// </summary>
        protected virtual void OnSaveError()
        {
            ModelState = ViewModelState.Editing;
            var handler = EditingError;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts back the values kept when the edit began.
        /// </summary>
        protected virtual void OnCancelEdit()
        {
            if (original != null)
            {
                var changed = values.Keys.Union(original.Keys).ToList();
                values.Clear();
                foreach (var pair in original)
                    values[pair.Key] = pair.Value;
                original = null;
                this.changed.Clear();
                foreach (var property in changed)
                    RaisePropertyChangedEvent(property.Name);
            }
            ModelState = ViewModelState.Up;
        }
    }
}
