/*
 * Checks the file side of the painting script through its panel: the settings file Ini, baking to
 * PNG, loading a flowmap, and loading the tiling and overlay textures. Each test writes its input
 * PNGs into Dir with Png, drives the controls by their labels through SceneTest's helpers, and
 * reads the results from the plane's vertex colours, its materials, the GUI list and the files on
 * disk.
 */
using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class FilesTest : SceneTest {
	/// <summary>Writes a PNG whose pixel (x, y), y counted from the top row, is pixel(x, y).</summary>
	static void Png(string file, int width, int height, Func<int, int, byte[]> pixel) {
		// Index i walks the rows top first: with width 100, i = 150 gives x = 50, y = 1, the order
		// WritePng expects.
		byte[] data = Enumerable.Range(0, width * height).SelectMany(i => pixel(i % width, i / width)).ToArray();
		using var stream = File.Create(file);
		new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream);
	}

	// Red on the left half, green on the top half.
	void FlowPng(string file) => Png(file, 100, 100, (x, y) => new byte[] { (byte)(x < 50 ? 255 : 0), (byte)(y < 50 ? 255 : 0), 0, 255 });

	[Fact]
	public void Settings_keep_the_folder_and_name_of_a_load_and_the_other_lines_for_the_next_start() {
		// Only the first two lines should change after a load; the last two are expected back
		// untouched.
		File.WriteAllLines(Ini, new[] { "path=" + Dir, "bakedTextureFilename=flowmap", "userTexturePath=/t/tile.png", "overlayTexturePath=/t/over.png" });
		Directory.CreateDirectory(Dir + "/maps");
		FlowPng(Dir + "/maps/river.png");
		Program.Load(Dir);
		Set("Save to:", Dir + "/maps");
		// The control two places after the "Save to:" label is the file name field, as the
		// settings it writes show.
		Do("set " + (Control("Save to:") + 2) + " river");
		Click("Load Flowmap");

		Assert.Equal(new[] { "path=" + Dir + "/maps", "bakedTextureFilename=river", "userTexturePath=/t/tile.png", "overlayTexturePath=/t/over.png" },
			File.ReadAllLines(Ini).Take(4));
		// A fresh Load reads the saved folder and name back into the text fields.
		Program.Load(Dir);
		Assert.Contains("TextField " + Dir + "/maps", GUILayout.last);
		Assert.Contains("TextField river", GUILayout.last);
	}

	[Fact]
	public void Bake_writes_a_square_png_of_the_chosen_size_into_an_existing_folder_only() {
		Drag(-20, 0, 20, 0);
		Color[] painted = Colors;
		Set("Save to:", Dir);
		Set("Output Texture Size:", 8);
		Assert.Contains("Label 256x256", GUILayout.last);
		Click("Flip Red");
		// The click's own output names the folder; the wait lets the bake finish before the file
		// is read.
		Assert.Contains("OpenURL " + Dir, Click("Bake to Texture"));
		Do("wait 1");

		Assert.Equal("vertexColorShader", Program.Plane.GetComponent<Renderer>().sharedMaterial.shader.name);
		var baked = new Texture2D(1, 1);
		Assert.True(baked.LoadImage(File.ReadAllBytes(Dir + "/flowmap.png")));
		Assert.Equal((256, 256), (baked.width, baked.height));
		// Baking, with Flip Red on, leaves the painted vertex colours as they were.
		Assert.Equal(painted, Colors);
		Assert.Contains("bakedTextureFilename=flowmap", File.ReadAllLines(Ini));

		// A folder that does not exist gives no OpenURL and is not created.
		Set("Save to:", Dir + "/none");
		Assert.DoesNotContain("OpenURL", Click("Bake to Texture"));
		Do("wait 2");
		Assert.False(Directory.Exists(Dir + "/none"));
		Assert.Equal("flowShader", Program.Plane.GetComponent<Renderer>().sharedMaterial.shader.name);
	}

	[Fact]
	public void Load_flowmap_samples_the_png_at_each_vertex_with_flip_and_swizzle() {
		FlowPng(Dir + "/flowmap.png");
		Set("Save to:", Dir);
		Click("Load Flowmap");
		// (-25, 25) lies in the left and top halves of the image and reads red and green; (25,
		// -25) lies in neither.
		Assert.Equal(new Color(1, 1, 0, 1), At(-25, 25));
		Assert.Equal(new Color(0, 0, 0, 1), At(25, -25));

		Click("Flip Red");
		Click("Swizzle RG to RB");
		Click("Load Flowmap");
		// Flip Red turns red 1 into 0 and 0 into 1, and the swizzle moves green into blue: (1, 1,
		// 0) becomes (0, 0, 1) and (0, 0, 0) becomes (1, 0, 0).
		Assert.Equal(new Color(0, 0, 1, 1), At(-25, 25));
		Assert.Equal(new Color(1, 0, 0, 1), At(25, -25));

		Color[] loaded = Colors;
		Do("set " + (Control("Save to:") + 2) + " missing");
		Click("Load Flowmap");
		// A missing file leaves the loaded colours alone.
		Assert.Equal(loaded, Colors);
	}

	[Fact]
	public void Custom_texture_goes_on_the_plane_and_uv_tiling_is_held_to_its_limits() {
		Png(Dir + "/tile.png", 8, 4, (x, y) => new byte[] { 10, 20, 30, 255 });
		Set("Custom Texture Path:", Dir + "/tile.png");
		Click("Load Custom Tiling Texture");
		Material plane = Program.Plane.GetComponent<Renderer>().sharedMaterial;
		Assert.Equal((8, 4), (plane.mainTexture.width, plane.mainTexture.height));
		Assert.Contains("userTexturePath=" + Dir + "/tile.png", File.ReadAllLines(Ini));

		Set("UV Tiling:", 7);
		Do("wait 1");
		Assert.Equal(7, plane.GetFloat("_Tiling"));
		Set("UV Tiling:", 99);
		Do("wait 2");
		// Tiling is held at 16 however high it is set, and text that is not a number leaves it
		// there.
		Assert.Equal(16, plane.GetFloat("_Tiling"));
		Set("UV Tiling:", "many");
		Do("wait 2");
		Assert.Equal(16, plane.GetFloat("_Tiling"));

		Set("Custom Texture Path:", Dir + "/none.png");
		// No output from the click, and the plane keeps its old texture.
		Assert.Equal("", Click("Load Custom Tiling Texture"));
		Assert.Equal(8, plane.mainTexture.width);
		Do("wait 1");
		Assert.Equal("Button ?", GUILayout.last.Last());
	}

	[Fact]
	public void Overlay_texture_shows_its_opacity_slider_which_sets_alpha() {
		// -1 means no such control: the slider is absent until an overlay texture is loaded.
		Assert.Equal(-1, Control("Overlay Texture Opacity"));
		Png(Dir + "/over.png", 2, 2, (x, y) => new byte[] { 255, 255, 255, 128 });
		Set("Overlay Texture Path:", Dir + "/over.png");
		Click("Load Overlay Texture");
		Material overlay = Find("Overlay").renderer.sharedMaterial;
		Assert.Equal(2, overlay.mainTexture.width);
		Assert.Contains("overlayTexturePath=" + Dir + "/over.png", File.ReadAllLines(Ini));

		Assert.Contains("Label Overlay Texture Opacity: 50.00", GUILayout.last);
		Set("Overlay Texture Opacity", .2);
		Assert.Equal(.2f, overlay.GetFloat("_Alpha"));
	}
}
