// Stand-in for the MiniJSON third-party script (namespace MiniJSON, Json.Deserialize); plain, not the original:
// hands on to System.Web.Extensions' JavaScriptSerializer.
using System;
using System.Web.Script.Serialization;

namespace MiniJSON {
	public static class Json {
		// objects -> Dictionary<string,object>, arrays -> object[] (an IList); null when the text is not JSON
		public static object Deserialize(string json) {
			if (json == null) {
				return null;
			}
			try {
				JavaScriptSerializer serializer = new JavaScriptSerializer();
				serializer.MaxJsonLength = int.MaxValue;
				return serializer.DeserializeObject(json);
			} catch (ArgumentException) {
				return null;
			} catch (InvalidOperationException) {
				return null;
			}
		}
	}
}
