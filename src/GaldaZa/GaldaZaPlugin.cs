/*
 * Adds custom skins to several game bodies at runtime: five drone skins and a DroneTechBody skin
 * that points its minions at those drones, plus a separate MageBody skin. Start loads an embedded
 * asset bundle, binds config switches, detours SkinDef.Apply, hooks Language.LoadStrings, and
 * waits for the body catalog before it builds any skin. Each Add…Skin method builds a SkinDef from
 * bundle assets and the body's renderers, appends it to the model's ModelSkinController, then
 * raises a per-skin event. The DroneTech and Mage events hand the skin to a DynamicSkinManager,
 * which also holds the prefab attachments with bone data registered at startup. A build error is
 * wrapped with its field label and element index and logged, and the controller is left unchanged.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RuneFoxMods.DynamicSkins;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static DynamicBone;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;

namespace GaldaZa
{
	/// <summary>
	/// BepInEx entry point. BepInEx creates this component and Unity calls its Start, which drives
	/// all setup in this class. Nearly every member is static, so state is shared through static
	/// fields. Config and Logger belong to the instance, so static code reaches them through
	/// Instance.
	/// </summary>
	[BepInPlugin("com.jallabex.GaldaZa", "GaldaZa", "1.0.0")]
	public class GaldaZaPlugin : BaseUnityPlugin
	{
        /// <summary>
        /// Parameterless callback type used for the four lifecycle delegates below.
        /// </summary>
        public delegate void VoidDelegate();

		/// <summary>
		/// Multicast hook run at the top of Start. BeforeStart attaches the extension's BeforeStart
		/// and then invokes everything attached.
		/// </summary>
		private static VoidDelegate BeforeStartDelegate;
		/// <summary>
		/// Run as the last step of Start, after the asset bundle is loaded, so handlers attached
		/// here can read assetBundle.
		/// </summary>
		private static VoidDelegate AfterStartDelegate;
		/// <summary>
		/// Run at the start of BodyCatalogInit, before any skin is built. This is where the
		/// skin-added events get their handler.
		/// </summary>
		private static VoidDelegate BeforeBodyCatalogDelegate;
		/// <summary>
		/// Run after all seven Add methods in BodyCatalogInit have returned.
		/// </summary>
		private static VoidDelegate AfterBodyCatalogDelegate;

		/// <summary>
		/// One event per skin, raised with Instance as sender after that skin is appended to its
		/// body's ModelSkinController. Only this DroneTech event and the Mage event below get a
		/// handler, which DynamicSkinExtension.BeforeBodyCatalogInit attaches.
		/// </summary>
		private static event EventHandler<SkinAddedArgs> DroneTechBodyGaldaZaVRCSyrorel01SkinAddedEvent;
		private static event EventHandler<SkinAddedArgs> DTGunnerDroneBodyGaldaZaVRCSyrorel02SkinAddedEvent;
		private static event EventHandler<SkinAddedArgs> Drone1BodyGaldaZaVRCSyrorel02_genericSkinAddedEvent;
		private static event EventHandler<SkinAddedArgs> MissileDroneBodyGaldaZaVRCSyrorel03SkinAddedEvent;
		private static event EventHandler<SkinAddedArgs> MegaDroneBodyGaldaZaVRCSyrorel04SkinAddedEvent;
		private static event EventHandler<SkinAddedArgs> BackupDroneBodyGaldaZaVRCSyrorel05SkinAddedEvent;
		private static event EventHandler<SkinAddedArgs> MageBodyGaldaZaVRCShortcakeSkinAddedEvent;

		/// <summary>
		/// One shared instance, created by a static field initializer, so it exists before Start
		/// calls into it through the delegates.
		/// </summary>
		private static DynamicSkinExtension _DynamicSkinExtension = new DynamicSkinExtension();
		/// <summary>
		/// The one manager used by all code here. It receives the logger, the SkinDef.Apply detour,
		/// the registered Modifications and the SkinDefs passed on by the DroneTech and Mage
		/// events.
		/// </summary>
		private static DynamicSkinManager _DynamicSkinManager = new DynamicSkinManager();
        /// <summary>
        /// Splits the dynamic-skin work into steps that the outer class calls through its
        /// delegates. BeforeStart installs the detour, AfterStart builds and registers the
        /// attachments, and BeforeBodyCatalogInit subscribes to the skin events. Its Modification
        /// fields are per instance, but it reaches the manager through the outer static field.
        /// </summary>
        public class DynamicSkinExtension
        {
			#region Modifications
            /// <summary>
            /// Each field holds one prefab attachment. They stay null until InitializeModifications
            /// runs in AfterStart. InitializeDynamicBones dereferences them, so that order must
            /// hold.
            /// </summary>
            Modification GaldaZaVRCSyrorel01syrorel_snowflakeModification;
            Modification GaldaZaVRCSyrorel01syrorel_weaponModification;
            Modification GaldaZaVRCSyrorel01outfit_extendedModification;
            Modification GaldaZaVRCSyrorel01neko_hair_updModification;
            Modification GaldaZaVRCSyrorel01neko_ears_updModification;
            Modification GaldaZaVRCSyrorel01neko_tail_updModification;
            Modification GaldaZaVRCShortcakeshortcake_hair01Modification;
            Modification GaldaZaVRCShortcakeshortcake_hair02Modification;
            Modification GaldaZaVRCShortcakeshortcake_tailModification;
			#endregion
            
			/// <summary>
			/// Runs from Start after Instance is assigned, because it reads the logger through
			/// GaldaZaPlugin.Instance. Called any earlier, it would throw on a null Instance.
			/// </summary>
			internal void BeforeStart()
			{
				_DynamicSkinManager.InstanceLogger = GaldaZaPlugin.Instance.Logger;

				// MonoMod detour that redirects every SkinDef.Apply call to
				// _DynamicSkinManager.SkinDefApply. That method receives the original method, the
				// SkinDef and the target GameObject. Apply() turns the hook on immediately, so it
				// is in place before any skin built here can be applied.
				new Hook(typeof(SkinDef).GetMethod(nameof(SkinDef.Apply)), new Action<Action<SkinDef, GameObject>, SkinDef, GameObject>(_DynamicSkinManager.SkinDefApply)).Apply(); 
			}

			/// <summary>
			/// Called at the end of Start, after assetBundle has been loaded, because every
			/// Modification constructor is given the bundle reference.
			/// </summary>
			internal void AfterStart() 
			{
				// Must come first: the next two calls read the fields this one fills and would hit
				// null references otherwise.
				InitializeModifications();

				InitializeDynamicBones();

				// Registration comes last, so the manager receives Modifications that already
				// carry their bone data.
				AddModificationsToList();
			}

			/// <summary>
			/// Called from BodyCatalogInit before any Add method runs, so a skin added later has
			/// its event handled straight away.
			/// </summary>
			internal void BeforeBodyCatalogInit() 
			{
				// Both events feed onSkinAdded, which passes the new SkinDef to the manager. The
				// code that raises these two events has no null check and depends on this
				// subscription happening first.
				GaldaZaPlugin.DroneTechBodyGaldaZaVRCSyrorel01SkinAddedEvent += onSkinAdded;
				GaldaZaPlugin.MageBodyGaldaZaVRCShortcakeSkinAddedEvent += onSkinAdded;
			}

			internal void AfterBodyCatalogInit() { }

			/// <summary>
			/// Each Modification gets a prefab file name in the bundle, an attach-point name
			/// ("head", "weapon_M" or "pelvis"), a body name, a skin name token and a negative
			/// number. The six DroneTechBody entries use -1 to -6 and the three MageBody entries -1
			/// to -3. AddModificationsToList passes the same token and number pair again for each
			/// one.
			/// </summary>
			void InitializeModifications()
            {
                GaldaZaVRCSyrorel01syrorel_snowflakeModification = new Modification("syrorel_snowflake.prefab", "head", "DroneTechBody", "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -1, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCSyrorel01syrorel_weaponModification = new Modification("syrorel_weapon.prefab", "weapon_M", "DroneTechBody", "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -2, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCSyrorel01outfit_extendedModification = new Modification("outfit_extended.prefab", "pelvis", "DroneTechBody", "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -3, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCSyrorel01neko_hair_updModification = new Modification("neko_hair_upd.prefab", "head", "DroneTechBody", "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -4, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCSyrorel01neko_ears_updModification = new Modification("neko_ears_upd.prefab", "head", "DroneTechBody", "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -5, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCSyrorel01neko_tail_updModification = new Modification("neko_tail_upd.prefab", "pelvis", "DroneTechBody", "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -6, false, GaldaZaPlugin.assetBundle);
                // The MageBody entries restart their numbering at -1 under a different token, so a
                // number is only distinct within one token.
                GaldaZaVRCShortcakeshortcake_hair01Modification = new Modification("shortcake_hair01.prefab", "head", "MageBody", "JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", -1, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCShortcakeshortcake_hair02Modification = new Modification("shortcake_hair02.prefab", "head", "MageBody", "JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", -2, false, GaldaZaPlugin.assetBundle);
                GaldaZaVRCShortcakeshortcake_tailModification = new Modification("shortcake_tail.prefab", "pelvis", "MageBody", "JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", -3, false, GaldaZaPlugin.assetBundle);
            }

            /// <summary>
            /// Gives each Modification a DynamicBoneData whose first argument names a transform
            /// inside that prefab, such as "ponytail_root" for the hair. Its string list is empty
            /// for the snowflake, weapon and tail, and in most other entries repeats that first
            /// name. All three Vector3 arguments are zero and FreezeAxis.None is used throughout.
            /// </summary>
            void InitializeDynamicBones()
            {
                GaldaZaVRCSyrorel01syrorel_snowflakeModification.dynamicBoneData = new DynamicBoneData("dynamicboneroot", 0.2f, null, 0.05f, null, 0.5f, null, 0, null, 0, null, 0, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string>(), FreezeAxis.None);
                GaldaZaVRCSyrorel01syrorel_weaponModification.dynamicBoneData = new DynamicBoneData("db_one", 0.1f, null, 0.1f, null, 0.1f, null, 0, null, 0, null, 0, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string>(), FreezeAxis.None);
                // The only entry whose name list has two names, "coat_root01" and "coat_woah". Its
                // first argument is the first of the two.
                GaldaZaVRCSyrorel01outfit_extendedModification.dynamicBoneData = new DynamicBoneData("coat_root01", 0.35f, null, 0.1f, null, 0.4f, null, 0.15f, null, 0f, null, 1.7f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string>() { "coat_root01", "coat_woah" }, FreezeAxis.None);
                GaldaZaVRCSyrorel01neko_hair_updModification.dynamicBoneData = new DynamicBoneData("ponytail_root", 0.35f, null, 0.1f, null, 0.3f, null, 0.05f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string> { "ponytail_root" }, FreezeAxis.None);
                GaldaZaVRCSyrorel01neko_ears_updModification.dynamicBoneData = new DynamicBoneData("neko_root", 0.35f, null, 0.1f, null, 0.8f, null, 0f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string> { "neko_root" }, FreezeAxis.None);
                GaldaZaVRCSyrorel01neko_tail_updModification.dynamicBoneData = new DynamicBoneData("tail_root", 0.35f, null, 0.1f, null, 0.3f, null, 0.1f, null, 0f, null, 1, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string>(), FreezeAxis.None);
                // The three MageBody entries follow the same layout, each listing its own root
                // name ("hair_root", "ears_root", "bunny_tail").
                GaldaZaVRCShortcakeshortcake_hair01Modification.dynamicBoneData = new DynamicBoneData("hair_root", 0.5f, null, 0.3f,null, 0.7f, null, 0.25f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string> { "hair_root" }, FreezeAxis.None);
                GaldaZaVRCShortcakeshortcake_hair02Modification.dynamicBoneData = new DynamicBoneData("ears_root", 0.35f, null, 0.1f, null, 0.3f, null, 0.05f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string> { "ears_root" }, FreezeAxis.None);
                GaldaZaVRCShortcakeshortcake_tailModification.dynamicBoneData = new DynamicBoneData("bunny_tail", 0.35f, null, 0.1f, null, 0.3f, null, 0.05f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new System.Collections.Generic.List<DynamicBoneColliderData>(), new System.Collections.Generic.List<string> { "bunny_tail" }, FreezeAxis.None);
            }
               
            /// <summary>
            /// Registers each Modification under its skin name token and number. The same token
            /// strings appear as nameToken on the SkinDefs built for DroneTechBody and MageBody,
            /// and those SkinDefs reach the manager through onSkinAdded.
            /// </summary>
            void AddModificationsToList()
            {
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -1, GaldaZaVRCSyrorel01syrorel_snowflakeModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -2, GaldaZaVRCSyrorel01syrorel_weaponModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -3, GaldaZaVRCSyrorel01outfit_extendedModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -4, GaldaZaVRCSyrorel01neko_hair_updModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -5, GaldaZaVRCSyrorel01neko_ears_updModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", -6, GaldaZaVRCSyrorel01neko_tail_updModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", -1, GaldaZaVRCShortcakeshortcake_hair01Modification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", -2, GaldaZaVRCShortcakeshortcake_hair02Modification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", -3, GaldaZaVRCShortcakeshortcake_tailModification);
            }

            /// <summary>
            /// Forwards only the SkinDef to the manager; the body prefab in the args goes unused.
            /// Being static, it can be subscribed without a DynamicSkinExtension instance.
            /// </summary>
            private static void onSkinAdded(object sender, SkinAddedArgs e) => _DynamicSkinManager.AddSkinDef(e.skinDef);
        }

		#region Event Arg Classes
		/// <summary>
		/// Payload for the skin-added events: the newly built SkinDef and the body prefab it was
		/// added to. Both are set once in the constructor and are read-only afterwards.
		/// </summary>
		public class SkinAddedArgs : EventArgs
		{
			public SkinDef skinDef { get; }
			public GameObject bodyPrefab { get; }

			public SkinAddedArgs(SkinDef newSkinDef, GameObject newGameObject)
			{
				skinDef = newSkinDef;
				bodyPrefab = newGameObject;
			}
		}
		#endregion

		#region Exceptions
		/// <summary>
		/// Wraps any exception thrown while one SkinDef field is being assigned. Its Message is the
		/// field label given to TryCatchThrow, such as "Renderer Infos", and the original exception
		/// is kept as InnerException.
		/// </summary>
		private class FieldException : Exception
		{
			public FieldException(string message, Exception innerException) : base(message, innerException) { }
		}

		/// <summary>
		/// Thrown by the ThrowIf helpers when one array element cannot be built. Index is that
		/// element's position in the array being filled, so the log points at the failing entry.
		/// </summary>
		private class ElementException : Exception
		{
			public int Index { get; }

			public ElementException(int index, string message) : base(message) => Index = index;
		}
		#endregion

		/// <summary>
		/// Assigned at the top of Start and null until then, which also makes InstanceLogger null.
		/// </summary>
		internal static GaldaZaPlugin Instance { get; private set; }

		/// <summary>
		/// The null-conditional makes this yield null instead of throwing before Instance is set.
		/// The Add methods only run after Start and use it without a check.
		/// </summary>
		internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

		/// <summary>
		/// One switch for all six Syrorel skins: each drone skin and the DroneTechBody skin return
		/// early while it is false. It is bound with a default of false, so none of them is added
		/// until it is enabled in the config.
		/// </summary>
		public static ConfigEntry<bool> SyrorelOperator {get;set;}

		//Load Asset Bundle
		private static AssetBundle assetBundle;
		/// <summary>
		/// The order matters. Instance comes first, then BeforeStart (which needs Instance.Logger),
		/// then config binding and bundle loading. After those come the catalog callback and the
		/// language hook, and AfterStart runs last because it builds Modifications from the loaded
		/// bundle.
		/// </summary>
		private void Start()
		{
			#region Start
			// BeforeStart reads GaldaZaPlugin.Instance.Logger, so this assignment must come before
			// it.
			Instance = this;

			BeforeStart();

			// Bound before the catalog callback is registered, so SyrorelOperator is already set
			// whenever an Add method reads its Value.
			SyrorelOperator = Config.Bind("GaldaZaVRCSyrorel01", "Enabled", false, null);

			// Loads the bundle from a resource embedded in this assembly and stores it in the
			// static field. Every LoadAsset call and every Modification reads that field, so this
			// must run before AfterStart and before any skin is built.
			using (var assetStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("GaldaZa.jallabexgaldaza")) { assetBundle = AssetBundle.LoadFromStream(assetStream); }

			// Skin creation waits until the body catalog is available, because every Add method
			// looks up prefabs and body indices through BodyCatalog.
			BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

			// Installs LanguageLoadStrings as a hook on Language.LoadStrings, so the skin name
			// tokens get display text each time a language's strings are loaded.
			HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), new Action<Action<Language>, Language>(LanguageLoadStrings));

			// Last step, because the Modifications built there take the bundle loaded above.
			AfterStart();
			#endregion
		}

		private void BeforeStart()
		{
			// The handler is attached right before the invoke, so each call of this method adds
			// one more entry to the delegate list. Start calls it once.
			BeforeStartDelegate += _DynamicSkinExtension.BeforeStart;
			BeforeStartDelegate?.Invoke();
		}

		private void AfterStart()
		{
			// Same attach-then-invoke pattern; this runs after the bundle has loaded.
			AfterStartDelegate += _DynamicSkinExtension.AfterStart;
			AfterStartDelegate?.Invoke();
		}

		/// <summary>
		/// Static because it runs from the catalog callback chain, not from Start, and touches only
		/// static state.
		/// </summary>
		private static void BeforeBodyCatalogInit()
		{
			BeforeBodyCatalogDelegate += _DynamicSkinExtension.BeforeBodyCatalogInit;
			BeforeBodyCatalogDelegate?.Invoke();
		}

		/// <summary>
		/// Runs after all Add methods, whether each of them succeeded or logged a failure.
		/// </summary>
		private static void AfterBodyCatalogInit()
		{
			AfterBodyCatalogDelegate += _DynamicSkinExtension.AfterBodyCatalogInit;
			AfterBodyCatalogDelegate?.Invoke();
		}

		/// <summary>
		/// Hook body: orig is the original LoadStrings, and self is the language being loaded.
		/// </summary>
		private static void LanguageLoadStrings(Action<Language> orig, Language self)
		{
			// Calls the original first, so these SetStringByToken values replace any text the
			// loaded strings gave the same tokens.
			orig(self);
			// The four drone tokens and the generic variant all get the same display text. Each
			// token here matches the nameToken set in one Add method.
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSYROREL02_NAME", "B4NSH33");
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSYROREL02_GENERIC_NAME", "B4NSH33");
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSYROREL03_NAME", "B4NSH33");
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSYROREL04_NAME", "B4NSH33");
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSYROREL05_NAME", "B4NSH33");
			// Display names for the MageBody and DroneTechBody skins, whose tokens also key their
			// Modifications in the manager.
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME", "Kate (Shortcake)");
			self.SetStringByToken("JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME", "Anastasia Winters (Frostfall)");
		}
		
		/// <summary>
		/// Runs once the body catalog is available. The DroneTechBody skin is added last: its
		/// minion replacements look up the five drone skins by name, so those skins are added
		/// first. The MageBody skin depends on none of the others.
		/// </summary>
		private static void BodyCatalogInit()
		{
			#region BodyCatalogInit
			// Subscribes onSkinAdded before any skin event can be raised.
			BeforeBodyCatalogInit();

			// Each Add method catches and logs its own failures, so one failing skin does not stop
			// the calls after it.
			AddDTGunnerDroneBodyGaldaZaVRCSyrorel02Skin();
			AddDrone1BodyGaldaZaVRCSyrorel02_genericSkin();
			AddMissileDroneBodyGaldaZaVRCSyrorel03Skin();
			AddMegaDroneBodyGaldaZaVRCSyrorel04Skin();
			AddBackupDroneBodyGaldaZaVRCSyrorel05Skin();
			AddMageBodyGaldaZaVRCShortcakeSkin();
			// Must follow the five drone calls above, whose skins it references by name.
			AddDroneTechBodyGaldaZaVRCSyrorel01Skin();

			// Runs the after-catalog delegate once every skin attempt has finished.
			AfterBodyCatalogInit();
			#endregion
		}
		
		/// <summary>
		/// Raises the event with Instance as sender. Nothing in this class subscribes to this
		/// event, so the ?. makes the call do nothing.
		/// </summary>
		private static void DTGunnerDroneBodyGaldaZaVRCSyrorel02SkinAdded(SkinDef skinDef, GameObject bodyPrefab) => DTGunnerDroneBodyGaldaZaVRCSyrorel02SkinAddedEvent?.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds the Syrorel02 skin for DTGunnerDroneBody. Every Add method follows the same
		/// steps. It checks the config, then finds the prefab, ModelLocator, model and
		/// ModelSkinController, logging a warning and returning if any is missing. It then fills
		/// the SkinDef and SkinDefParams field by field under TryCatchThrow, appends the skin to
		/// the controller, and raises the event.
		/// </summary>
		private static void AddDTGunnerDroneBodyGaldaZaVRCSyrorel02Skin()
		{
			// The whole method is skipped while SyrorelOperator is false.
			if(!SyrorelOperator.Value)
				return;

			#region AddDTGunnerDroneBodyGaldaZaVRCSyrorel02Skin
			// bodyName and skinName appear in every log message. skinName also becomes skin.name,
			// which the DroneTechBody skin searches for.
			var bodyName = "DTGunnerDroneBody";
			var skinName = "GaldaZaVRCSyrorel02";

			try
			{
				// A missing body only logs a warning and returns; Unity's bool conversion treats a
				// destroyed object the same as null.
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				// If modelTransform is null, reading gameObject throws, and the general catch
				// below logs the error.
				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				// Passing true includes renderers on inactive children, so the name lookups below
				// can find disabled parts.
				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				// Both are new ScriptableObjects. The params object is attached to the skin here,
				// so every later assignment to skinParams lands in this skin.
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				// Each field is set inside TryCatchThrow with a label; any exception becomes a
				// FieldException carrying that label. LoadAsset returns null for an unknown path
				// rather than throwing, so a missing icon does not stop the build.
				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/syrorel/halo/hunkevolved/Icons/HaloCESpartan_SyrorelIcon.png"));

				// The name must stay "GaldaZaVRCSyrorel02" for the DroneTechBody minion lookup to
				// find this skin. The nameToken is given text in LanguageLoadStrings.
				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSYROREL02_NAME";
				// rootObject is the model found above, the same object whose controller gets the
				// skin.
				skin.rootObject = mdl;

				// An empty array, not null: this skin has no base skins.
				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// Two entries. The first sets shouldActivate false on the object of renderer
				// "Drone1Mesh". It also has spawnPrefabOnModelObject set, with a bundle prefab at
				// local position (0.5, -1.3, -4), rotation (0, 0, 20) and unit scale. The second
				// sets shouldActivate false on "Drone1BladeActive".
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
					new SkinDefParams.GameObjectActivation
					{
						// ThrowIfNull's first argument is the element's array position. If
						// "Drone1BladeActive" is missing, the log reads "Field causing issue: Game
						// Object Activations, element: 1".
						gameObject = ThrowIfNull(0, "There is no renderer with the name \"Drone1Mesh\"", renderers.FirstOrDefault(r => r.name == "Drone1Mesh")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = true,
						localPosition = new Vector3(0.5f, -1.3f, -4f),
						localRotation = new Vector3(0f, 0f, 20f),
						localScale = new Vector3(1f, 1f, 1f),
						prefab = assetBundle.LoadAsset<GameObject>("Assets/syrorel/halo/hunkevolved/prefab/banshee_fx_ce.prefab"),
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(1, "There is no renderer with the name \"Drone1BladeActive\"", renderers.FirstOrDefault(r => r.name == "Drone1BladeActive")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					}
				});
				// One renderer info for "Drone1Mesh", with a bundle material, two-sided shadows
				// and overlays left enabled.
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/templatematerial/banshee/banshee.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = false,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"Drone1Mesh\"", renderers.FirstOrDefault(r => r.name == "Drone1Mesh"))
					}
				});
				// Replaces the mesh on the same "Drone1Mesh" renderer, which is looked up again by
				// name.
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\unnamed base superhigh.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"Drone1Mesh\"", renderers.FirstOrDefault(r => r.name == "Drone1Mesh"))
					}
				});
				// The lists this skin does not use get empty arrays rather than null.
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				// The skin is appended only after every field has been built, so a failure leaves
				// the controller's array as it was. For example, a controller with 2 skins grows
				// to 3, and the new skin sits at index 2.
				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				// Raised only after the append, so any handler sees a skin already in the
				// controller.
				DTGunnerDroneBodyGaldaZaVRCSyrorel02SkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                // A FieldException whose inner exception is an ElementException came from a
                // ThrowIf helper. The log then gives the field label, the element index and the
                // helper's message; otherwise it gives just the label and the cause.
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				// Catches anything thrown outside TryCatchThrow, such as the null-reference case
				// from a missing modelTransform.
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		/// <summary>
		/// No handler subscribes to this event either, so raising it does nothing.
		/// </summary>
		private static void Drone1BodyGaldaZaVRCSyrorel02_genericSkinAdded(SkinDef skinDef, GameObject bodyPrefab) => Drone1BodyGaldaZaVRCSyrorel02_genericSkinAddedEvent?.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds "GaldaZaVRCSyrorel02_generic" for Drone1Body. The steps match the
		/// DTGunnerDroneBody skin, differing only in the body, name token, prefab and material.
		/// </summary>
		private static void AddDrone1BodyGaldaZaVRCSyrorel02_genericSkin()
		{
			if(!SyrorelOperator.Value)
				return;

			#region AddDrone1BodyGaldaZaVRCSyrorel02_genericSkin
			var bodyName = "Drone1Body";
			var skinName = "GaldaZaVRCSyrorel02_generic";

			try
			{
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/syrorel/halo/hunkevolved/Icons/HaloCESpartan_SyrorelIcon.png"));

				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSYROREL02_GENERIC_NAME";
				skin.rootObject = mdl;

				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// Same renderer names, offsets and rotation as the DTGunnerDroneBody skin; only
				// the prefab path differs.
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(0, "There is no renderer with the name \"Drone1Mesh\"", renderers.FirstOrDefault(r => r.name == "Drone1Mesh")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = true,
						localPosition = new Vector3(0.5f, -1.3f, -4f),
						localRotation = new Vector3(0f, 0f, 20f),
						localScale = new Vector3(1f, 1f, 1f),
						prefab = assetBundle.LoadAsset<GameObject>("Assets/syrorel/halo/hunkevolved/prefab/banshee_fx_h2.prefab"),
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(1, "There is no renderer with the name \"Drone1BladeActive\"", renderers.FirstOrDefault(r => r.name == "Drone1BladeActive")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					}
				});
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						// A different material on the same "Drone1Mesh" renderer name.
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/templatematerial/banshee/banshee_heretic.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = false,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"Drone1Mesh\"", renderers.FirstOrDefault(r => r.name == "Drone1Mesh"))
					}
				});
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						// The same mesh asset path as the DTGunnerDroneBody skin.
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\unnamed base superhigh.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"Drone1Mesh\"", renderers.FirstOrDefault(r => r.name == "Drone1Mesh"))
					}
				});
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				Drone1BodyGaldaZaVRCSyrorel02_genericSkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		/// <summary>
		/// No handler subscribes to this event, so raising it does nothing.
		/// </summary>
		private static void MissileDroneBodyGaldaZaVRCSyrorel03SkinAdded(SkinDef skinDef, GameObject bodyPrefab) => MissileDroneBodyGaldaZaVRCSyrorel03SkinAddedEvent?.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds "GaldaZaVRCSyrorel03" for MissileDroneBody, following the DTGunnerDroneBody
		/// steps.
		/// </summary>
		private static void AddMissileDroneBodyGaldaZaVRCSyrorel03Skin()
		{
			if(!SyrorelOperator.Value)
				return;

			#region AddMissileDroneBodyGaldaZaVRCSyrorel03Skin
			var bodyName = "MissileDroneBody";
			var skinName = "GaldaZaVRCSyrorel03";

			try
			{
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/syrorel/halo/hunkevolved/Icons/HaloCESpartan_SyrorelIcon.png"));

				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSYROREL03_NAME";
				skin.rootObject = mdl;

				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// Both entries set shouldActivate false on "Blades" and "Blades2" and spawn no
				// prefab.
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(0, "There is no renderer with the name \"Blades\"", renderers.FirstOrDefault(r => r.name == "Blades")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(1, "There is no renderer with the name \"Blades2\"", renderers.FirstOrDefault(r => r.name == "Blades2")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					}
				});
				// Material for "MissileDroneMesh", the renderer whose mesh is replaced below.
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/templatematerial/hornet/hornet.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = false,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"MissileDroneMesh\"", renderers.FirstOrDefault(r => r.name == "MissileDroneMesh"))
					}
				});
				// Looks up "MissileDroneMesh" again by name, at element 0.
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\hornet.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"MissileDroneMesh\"", renderers.FirstOrDefault(r => r.name == "MissileDroneMesh"))
					}
				});
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				MissileDroneBodyGaldaZaVRCSyrorel03SkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		/// <summary>
		/// No handler subscribes to this event, so raising it does nothing.
		/// </summary>
		private static void MegaDroneBodyGaldaZaVRCSyrorel04SkinAdded(SkinDef skinDef, GameObject bodyPrefab) => MegaDroneBodyGaldaZaVRCSyrorel04SkinAddedEvent?.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds "GaldaZaVRCSyrorel04" for MegaDroneBody. It is the only skin here with a base
		/// skin and the only one that finds objects by transform path.
		/// </summary>
		private static void AddMegaDroneBodyGaldaZaVRCSyrorel04Skin()
		{
			if(!SyrorelOperator.Value)
				return;

			#region AddMegaDroneBodyGaldaZaVRCSyrorel04Skin
			var bodyName = "MegaDroneBody";
			var skinName = "GaldaZaVRCSyrorel04";

			try
			{
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/syrorel/halo/hunkevolved/Icons/HaloCESpartan_SyrorelIcon.png"));

				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSYROREL04_NAME";
				skin.rootObject = mdl;

				// Uses the controller's skin at index 0 as the base. That slot is read before the
				// append below, so it holds the body's first skin from before this method ran.
				// With an empty skins array, ThrowIfOutOfBounds throws and the log reads "Base
				// Skins, element: 0".
				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0) });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// Eleven entries, indices 0 to 10, each found with Transform.Find on a path
				// relative to the model root rather than by renderer name. Find returns null for a
				// path that does not match, and ThrowIfNull reports that with the entry's index.
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
					new SkinDefParams.GameObjectActivation
					{
						// Each path is a full chain from the model root, so a change to any name
						// along it makes that lookup null.
						gameObject = ThrowIfNull(0, "There is no renderer at path \"MegaDroneArmature/Base/BlinkyForwardRedLight\"", mdl.transform.Find("MegaDroneArmature/Base/BlinkyForwardRedLight")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(1, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/BlinkyBackLight\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/BlinkyBackLight")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(2, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/BlinkyBackLight\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/BlinkyBackLight")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(3, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/GreenFlare\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/GreenFlare")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(4, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/RedFlare\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/RedFlare")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(5, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/JetCenter/ExhaustLight\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/JetCenter/ExhaustLight")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(6, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/JetCenter/Flames\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/JetCenter/Flames")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(7, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/JetCenter/Distortion\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.l/WingPitch.l/WingPitch.l_end/JetCenter/Distortion")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(8, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/JetCenter/ExhaustLight\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/JetCenter/ExhaustLight")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(9, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/JetCenter/Flames\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/JetCenter/Flames")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(10, "There is no renderer at path \"MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/JetCenter/Distortion\"", mdl.transform.Find("MegaDroneArmature/Base/Rotor/WingRoll.r/WingPitch.r/WingPitch.r_end/JetCenter/Distortion")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					}
				});
				// Material for "MegaDroneMesh", which is found by renderer name like in the other
				// skins.
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/templatematerial/hornet/vulture.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = false,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"MegaDroneMesh\"", renderers.FirstOrDefault(r => r.name == "MegaDroneMesh"))
					}
				});
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						// Mesh replacement on the same renderer, at element 0.
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\Vulture_ForArchive.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"MegaDroneMesh\"", renderers.FirstOrDefault(r => r.name == "MegaDroneMesh"))
					}
				});
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				MegaDroneBodyGaldaZaVRCSyrorel04SkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		/// <summary>
		/// No handler subscribes to this event, so raising it does nothing.
		/// </summary>
		private static void BackupDroneBodyGaldaZaVRCSyrorel05SkinAdded(SkinDef skinDef, GameObject bodyPrefab) => BackupDroneBodyGaldaZaVRCSyrorel05SkinAddedEvent?.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds "GaldaZaVRCSyrorel05" for BackupDroneBody, following the DTGunnerDroneBody steps.
		/// </summary>
		private static void AddBackupDroneBodyGaldaZaVRCSyrorel05Skin()
		{
			if(!SyrorelOperator.Value)
				return;

			#region AddBackupDroneBodyGaldaZaVRCSyrorel05Skin
			var bodyName = "BackupDroneBody";
			var skinName = "GaldaZaVRCSyrorel05";

			try
			{
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/syrorel/halo/hunkevolved/Icons/HaloCESpartan_SyrorelIcon.png"));

				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSYROREL05_NAME";
				skin.rootObject = mdl;

				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
					new SkinDefParams.GameObjectActivation
					{
						// "mdlBackupDrone" is set to shouldActivate true, the only true value in
						// this file. "Blades" and "Blades2" are set false.
						gameObject = ThrowIfNull(0, "There is no renderer with the name \"mdlBackupDrone\"", renderers.FirstOrDefault(r => r.name == "mdlBackupDrone")).gameObject,
						shouldActivate = true,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(1, "There is no renderer with the name \"Blades\"", renderers.FirstOrDefault(r => r.name == "Blades")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					},
					new SkinDefParams.GameObjectActivation
					{
						gameObject = ThrowIfNull(2, "There is no renderer with the name \"Blades2\"", renderers.FirstOrDefault(r => r.name == "Blades2")).gameObject,
						shouldActivate = false,
						spawnPrefabOnModelObject = false
					}
				});
				// "mdlBackupDrone" is the target of the activation above, this renderer info and
				// the mesh replacement below.
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/templatematerial/vampire/vampire.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = false,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"mdlBackupDrone\"", renderers.FirstOrDefault(r => r.name == "mdlBackupDrone"))
					}
				});
				// The mesh replacement on "mdlBackupDrone", at element 0.
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\Vampire.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"mdlBackupDrone\"", renderers.FirstOrDefault(r => r.name == "mdlBackupDrone"))
					}
				});
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				BackupDroneBodyGaldaZaVRCSyrorel05SkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		/// <summary>
		/// No null check here. onSkinAdded was subscribed earlier in BodyCatalogInit, before this
		/// skin is added.
		/// </summary>
		private static void MageBodyGaldaZaVRCShortcakeSkinAdded(SkinDef skinDef, GameObject bodyPrefab) => MageBodyGaldaZaVRCShortcakeSkinAddedEvent.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds "GaldaZaVRCShortcake" for MageBody. Unlike the other six skins, it does not
		/// depend on SyrorelOperator.
		/// </summary>
		private static void AddMageBodyGaldaZaVRCShortcakeSkin()
		{
			// Binds its own entry at call time. BepInEx returns the existing entry for the same
			// section and key, and the default is false, so the skin is skipped until it is
			// enabled.
			if(!Instance.Config.Bind("GaldaZaVRCShortcake", "Enabled", false, null).Value)
				return;

			#region AddMageBodyGaldaZaVRCShortcakeSkin
			var bodyName = "MageBody";
			var skinName = "GaldaZaVRCShortcake";

			try
			{
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				// Uses a different icon path from the drone skins.
				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\GaldaZa\\Icons\\GaldaZaVRCShortcakeIcon.png"));

				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSHORTCAKE_NAME";
				skin.rootObject = mdl;

				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// No object activations for this skin.
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
				});
				// Two renderer infos, both with overlays ignored. Index 0 is "MageMesh" and index
				// 1 is "MageCapeMesh", matching the indices in the mesh replacements below.
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/updated/mats/Binah_mat_Face.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"MageMesh\"", renderers.FirstOrDefault(r => r.name == "MageMesh"))
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/guns/gem_basic.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(1, "There is no renderer with the name \"MageCapeMesh\"", renderers.FirstOrDefault(r => r.name == "MageCapeMesh"))
					}
				});
				// One new mesh per renderer, in the same order as the renderer infos.
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\MageMesh_shortcake.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"MageMesh\"", renderers.FirstOrDefault(r => r.name == "MageMesh"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\MageCapeMesh_shortcake.mesh"),
						renderer = ThrowIfNull(1, "There is no renderer with the name \"MageCapeMesh\"", renderers.FirstOrDefault(r => r.name == "MageCapeMesh"))
					}
				});
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				// This reaches onSkinAdded, which hands the SkinDef to the manager. The manager
				// holds the three MageBody Modifications under the same name token.
				MageBodyGaldaZaVRCShortcakeSkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		/// <summary>
		/// No null check here. onSkinAdded was subscribed in BeforeBodyCatalogInit before this
		/// runs.
		/// </summary>
		private static void DroneTechBodyGaldaZaVRCSyrorel01SkinAdded(SkinDef skinDef, GameObject bodyPrefab) => DroneTechBodyGaldaZaVRCSyrorel01SkinAddedEvent.Invoke(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
		/// <summary>
		/// Builds "GaldaZaVRCSyrorel01" for DroneTechBody. It runs last in BodyCatalogInit because
		/// its minion replacements reference the five drone skins by name.
		/// </summary>
		private static void AddDroneTechBodyGaldaZaVRCSyrorel01Skin()
		{
			if(!SyrorelOperator.Value)
				return;

			#region AddDroneTechBodyGaldaZaVRCSyrorel01Skin
			var bodyName = "DroneTechBody";
			var skinName = "GaldaZaVRCSyrorel01";

			try
			{
				var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
					return;
				}

				var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				var mdl = modelLocator.modelTransform.gameObject;
				var skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
				if (!skinController)
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = mdl.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
				skin.skinDefParams = skinParams;

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/syrorel/halo/hunkevolved/Icons/HaloCESpartan_SyrorelIcon.png"));

				skin.name = skinName;
				skin.nameToken = "JALLABEX_SKIN_GALDAZAVRCSYROREL01_NAME";
				skin.rootObject = mdl;

				TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { });
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// No object activations for this skin.
				TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
				});
				// Six renderers looked up by name: "DroneTech_Body", "DroneTech_Gun" and
				// "Operator_Glow_01" to "_04", each given a bundle material. All six ignore
				// overlays, and only "Operator_Glow_01" has shadows off.
				TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/templatematerial/dronetechthing.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(0, "There is no renderer with the name \"DroneTech_Body\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Body"))
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel_skin/DOLOSart/1.Milltina/Material/Milltina_Body_Poi.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(1, "There is no renderer with the name \"DroneTech_Gun\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Gun"))
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel/Milltina_Eyes.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
						ignoreOverlays = true,
						renderer = ThrowIfNull(2, "There is no renderer with the name \"Operator_Glow_01\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_01"))
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel_skin/Vellie/Urban Grace/MaterialPack/Top_Pants_Belt/Basics/Blue_Black.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(3, "There is no renderer with the name \"Operator_Glow_02\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_02"))
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel_skin/Vellie/Urban Grace/MaterialPack/Top_Pants_Belt/Basics/HaloMetallic.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(4, "There is no renderer with the name \"Operator_Glow_03\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_03"))
					},
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/syrorel_skin/DOLOSart/1.Milltina/Material/Milltina_Body_Poi.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
						ignoreOverlays = true,
						renderer = ThrowIfNull(5, "There is no renderer with the name \"Operator_Glow_04\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_04"))
					}
				});
				// Gives each of the six renderers a bundle mesh, in the same order and with the
				// same element indices as the renderer infos.
				TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\_dronetech.mesh"),
						renderer = ThrowIfNull(0, "There is no renderer with the name \"DroneTech_Body\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Body"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\_face.mesh"),
						renderer = ThrowIfNull(1, "There is no renderer with the name \"DroneTech_Gun\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Gun"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\_eyes.mesh"),
						renderer = ThrowIfNull(2, "There is no renderer with the name \"Operator_Glow_01\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_01"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\_outfitfix.mesh"),
						renderer = ThrowIfNull(3, "There is no renderer with the name \"Operator_Glow_02\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_02"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\_metalfix.mesh"),
						renderer = ThrowIfNull(4, "There is no renderer with the name \"Operator_Glow_03\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_03"))
					},
					new SkinDefParams.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\GaldaZa\\Meshes\\_face_nooverlay.mesh"),
						renderer = ThrowIfNull(5, "There is no renderer with the name \"Operator_Glow_04\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_04"))
					}
				});
				TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[]
				{
				});
				// Five entries, one per drone body, each pairing the body prefab with the skin
				// whose name matches that body's skinName. ThrowIfEquals rejects a body index
				// equal to (BodyIndex)(-1) before the search. ThrowIfNull rejects a body with no
				// skin of that name. For example, if the MissileDroneBody skin was not added, the
				// log reads "Minion Skin Replacements, element: 2".
				TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
				{
					new SkinDefParams.MinionSkinReplacement
					{
						// minionBodyPrefab is not checked itself; a missing body is caught through
						// the index lookup in the next line.
						minionBodyPrefab = BodyCatalog.FindBodyPrefab("DTGunnerDroneBody"),
						minionSkin = ThrowIfNull(0, "There is no skin with the name \"GaldaZaVRCSyrorel02\" for body \"DTGunnerDroneBody\"", SkinCatalog.FindSkinsForBody(ThrowIfEquals(0, "Body \"DTGunnerDroneBody\" doesn't exist", BodyCatalog.FindBodyIndex("DTGunnerDroneBody"), (BodyIndex)(-1))).FirstOrDefault(s => s.name == "GaldaZaVRCSyrorel02"))
					},
					new SkinDefParams.MinionSkinReplacement
					{
						minionBodyPrefab = BodyCatalog.FindBodyPrefab("Drone1Body"),
						minionSkin = ThrowIfNull(1, "There is no skin with the name \"GaldaZaVRCSyrorel02_generic\" for body \"Drone1Body\"", SkinCatalog.FindSkinsForBody(ThrowIfEquals(1, "Body \"Drone1Body\" doesn't exist", BodyCatalog.FindBodyIndex("Drone1Body"), (BodyIndex)(-1))).FirstOrDefault(s => s.name == "GaldaZaVRCSyrorel02_generic"))
					},
					new SkinDefParams.MinionSkinReplacement
					{
						minionBodyPrefab = BodyCatalog.FindBodyPrefab("MissileDroneBody"),
						minionSkin = ThrowIfNull(2, "There is no skin with the name \"GaldaZaVRCSyrorel03\" for body \"MissileDroneBody\"", SkinCatalog.FindSkinsForBody(ThrowIfEquals(2, "Body \"MissileDroneBody\" doesn't exist", BodyCatalog.FindBodyIndex("MissileDroneBody"), (BodyIndex)(-1))).FirstOrDefault(s => s.name == "GaldaZaVRCSyrorel03"))
					},
					new SkinDefParams.MinionSkinReplacement
					{
						minionBodyPrefab = BodyCatalog.FindBodyPrefab("MegaDroneBody"),
						minionSkin = ThrowIfNull(3, "There is no skin with the name \"GaldaZaVRCSyrorel04\" for body \"MegaDroneBody\"", SkinCatalog.FindSkinsForBody(ThrowIfEquals(3, "Body \"MegaDroneBody\" doesn't exist", BodyCatalog.FindBodyIndex("MegaDroneBody"), (BodyIndex)(-1))).FirstOrDefault(s => s.name == "GaldaZaVRCSyrorel04"))
					},
					new SkinDefParams.MinionSkinReplacement
					{
						minionBodyPrefab = BodyCatalog.FindBodyPrefab("BackupDroneBody"),
						minionSkin = ThrowIfNull(4, "There is no skin with the name \"GaldaZaVRCSyrorel05\" for body \"BackupDroneBody\"", SkinCatalog.FindSkinsForBody(ThrowIfEquals(4, "Body \"BackupDroneBody\" doesn't exist", BodyCatalog.FindBodyIndex("BackupDroneBody"), (BodyIndex)(-1))).FirstOrDefault(s => s.name == "GaldaZaVRCSyrorel05"))
					}
				});
				TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[]
				{
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;

				// This reaches onSkinAdded, which hands the SkinDef to the manager. The manager
				// holds the six DroneTechBody Modifications under this name token.
				DroneTechBodyGaldaZaVRCSyrorel01SkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
                if (e.InnerException is ElementException elementException)
                {
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {elementException.Index}");
					InstanceLogger.LogWarning(elementException.Message);
					InstanceLogger.LogError(e.InnerException);
				}
				else
				{
					InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
					InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
					InstanceLogger.LogError(e.InnerException);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
				InstanceLogger.LogError(e);
			}
			#endregion
		}
		
		
		#region Utility Functions
		/// <summary>
		/// Returns value unchanged when it differs from expected, so it can sit inline inside an
		/// argument. Equals compares the two enum values, so an index of -1 matches (BodyIndex)(-1)
		/// and throws with the given element index.
		/// </summary>
		private static T ThrowIfEquals<T>(int index, string message, T value, T expected) where T : Enum
		{
			if (value.Equals(expected))
				throw new ElementException(index, message);
			return value;
		}

		/// <summary>
		/// Returns array[elementIndex], or throws when the array is null or too short. For example,
		/// a length of 0 with elementIndex 0 throws. index is only the position reported in the
		/// log, while elementIndex is the slot actually read.
		/// </summary>
		private static T ThrowIfOutOfBounds<T>(int index, string message, T[] array, int elementIndex) where T : class
		{
			if (array == null || array.Length <= elementIndex)
				throw new ElementException(index, message);
			return array[elementIndex];
		}

		/// <summary>
		/// Returns value for inline use. A null value raises an ElementException carrying the
		/// element's position and message.
		/// </summary>
		private static T ThrowIfNull<T>(int index, string message, T value) where T : class
		{
			if (value == null)
				throw new ElementException(index, message);
			return value;
		}

		/// <summary>
		/// Runs the action and rethrows any exception as a FieldException labelled with message,
		/// with the original as its inner exception. A null action does nothing.
		/// </summary>
		private static void TryCatchThrow(string message, Action action)
		{
			try 
			{ 
				action?.Invoke(); 
			}
			catch (Exception e) 
			{
				// ElementExceptions from the helpers pass through here too. The Add methods' catch
				// blocks rely on this wrapping to log the field label and element index together.
				throw new FieldException(message, e);
			}   
		}

		/// <summary>
		/// Adds a T component to obj only when obj exists and has none yet; otherwise it does
		/// nothing.
		/// </summary>
		private static void TryAddComponent<T>(GameObject obj) where T : Component
		{
			if (obj && !obj.GetComponent<T>())
				obj.AddComponent<T>();
		}
		#endregion
    }
}
