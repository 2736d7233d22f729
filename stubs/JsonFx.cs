// Stand-in for JsonFx (JsonFx.Json), which NuGet does not serve: the one call that the game's
// scripts make, handed on to Newtonsoft.Json, which reads the game's JSON as it is.
using Newtonsoft.Json;

namespace JsonFx.Json {

  public class JsonReader {
    public static T Deserialize<T>(string value){
      return JsonConvert.DeserializeObject<T>(value);
    }
  }
}
