/*
 * Checks painting on the plane: the three brush modes, erase, radius and strength, clear with undo
 * and redo, edge wrapping, the preview toggles and the view's pan and zoom. Positions are given in
 * world units on the plane and turned into input commands by SceneTest's helpers; results are read
 * back as vertex colours with At and Colors. Red follows flow along x, green flow along z.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PaintTest : SceneTest {
	/// <summary>
	/// The colour of a vertex with no flow; clearing floods to it and undoing every stroke returns
	/// to it.
	/// </summary>
	static readonly Color Flat = new Color(.5f, .5f, 0, 1);

	[Fact]
	public void Directional_stroke_moves_the_flow_under_it_in_the_drag_direction() {
		// A drag along +x raises red under the stroke, keeps green at .5 and leaves a point 20
		// units aside untouched.
		Drag(-20, 0, 20, 0);
		Assert.True(At(0, 0).r > .55f);
		Assert.Equal(.5f, At(0, 0).g);
		Assert.Equal(Flat, At(0, 20));

		// A drag along +z raises green instead.
		Drag(-35, -20, -35, 20);
		Assert.True(At(-35, 0).g > .55f);
		Assert.Equal(.5f, At(-35, 0).r);
	}

	// Holds the left button still at world (x, 0) for ten frames, with Shift held or not.
	static void Airbrush(float x, bool shift) =>
		Do(Pointer(x, 0), shift ? "down LeftShift" : "wait 1", "down Mouse0", "wait 10", "up Mouse0", "up LeftShift");

	[Fact]
	public void Pinch_inflate_points_away_from_the_centre_and_toward_it_with_shift() {
		// Key 2 picks Pinch/Inflate.
		Do(Pointer(0, 0), "down Alpha2", "up Alpha2");
		Assert.Contains("Label Paint Mode (Key 1,2,3): Pinch/Inflate", GUILayout.last);
		Airbrush(-25, false);
		// Centre at -25: x = -20 gets +x flow and x = -30 gets -x flow, both away from it; with
		// Shift at 25 both sides point back toward the centre.
		Assert.True(At(-20, 0).r > .52f);
		Assert.True(At(-30, 0).r < .48f);
		Assert.Equal(Vector3.one, Find("ArrowsPinchInflate").localScale);
		// The arrows' z scale is -.1 without Shift and .1 with it.
		Assert.All(Find("ArrowsPinchInflate").Cast<Transform>(), a => Assert.Equal(-.1f, a.localScale.z));

		Do("down LeftShift");
		Assert.All(Find("ArrowsPinchInflate").Cast<Transform>(), a => Assert.Equal(.1f, a.localScale.z));
		Airbrush(25, true);
		Assert.True(At(30, 0).r < .48f);
		Assert.True(At(20, 0).r > .52f);
	}

	[Fact]
	public void Vortex_turns_the_flow_around_the_centre_and_the_other_way_with_shift() {
		Do(Pointer(0, 0), "down Alpha3", "up Alpha3");
		Airbrush(-25, false);
		// Without Shift the point right of the centre flows toward -z; with Shift the right side
		// flows toward +z instead.
		Assert.True(At(-20, 0).g < .48f);
		Assert.Equal(Vector3.one, Find("ArrowsVortexCW").localScale);
		// Scale one shows a set of arrows and scale zero hides it; Shift swaps the two sets.
		Assert.Equal(Vector3.zero, Find("ArrowsVortexCCW").localScale);

		Airbrush(25, true);
		Assert.True(At(30, 0).g > .52f);
		Assert.True(At(20, 0).g < .48f);
		Do("down LeftShift");
		Assert.Equal(Vector3.zero, Find("ArrowsVortexCW").localScale);
		Assert.Equal(Vector3.one, Find("ArrowsVortexCCW").localScale);
	}

	[Fact]
	public void Erase_pulls_the_flow_back_toward_still_and_turns_the_cursor_magenta() {
		Drag(-20, 0, 20, 0);
		float painted = At(0, 0).r;
		Do(Pointer(0, 0), "down X", "up X", "wait 1");
		Assert.Contains("Toggle [x] Erase flow mode (X)", GUILayout.last);
		Assert.Equal(Color.magenta, Find("Cursor").renderer.sharedMaterial.color);

		Drag(-20, 0, 20, 0);
		// Erasing lowers red toward .5 without reaching it in one stroke, and keeps blue at 0 and
		// alpha at 1.
		Assert.InRange(At(0, 0).r, .5f, painted - .02f);
		Assert.Equal(0, At(0, 0).b);
		Assert.Equal(1, At(0, 0).a);

		Click("Erase flow mode (X)");
		Do("wait 1");
		Assert.Equal(Color.white, Find("Cursor").renderer.sharedMaterial.color);
	}

	[Fact]
	public void Radius_follows_key_a_the_middle_button_and_its_slider_within_its_limits() {
		// Holding A while the pointer goes far off pushes the radius to its top of 50; the cursor
		// is scaled to twice the radius, 100 here and 40 for 20 below.
		Do(Pointer(0, 0), "down A", "mouse 3000 3000", "up A", "wait 1");
		Assert.Contains("Label Radius (Key A / MMB) : 50.00", GUILayout.last);
		Assert.Equal(Vector3.one * 100, Find("Cursor").localScale);

		// A middle-button drag to the corner brings the radius to its floor of 1.
		Do("down Mouse2", "mouse 0 0", "up Mouse2");
		Assert.Contains("Label Radius (Key A / MMB) : 1.00", GUILayout.last);

		Set("Radius (Key A / MMB)", 20);
		Do(Pointer(0, 0), "wait 1");
		Assert.Contains("Label Radius (Key A / MMB) : 20.00", GUILayout.last);
		Assert.Equal(Vector3.one * 40, Find("Cursor").localScale);
	}

	[Fact]
	public void Strength_follows_key_s_the_right_button_the_wheel_and_its_slider() {
		Do(Pointer(0, 0), "scroll 2");
		Assert.Contains("Label Strength (Key S/Scroll) : 31%", GUILayout.last);

		Do("down S", "mouse 1120 360", "up S");
		Assert.Contains("Label Strength (Key S/Scroll) : 50%", GUILayout.last);

		Do("down Mouse1", "mouse 0 0", "up Mouse1");
		Assert.Contains("Label Strength (Key S/Scroll) : 0%", GUILayout.last);

		Set("Strength (Key S/Scroll)", .5);
		Do(Pointer(0, 0), "wait 1");
		Assert.Contains("Label Strength (Key S/Scroll) : 50%", GUILayout.last);
		// At strength .5 the strength cursor is scaled to 10.
		Assert.Equal(Vector3.one * 10, Find("CursorStrength").localScale);
	}

	[Fact]
	public void Clear_floods_the_map_and_ctrl_z_brings_the_strokes_back() {
		Drag(-20, 0, 20, 0);
		Color[] painted = Colors;
		Click("Clear flow map (flood fill)");
		Assert.All(Colors, c => Assert.Equal(Flat, c));
		// Clearing counts as one step, so a single undo returns the strokes.
		Ctrl("Z");
		Assert.Equal(painted, Colors);
	}

	[Fact]
	public void Ctrl_z_steps_back_one_stroke_at_a_time_and_ctrl_y_steps_forward() {
		Drag(-20, 0, 20, 0);
		Color[] first = Colors;
		Drag(-20, -30, 20, -30);
		Assert.NotEqual(first, Colors);

		// The first undo removes only the second stroke; the next one leaves the plane flat.
		Ctrl("Z");
		Assert.Equal(first, Colors);
		Ctrl("Z");
		Assert.All(Colors, c => Assert.Equal(Flat, c));

		Ctrl("Y");
		Ctrl("Y");
		Assert.Equal(first, Colors);
	}

	/// <summary>
	/// Instantiate names each copy after the original with "(Clone)" appended.
	/// </summary>
	static int Copies => Engine.Scene.Count(g => g.name == "Plane(Clone)");

	[Fact]
	public void Wrap_shows_eight_copies_and_paints_across_the_opposite_edge() {
		// Wrap starts on with eight copies; W turns it off and removes them, and a stroke ending
		// at x = 46 then stops at the edge.
		Assert.Equal(8, Copies);
		Do(Pointer(0, 0), "down W", "up W");
		Assert.Equal(0, Copies);
		Drag(30, 0, 46, 0);
		Assert.True(At(45, 0).r > .52f);
		Assert.Equal(Flat, At(-50, 0));

		Click("Toggle Wrap");
		Assert.Equal(8, Copies);
		// With wrap on, the same stroke reaches x = -50 and every copy shows the plane's colours.
		Drag(30, 0, 46, 0);
		Assert.NotEqual(Flat, At(-50, 0));
		Assert.All(Engine.Scene.Where(g => g.name == "Plane(Clone)"),
			g => Assert.Equal(Colors, g.GetComponent<MeshFilter>().sharedMesh.colors));
	}

	[Fact]
	public void Flow_lines_and_vertex_colour_preview_toggle_by_key_and_by_the_panel() {
		Do(Pointer(0, 0), "down F", "up F");
		Assert.Contains("Toggle [x] Flow Lines (F)", GUILayout.last);
		// The lines are drawn through GL, which draws nothing here: the frames must run on without a
		// fault (the version check's own failure to reach its server aside).
		string output = Do("wait 3");
		// Every line printed must be a FormatException from the version check; any other exception
		// printed fails the test.
		Assert.All(output.Split('\n', System.StringSplitOptions.RemoveEmptyEntries), line => Assert.StartsWith("FormatException", line));
		Click("Flow Lines (F)");
		Assert.Contains("Toggle [ ] Flow Lines (F)", GUILayout.last);

		Material plane = Program.Plane.GetComponent<Renderer>().sharedMaterial;
		Do("down C", "up C");
		Assert.Equal("vertexColorShader", plane.shader.name);
		Click("VertColor (C)");
		Do("wait 1");
		Assert.Equal("flowShader", plane.shader.name);
	}

	[Fact]
	public void View_pans_and_zooms_with_space_held_within_its_limits_and_r_resets_it() {
		// Read once; it still shows later camera moves, since Transform is a class.
		Transform camera = Camera.main.transform;
		Do(Pointer(0, 0), "down Space");
		Assert.False(Find("Cursor").renderer.enabled);

		// Each step waits 60 frames before the view is read.
		Do("down Mouse0", Pointer(14, 0), "up Mouse0", "wait 60");
		Assert.InRange(camera.position.x, -17f, -16f);
		Do("scroll 4", "wait 60");
		Assert.InRange(Camera.main.orthographicSize, 39.9f, 40.1f);
		Assert.Contains("Box Zoom: 125%", GUILayout.last);
		Do("down Mouse1", "mouse 500 360", "up Mouse1", "wait 60");
		Assert.InRange(Camera.main.orthographicSize, 66.6f, 66.7f);

		Do("down Mouse0", "mouse 1100 360", "up Mouse0", "wait 60");
		// A long pan stops at x = -50.
		Assert.InRange(camera.position.x, -50f, -49.9f);

		Do("up Space");
		Assert.True(Find("Cursor").renderer.enabled);
		// R brings the camera back to x = 0 and the zoom to 100%.
		Do("down R", "up R", "wait 90");
		Assert.InRange(camera.position.x, -.01f, .01f);
		Assert.Contains("Box Zoom: 100%", GUILayout.last);
	}
}
