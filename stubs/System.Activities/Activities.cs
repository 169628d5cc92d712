// Plain stand-in for the workflow runtime (System.Activities), which no registry here serves for .NET.
// It holds only the members that the activities and the host's part call: arguments are plain values,
// and WorkflowInvoker runs a CodeActivity's Execute once.
using System.Collections.Generic;

namespace System.Activities
{
    public abstract class Activity
    {
    }

    public abstract class CodeActivity : Activity
    {
        protected internal abstract void Execute(CodeActivityContext context);
    }

    /// <summary>
    /// Holds what each OutArgument received during one run.
    /// </summary>
    public class CodeActivityContext
    {
        internal readonly Dictionary<object, object> Outputs = new Dictionary<object, object>();
    }

    public class InArgument<T>
    {
        private T _value;

        public static implicit operator InArgument<T>(T value) => new InArgument<T> { _value = value };

        public T Get(CodeActivityContext context) => _value;
    }

    public class OutArgument<T>
    {
        public void Set(CodeActivityContext context, T value) => context.Outputs[this] = value;
    }

    public static class WorkflowInvoker
    {
        /// <summary>
        /// Runs the activity once and returns what each OutArgument property received, keyed by the property's name.
        /// </summary>
        public static IDictionary<string, object> Invoke(Activity workflow)
        {
            var context = new CodeActivityContext();
            ((CodeActivity)workflow).Execute(context);
            var outputs = new Dictionary<string, object>();
            foreach (var property in workflow.GetType().GetProperties())
            {
                object argument = property.GetValue(workflow);
                if (argument != null && context.Outputs.TryGetValue(argument, out object value))
                {
                    outputs[property.Name] = value;
                }
            }
            return outputs;
        }
    }
}
