/*
 * Describes functions that expressions can call. The base Function holds a name, a result type
 * name and an ordered parameter list, and its Invoke returns null unless overridden. FunctionType
 * builds one from a reflected method and the object it runs on. It maps each CLR type to an
 * expression type name and records one FunctionParameter per method parameter. Its Invoke converts
 * the expression's argument list to the method's parameter types, then calls the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IPSxCore.Expression
{
    /// <summary>A function expressions can call: its name, result type and parameters.</summary>
    public class Function
    {
        public Function(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; protected set; }

        /// <summary>Result type name ("String", "Integer", "Boolean", "DateTime"...).</summary>
        public string Type { get; protected set; }

        public List<FunctionParameter> Parameters { get; } = new List<FunctionParameter>();

        /// <summary>
        /// The base version returns null for any arguments; FunctionType overrides it to run a
        /// script method.
        /// </summary>
        public virtual object Invoke(List<object> parameters) => null;

        public override string ToString() => Name;
    }

    public class FunctionParameter
    {
        public FunctionParameter(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        /// <summary>Type name as expressions know it ("String", "Integer", "Boolean"...).</summary>
        public string Type { get; }
    }
}

namespace IPSxCore
{
    using IPSxCore.Expression;

    /// <summary>A public method of a compiled user script, callable from expressions.</summary>
    public class FunctionType : Function
    {
        /// <summary>
        /// Parameters follow the method's declared order, and Invoke matches arguments by that
        /// position.
        /// </summary>
        public FunctionType(MethodInfo method, object instance) : base(method.Name, TypeName(method.ReturnType))
        {
            Method = method;
            TypeInstance = instance;
            foreach (var parameter in method.GetParameters())
                Parameters.Add(new FunctionParameter(parameter.Name, TypeName(parameter.ParameterType)));
        }

        public MethodInfo Method { get; }

        /// <summary>The script object the method runs on.</summary>
        public object TypeInstance { get; }

        /// <summary>The XML documentation comment of the method, when the script has one.</summary>
        public string FullComment { get; set; }

        public override object Invoke(List<object> parameters)
        {
            var types = Method.GetParameters();
            var args = new object[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                // Trailing arguments the caller did not supply are passed as null, and surplus
                // arguments are ignored.
                object value = i < parameters.Count ? parameters[i] : null;
                // A value already of the parameter type passes unchanged; any other goes through
                // Convert.ChangeType with the invariant culture, so the string "42" for an int
                // parameter becomes 42, while a value with no conversion throws here.
                args[i] = value == null || types[i].ParameterType.IsInstanceOfType(value)
                    ? value
                    : Convert.ChangeType(value, types[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
            }
            try
            {
                // A static method gets no instance, so TypeInstance is ignored for it.
                return Method.Invoke(Method.IsStatic ? null : TypeInstance, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Throws the method's own exception, so callers see it instead of the reflection
                // wrapper.
                throw e.InnerException;
            }
        }

        private static string TypeName(System.Type type)
        {
            if (type == typeof(string)) return "String";
            if (type == typeof(int)) return "Integer";
            if (type == typeof(bool)) return "Boolean";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return "Double";
            if (type == typeof(DateTime)) return "DateTime";
            if (type == typeof(void)) return "Void";
            // float, double and decimal all report "Double"; any other type reports its bare CLR
            // name, so long gives "Int64".
            return type.Name;
        }
    }
}
