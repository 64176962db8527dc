/*
 * Runs the example program as a separate dotnet process in a fresh temporary folder, then checks
 * its console output and the config file it writes. Run copies the shipped bodies description into
 * that folder, lets a test rewrite it, and optionally writes the plugin config. It then passes
 * "Body:Skin" arguments to the program. Applied cuts the output at each "Applied " so a test can
 * inspect the report for a single skin application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace GaldaZa.Tests
{
	public class PluginTests
	{
		const string ConfigPath = "BepInEx/config/com.jallabex.GaldaZa.cfg";

		/// <summary>
		/// The bodies callback rewrites the shipped bodies.txt, and b =&gt; b keeps it unchanged. A
		/// null config writes no config file, so the plugin creates its defaults. A nonzero exit
		/// code fails the test before any output assertion runs.
		/// </summary>
		static (string output, string folder) Run(string config, Func<string, string> bodies, params string[] skins)
		{
			// Each run gets a new uniquely named folder, so runs never share a config or a bodies
			// file.
			var folder = Directory.CreateTempSubdirectory("galdaza").FullName;
			File.WriteAllText(Path.Combine(folder, "bodies.txt"), bodies(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "bodies.txt"))));
			if (config != null)
			{
				Directory.CreateDirectory(Path.Combine(folder, "BepInEx/config"));
				File.WriteAllText(Path.Combine(folder, ConfigPath), config);
			}
			var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
			start.ArgumentList.Add("bodies.txt");
			foreach (var skin in skins)
				start.ArgumentList.Add(skin);
			using var process = Process.Start(start);
			// Output is read to the end before WaitForExit. This avoids a hang when the child
			// fills the redirected output buffer.
			var output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
			return (output, folder);
		}

		/// <summary>
		/// Single throws unless exactly one application of that skin appears. A test that uses this
		/// helper therefore also checks that the skin was applied only once.
		/// </summary>
		static string Applied(string output, string skin) => output.Split("Applied ").Single(part => part.StartsWith(skin + " to"));

		[Fact]
		public void FirstStartWritesBothSettingsOffAndAddsNoSkin()
		{
			var (output, folder) = Run(null, b => b);

			// Compared as exact text: both sections are written, each is disabled, and each is
			// followed by a blank line.
			Assert.Equal("[GaldaZaVRCSyrorel01]\nEnabled = false\n\n[GaldaZaVRCShortcake]\nEnabled = false\n\n", File.ReadAllText(Path.Combine(folder, ConfigPath)));
			Assert.DoesNotContain("GaldaZaVRC", output);
			Assert.DoesNotContain("[Warning", output);
		}

		[Fact]
		public void FrostfallAddsTheDroneSkinsAndTheDroneTechSkin()
		{
			var (output, _) = Run("[GaldaZaVRCSyrorel01]\nEnabled = true\n", b => b, "DroneTechBody:GaldaZaVRCSyrorel01");

			Assert.Contains("\tGaldaZaVRCSyrorel02 \"B4NSH33\"", output);
			Assert.Contains("\tGaldaZaVRCSyrorel02_generic \"B4NSH33\"", output);
			Assert.Contains("\tGaldaZaVRCSyrorel03 \"B4NSH33\"", output);
			Assert.Contains("\tGaldaZaVRCSyrorel04 \"B4NSH33\" base skins: [Default]", output);
			Assert.Contains("\tGaldaZaVRCSyrorel05 \"B4NSH33\"", output);
			// Syrorel01 has no base skins. Each drone body maps to one of the drone skins checked
			// above.
			Assert.Contains("\tGaldaZaVRCSyrorel01 \"Anastasia Winters (Frostfall)\" base skins: [] minion skins: [DTGunnerDroneBody=GaldaZaVRCSyrorel02, Drone1Body=GaldaZaVRCSyrorel02_generic, MissileDroneBody=GaldaZaVRCSyrorel03, MegaDroneBody=GaldaZaVRCSyrorel04, BackupDroneBody=GaldaZaVRCSyrorel05]", output);
			Assert.DoesNotContain("GaldaZaVRCShortcake", output);
			var applied = Applied(output, "GaldaZaVRCSyrorel01");
			Assert.Contains("mdlDroneTechBody/DroneTech_Body material: dronetechthing, mesh: _dronetech", applied);
			Assert.Contains("mdlDroneTechBody/Operator_Glow_04 material: Milltina_Body_Poi, mesh: _face_nooverlay", applied);
			Assert.Contains("weapon_M/syrorel_weapon dynamic bone: root db_one", applied);
			Assert.Contains("pelvis/outfit_extended dynamic bone: root coat_root01, damping 0.35, elasticity 0.1, stiffness 0.4, inert 0.15, end length 1.7, exclusions [coat_root01, coat_woah]", applied);
			// Splitting on the marker gives one more part than there are matches, so this asserts
			// six dynamic bone reports in this application.
			Assert.Equal(6, applied.Split("dynamic bone:").Length - 1);
		}

		[Fact]
		public void ShortcakeAccessoriesComeOnceAndGoWithAnotherSkin()
		{
			// The same skin is applied twice and then Default. In the split below, applied[1], [2]
			// and [3] follow that order, and applied[0] is the text before the first application.
			var (output, _) = Run("[GaldaZaVRCShortcake]\nEnabled = true\n", b => b, "MageBody:GaldaZaVRCShortcake", "MageBody:GaldaZaVRCShortcake", "MageBody:Default");

			Assert.Contains("\tGaldaZaVRCShortcake \"Kate (Shortcake)\"", output);
			Assert.DoesNotContain("B4NSH33", output);
			var applied = output.Split("Applied ");
			Assert.Contains("mdlMageBody/MageMesh material: Binah_mat_Face, mesh: MageMesh_shortcake", applied[1]);
			Assert.Contains("head/shortcake_hair01 dynamic bone: root hair_root, damping 0.5, elasticity 0.3, stiffness 0.7, inert 0.25, end length 0, exclusions [hair_root]", applied[1]);
			Assert.Contains("head/shortcake_hair02 dynamic bone: root ears_root", applied[1]);
			Assert.Contains("pelvis/shortcake_tail dynamic bone: root bunny_tail", applied[1]);
			// With the headers removed, the second application reports the same as the first, so
			// reapplying adds no duplicate accessories.
			Assert.Equal(applied[1].Replace("GaldaZaVRCShortcake to", ""), applied[2].Replace("GaldaZaVRCShortcake to", ""));
			// After switching to Default, none of the accessories remain.
			Assert.DoesNotContain("dynamic bone", applied[3]);
		}

		[Fact]
		public void MissingBodiesAndObjectsAreWarnedAndTheOtherSkinsStillAdded()
		{
			// Drops every line starting with MageBody, so the Shortcake skin has no body. It also
			// deletes the Operator_Glow_04 text that the Syrorel01 renderer list relies on.
			var (output, _) = Run("[GaldaZaVRCSyrorel01]\nEnabled = true\n[GaldaZaVRCShortcake]\nEnabled = true\n", b => string.Join("\n", b.Split('\n').Where(l => !l.StartsWith("MageBody"))).Replace(" Operator_Glow_04*", ""));

			Assert.Contains("[Warning:GaldaZa] Failed to add \"GaldaZaVRCShortcake\" skin because \"MageBody\" doesn't exist", output);
			// Syrorel01 fails at its sixth renderer info (element 5). The drone skins are still
			// added, as the next assertions check.
			Assert.Contains("[Warning:GaldaZa] Failed to add \"GaldaZaVRCSyrorel01\" skin to \"DroneTechBody\"\n[Warning:GaldaZa] Field causing issue: Renderer Infos, element: 5\n", output);
			Assert.DoesNotContain("\tGaldaZaVRCSyrorel01 ", output);
			Assert.Contains("\tGaldaZaVRCSyrorel02 ", output);
			Assert.Contains("\tGaldaZaVRCSyrorel05 ", output);
		}

		[Fact]
		public void AnAccessoryWithoutItsBoneIsWarnedAndTheSkinStaysApplied()
		{
			// Removes the head bone path, so accessories parented to head find no parent. The
			// exception is logged, and the skin's mesh and material changes still show.
			var (output, _) = Run("[GaldaZaVRCShortcake]\nEnabled = true\n", b => b.Replace(" ROOT/base/stomach/chest/head\n", "\n"), "MageBody:GaldaZaVRCShortcake");

			Assert.Contains("[Warning:GaldaZa] Failed to apply the modifications of \"GaldaZaVRCShortcake\" to \"mdlMageBody\"", output);
			Assert.Contains("mdlMageBody/MageMesh material: Binah_mat_Face, mesh: MageMesh_shortcake", Applied(output, "GaldaZaVRCShortcake"));
		}
	}
}
