// Stand-in for the workflow runtime (System.Activities): activities, their contexts and metadata.
// Plain and synchronous: everything runs on the calling thread.
using System.Activities.Validation;
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Activities
{
    public abstract class Activity
    {
        public string DisplayName { get; set; }

        protected Activity() { DisplayName = GetType().Name; }

        internal abstract void CacheMetadataInternal(List<ValidationError> errors);

        internal abstract void Run(LocationEnvironment env);
    }

    public abstract class CodeActivity : Activity
    {
        protected abstract void Execute(CodeActivityContext context);

        /// <summary>
        /// This default does nothing, while the real CodeActivity base uses reflection to register
        /// the activity's public Argument properties and similar members with the metadata.
        /// </summary>
        protected virtual void CacheMetadata(CodeActivityMetadata metadata) { }

        internal override void CacheMetadataInternal(List<ValidationError> errors) => CacheMetadata(new CodeActivityMetadata(errors));

        internal override void Run(LocationEnvironment env) => Execute(new CodeActivityContext(env));
    }

    public abstract class NativeActivity : Activity
    {
        protected abstract void Execute(NativeActivityContext context);

        /// <summary>
        /// Empty here, whereas the real NativeActivity base reflects over the activity's public
        /// arguments, variables and child activities and registers them with the metadata.
        /// </summary>
        protected virtual void CacheMetadata(NativeActivityMetadata metadata) { }

        internal override void CacheMetadataInternal(List<ValidationError> errors) => CacheMetadata(new NativeActivityMetadata(errors));

        internal override void Run(LocationEnvironment env)
        {
            var context = new NativeActivityContext(env);
            Execute(context);
            // Scheduled work runs once Execute has returned, in the order it was scheduled.
            foreach (var work in context.Scheduled) work();
        }
    }

    public struct CodeActivityMetadata
    {
        private readonly List<ValidationError> errors;
        internal CodeActivityMetadata(List<ValidationError> errors) { this.errors = errors; }
        public void AddValidationError(ValidationError validationError) => errors.Add(validationError);
    }

    public struct NativeActivityMetadata
    {
        private readonly List<ValidationError> errors;
        internal NativeActivityMetadata(List<ValidationError> errors) { this.errors = errors; }
        public void AddValidationError(ValidationError validationError) => errors.Add(validationError);
    }

    /// <summary>The names and values in scope: variables, delegate arguments and unbound outputs.</summary>
    internal class LocationEnvironment
    {
        private readonly LocationEnvironment parent;
        private readonly List<KeyValuePair<object, object>> values = new List<KeyValuePair<object, object>>();
        internal readonly Dictionary<object, string> Names = new Dictionary<object, string>();

        internal LocationEnvironment(LocationEnvironment parent) { this.parent = parent; }

        internal void Declare(object key, string name, object value)
        {
            values.Add(new KeyValuePair<object, object>(key, value));
            if (name != null) Names[key] = name;
        }

        private LocationEnvironment Owner(object key)
        {
            for (var env = this; env != null; env = env.parent)
                if (env.values.Exists(v => v.Key == key)) return env;
            return null;
        }

        internal bool TryGet(object key, out object value)
        {
            var owner = Owner(key);
            value = owner?.values.Find(v => v.Key == key).Value;
            return owner != null;
        }

        internal void Set(object key, object value)
        {
            var owner = Owner(key) ?? this;
            owner.values.RemoveAll(v => v.Key == key);
            owner.values.Add(new KeyValuePair<object, object>(key, value));
        }

        /// <summary>Every named value in scope, the innermost first.</summary>
        internal IEnumerable<KeyValuePair<string, object>> NamedValues()
        {
            for (var env = this; env != null; env = env.parent)
                foreach (var v in env.values)
                    if (env.Names.TryGetValue(v.Key, out var name)) yield return new KeyValuePair<string, object>(name, v.Value);
        }
    }

    public class ActivityContext
    {
        internal readonly LocationEnvironment Env;

        internal ActivityContext(LocationEnvironment env) { Env = env; }

        public WorkflowDataContext DataContext => new WorkflowDataContext(Env);
    }

    public sealed class CodeActivityContext : ActivityContext
    {
        internal CodeActivityContext(LocationEnvironment env) : base(env) { }
    }

    public class NativeActivityContext : ActivityContext
    {
        internal readonly List<Action> Scheduled = new List<Action>();

        internal NativeActivityContext(LocationEnvironment env) : base(env) { }

        public ActivityInstance ScheduleAction<T>(ActivityAction<T> activityAction, T argument,
            CompletionCallback onCompleted = null, FaultCallback onFaulted = null)
        {
            var instance = new ActivityInstance(activityAction.Handler);
            Scheduled.Add(() =>
            {
                var env = new LocationEnvironment(Env);
                if (activityAction.Argument != null)
                    env.Declare(activityAction.Argument, activityAction.Argument.Name, argument);
                try
                {
                    activityAction.Handler?.Run(env);
                }
                catch (Exception ex)
                {
                    // Nothing marks the fault handled, so it goes on up after the callback.
                    onFaulted?.Invoke(new NativeActivityFaultContext(Env), ex, instance);
                    throw;
                }
                onCompleted?.Invoke(this, instance);
            });
            return instance;
        }
    }

    public sealed class NativeActivityFaultContext : NativeActivityContext
    {
        internal NativeActivityFaultContext(LocationEnvironment env) : base(env) { }
    }

    public sealed class ActivityInstance
    {
        /// <summary>
        /// Only the scheduled activity is kept here; the real ActivityInstance also carries members
        /// such as Id, State and IsCompleted.
        /// </summary>
        internal ActivityInstance(Activity activity) { Activity = activity; }
        public Activity Activity { get; }
    }

    public delegate void CompletionCallback(NativeActivityContext context, ActivityInstance completedInstance);

    public delegate void FaultCallback(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom);

    /// <summary>Lists each variable and delegate argument in scope by name.</summary>
    public sealed class WorkflowDataContext : CustomTypeDescriptor
    {
        private readonly LocationEnvironment env;

        internal WorkflowDataContext(LocationEnvironment env) { this.env = env; }

        public override PropertyDescriptorCollection GetProperties()
        {
            var list = new List<PropertyDescriptor>();
            var seen = new HashSet<string>();
            foreach (var v in env.NamedValues())
                if (seen.Add(v.Key)) list.Add(new ValueDescriptor(v.Key, v.Value));
            return new PropertyDescriptorCollection(list.ToArray());
        }

        private sealed class ValueDescriptor : PropertyDescriptor
        {
            private readonly object value;
            public ValueDescriptor(string name, object value) : base(name, null) { this.value = value; }
            public override object GetValue(object component) => value;
            public override Type ComponentType => typeof(WorkflowDataContext);
            public override bool IsReadOnly => true;
            public override Type PropertyType => value?.GetType() ?? typeof(object);
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) => throw new NotSupportedException();
            public override bool ShouldSerializeValue(object component) => false;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredArgumentAttribute : Attribute { }

    public class InvalidWorkflowException : Exception
    {
        public InvalidWorkflowException(string message) : base(message) { }
    }
}

namespace System.Activities.Validation
{
    public class ValidationError
    {
        public ValidationError(string message) { Message = message; }
        public string Message { get; }
    }
}
