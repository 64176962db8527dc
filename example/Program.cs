/*
 * Builds game bodies from a text file, starts the GaldaZa plugin on them, lists every body's
 * skins, then applies skins named on the command line and prints the resulting models. Bodies
 * enter BodyCatalog before the plugin is added, and the catalog is marked available only
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GaldaZa;
using RoR2;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// Invariant culture keeps the printed floats, and config values parsed through
			// Convert.ChangeType, in '.' form on any locale.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

			#region The game's bodies
			var bodies = new List<GameObject>();
			// Each line is a body name followed by model paths: "TestBody Base/Mesh* Base/Hips"
			// gives mdlTestBody/Base with two children, Mesh (given a Renderer by the *) and Hips.
			foreach (var line in File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
			{
				var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				var body = new GameObject(parts[0]);
				var model = new GameObject("mdl" + parts[0]);
				model.transform.SetParent(body.transform);
				foreach (var path in parts.Skip(1))
				{
					var parent = model.transform;
					foreach (var name in path.TrimEnd('*').Split('/'))
					{
						// Reusing a node that is already there makes paths with a shared prefix
						// grow one branch.
						var child = parent.Find(name);
						if (child == null)
						{
							child = new GameObject(name).transform;
							child.SetParent(parent);
						}
						parent = child;
					}
					if (path.EndsWith("*"))
						parent.gameObject.AddComponent<Renderer>();
				}
				body.AddComponent<ModelLocator>().modelTransform = model.transform;
				var defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
				defaultSkin.name = "Default";
				defaultSkin.nameToken = "DEFAULT_SKIN";
				defaultSkin.rootObject = model;
				// The listing reads baseSkins and the minion replacements, so both start empty.
				defaultSkin.baseSkins = new SkinDef[0];
				defaultSkin.skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
				model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
				bodies.Add(body);
			}
			BodyCatalog.SetBodyPrefabs(bodies.ToArray());
			#endregion

			new GameObject("BepInEx").AddComponent<GaldaZaPlugin>();

			BodyCatalog.availability.MakeAvailable();
			var language = new Language();
			// LoadStrings adds nothing by itself, so strings come only from hooks on it, and
			// unknown tokens print unchanged.
			language.LoadStrings();

			foreach (var body in bodies)
			{
				Console.WriteLine(body.name);
				foreach (var skin in SkinCatalog.FindSkinsForBody(BodyCatalog.FindBodyIndex(body.name)))
				{
					var minions = skin.skinDefParams.minionSkinReplacements.Select(r => $"{r.minionBodyPrefab.name}={r.minionSkin.name}");
					Console.WriteLine($"\t{skin.name} \"{language.GetLocalizedStringByToken(skin.nameToken)}\" base skins: [{string.Join(", ", skin.baseSkins.Select(s => s.name))}] minion skins: [{string.Join(", ", minions)}]");
				}
			}

			// The remaining arguments are Body:Skin pairs, such as "TestBody:Default".
			foreach (var arg in args.Skip(1))
			{
				var names = arg.Split(':');
				var body = BodyCatalog.FindBodyPrefab(names[0]);
				// A missing body or model leaves skin null, which is reported below rather than
				// thrown.
				var model = body ? body.GetComponent<ModelLocator>().modelTransform.gameObject : null;
				var skin = model ? model.GetComponent<ModelSkinController>().skins.FirstOrDefault(s => s.name == names[1]) : null;
				if (!skin)
				{
					Console.WriteLine($"No skin \"{names[1]}\" on body \"{names[0]}\"");
					continue;
				}
				Console.WriteLine($"Applied {skin.name} to {body.name}:");
				skin.Apply(model);
				PrintObject(model.transform, model.name);
			}
		}

		/// <summary>
		/// Prints depth first, each line carrying the slash-joined path from the model, such as
		/// mdlTestBody/Base/Mesh.
		/// </summary>
		static void PrintObject(Transform transform, string path)
		{
			var line = path + (transform.gameObject.activeSelf ? "" : " (inactive)");
			var renderer = transform.GetComponent<Renderer>();
			if (renderer)
				line += $" material: {renderer.sharedMaterial?.name ?? "none"}, mesh: {renderer.sharedMesh?.name ?? "none"}";
			var bone = transform.GetComponent<DynamicBone>();
			if (bone)
				line += $" dynamic bone: root {bone.m_Root.name}, damping {bone.m_Damping}, elasticity {bone.m_Elasticity}, stiffness {bone.m_Stiffness}, inert {bone.m_Inert}, end length {bone.m_EndLength}, exclusions [{string.Join(", ", bone.m_Exclusions.Select(t => t.name))}]";
			Console.WriteLine("\t" + line);
			for (var i = 0; i < transform.childCount; i++)
				PrintObject(transform.GetChild(i), path + "/" + transform.GetChild(i).name);
		}
	}
}
