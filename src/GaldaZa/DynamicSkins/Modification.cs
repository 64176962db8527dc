/*
 * Loads a GameObject prefab from an asset bundle by its path and keeps it with a parent name;
 * dynamic bone data can be attached afterwards.
 */
using UnityEngine;

namespace RuneFoxMods.DynamicSkins
{
	public class Modification
	{
		internal readonly GameObject prefab;
		internal readonly string parentName;

		public DynamicBoneData dynamicBoneData;

		public Modification(string prefabPath, string parentName, string bodyName, string skinNameToken, int boneIndex, bool affectsBaseModel, AssetBundle assetBundle)
		{
			prefab = assetBundle.LoadAsset<GameObject>(prefabPath);
			this.parentName = parentName;
		}
	}
}
