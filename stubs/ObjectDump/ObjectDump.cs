// Stand-in for the outside ObjectDump library: ObjectDump.Utils.ObjectDump.Dump(object), the one
// member 008_MivaDexVelvoRia calls (ToString of its event args and information classes).
using System.Linq;
using System.Reflection;

namespace ObjectDump.Utils
{
    public static class ObjectDump
    {
        /// <summary>
        /// "TypeName { Name = value, ... }" over the public instance properties; a property that
        /// throws shows the exception's type name.
        /// </summary>
        public static string Dump(object value)
        {
            if (value == null)
            {
                return "null";
            }

            var properties = value.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + " = " + Read(p, value));

            return value.GetType().Name + " { " + string.Join(", ", properties) + " }";
        }

        private static string Read(PropertyInfo property, object value)
        {
            try
            {
                return property.GetValue(value)?.ToString() ?? "null";
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException?.GetType().Name ?? e.GetType().Name;
            }
        }
    }
}
