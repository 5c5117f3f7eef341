/*
 * Runs activities from the assembly that holds ExcelScope, straight from the command line. Main
 * turns each argument group into an activity instance. It sets each Name=Value by reflection on
 * that activity or, if the activity has no such property, on one shared ExcelScope. Run binds
 * every OutArgument to a fresh variable, queues Excel activities in the scope's body Sequence and
 * invokes any other activity at once, so those run before every Excel activity whatever their
 * order. The scope is invoked once at the end, and Main prints the outputs that ReadOutputs
 * collected; any failure prints its message and returns 1.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Main;

namespace EasyExcelRun
{
    /// <summary>
    /// Does a robot's part: EasyExcelRun &lt;Activity&gt; [Name=Value]..., a lone + between activities
    /// running them in that order in one Excel Scope.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                // With no arguments the usage text goes to the error stream through the catch
                // below, and the exit code is 1.
                if (args.Length == 0)
                    throw new ArgumentException("Usage: EasyExcelRun <Activity> [Name=Value]... [+ <Activity> [Name=Value]...]...");
                var scope = new ExcelScope();
                var activities = new List<Activity>();
                Activity activity = null;
                foreach (var arg in args)
                {
                    // A lone + ends the current activity, so the next argument is read as an
                    // activity name, not as Name=Value.
                    if (arg == "+") { activity = null; continue; }
                    if (activity == null)
                    {
                        // The first argument, and each one after a +, names the activity;
                        // CreateInstance needs a public parameterless constructor.
                        activity = (Activity)Activator.CreateInstance(FindActivity(arg));
                        activities.Add(activity);
                        continue;
                    }
                    int eq = arg.IndexOf('=');
                    // eq <= 0 rejects both a missing '=' and an empty name such as "=x". Only the
                    // first '=' splits, so "A=B=C" gives name A and value "B=C".
                    if (eq <= 0) throw new ArgumentException($"Expected Name=Value, not '{arg}'.");
                    string name = arg.Substring(0, eq), value = arg.Substring(eq + 1);
                    var property = activity.GetType().GetProperty(name);
                    Activity target = activity;
                    // A name the activity lacks falls through to the scope, so scope settings may
                    // follow any activity; a repeated name keeps its last value.
                    if (property == null)
                    {
                        property = scope.GetType().GetProperty(name) ?? throw new ArgumentException($"{activity.GetType().Name} has no property '{name}'.");
                        target = scope;
                    }
                    property.SetValue(target, ToProperty(property.PropertyType, value));
                }
                // One dictionary per activity, in argument order, each printed as "Name: value"
                // lines.
                foreach (var outputs in Run(scope, activities.ToArray()))
                    foreach (var output in outputs)
                        Console.WriteLine($"{output.Key}: {Show(output.Value)}");
                return 0;
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Runs the Excel activities in that order inside the scope's Body, any other on its own,
        /// and returns each activity's outputs by name.
        /// </summary>
        public static IList<IDictionary<string, object>> Run(ExcelScope scope, params Activity[] activities)
        {
            var results = new List<IDictionary<string, object>>();
            // Excel activities are appended to this Sequence, so they run inside the scope when it
            // is invoked below.
            var handler = (Sequence)scope.Body.Handler;
            foreach (var activity in activities)
            {
                var body = new Sequence();
                var outputs = new Dictionary<string, Variable>();
                foreach (var property in activity.GetType().GetProperties()
                    .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(OutArgument<>)))
                {
                    // A Variable<T> named after the property, declared on this activity's own
                    // Sequence so the sibling ReadOutputs can still read it after the activity
                    // ends.
                    var variable = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(property.PropertyType.GetGenericArguments()), property.Name);
                    body.Variables.Add(variable);
                    property.SetValue(activity, Activator.CreateInstance(property.PropertyType, variable));
                    outputs[property.Name] = variable;
                }
                var values = new Dictionary<string, object>();
                results.Add(values);
                body.Activities.Add(activity);
                // ReadOutputs comes after the activity in the same Sequence, so it runs once the
                // outputs are set.
                body.Activities.Add(new ReadOutputs(outputs, values));
                // Non-Excel activities run here, during the loop, so they finish before any Excel
                // activity, which waits for the single scope run.
                if (activity is ExcelActivity)
                    handler.Activities.Add(body);
                else
                    WorkflowInvoker.Invoke(body);
            }
            // The scope is skipped entirely when no Excel activity was given.
            if (handler.Activities.Count > 0)
                WorkflowInvoker.Invoke(scope);
            return results;
        }

        private static Type FindActivity(string name)
        {
            // Matching "." + FullName against "." + name makes "Foo" match "Ns.Foo" but not
            // "Ns.BarFoo", case-insensitively; a partial namespace such as "Main.Foo" also works.
            var found = typeof(ExcelScope).Assembly.GetExportedTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && ("." + t.FullName).EndsWith("." + name, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // Exactly one match is required; several matches are listed by full name so the user
            // can qualify the name.
            if (found.Count == 1) return found[0];
            throw new ArgumentException(found.Count == 0 ? $"No activity named '{name}'."
                : $"'{name}' is ambiguous: {string.Join(", ", found.Select(t => t.FullName))}.");
        }

        /// <summary>An InArgument of the converted value, or the plain value.</summary>
        private static object ToProperty(Type type, string text)
        {
            // An InArgument<T> wraps the converted literal; any other property type takes the
            // plain value.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(InArgument<>))
                return Activator.CreateInstance(type, ToValue(type.GetGenericArguments()[0], text));
            return ToValue(type, text);
        }

        private static object ToValue(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type.IsArray)
            {
                // Arrays are comma-separated and each item is trimmed and converted on its own:
                // "1, 2" for int[] gives {1, 2}. Empty text yields one empty item.
                var items = text.Split(',');
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(ToValue(type.GetElementType(), items[i].Trim()), i);
                return array;
            }
            // Case-insensitive, so "hide" parses as Hide.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            // "#RRGGBB" goes through FromHtml, anything else through FromName, which does not
            // throw for an unknown name.
            if (type == typeof(Color)) return text.StartsWith("#") ? ColorTranslator.FromHtml(text) : Color.FromName(text);
            // The invariant culture makes "1.5" parse the same on every machine's locale.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Show(object value)
        {
            // Each row starts on a new line with its values comma-joined, so the rows print below
            // the "Name:" label.
            if (value is DataTable table)
                return string.Concat(table.Rows.Cast<DataRow>().Select(r => Environment.NewLine + string.Join(", ", r.ItemArray)));
            // Strings are excluded because they are enumerable too and would print as separate
            // characters.
            if (value is IEnumerable items && !(value is string))
                return string.Join(", ", items.Cast<object>());
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads the output variables once the activity has run.</summary>
        private class ReadOutputs : CodeActivity
        {
            private readonly Dictionary<string, Variable> outputs;
            private readonly Dictionary<string, object> values;

            public ReadOutputs(Dictionary<string, Variable> outputs, Dictionary<string, object> values)
            {
                this.outputs = outputs;
                this.values = values;
            }

            protected override void Execute(CodeActivityContext context)
            {
                // The values dictionary is the one already in Run's results, so it is filled in
                // place as the workflow runs.
                foreach (var output in outputs)
                    values[output.Key] = output.Value.Get(context);
            }
        }
    }
}
