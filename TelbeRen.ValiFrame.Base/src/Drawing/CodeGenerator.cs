using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// Turns a drawing tree into C# source. Declarations and instructions are gathered in separate
	/// buffers and joined in Generate between the caller's header and footer.
	/// </summary>
	public class CodeGenerator
	{
		/// <summary>
		/// Takes in a list of the declared variables that are not called "true" or "false". 
		/// Produces the header one should see at the beginning of the .cs file.
		/// This delegate will be used to add using directives based on the objects that are declared, and to add the 
		/// namespace.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public delegate string Strings2String(string[] input);

		private readonly Strings2String m_Header;
		private readonly IList<string> m_Variables;
		private readonly StringBuilder m_Declarations;
		private readonly StringBuilder m_Instructions;
		private readonly Strings2String m_Footer;
		/// <summary>
		/// This is the buffer that Append writes into. Private helpers swap it and must restore it
		/// afterwards so nested writes resume where they left off.
		/// </summary>
		private StringBuilder current;

		// objects present in the scene with conditions on them
		private readonly IDictionary<VFDrawingObject, IBooleanExpression> m_Conditions;

		// last 2 help with indentation
		private readonly IDictionary<CodeWriteable, ObjectState> objects = new Dictionary<CodeWriteable, ObjectState>();
		private readonly VFDrawingObjectList initial;
		private readonly IDictionary<VFDrawingInstrument, string> m_Files;
		private string m_DeclarationIndent;
		private string m_InstructionIndent;

		/// <summary>
		/// Tracks each object's progress: named, declared, created, written. The flags only ever go from
		/// false to true.
		/// </summary>
		private class ObjectState
		{
			public string Name { get; private set; }
			public bool Created { get; private set; }
			public bool Written { get; private set; }
			public bool Declared { get; private set; }

			public ObjectState(string name)
			{
				this.Name = name;
				this.Created = this.Written = false;
			}

			public void created()
			{
				Created = true;
			}

			public void wrote()
			{
				Written = true;
			}

			public void declared()
			{
				Declared = true;
			}
		}

		private IDictionary<CodeWriteable, IList<Action>> m_AfterWrittenHooks = new Dictionary<CodeWriteable, IList<Action>>();

		/// <summary>
		/// Creates a new CodeGenerator object, an object that can create code for a drawing.
		/// </summary>
		/// <param name="initial">The root of the drawing</param>
		/// <param name="conditions">Conditions that specific drawing objects will appear when the drawing runs. False by 
		///     default.</param>
		/// <param name="header">Takes in a list of the declared variables that are not called "true" or "false". Produces 
		///     the header one should see at the beginning of the .cs file. This delegate will be used to add using 
		///     directives based on the objects that are declared, and to add the namespace.</param>
		/// <param name="footer">Takes in a list of the declared variables that are not called "true" or "false". Produces 
		///     the footer one should see at the end of the .cs file, including the closing braces for the namespace and 
		///     any opened classes.</param>
		/// <param name="indent">The String used to indent when writing code. Defaults to 3 tabs.</param>
		/// <param name="files">Maps from a VFDrawingInstrument to the filename for the .cs file that it will be written 
		///     to. Only necessary if this instrument has a .cs file in its XML</param>
		public CodeGenerator(VFDrawingObjectList initial, IDictionary<VFDrawingObject, IBooleanExpression> conditions, Strings2String header, Strings2String footer, string indent = "\t\t\t", IDictionary<VFDrawingInstrument, string> files = null)
		{
			m_Header = header;
			m_Footer = footer;
			m_Variables = new List<string>();
			m_Declarations = new StringBuilder();
			m_Instructions = new StringBuilder();
			m_Conditions = conditions;
			m_DeclarationIndent = indent;
			m_InstructionIndent = indent;
			this.initial = initial;
			m_Files = files ?? new Dictionary<VFDrawingInstrument, string>();

			// The root is pre-registered under the fixed name drawingObjects and declared
			// immediately. Other objects get obj1, obj2 and so on.
			objects.Add(initial, new ObjectState("drawingObjects"));
			declare(initial);
		}

		/// <summary>
		/// Called to get the C# code for this CodeGenerator's initial VFDrawingObject
		/// </summary>
		/// <returns>the code</returns>
		public string Generate()
		{
			// Writing the root writes every object it requires, recursively. Only after that is
			// Editing = false appended, so it comes last in the output.
			RequireWritten(initial);

			current = m_Instructions;
			BeginStatement(initial);
			Append("Editing = false");
			EndStatement();

			// remove local declarations
			m_Variables.Remove("true");
			m_Variables.Remove("false");

			// transfer all declared variables to an array
			string[] varsArray = new string[m_Variables.Count];
			m_Variables.CopyTo(varsArray, 0);

			string header = m_Header(varsArray);
			string footer = m_Footer(varsArray);

			StringBuilder returned = new StringBuilder(header.Length + m_Declarations.Length + m_Instructions.Length + footer.Length);
			returned.Append(header);
			returned.Append(m_Declarations);
			returned.Append(m_Instructions);
			returned.Append(footer);
			return returned.ToString();
		}

		//-------------------------------------------------------------------\\
		//                  Methods made available to VFDrawingObject        \\
		//-------------------------------------------------------------------\\

		/// <summary>
		/// Appends a string to the last BeginStatement
		/// </summary>
		/// <param name="text">String to append</param>
		public void Append(string text)
		{
			current.Append(text);
		}

		/// <summary>
		/// Appends a String to the last BeginStatement
		/// </summary>
		/// <param name="text">String to append</param>
		public void AppendLine(string text = "")
		{
			Append(text);
			Append(Environment.NewLine);
		}

		/// <summary>
		/// Appends a char to the last BeginStatement
		/// </summary>
		/// <param name="c">Char to append</param>
		public void Append(char c)
		{
			current.Append(c);
		}

		/// <summary>
		/// Appends several ints, with a "," in between.
		/// </summary>
		/// <param name="ints">What to append</param>
		public void Append(params int[] ints)
		{
			// An empty argument list throws IndexOutOfRangeException, because the first element is
			// read without a check. The same holds for the other params overloads.
			Append(ints[0].ToString());
			for (int i = 1; i < ints.Length; ++i)
			{
				Append(", ");
				Append(ints[i].ToString());
			}
		}

		/// <summary>
		/// Appends several floats, with a "," in between. Each float has an "F" after it to imply that the float is not 
		/// C#'s double type
		/// </summary>
		/// <param name="floats">What to append</param>
		public void Append(params float[] floats)
		{
			// The invariant culture keeps the output as "1.5F" rather than "1,5F" under cultures
			// that use a comma decimal separator.
			Append(floats[0].ToString(CultureInfo.InvariantCulture));
			Append("F");
			for (int i = 1; i < floats.Length; ++i)
			{
				Append(", ");
				Append(floats[i].ToString(CultureInfo.InvariantCulture));
				Append("F");
			}
		}

		/// <summary>
		/// Appends several bools, with a "," inbetween. If a bool is true, then it will append "true". If a bool is 
		/// false, it will append "false"
		/// </summary>
		/// <param name="bools">What to append</param>
		public void Append(params bool[] bools)
		{
			Append(bools[0] ? "true" : "false");
			for (int i = 1; i < bools.Length; ++i)
			{
				Append(", ");
				Append(bools[i] ? "true" : "false");
			}
		}

		/// <summary>
		/// Appends the name of the object to the output. If obj is null will append null
		/// </summary>
		/// <param name="obj">Object, whose name shall be appended</param>
		public void AppendName(CodeWriteable obj)
		{
			Append(obj == null ? "null" : NameOf(obj));
		}

		/// <summary>
		/// Appends the name of the given CodeWriteable, followed by a period. If obj is null, appends null
		/// </summary>
		/// <param name="obj">Object, whose name shall be appended</param>
		public void AppendNameAndPeriod(CodeWriteable obj)
		{
			AppendName(obj);
			Append('.');
		}

		/// <summary>
		/// Takes in several variable number of strings and appends them as if they were verbatim string literals separated 
		/// by ", "
		/// </summary>
		/// <param name="strs">Strings to append as if they were verbatim literals</param>
		public void AppendString(params string[] strs)
		{
			Append(stringLiteral(strs[0]));
			for (int i = 1; i < strs.Length; ++i)
			{
				Append(", ");
				Append(stringLiteral(strs[i]));
			}
		}

		/// <summary>
		/// Only double quotes need escaping inside a verbatim literal: a"b becomes @"a""b". A null
		/// string throws on Length.
		/// </summary>
		private string stringLiteral(string str)
		{
			if (str.Length == 0)
				return "\"\"";
			return "@\"" + verbatimize(str) + "\"";
		}

		private static string verbatimize(string str)
		{
			return str.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Called before building a C# statement, effectively a newline plus indentation.
		/// </summary>
		public void BeginStatement()
		{
			// Declarations and instructions keep separate indents. Only the instruction indent
			// grows inside if blocks.
			Append(current == m_Declarations ? m_DeclarationIndent : m_InstructionIndent);
		}

		/// <summary>
		/// Calls BeginStatement, then appends the name of this object, then a '.' character as that is normally the first 
		/// thing you do after calling "BeginStatement"
		/// </summary>
		/// <param name="obj">Object that you start the statement with</param>
		public void BeginStatement(CodeWriteable obj)
		{
			BeginStatement();
			AppendNameAndPeriod(obj);
		}

		/// <summary>
		/// Ends a statement by appending a semi-colon and new line.
		/// </summary>
		public void EndStatement()
		{
			AppendLine(";");
		}

		/// <summary>
		/// Returns a name of the given object. That name shall not be given to any other object. The name always begins 
		/// with the letters "obj". If the given object does not have a name already, it generates one.
		/// </summary>
		/// <param name="obj">Object whose name that is returned</param>
		/// <returns>Name for the given object</returns>
		public string NameOf(CodeWriteable obj)
		{
			// A name is assigned on first request. Naming an object registers it, but it counts
			// as declared only once a declaration has been written.
			if (!objects.ContainsKey(obj))
				objects.Add(obj, new ObjectState("obj" + (objects.Count + 1)));

			return objects[obj].Name;
		}

		/// <summary>
		/// Writes a declaration statement. A declaration statement does not declare variables local to 
		/// VFDrawingObject.WriteCode method. This is the correct thing to do in most cases. Because
		/// we declare all objects at the beginning, the following creation and writing statements are short,
		/// because they only need new objects, and do not declare the already-created objects. Properties
		/// of a single object can then be set any number of times by a single ".Property = value" statement
		/// at a time, with many objects each having properties set.
		/// </summary>
		/// <param name="obj">Object that is to be declared</param>
		private void declare(CodeWriteable obj)
		{
			// Save the old StringBuilder
			StringBuilder old = current;

			// Switch to the declarations in the current working stream
			current = m_Declarations;

			// Begin the statement
			BeginStatement();

			// Append the "ClassName variableName;" portion of the statement
			Append(obj.GetType().FullName);
			Append(" ");
			Append(NameOf(obj));
			objects[obj].declared();

			EndStatement();

			// Switch back to the old StringBuilder
			current = old;
		}

		/// <summary>
		/// Writes a creation statement. If the object has not been declared yet, the creation statement is appended 
		/// together with the declaration onto the declarations StringBuilder; otherwise it is appended onto the 
		/// instructions that will be nested into the VFDrawingObject.WriteCode method.
		/// </summary>
		/// <param name="obj">Object that is to be created</param>
		private void create(CodeWriteable obj)
		{
			// Objects only named through NameOf are not yet declared, so they get a declaration
			// line here. The instructions branch assigns to an already declared variable.
			if (!isDeclared(obj))
			{
				// Save the old StringBuilder
				StringBuilder currentMethodOld = current;

				// Switch to the declarations in the current working stream
				current = m_Declarations;

				// Begin the Declaration
				BeginStatement();

				// Append the "ClassName variableName = new ClassName()" portion of the statement
				Append(obj.GetType().FullName);
				Append(" ");
				Append(NameOf(obj));
				objects[obj].declared();
				Append(" = new ");
				// The generated code assumes the type has a public parameterless constructor.
				Append(obj.GetType().FullName);
				Append("()");

				EndStatement();

				// Switch back to the old StringBuilder
				current = currentMethodOld;
			}
			else
			{
				// Save the old StringBuilder
				StringBuilder old = current;

				// Switch to instructions in the current code-generating program
				current = m_Instructions;

				// Statement begins
				BeginStatement();

				// Begin the Creation
				AppendName(obj);
				Append(" = new ");
				Append(obj.GetType().FullName);
				Append("()");

				EndStatement();

				current = old;
			}

			// Mark that we have indeed created this item
			objects[obj].created();
		}

		/// <summary>
		/// Writes a write statement. A write statement calls create(CodeWriteable obj) first if the object has not 
		/// been created yet.
		/// </summary>
		/// <param name="obj">The object that is to be written</param>
		private void write(CodeWriteable obj)
		{
			// Creation is always emitted before the object's own statements, so the generated code
			// never uses a variable before assigning it.
			RequireCreated(obj);

			StringBuilder old = current;

			current = m_Instructions;

			// A region is skipped for an empty list, so it does not produce an empty #region
			// block.
			bool startEndRegion = obj is VFDrawingObject || (obj is VFDrawingObjectList && (obj as VFDrawingObjectList).Count > 0);
			// Begin code regions to increase readability of code
			if (startEndRegion)
			{
				BeginStatement();
				Append("#region ");
				if (obj is VFDrawingObject)
				{
					Append((obj as VFDrawingObject).Name);
				}
				else if (obj is VFDrawingObjectList)
				{
					Append("DrawingObjects");
					if ((obj as VFDrawingObjectList).Owner != null)
					{
						Append(" for ");
						Append((obj as VFDrawingObjectList).Owner.Name);
					}
				}
				AppendLine();
			}

			// Writing objects differently if specific conditions are met
			if (obj is VFDrawingObject && m_Conditions.ContainsKey((VFDrawingObject)obj))
			{
				var expression = m_Conditions[(VFDrawingObject)obj];


				// ignore the "true" conditions, because "if(true){...}" would be redundant.
				if (expression.ToString("C#") != "true")
				{
					BeginStatement();
					Append("if(");

					// add new variables to the list of now declared variables.
					foreach (var name in expression.GetNames())
					{
						if (!m_Variables.Contains(name))
						{
							m_Variables.Add(name);
						}
					}
					Append(expression.ToString("C#"));

					AppendLine(")");
					BeginStatement();
					AppendLine("{");

					// The indent is removed by one character after writing, so this relies on the
					// indent ending in a tab.
					m_InstructionIndent += "\t";
					writeWritable(obj);
					m_InstructionIndent = m_InstructionIndent.Remove(m_InstructionIndent.Length - 1);
					BeginStatement();
					AppendLine("}");
				}
				else
				{
					writeWritable(obj);
				}
			}
			else
			{
				writeWritable(obj);
			}

			// The object is marked written only after its code is emitted. A cycle back to it
			// during writing would therefore write it again.
			objects[obj].wrote();

			// Stop the code region
			if (startEndRegion)
			{
				BeginStatement();
				AppendLine("#endregion");
			}

			Thread.Sleep(0);
			current = old;
		}

		/// <summary>
		/// An instrument listed in m_Files writes to its mapped file. After writing, any hooks
		/// registered through AfterWritten run in the order they were added.
		/// </summary>
		private void writeWritable(CodeWriteable writable)
		{
			if (writable is VFDrawingInstrument && m_Files.ContainsKey((VFDrawingInstrument)writable))
			{
				VFDrawingInstrument inst = (VFDrawingInstrument)writable;
				inst.WriteCode(this, m_Files[inst]);
			}
			else
			{
				writable.WriteCode(this);
			}
			foreach (var act in m_AfterWrittenHooks.ContainsKey(writable) ? m_AfterWrittenHooks[writable] : new List<Action>())
			{
				act();
			}
		}


		/// <summary>
		/// Checks if the given object has been declared as a local variable
		/// </summary>
		/// <param name="obj">Object whose "declaration as a local variable" member is examined</param>
		/// <returns>Whether this object is declared as a local variable or not</returns>
		private bool isDeclared(CodeWriteable obj)
		{
			return objects.ContainsKey(obj) && objects[obj].Declared;
		}

		/// <summary>
		/// Checks if the given object has been created
		/// </summary>
		/// <param name="obj">Object whose "created" member is examined</param>
		/// <returns>Whether object that has been created or not</returns>
		private bool isCreated(CodeWriteable obj)
		{
			return isDeclared(obj) && objects[obj].Created;
		}

		/// <summary>
		/// Checks if the given object has been written
		/// </summary>
		/// <param name="obj">Object whose "written" member is examined</param>
		/// <returns>Whether object that has been written or not</returns>
		private bool isWritten(CodeWriteable obj)
		{
			return isCreated(obj) && objects[obj].Written;
		}

		/// <summary>
		/// Only declares the given object if it has not been declared
		/// </summary>
		/// <param name="obj">Object that is declared only if it has not been declared</param>
		public void RequireDeclared(params CodeWriteable[] objs)
		{
			foreach (CodeWriteable obj in objs)
			{
				if (obj != null && !isDeclared(obj))
					declare(obj);
			}
		}

		/// <summary>
		/// Only creates the given object if it has not been created
		/// </summary>
		/// <param name="obj">Object that is created only if it has not been created</param>
		public void RequireCreated(params CodeWriteable[] objs)
		{
			foreach (CodeWriteable obj in objs)
			{
				if (obj != null && !isCreated(obj))
					create(obj);
			}
		}

		/// <summary>
		/// Writes a statement that calls creation method for the given object.
		/// </summary>
		/// <param name="obj">Device whose creation method is called</param>
		public void Create(CodeWriteable obj, string expression)
		{
			// This writes into whatever buffer is current, unlike create, which always chooses its
			// buffer itself.
			RequireDeclared(obj);

			BeginStatement();
			AppendName(obj);
			Append(" = ");
			Append(expression);
			EndStatement();

			// Mark that we have indeed created this item
			objects[obj].created();
		}

		/// <summary>
		/// Only writes the given object if it has not been written yet
		/// </summary>
		/// <param name="obj">Object that is to be written only if it has not already been written</param>
		public void RequireWritten(params CodeWriteable[] objs)
		{
			foreach (CodeWriteable obj in objs)
			{
				// The object is checked before writing, so repeated requests for the same object
				// emit its code only once. Null entries are ignored.
				if (obj != null && !isWritten(obj))
					write(obj);
			}
		}

		/// <summary>
		/// Sets a lambda function to execute after the object has been written. Useful for implementing Layers.
		/// </summary>
		/// <param name="obj">The object to associate with a lambda</param>
		/// <param name="func">the lambda</param>
		public void AfterWritten(CodeWriteable obj, Action func)
		{
			// Hooks are added to a list, so several can be registered for one object and all of
			// them run. A hook added after the object is written never runs.
			var tempList = m_AfterWrittenHooks.ContainsKey(obj) ? m_AfterWrittenHooks[obj] : new List<Action>();
			tempList.Add(func);
			m_AfterWrittenHooks[obj] = tempList;
		}
	}
}
