/*
 * Parses a C#-style boolean expression over named variables into reverse Polish notation once, in
 * the constructor, and evaluates that token list against a name-to-bool map on demand. tokenize
 * splits the text into names, runs of operator characters and single parentheses; CSharp2Rpn
 * orders them by the precedence table and rewrites && and || to & and |, because both operands are
 * already on the stack. Evaluate walks the stored list with a stack of bools. Syntax errors raise
 * ArgumentException in the constructor, and wrong operand counts raise it in Evaluate.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class CSharpBooleanExpression : IBooleanExpression
	{
		/// <summary>
		/// Used with string.Contains, so a token counts as an operator when it appears anywhere
		/// inside this text, not only as a whole entry.
		/// </summary>
		private const string normalOperators = "&&||^!==";
		private const string allOperators = "&&||^!==()";
		/// <summary>
		/// Categories allowed for the first character of a name; variableParts adds digits, marks,
		/// connector punctuation and format characters for later ones, so a_1 is accepted but _a is
		/// rejected.
		/// </summary>
		private static List<UnicodeCategory> variableStarts;
		private static List<UnicodeCategory> variableParts;
		private readonly string m_CSharpExpression;
		private readonly List<string> m_RpnExpression;
		
		static CSharpBooleanExpression() {
			variableStarts = new List<UnicodeCategory> {
				UnicodeCategory.UppercaseLetter,
				UnicodeCategory.LowercaseLetter,
				UnicodeCategory.TitlecaseLetter,
				UnicodeCategory.ModifierLetter,
				UnicodeCategory.OtherLetter,
				UnicodeCategory.LetterNumber
			};
			variableParts = new List<UnicodeCategory> {
				UnicodeCategory.NonSpacingMark,
				UnicodeCategory.SpacingCombiningMark,
				UnicodeCategory.DecimalDigitNumber,
				UnicodeCategory.ConnectorPunctuation,
				UnicodeCategory.Format
			};
			variableParts.AddRange(variableStarts);
		}

		public CSharpBooleanExpression(string expression) {
			m_CSharpExpression = expression;
			
			m_RpnExpression = CSharp2Rpn(expression);
		}

		/// <summary>
		/// Every RPN token not found in allOperators is a name; a name used twice is returned
		/// twice.
		/// </summary>
		public ICollection<string> GetNames () {
			List<string> result = new List<string>();
			foreach(string s in m_RpnExpression) {
				if(!allOperators.Contains (s)) {
					result.Add (s);
				}
			}
			return result;
		}

		public bool Evaluate (IDictionary<string, bool> values) {
			if(m_RpnExpression.Count == 0) {
				throw new System.ArgumentException ("Empty expression!");
			}
			Stack<bool> evaluationStack = new Stack<bool>();
			// Stack.Pop on an empty stack throws InvalidOperationException, reported as too many
			// operators; "a &&" fails this way, since its RPN a & runs out of operands at the &.
			try {
				foreach (string item in m_RpnExpression) {
					switch (item) {
						case "!":
							evaluationStack.Push (!evaluationStack.Pop());
							break;
						case "==":
							evaluationStack.Push (evaluationStack.Pop() == evaluationStack.Pop());
							break;
						case "&": case "&&":
							evaluationStack.Push (evaluationStack.Pop() & evaluationStack.Pop());
							break;
						case "^":
							evaluationStack.Push (evaluationStack.Pop() ^ evaluationStack.Pop());
							break;
						case "|": case"||":
							evaluationStack.Push (evaluationStack.Pop() | evaluationStack.Pop());
							break;
						default:
							evaluationStack.Push (values[item]);
							break;
					}
				}
			} catch (System.InvalidOperationException) {
				throw new System.ArgumentException ("Too many operators!");
			}
			// More than one value left means operands with no operator between them, as in "a b".
			if(evaluationStack.Count > 1) {
				throw new System.ArgumentException ("Too few operators!");
			}
			if(evaluationStack.Count < 1) {
				throw new System.ArgumentException ("Too many operators!");
			}
			return evaluationStack.Pop();
		}

		/// <summary>
		/// Language names match case-insensitively; "rpn" joins the stored tokens with spaces and
		/// shows &amp; and | where the source had &amp;&amp; and ||.
		/// </summary>
		public string ToString (string language = "C#")
		{
			switch(language.ToLowerInvariant()) {
			case "c#":
			case "c♯":
			case "c-sharp":
			case "csharp":
				return m_CSharpExpression;
			case "rpn":
			case "reverse polish notation":
				return string.Join (" ", m_RpnExpression.ToArray());
			default:
				throw new System.ArgumentException("Unknown language \"" + language + "\"!");
			}
		}

		private static int precedence(string op)
		{
			switch(op) {
			case "!":
				return 7;
			case "==":
				return 6;
			case "&":
				return 5;
			case "^":
				return 4;
			case "|":
				return 3;
			case "&&":
				return 2;
			case "||":
				return 1;
			default:
				throw new System.ArgumentException("Unknown operator!");
			}
		}
		
		private static List<string> CSharp2Rpn (string expression) {
			var result = new List<string>();
			var stack = new Stack<string>();
			// Shunting-yard pass: names go straight to the output and operators wait on the stack.
			// For "a && !b" the tokens a, &&, !, b give a b ! &&, stored as a b ! &, because !
			// outranks && and stays stacked until the end.
			foreach (string token in tokenize (expression)) {
				if (token == "(") {
					stack.Push (token);
				}
				else if (token == ")") {
					try {
						while (stack.Peek () != "(") {
							result.Add (stack.Pop ());
						}
					} catch (System.InvalidOperationException) {
						throw new System.ArgumentException ("Mismatched parentheses!");
					}
					var discard = stack.Pop ();
				}
				else if (normalOperators.Contains (token)) {
					// Pops stacked operators of equal or higher precedence first, which makes
					// binary operators left-associative: a ^ b ^ c becomes a b ^ c ^. "(" is not
					// in normalOperators, so popping stops there.
					while (stack.Count > 0 && normalOperators.Contains (stack.Peek ()) && (precedence(token) <= precedence(stack.Peek ()))) {
						result.Add (stack.Pop ());
					}
					stack.Push (token);
				} else {
					var badVariableName = new System.ArgumentException ("Illegal variable name!");
					if (!variableStarts.Contains (char.GetUnicodeCategory(token, 0))) {
						throw badVariableName;
					}
					foreach(char letter in token) {
						if(!variableParts.Contains(char.GetUnicodeCategory(letter))) {
							throw badVariableName;
						}
					}
					result.Add (token);
				}
			}
			while (stack.Count > 0) {
				if (stack.Peek () == "(" || stack.Peek () == ")") {
					throw new System.ArgumentException ("Mismatched parentheses!");
				}
				result.Add (stack.Pop ());
			}
			// convert short circuits to single operators for evaluation simplicity
			return result.ConvertAll(input => {
				switch (input) {
				case "&&":
					return "&";
				case "||":
					return "|";
				default:
					return input;
				}
			});
		}
		
		private static System.Collections.Generic.IEnumerable<string> tokenize(string input) {
			// null means between tokens, true means inside a name, false means inside a run of
			// operator characters; part holds the text gathered so far.
			bool? tokenInProgress = null;
			string part = "";
			for (int pos = 0; pos < input.Length; ++pos) {
				var current = input[pos];
				string currentS = new string(current, 1);
				if (char.IsWhiteSpace(current)) {
					if (part != "") {
						yield return part;
						part = "";
					}
					tokenInProgress = null;
				} else if (tokenInProgress != null) {
					if ((bool)tokenInProgress) {
						if (normalOperators.Contains (currentS)) {
							yield return part;
							part = currentS;
							tokenInProgress = false;
						} else if (variableParts.Contains (char.GetUnicodeCategory (current))) {
							part += current;
						} else if (current == '(' || current == ')') {
							yield return part;
							yield return currentS;
							part = "";
							tokenInProgress = null;
						} else {
							throw new System.ArgumentException ("Illegal character in token!");
						}
					} else {
						if (variableParts.Contains (char.GetUnicodeCategory (current))) {
							yield return part;
							part = currentS;
							tokenInProgress = true;
						} else if (normalOperators.Contains (currentS)) {
							// Adjacent operator characters join into one token, so && and == come
							// out whole.
							part += current;
						} else if (current == '(' || current == ')') {
							yield return part;
							yield return currentS;
							part = "";
							tokenInProgress = null;
						} else {
							throw new System.ArgumentException ("Illegal character in token!");
						}
					}
				} else {
					if (normalOperators.Contains (currentS)) {
						part = currentS;
						tokenInProgress = false;
					} else if (variableStarts.Contains (char.GetUnicodeCategory (current))) {
						part = currentS;
						tokenInProgress = true;
					} else if (current == '(' || current == ')') {
						yield return currentS;
					} else {
						throw new System.ArgumentException ("Token did not start with either an operator or a valid variable name start!");
					}
				}
			}
			if(part != "" && tokenInProgress != null) {
				yield return part;
			}
		}
	}
}
