/*
 * A single shunting-yard pass. Tag characters gather in a buffer until any operator, bracket or
 * whitespace ends the tag. Operators wait on a stack until precedence or a closing bracket
 * releases them. For example, "a | !b & c" becomes "a b ! c & |".
 */
using System.Collections.Generic;
using System.Text;

namespace Assets.Scripts.Utils
{
    public static class ExpressionParsingUtils
    {
        /// <summary>
        /// Turns an infix condition expression of tags, "&", "|", prefix "!" and brackets into
        /// space-separated reverse Polish notation. "!" binds tightest, then "&", then "|".
        /// </summary>
        public static string InfixToReversePolishNotation(string expression)
        {
            var output = new List<string>();
            var operators = new Stack<char>();
            var tag = new StringBuilder();

            // Runs one step past the end and reads a space there, so a tag at the very end is
            // flushed like any other.
            for (int i = 0; i <= expression.Length; i++)
            {
                char c = i < expression.Length ? expression[i] : ' ';
                if (c != '&' && c != '|' && c != '!' && c != '(' && c != ')' && !char.IsWhiteSpace(c))
                {
                    tag.Append(c);
                    continue;
                }
                if (tag.Length > 0)
                {
                    output.Add(tag.ToString());
                    tag.Clear();
                    // A "!" applies only to the operand right after it, so it is emitted as soon
                    // as that tag is out; "!!a" gives "a ! !".
                    while (operators.Count > 0 && operators.Peek() == '!')
                    {
                        output.Add(operators.Pop().ToString());
                    }
                }
                switch (c)
                {
                    case '!':
                    case '(':
                        operators.Push(c);
                        break;
                    case '&':
                    case '|':
                        // Equal precedence pops too, so chains group from the left: "a & b & c"
                        // gives "a b & c &".
                        while (operators.Count > 0 && operators.Peek() != '(' && Precedence(operators.Peek()) >= Precedence(c))
                        {
                            output.Add(operators.Pop().ToString());
                        }
                        operators.Push(c);
                        break;
                    case ')':
                        while (operators.Count > 0 && operators.Peek() != '(')
                        {
                            output.Add(operators.Pop().ToString());
                        }
                        if (operators.Count > 0)
                        {
                            // Drops the matching "(", so brackets never reach the output of
                            // balanced input.
                            operators.Pop();
                        }
                        // A "!" before a bracket applies to the whole group: "!(a | b)" gives "a b
                        // | !".
                        while (operators.Count > 0 && operators.Peek() == '!')
                        {
                            output.Add(operators.Pop().ToString());
                        }
                        break;
                }
            }
            while (operators.Count > 0)
            {
                output.Add(operators.Pop().ToString());
            }
            return string.Join(" ", output);
        }

        static int Precedence(char op)
        {
            return op == '!' ? 3 : op == '&' ? 2 : 1;
        }
    }
}
