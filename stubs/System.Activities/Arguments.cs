// Stand-in for the workflow runtime (System.Activities): arguments, variables, delegates, the two
// statements the project uses, and WorkflowInvoker.
using System.Activities.Validation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Activities
{
    public abstract class Argument { }

    public class InArgument<T> : Argument
    {
        private readonly Func<ActivityContext, T> source;

        public InArgument() { source = c => default(T); }

        public InArgument(T constValue) { source = c => constValue; }

        public InArgument(Variable variable) { source = c => (T)variable.Get(c); }

        public InArgument(Expression<Func<ActivityContext, T>> expression) { source = expression.Compile(); }

        public static implicit operator InArgument<T>(T constValue) => new InArgument<T>(constValue);

        public T Get(ActivityContext context) => source(context);
    }

    public class OutArgument<T> : Argument
    {
        private readonly Variable variable;

        public OutArgument() { }

        public OutArgument(Variable variable) { this.variable = variable; }

        public static implicit operator OutArgument<T>(Variable<T> variable) => new OutArgument<T>(variable);

        // Unbound, the value is kept beside the activity's own scope.
        private object Key => (object)variable ?? this;

        public void Set(ActivityContext context, T value) => context.Env.Set(Key, value);

        public T Get(ActivityContext context) => context.Env.TryGet(Key, out var value) ? (T)value : default(T);
    }

    public abstract class Variable
    {
        public string Name { get; set; }

        internal abstract object DefaultValue { get; }

        public object Get(ActivityContext context) => context.Env.TryGet(this, out var value) ? value : DefaultValue;
    }

    public sealed class Variable<T> : Variable
    {
        public Variable() { }

        public Variable(string name) { Name = name; }

        /// <summary>
        /// Always default(T): this stub's variable has no Default expression, unlike the library's
        /// Variable&lt;T&gt;, which starts from its Default when one is set.
        /// </summary>
        internal override object DefaultValue => default(T);

        public new T Get(ActivityContext context) => (T)base.Get(context);
    }

    public abstract class DelegateArgument
    {
        public string Name { get; set; }
    }

    public sealed class DelegateInArgument<T> : DelegateArgument
    {
        public DelegateInArgument() { }

        public DelegateInArgument(string name) { Name = name; }
    }

    public abstract class ActivityDelegate
    {
        public Activity Handler { get; set; }
    }

    public sealed class ActivityAction<T> : ActivityDelegate
    {
        public DelegateInArgument<T> Argument { get; set; }
    }

    public static class WorkflowInvoker
    {
        /// <summary>
        /// Validates the whole tree, then runs it to the end; returns the root's outputs by name.
        /// </summary>
        public static IDictionary<string, object> Invoke(Activity workflow)
        {
            var errors = new List<ValidationError>();
            foreach (var activity in Tree(workflow, new HashSet<Activity>()))
            {
                var arguments = activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => typeof(Argument).IsAssignableFrom(p.PropertyType) && p.CanWrite && p.GetIndexParameters().Length == 0).ToList();
                foreach (var p in arguments.Where(p => p.GetValue(activity) == null && p.IsDefined(typeof(RequiredArgumentAttribute))))
                    errors.Add(new ValidationError($"'{activity.DisplayName}': Value for a required activity argument '{p.Name}' was not supplied."));
                activity.CacheMetadataInternal(errors);
                foreach (var p in arguments.Where(p => p.GetValue(activity) == null))
                    p.SetValue(activity, Activator.CreateInstance(p.PropertyType));
            }
            if (errors.Count > 0)
                throw new InvalidWorkflowException("The following errors were encountered while processing the workflow tree:"
                    + string.Concat(errors.Select(e => System.Environment.NewLine + e.Message)));

            var env = new LocationEnvironment(null);
            workflow.Run(env);
            var context = new ActivityContext(env);
            var outputs = new Dictionary<string, object>();
            foreach (var p in workflow.GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(OutArgument<>)))
                outputs[p.Name] = p.PropertyType.GetMethod("Get").Invoke(p.GetValue(workflow), new object[] { context });
            return outputs;
        }

        private static IEnumerable<Activity> Tree(Activity activity, HashSet<Activity> seen)
        {
            if (activity == null || !seen.Add(activity)) yield break;
            yield return activity;
            foreach (var p in activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
            {
                var value = p.GetValue(activity);
                var children = value is Activity a ? new[] { a }
                    : value is ActivityDelegate d ? new[] { d.Handler }
                    : value is IEnumerable<Activity> list ? list : Enumerable.Empty<Activity>();
                foreach (var child in children.SelectMany(c => Tree(c, seen)))
                    yield return child;
            }
        }
    }
}

namespace System.Activities.Statements
{
    public sealed class Sequence : NativeActivity
    {
        public Collection<Activity> Activities { get; } = new Collection<Activity>();

        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        protected override void Execute(NativeActivityContext context)
        {
            var env = new LocationEnvironment(context.Env);
            foreach (var variable in Variables)
                env.Declare(variable, variable.Name, variable.Get(context));
            foreach (var activity in Activities)
                activity.Run(env);
        }
    }

    public sealed class WriteLine : CodeActivity
    {
        public InArgument<string> Text { get; set; }

        /// <summary>
        /// Always writes to the console; the library's WriteLine also has a TextWriter argument and
        /// writes to that writer when it is set.
        /// </summary>
        protected override void Execute(CodeActivityContext context) => Console.WriteLine(Text.Get(context));
    }
}
