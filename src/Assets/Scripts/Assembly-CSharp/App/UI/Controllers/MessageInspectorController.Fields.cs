using System.Collections;
using System.Reflection;
using System.Text;

public partial class MessageInspectorController
{
	/// One field of a message as a line, name and value; lists and objects within it follow item by item, indented.
	string GetFieldDetails(object obj, FieldInfo field, int depth)
	{
		return GetValueDetails(field.Name, field.GetValue(obj), depth);
	}

	string GetValueDetails(string name, object value, int depth)
	{
		string line = new string(' ', depth * 4) + "<b>" + name + "</b>: ";
		if (value == null || value is string || value.GetType().IsValueType)
		{
			return line + (value ?? "null") + "<br>";
		}
		StringBuilder sb = new StringBuilder(line + "<br>");
		if (value is IEnumerable items)
		{
			int i = 0;
			foreach (object item in items)
			{
				sb.Append(GetValueDetails("[" + i++ + "]", item, depth + 1));
			}
		}
		else
		{
			sb.Append(GetObjectDetails(value, depth + 1));
		}
		return sb.ToString();
	}
}
