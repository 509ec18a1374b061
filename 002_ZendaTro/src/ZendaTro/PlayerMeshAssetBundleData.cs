/*
 * Holds a JSON object of entries keyed by model name, starting empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
	public class PlayerMeshAssetBundleData
	{
		public JObject ByModelName;

		public PlayerMeshAssetBundleData()
		{
			ByModelName = new JObject();
		}
	}
}
