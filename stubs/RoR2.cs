// Stand-in for Risk of Rain 2, the game: the skin, body and language types that the plugin uses, with the catalogs filled by the example in the game's place.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMod.RuntimeDetour.HookGen;
using UnityEngine;

namespace RoR2
{
	public class SkinDef : ScriptableObject
	{
		public SkinDefParams skinDefParams;
		public Sprite icon;
		public string nameToken;
		public GameObject rootObject;
		public SkinDef[] baseSkins;
		public UnlockableDef unlockableDef;

		/// <summary>
		/// The model argument is ignored here, and the params act directly on the objects they
		/// hold. Base skins are never applied here, unlike the game.
		/// </summary>
		public void Apply(GameObject model) => HookEndpointManager.Chain<SkinDef, GameObject>(typeof(SkinDef).GetMethod(nameof(Apply)), (self, modelObject) => self.ApplyParams())(this, model);

		void ApplyParams()
		{
			foreach (var rendererInfo in skinDefParams.rendererInfos)
				rendererInfo.renderer.sharedMaterial = rendererInfo.defaultMaterial;
			foreach (var meshReplacement in skinDefParams.meshReplacements)
				meshReplacement.renderer.sharedMesh = meshReplacement.mesh;
			foreach (var activation in skinDefParams.gameObjectActivations)
			{
				activation.gameObject.SetActive(activation.shouldActivate);
				if (activation.spawnPrefabOnModelObject)
					Instantiate(activation.prefab, activation.gameObject.transform);
			}
		}
	}

	public class SkinDefParams : ScriptableObject
	{
		public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];
		public MeshReplacement[] meshReplacements = new MeshReplacement[0];
		public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
		public CharacterModel.LightInfo[] lightReplacements;
		public MinionSkinReplacement[] minionSkinReplacements = new MinionSkinReplacement[0];
		public ProjectileGhostReplacement[] projectileGhostReplacements;

		public struct GameObjectActivation
		{
			public GameObject gameObject;
			public bool shouldActivate;
			public bool spawnPrefabOnModelObject;
			public GameObject prefab;
			public Vector3 localPosition;
			public Vector3 localRotation;
			public Vector3 localScale;
		}

		public struct MeshReplacement
		{
			public Renderer renderer;
			public Mesh mesh;
		}

		public struct MinionSkinReplacement
		{
			public GameObject minionBodyPrefab;
			public SkinDef minionSkin;
		}

		public struct ProjectileGhostReplacement { }
	}

	public class CharacterModel : MonoBehaviour
	{
		public struct RendererInfo
		{
			public Renderer renderer;
			public Material defaultMaterial;
			public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
			public bool ignoreOverlays;
		}

		public struct LightInfo { }
	}

	public class UnlockableDef : ScriptableObject { }

	public class ModelLocator : MonoBehaviour
	{
		public Transform modelTransform;
	}

	public class ModelSkinController : MonoBehaviour
	{
		public SkinDef[] skins;
	}

	public enum BodyIndex
	{
		None = -1
	}

	public class ResourceAvailability
	{
		Action onAvailable;

		bool available;

		public void CallWhenAvailable(Action callback)
		{
			if (available)
				callback();
			else
				onAvailable += callback;
		}

		public void MakeAvailable()
		{
			available = true;
			onAvailable?.Invoke();
			onAvailable = null;
		}
	}

	public static class BodyCatalog
	{
		static GameObject[] bodyPrefabs = new GameObject[0];

		public static ResourceAvailability availability = new ResourceAvailability();

		public static void SetBodyPrefabs(GameObject[] newBodyPrefabs) => bodyPrefabs = newBodyPrefabs;

		public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(b => b.name == bodyName);

		public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.FindIndex(bodyPrefabs, b => b.name == bodyName);

		/// <summary>
		/// An index outside the array, such as BodyIndex.None, throws here, where the game returns
		/// null.
		/// </summary>
		internal static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyPrefabs[(int)bodyIndex];
	}

	public static class SkinCatalog
	{
		public static SkinDef[] FindSkinsForBody(BodyIndex bodyIndex) => BodyCatalog.GetBodyPrefab(bodyIndex).GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins;
	}

	public class Language
	{
		readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		/// <summary>
		/// No language files are read here, so the table holds only what hooks set, whereas the
		/// game loads its strings at this point.
		/// </summary>
		public void LoadStrings() => HookEndpointManager.Chain<Language>(typeof(Language).GetMethod(nameof(LoadStrings)), self => { })(this);

		public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

		public string GetLocalizedStringByToken(string token) => strings.TryGetValue(token, out var text) ? text : token;
	}
}
