// Stand-in for the MiniJSON third-party script (namespace MiniJSON, Json.Deserialize); plain, not the original:
// hands on to System.Web.Extensions' JavaScriptSerializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace MiniJSON {
	public static class Json {
		// objects -> Dictionary<string,object>, arrays -> List<object>, whole numbers -> long, others -> double;
		// null when the text is not JSON
		public static object Deserialize(string json) {
			if (json == null) {
				return null;
			}
			try {
				JavaScriptSerializer serializer = new JavaScriptSerializer();
				serializer.MaxJsonLength = int.MaxValue;
				return Convert(serializer.DeserializeObject(json));
			} catch (ArgumentException) {
				return null;
			} catch (InvalidOperationException) {
				return null;
			}
		}

		static object Convert(object value) {
			IDictionary<string, object> dict = value as IDictionary<string, object>;
			if (dict != null) {
				Dictionary<string, object> result = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> pair in dict) {
					result[pair.Key] = Convert(pair.Value);
				}
				return result;
			}
			if (value is string) {
				return value;
			}
			IEnumerable list = value as IEnumerable;
			if (list != null) {
				List<object> result = new List<object>();
				foreach (object item in list) {
					result.Add(Convert(item));
				}
				return result;
			}
			if (value is int) {
				return (long)(int)value;
			}
			if (value is decimal) {
				return (double)(decimal)value;
			}
			return value;
		}
	}
}
