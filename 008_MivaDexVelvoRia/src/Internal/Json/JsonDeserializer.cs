/*
 * Turns a JSON string into an object of the requested type by encoding the string as UTF-8 and
 * reading it with DataContractJsonSerializer.
 */
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace MivaDex.VelvoRia.Internal.Json
{
	internal class JsonDeserializer
	{
		public static T Deserialize<T>(string json) 
		{
			T result;
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
			{
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                result = (T)serializer.ReadObject(stream);
			}
			return result;
		}
	}
}
