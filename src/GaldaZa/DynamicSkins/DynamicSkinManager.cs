/*
 * Adds extra prefab copies, optionally with a DynamicBone, to a character model when a registered
 * skin is applied, and removes them when a different skin replaces it. Modifications are stored by
 * skin name token and ordered by bone index, and AddSkinDef marks which SkinDefs take part.
 * SkinDefApply wraps the game's apply call. It runs the original first, forgets destroyed models,
 * destroys copies left by a different skin, then places the new skin's modifications through
 * PlaceModification. The appliedModifications map is the shared state that stops a repeated apply
 * of the same skin from placing duplicates.
 */
using BepInEx.Logging;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RuneFoxMods.DynamicSkins
{
	public class DynamicSkinManager
	{
		public ManualLogSource InstanceLogger;

		/// <summary>
		/// Keyed by nameToken. SortedList.Add throws ArgumentException if the same bone index is
		/// added twice for one skin.
		/// </summary>
		readonly Dictionary<string, SortedList<int, Modification>> modificationsBySkin = new Dictionary<string, SortedList<int, Modification>>();
		readonly HashSet<SkinDef> skinDefs = new HashSet<SkinDef>();
		/// <summary>
		/// Maps a model root to the skin whose copies it carries and the copies placed. A model
		/// enters this map only when a registered skin is applied to it.
		/// </summary>
		readonly Dictionary<GameObject, (SkinDef skin, List<GameObject> placed)> appliedModifications = new Dictionary<GameObject, (SkinDef skin, List<GameObject> placed)>();

		public void AddModification(string skinNameToken, int boneIndex, Modification modification)
		{
			if (!modificationsBySkin.TryGetValue(skinNameToken, out var modifications))
				modificationsBySkin[skinNameToken] = modifications = new SortedList<int, Modification>();
			modifications.Add(boneIndex, modification);
		}

		public void AddSkinDef(SkinDef skinDef) => skinDefs.Add(skinDef);

		/// <summary>
		/// The original apply runs first, so the copies attach to the model as the skin has left
		/// it.
		/// </summary>
		public void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject modelObject)
		{
			orig(self, modelObject);

			// Destroyed models test false through Unity's bool conversion. They are collected into
			// a list first because the dictionary can't be changed while its keys are being
			// enumerated.
			foreach (var destroyedModel in appliedModifications.Keys.Where(model => !model).ToList())
				appliedModifications.Remove(destroyedModel);

			var registered = skinDefs.Contains(self);
			var applied = appliedModifications.TryGetValue(modelObject, out var entry);
			// When a different skin is applied to the same model, its copies are destroyed. When
			// the same skin is applied again, applied stays true and nothing is placed a second
			// time.
			if (applied && entry.skin != self)
			{
				foreach (var copy in entry.placed)
					UnityEngine.Object.Destroy(copy);
				appliedModifications.Remove(modelObject);
				applied = false;
			}
			if (registered && !applied)
			{
				var placed = new List<GameObject>();
				// The entry is recorded before placing. If placement fails partway, the copies
				// already placed stay tracked and can later be removed.
				appliedModifications[modelObject] = (self, placed);
				try
				{
					// A registered SkinDef with no modifications under its nameToken throws
					// KeyNotFoundException here, and the catch handles it.
					foreach (var modification in modificationsBySkin[self.nameToken].Values)
						PlaceModification(modification, modelObject, placed);
				}
				catch (Exception e)
				{
					InstanceLogger.LogWarning($"Failed to apply the modifications of \"{self.name}\" to \"{modelObject.name}\"");
					InstanceLogger.LogError(e);
				}
			}
		}

		static void PlaceModification(Modification modification, GameObject modelObject, List<GameObject> placed)
		{
			// Inactive transforms are included. First throws InvalidOperationException when no
			// transform has that name, and the first in the returned order wins if names repeat.
			var parent = modelObject.GetComponentsInChildren<Transform>(true).First(t => t.name == modification.parentName);
			var copy = UnityEngine.Object.Instantiate(modification.prefab, parent);
			// The copy is tracked before the bone setup, so a failure below still leaves it
			// removable.
			placed.Add(copy);
			var data = modification.dynamicBoneData;
			if (data != null)
			{
				var root = copy.GetComponentsInChildren<Transform>(true).First(t => t.name == data.m_Root);
				var dynamicBone = copy.AddComponent<DynamicBone>();
				dynamicBone.m_Root = root;
				dynamicBone.m_Damping = data.m_Damping;
				dynamicBone.m_DampingDistrib = data.m_DampingDistrib;
				dynamicBone.m_Elasticity = data.m_Elasticity;
				dynamicBone.m_ElasticityDistrib = data.m_ElasticityDistrib;
				dynamicBone.m_Stiffness = data.m_Stiffness;
				dynamicBone.m_StiffnessDistrib = data.m_StiffnessDistrib;
				dynamicBone.m_Inert = data.m_Inert;
				dynamicBone.m_InertDistrib = data.m_InertDistrib;
				dynamicBone.m_Radius = data.m_Radius;
				dynamicBone.m_RadiusDistrib = data.m_RadiusDistrib;
				dynamicBone.m_EndLength = data.m_EndLength;
				dynamicBone.m_EndOffset = data.m_EndOffset;
				dynamicBone.m_Gravity = data.m_Gravity;
				dynamicBone.m_Force = data.m_Force;
				// Exclusions are matched by name under the root, and the root itself is included.
				// For example, [coat_root01, coat_woah] selects those two transforms.
				dynamicBone.m_Exclusions = root.gameObject.GetComponentsInChildren<Transform>(true).Where(t => data.m_Exclusions.Contains(t.name)).ToList();
				dynamicBone.m_FreezeAxis = data.m_FreezeAxis;
			}
		}
	}
}
