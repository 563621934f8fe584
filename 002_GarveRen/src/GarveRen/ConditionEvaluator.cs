using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GarveRen
{
    /// <summary>
    /// Evaluates the FoxPro logical expressions of the link setup (RKSYS17.S17F13): setup values
    /// m.oYear._NAME, .T./.F., string literals, = == != &lt;&gt; #, AND/OR/NOT (.AND. .OR. .NOT. !),
    /// parentheses. An unknown name is false.
    /// </summary>
    public class ConditionEvaluator
    {
        readonly List<string> tokens = new List<string>();
        readonly GlobalSetupData setup;
        int pos;

        public ConditionEvaluator(string expression, GlobalSetupData setup)
        {
            this.setup = setup;
            foreach (Match m in Regex.Matches(expression, @"'[^']*'|""[^""]*""|\.T\.|\.F\.|\.AND\.|\.OR\.|\.NOT\.|==|!=|<>|[()=!#]|[A-Za-z_][A-Za-z_0-9\.]*", RegexOptions.IgnoreCase))
                tokens.Add(m.Value);
        }

        public bool Evaluate()
        {
            pos = 0;
            return ToBool(Or());
        }

        string Peek { get { return pos < tokens.Count ? tokens[pos].ToUpper() : ""; } }

        object Or()
        {
            object left = And();
            while (Peek == "OR" || Peek == ".OR.")
            {
                pos++;
                bool right = ToBool(And());
                left = ToBool(left) || right;
            }
            return left;
        }

        object And()
        {
            object left = Not();
            while (Peek == "AND" || Peek == ".AND.")
            {
                pos++;
                bool right = ToBool(Not());
                left = ToBool(left) && right;
            }
            return left;
        }

        object Not()
        {
            if (Peek == "NOT" || Peek == ".NOT." || Peek == "!")
            {
                pos++;
                return !ToBool(Not());
            }
            return Compare();
        }

        object Compare()
        {
            object left = Operand();
            string op = Peek;
            if (op == "=" || op == "==" || op == "!=" || op == "<>" || op == "#")
            {
                pos++;
                object right = Operand();
                bool equal = string.Equals(Convert.ToString(left).Trim(), Convert.ToString(right).Trim(), StringComparison.OrdinalIgnoreCase);
                return op == "=" || op == "==" ? equal : !equal;
            }
            return left;
        }

        object Operand()
        {
            string token = pos < tokens.Count ? tokens[pos++] : "";
            if (token == "(")
            {
                object value = Or();
                if (Peek == ")")
                    pos++;
                return value;
            }
            if (token.ToUpper() == ".T.")
                return true;
            if (token.ToUpper() == ".F.")
                return false;
            if (token.StartsWith("'") || token.StartsWith("\""))
                return token.Substring(1, token.Length - 2);
            string name = token.Substring(token.LastIndexOf('.') + 1);
            PropertyInfo p = typeof(GlobalSetupData).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return p == null ? (object)false : p.GetValue(setup) ?? "";
        }

        static bool ToBool(object value)
        {
            return value is bool ? (bool)value : !string.IsNullOrWhiteSpace(Convert.ToString(value));
        }
    }
}
