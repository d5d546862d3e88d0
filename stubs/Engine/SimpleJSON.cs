// Stand-in for SimpleJSON: hands the parsing on to System.Text.Json. As in the library, a text that
// holds no JSON (such as the empty text of a failed request) parses to null; indexers never return
// null: a missing value reads as "" and 0.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			try
			{
				return new JSONNode(JsonDocument.Parse(aJSON).RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	public class JSONNode
	{
		readonly JsonElement element;

		public JSONNode(JsonElement element)
		{
			this.element = element;
		}

		public JSONNode this[string aKey] =>
			new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement value) ? value : default);

		public JSONNode this[int aIndex] =>
			new JSONNode(element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength() ? element[aIndex] : default);

		public string Value => element.ValueKind == JsonValueKind.String ? element.GetString()
			: element.ValueKind == JsonValueKind.Undefined || element.ValueKind == JsonValueKind.Null ? "" : element.GetRawText();

		public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? (int)number : 0;

		public JSONArray AsArray => new JSONArray(element);

		public static implicit operator string(JSONNode d) => d.Value;

		public override bool Equals(object obj) => obj is string text ? Value == text : base.Equals(obj);

		public override int GetHashCode() => Value.GetHashCode();

		public override string ToString() => element.ValueKind == JsonValueKind.Undefined ? "" : element.GetRawText();
	}

	public class JSONArray : JSONNode
	{
		public JSONArray(JsonElement element) : base(element) { }
	}
}
