/*
 * Renders nested dictionaries, lists and arrays as indented JSON text, using a newline string and
 * an indent string fixed at construction. Both public entry points start at depth zero and hand
 * off to ConvertValue, which picks a renderer by the runtime type of each value and recurses into
 * nested dictionaries and collections. A null value is left out of its parent entirely. Strings
 * are wrapped in quotes as they stand, and any other value falls back to its ToString.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MivaDex.VelvoRia.Internal.Json
{
	internal class JsonWriter
	{
		private string newLineText;
		private string indentText;
		private string NewLine
		{
			get { return newLineText; }
			set { newLineText = value; }
		}

		private string Indent
		{
			get { return indentText; }
			set { indentText = value; }
		}

        public JsonWriter(string newLine = "\n", string indent = "\t")
        {
            this.NewLine = newLine;
            Indent = indent;
        }

        public string SerializeList(IEnumerable<IDictionary<string, dynamic>> list)
        {
            return ConvertCollection(list, 0);
        }

        public string SerializeDictionary(IDictionary<string, dynamic> dictionary)
        {
            return ConvertDictionary(dictionary, 0);
        }

        /// <summary>
        /// Returns null for a null value, which callers read as "skip this entry". The indent is
        /// the depth of the enclosing container and is passed on unchanged.
        /// </summary>
        private string ConvertValue(dynamic value, int indent)
        {
            if (value == null)
            {
                return null;
            }
            else if (value is string)
            {
                return this.ConvertString(value);
            }
            else if (value is bool)
            {
                return this.ConvertBoolean(value);
            }
            else if (value is IDictionary<string, dynamic>)
            {
                return this.ConvertDictionary(value, indent);
            }
            else if (value is IEnumerable<dynamic>)
            {
                return this.ConvertCollection(value, indent);
            }
            else if (value is Array)
            {
                // Arrays that failed the previous check, such as arrays of value types, are boxed
                // element by element into a list so they share the collection path.
                return this.ConvertCollection(((Array)value).OfType<dynamic>().ToList(), indent);
            }

            return value.ToString();
        }

        private string ConvertString(string value)
        {
            return "\"" + value + "\"";
        }

        private string ConvertBoolean(bool value)
        {
            // Emits lowercase JSON literals rather than the capitalized True and False from
            // bool.ToString.
            return new Dictionary<bool, string> { { true, "true" }, { false, "false" } }[value];
        }

        private string ConvertDictionary(IDictionary<string, dynamic> parameter, int indent)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{" + this.NewLine);

            // count tracks each entry's position for comma placement. It is bumped in finally so
            // that entries skipped by continue still advance it.
            int count = 0;
            foreach(var value in parameter)
            {
                try
                {
                    var key = value.Key;
                    var dynamicValue = value.Value;

                    // Nested values are rendered one level deeper, so a child dictionary's entries
                    // get indent+2 indents and its closing brace gets indent+1. Example at indent
                    // 0: {"a": true} becomes the three lines "{", "\t\"a\": true" and "}".
                    var stringValue = this.ConvertValue(dynamicValue, indent + 1);
                    if(stringValue == null)
                    {
                        continue;
                    }

                    for (int i = 0; i < indent + 1; i++)
                    {
                        builder.Append(Indent);
                    }

                    builder.Append("\"" + key + "\"" + ": " + stringValue);
                    if (count != parameter.Count - 1)
                    {
                        builder.Append(",");
                    }
                    builder.Append(this.NewLine);
                }
                finally
                {
                    count++;
                }
            }

            for (int i = 0; i < indent; i++)
            {
                builder.Append(Indent);
            }

            builder.Append("}");

            return builder.ToString();
        }

        private string ConvertCollection(IEnumerable<dynamic> values, int indent)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("[" + this.NewLine);

            int count = 0;
            foreach (var value in values)
            {
                try
                {
                    var dynamicValue = value;

                    // Elements are rendered at depth zero and re-indented line by line below,
                    // rather than being given the current depth as dictionary values are.
                    var stringValue = this.ConvertValue(dynamicValue, 0);
                    if (stringValue == null)
                    {
                        continue;
                    }

                    // Example at indent 0: an element dictionary renders as "{", "\t\"a\": 1",
                    // "}". Each line gets one more Indent, giving "\t{", "\t\t\"a\": 1", "\t}". No
                    // newline follows the last line, so the comma can come right after it.
                    var strings = stringValue.Split(new string[] { this.NewLine }, StringSplitOptions.None);
                    int in_count = 0;
                    foreach (var str in strings)
                    {
                        for (int i = 0; i < indent + 1; i++)
                        {
                            builder.Append(Indent);
                        }

                        builder.Append(str);

                        if (in_count != strings.Length - 1)
                        {
                            builder.Append(this.NewLine);
                        }
                        in_count++;
                    }

                    if (count != values.Count() - 1)
                    {
                        builder.Append(",");
                    }
                    builder.Append(this.NewLine);
                }
                finally
                {
                    count++;
                }
            }

            for (int i = 0; i < indent; i++)
            {
                builder.Append(Indent);
            }

            builder.Append("]");

            return builder.ToString();
        }
    }
}
