/*
 * A fresh start writes defaults.ini with the temp folder as save path and gives every plane vertex
 * the colour (.5, .5, 0, 1); a second load must read an edited ini back into the fields.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTest : SceneTest {
	[Fact]
	public void Start_writes_defaults_ini_floods_the_plane_and_reads_the_ini_on_the_next_start() {
		Assert.Equal(new[] { "path=" + Dir, "bakedTextureFilename=flowmap", "userTexturePath=", "overlayTexturePath=" }, File.ReadAllLines(Ini));
		Assert.All(Colors, c => Assert.Equal(new Color(.5f, .5f, 0, 1), c));
		Assert.Contains("TextField " + Dir.Replace('/', '\\'), GUILayout.last);

		File.WriteAllLines(Ini, new[] { "path=/maps", "bakedTextureFilename=river", "userTexturePath=/t/tile.png", "overlayTexturePath=/t/over.png" });
		Program.Load(Dir);

		// Each field must sit right after its label, as Set expects.
		Assert.Equal(Control("Save to:") + 1, Control("TextField /maps"));
		Assert.Contains("TextField river", GUILayout.last);
		Assert.Equal(Control("Custom Texture Path:") + 1, Control("TextField /t/tile.png"));
		Assert.Equal(Control("Overlay Texture Path:") + 1, Control("TextField /t/over.png"));
	}
}
