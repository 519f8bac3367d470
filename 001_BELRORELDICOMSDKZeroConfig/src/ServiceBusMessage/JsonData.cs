using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BELROREL.DICOMSDK.ServiceBusMessage.Json
{
  /// <summary>
  /// A parsed service announcement. Text values come back exactly as they were announced.
  /// </summary>
  public class JsonData
  {
    private readonly JToken _token;

    private JsonData(JToken token)
    {
      _token = token;
    }

    public static object decode(string json)
    {
      var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
      return new JsonData(JToken.ReadFrom(reader));
    }

    /// <summary>
    /// A key that isn't there gives an empty value.
    /// </summary>
    public JsonData this[string key]
    {
      get
      {
        var jsonObject = _token as JObject;
        return new JsonData(jsonObject == null ? null : jsonObject[key]);
      }
    }

    /// <summary>
    /// A string as it stands, a number or boolean as its JSON text, "" for null or a missing key.
    /// </summary>
    public override string ToString()
    {
      if (_token == null || _token.Type == JTokenType.Null)
      {
        return "";
      }
      return _token.Type == JTokenType.String ? (string)_token : _token.ToString(Formatting.None);
    }
  }
}
