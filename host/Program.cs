// The start: a short console program that does the host program's part. It loads the DLLs that sit
// beside it and runs a sequence of calls, from its arguments (one call each) or one per line on
// standard input:
//   new Namespace.Class arg...          create an instance and keep it for later calls
//   Namespace.Class.Method arg...       call a static method, or the kept instance's method; an argument
//                                       that names a kept instance's class passes that instance, one that
//                                       names a public field (Namespace.Class.field) passes its value
//   control ProgId                      create the COM control whose ProgId matches, on a form, and print its events
//   wait milliseconds                   let the forms and the controls' events run
// Each result is printed, and the class's GetLastError() where it has one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Host
{
    public static class Program
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        [STAThread]
        public static int Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string dll in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "MInstall.exe")))
            {
                try { Assembly.LoadFrom(dll); } catch { }
            }
            IEnumerable<string> calls = args.Length > 0 ? args : ReadLines(Console.In);
            int failed = 0;
            foreach (string line in calls)
            {
                if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { Run(Split(line)); }
                catch (Exception ex)
                {
                    failed++;
                    Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    Console.WriteLine("exception: " + inner.GetType().FullName + ": " + inner.Message);
                }
            }
            Pump(0);
            return failed == 0 ? 0 : 1;
        }

        static IEnumerable<string> ReadLines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null) yield return line;
        }

        static void Run(List<string> words)
        {
            string verb = words[0];
            List<string> rest = words.Skip(1).ToList();
            if (verb == "wait")
            {
                Pump(int.Parse(rest[0]));
                return;
            }
            if (verb == "control")
            {
                CreateControl(rest[0]);
                return;
            }
            if (verb == "new")
            {
                Type type = FindType(rest[0]);
                ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => Fits(c.GetParameters(), rest.Count - 1));
                if (ctor == null) throw new MissingMethodException(type.FullName, ".ctor with " + (rest.Count - 1) + " arguments");
                object[] values = Convert(ctor.GetParameters(), rest.Skip(1).ToList());
                instances[type] = ctor.Invoke(values);
                Console.WriteLine("created " + type.FullName);
                return;
            }
            int dot = verb.LastIndexOf('.');
            Type owner = FindType(verb.Substring(0, dot));
            string name = verb.Substring(dot + 1);
            MethodInfo method = owner.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .Where(m => m.Name == name && Fits(m.GetParameters(), rest.Count))
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null) throw new MissingMethodException(owner.FullName, name + " with " + rest.Count + " arguments");
            object target = method.IsStatic ? null : Instance(owner);
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = Convert(parameters, rest);
            try
            {
                object result = method.Invoke(target, args);
                if (method.ReturnType != typeof(void)) Console.WriteLine("result: " + Show(result));
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef) Console.WriteLine(parameters[i].Name + ": " + Show(args[i]));
                }
            }
            finally
            {
                PrintLastError(owner, target);
                Pump(0);
            }
        }

        static object Instance(Type type)
        {
            object obj;
            if (!instances.TryGetValue(type, out obj))
            {
                obj = Activator.CreateInstance(type);
                instances[type] = obj;
            }
            return obj;
        }

        static void PrintLastError(Type owner, object target)
        {
            MethodInfo getLastError = owner.GetMethod("GetLastError", BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (getLastError == null || (!getLastError.IsStatic && target == null)) return;
            try { Console.WriteLine("GetLastError: " + Show(getLastError.Invoke(getLastError.IsStatic ? null : target, null))); }
            catch (Exception ex) { Console.WriteLine("GetLastError failed: " + (ex.InnerException ?? ex).Message); }
        }

        static void CreateControl(string progId)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .FirstOrDefault(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => string.Equals(p.Value, progId, StringComparison.OrdinalIgnoreCase)));
            if (type == null) throw new TypeLoadException("No class has the ProgId " + progId);
            object obj = Activator.CreateInstance(type);
            instances[type] = obj;
            foreach (EventInfo ev in type.GetEvents(BindingFlags.Public | BindingFlags.Instance).Where(e => e.DeclaringType == type))
            {
                ev.AddEventHandler(obj, Listener(ev));
            }
            Control control = obj as Control;
            if (control != null)
            {
                Form form = new Form { Text = progId, Width = 640, Height = 480 };
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
            }
            Console.WriteLine("created " + type.FullName + " for " + progId);
            Pump(0);
        }

        // A handler for any event: prints the event's name and its arguments.
        static Delegate Listener(EventInfo ev)
        {
            MethodInfo invoke = ev.EventHandlerType.GetMethod("Invoke");
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression call = Expression.Call(typeof(Program).GetMethod("Raised", BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(ev.Name),
                Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object)))));
            return Expression.Lambda(ev.EventHandlerType, call, ps).Compile();
        }

        static void Raised(string name, object[] args)
        {
            Console.WriteLine("event " + name + "(" + string.Join(", ", args.Where(a => !(a is Control)).Select(Show)) + ")");
        }

        static void Pump(int milliseconds)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            if (milliseconds == 0 && Application.OpenForms.Count == 0) return;
            do
            {
                Application.DoEvents();
                if (milliseconds > 0) System.Threading.Thread.Sleep(20);
            } while (DateTime.Now < until);
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        static Type FindType(string fullName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
            if (type == null) throw new TypeLoadException("No class " + fullName);
            return type;
        }

        static bool Fits(ParameterInfo[] parameters, int count)
        {
            return count <= parameters.Length && parameters.Skip(count).All(p => p.IsOptional);
        }

        static object[] Convert(ParameterInfo[] parameters, List<string> words)
        {
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < words.Count ? ConvertOne(words[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            return values;
        }

        static object ConvertOne(string word, Type type)
        {
            if (type.IsByRef) type = type.GetElementType();
            object value;
            if (FieldValue(word, out value)) return value;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (word == "null") return null;
                type = underlying;
            }
            if (type == typeof(string) || type == typeof(object)) return word;
            if (type.IsEnum) return Enum.Parse(type, word, true);
            if (type == typeof(bool)) return word == "1" || word.Equals("true", StringComparison.OrdinalIgnoreCase) || word.Equals(".T.", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(string[])) return word.Split(',');
            object kept;
            if (word == type.FullName && instances.TryGetValue(type, out kept)) return kept;
            return System.Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The value of the public field a word names: a static field, or the kept instance's.</summary>
        static bool FieldValue(string word, out object value)
        {
            value = null;
            int dot = word.LastIndexOf('.');
            if (dot <= 0 || !word.All(c => char.IsLetterOrDigit(c) || c == '.' || c == '_')) return false;
            Type owner = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(word.Substring(0, dot), false)).FirstOrDefault(t => t != null);
            FieldInfo field = owner == null ? null : owner.GetField(word.Substring(dot + 1));
            if (field == null || (!field.IsStatic && !instances.ContainsKey(owner))) return false;
            value = field.GetValue(field.IsStatic ? null : instances[owner]);
            return true;
        }

        static string Show(object value)
        {
            if (value == null) return "null";
            if (value is string) return (string)value;
            System.Collections.IEnumerable items = value as System.Collections.IEnumerable;
            if (items != null) return "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";
            if (value.GetType().IsPrimitive || value is decimal || value is DateTime || value.GetType().IsEnum) return value.ToString();
            return value.GetType().Name + " " + string.Join(", ", value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + "=" + SafeGet(p, value)).Concat(value.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(value))));
        }

        static string SafeGet(PropertyInfo property, object target)
        {
            try { return System.Convert.ToString(property.GetValue(target, null)); } catch { return "?"; }
        }

        // Splits a call into words; "quoted words" may hold blanks, and "" is an empty word.
        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }
    }
}
