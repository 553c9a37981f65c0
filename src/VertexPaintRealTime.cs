using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public class VertexPaintRealTime : MonoBehaviour {
	
	#region Declarations
	
	// The different painting channels
	private enum channels {
		RGBA,
		R,
		G,
		B,
		A
	};

	// Painting mode types
	private enum paintModes {
		Mix,
		Dodge,
		Multiply
	}
	
	// Brush falloff presets
	// Added method to return an animationcurve so I can use it in the preview window AND the actual brush
	protected struct FalloffPresets {
		public static AnimationCurve Soft {
			get { return AnimationCurve.EaseInOut(0, 1, 1, 0); }
		}
		
		public static AnimationCurve Hard {
			get {
				AnimationCurve c = new AnimationCurve();
				c.AddKey(0, 1);
				c.AddKey(1, 0);
				c.AddKey(.5f, 1);
				
				c.SmoothTangents(1, 1);
					
				return c;
			}
		}
		
		public static AnimationCurve Sharp {
			get { 
				AnimationCurve c = new AnimationCurve();
				
				c.AddKey(0, 1);
				c.AddKey(1, 0);
				c.AddKey(.2f, .45f);
				c.AddKey(.5f, .1f);
				
				return c;
			}
		}
	}
	
	// Different selection methods for falloff presets
	private enum eFalloffPresets {
		Soft,
		Hard,
		Sharp,
		Custom
	}
	
	// The color to paint when you're left clicking
	public Shader vertexColorShader;
	public Shader flowShader;
	private Color vColor = Color.white;
	// ANd the color to paint when you're right clicking
	private Color bgColor = Color.black;
	// The size of the brush in WORLD space
	// DON'T use screen space - it's too error prone
	private float radius=10;
	private float strength=.25f;
	
	// the min and max stength. Prevents the user from accidently setting negative values
	private Color paintColor;
	private float minStrength;
	private float maxStrength=1;
	
	private MeshFilter m;
	private MeshCollider mc;
	private RaycastHit hit;
	// The softer the falloff, the larger your brush radius will be 'outside'
	// ie. it will start painting outside of your radius. Likewise, hard falloff will paint INSIDE
	private AnimationCurve falloff=AnimationCurve.EaseInOut(0, 1, 1, 0);
	
	// So that we can check the last position we painted at
	private Vector3 mousePos;
	private Vector3 oldMousePos;
	private bool adjustBrush;
	private bool adjustStrength;
	
	// the channels to paint
	private channels channel;
	private bool[] channelsToggle = {true,true,true,false};
	
	// the min and max brush sizes. Prevents the user from accidently setting negative values
	
	private float brushRadius;
	private float maxBrushRadius=50;
	private float minBrushRadius=1;
	private float brushSizeMod=1; // Access point for artists to modify brush size linearity
	
	// store the current paint mode
	private paintModes paintMode;
	
	// Toggles for interactive preview 
	private bool previewVertexColors;
	
	// Interactive preview deactivated now.
	// Poses too many problems in the shader code
	// to support it at this moment.
	private Shader oldShader;
	
	// So that I can save the vertex colours to a texture
	private Rect screenGrabRect;
	private RenderTexture screenGrabRT;
	private Texture2D screenGrab;
	private int bakeWidth;
	private int bakeHeight;
	
	private bool squareBake=true;
	
	// Provide some basic Undo / Redo capability for the intrepid artists
	private List<Color[]> undoColors = new List<Color[]>();
	private int undoCurrentStep=-1;
	private int undoMaxSteps;
	
	// Example falloff types
	private eFalloffPresets eFalloffPreset;
	
	// hide/show the options
	private bool vertexPaintOptions;
	
	// Color Picker
	private bool pieMenuColor;
	private double pieMenuColorTime;
	private Color oldColor;
	
	// Airbrush
	private bool airBrush;
	private bool airBrushActive;
	private bool adjustFlow;
	private double airBrushTime;
	private double timer;
	private float airBrushFlow=.1f;
	
	// Represents the overall editing mode. Limits the vertex painter to one specific function only.
	// Enabling this will disable some other modes.
	private modeTypes modeType;
	private bool previewFlowNormals;
	private float flowLineScale=3f;
	private float flowLineHeight=.1f;
	
	// Added eraser for flow maps. Generally used in situations where reyes painter 
	// sets up new uv channel with invalid data.
	private bool eraseFlow;
	
	// Enumerate the different mode types
	private enum modeTypes {
		VertexPaint,
		FlowMapPaint
	}
	
	public Transform targetObject;
	public Transform cursor;
	public Transform cursorStrength;
	public Camera rtCam;
	
	// A material that has a shader to output vert colors as color values
	public Material vertexColorMat;
	private Material oldMat;
	public Material mat;
	
	// Mouse displacements
	private Vector2 lastMousePos;
	private Vector2 mouseDelta;
	
	// UV tiling for the texture preview on the object
	private int tiling;
	
	// To check if currently baking texture
	private bool bake;
	
	// Flow Map automatic smoother
	private Vector3 lastPos;
	private int smoothing;
	private Vector3[] delta;
	private Vector3 avg;
	
	// So that artists don't join distorted uv pieces together
	// By disabling ON THE OBJECT before applying,
	// this prevents Quickselect from joining up disjoint uv pieces
	private bool swapMat;
	
	// Overlay
	public Transform overlayObject;
	private float overlayAlpha;
	
	private float pressure;
	
	// Version Check
   	private string versionNumber="0.9.2.";
   	private string versionURL= "http://flowpaint.example/ToolsnStuff/FlowMapPainterVersion.txt";
	private string updateURL = "http://flowpaint.example/?page_id=107";
	private string latestVersionNumber;
	private bool needUpdate=false;
	
	// Added more enums for picking between brush paint strokes / operations
	enum brushes {
		Normal,
		PinchInflate,
		Vortex
	};
	
	private brushes brush;
	private float camZoom;
	private Vector3 camPos;
	
	// defaults
	private float origCamZoom;
	private Vector3 origCamPos;
	public Transform arrowsPinchInflate;
	public Transform arrowsVortexCW;
	public Transform arrowsVortexCCW;
	private bool hideBrush;
	private bool pan;
	
	// Adjust for external texture editing
	// overlaid textures that aren't even flow maps
	// For example, a 2 channel texture with just the Green channel [completely white] or Red channel [completely Red]
	// ... e.t.c
	private bool flipRChannel;
	private bool flipGChannel;
	
	// If presented with a RG texture, load as RB (Unity's default blue seems to have higher precision)
	private bool swizzleRGtoRB;
	
	// Shortcut extension for quicker startup
	private string savedSessionFileName;
	
	private int flowUpdateCounter=0;
	
	// Added tiling to brushes
	private Transform tilingParent;
	private bool tilingDisplay;
	
	private float camDragMul=10f;
	
	// Pinch or inflate
	private bool pinch=true;
	
	// Dynamically updated prefs
	private string prefsFile;
	private string path = string.Empty;
	private string bakedTextureFilename = string.Empty;
	private string userTexturePath = string.Empty;
	private string overlayTexturePath = string.Empty;
	
	// Fix for OnGUI / ImageEffects conflicts
	private Vector2 tempMousePos;
	#endregion
	
	/// <summary>
	/// Pushes the current mesh colors as a new undo step. The history holds at most undoMaxSteps
	/// entries, and the oldest entry is dropped first. Any steps past undoCurrentStep, which are
	/// redo entries left after an undo, are discarded because a new edit makes them invalid.
	/// </summary>
	private void RegisterUndo() {
		if (undoColors.Count > undoMaxSteps-1)
			undoColors.RemoveAt(0); // Remove the first element
		
		while(undoCurrentStep < undoColors.Count-1) { // Remove tail elements if you undo'ed
			undoColors.RemoveAt( undoColors.Count-1 );
		}
		
		// The colors property returns a fresh array, so each snapshot is independent of later
		// painting.
		undoColors.Add( m.sharedMesh.colors );
		undoCurrentStep = undoColors.Count-1;
	}
	
	private void PerformUndo() {
		if (undoCurrentStep > -1)
		{	
			// The step at undoCurrentStep is the state saved before the latest stroke. Undo
			// restores it and then moves the index back, so the index can reach -1, meaning
			// nothing is left to undo.
			m.sharedMesh.colors = undoColors[undoCurrentStep];
			undoCurrentStep--;
		}
	}
	/// <summary>
	/// Moves forward and reapplies the next stored step. EventChecking calls it on Ctrl+Y.
	/// </summary>
	private void PerformRedo() {
		if (undoCurrentStep < undoColors.Count-1) {
			undoCurrentStep++;
			m.sharedMesh.colors = undoColors[undoCurrentStep];
		}
	}
	
	/// <summary>
	/// Loads preferences from defaults.ini next to the data folder, or creates the file with
	/// defaults. Each line has the form key=value and unknown keys are ignored. Everything after
	/// this step needs the scene references (arrow transforms, target object, main camera) to be
	/// assigned.
	/// </summary>
	private void Awake() {
		// Updated: persistent pref storage 
		prefsFile = Application.dataPath+"/defaults.ini";
		if (File.Exists(prefsFile))
		{	
			// read from prefsFile and parse data into fields
			StreamReader reader = new StreamReader(prefsFile);
			while (!reader.EndOfStream)
			{
				// A line without '=' yields one token. For a known key, tokens[1] would then be
				// out of range, so every known key must be written with '='.
				var tokens = reader.ReadLine().Split('=');
				
				switch (tokens[0])
				{
				case "bakedTextureFilename":
					bakedTextureFilename = tokens[1];
					break;
				case "path":
					path = tokens[1];
					break;
				case "userTexturePath":
				 userTexturePath = tokens[1];
					break;
				case "overlayTexturePath":
					overlayTexturePath = tokens[1];
					break;
				}
			}
			
			reader.Close();
		} else {
			path = Application.dataPath;
			// In memory the path uses backslashes, but the file is written with the original
			// forward-slash form.
			path = path.Replace("/", @"\");
			bakedTextureFilename = "flowmap";
			userTexturePath = string.Empty;
			overlayTexturePath = string.Empty;
			
			StreamWriter writer = new StreamWriter(prefsFile);
			writer.WriteLine("path="+Application.dataPath);
			writer.WriteLine("bakedTextureFilename=flowmap");
			writer.WriteLine("userTexturePath=");
			writer.WriteLine("overlayTexturePath=");
			writer.Close();
		}
		////////////////////////////////
		
		// Updated 0.9: Efficiency improvements: 
		// caching the camera / reduce searches
		arrowsPinchInflate.localScale = Vector3.zero;
		arrowsVortexCW.localScale = Vector3.zero;
		arrowsVortexCCW.localScale = Vector3.zero;
		
		origCamZoom = Camera.main.orthographicSize;
		origCamPos = Camera.main.transform.position;
		camZoom = origCamZoom;
		camPos = origCamPos;
		
		brush = brushes.Normal;
		undoMaxSteps = 50;
		m = targetObject.GetComponent<MeshFilter>();
		smoothing = 10;
		delta = new Vector3[smoothing];
		bakeWidth = 10;
		bakeHeight = 10;
		if (cursor == null) { 
			cursor = GameObject.Find("Cursor").transform;
			cursorStrength = GameObject.Find("CursorStrength").transform;
		}
			
		// Reserves the left 480 pixels for the IMGUI panel. Update uses the same 480 cutoff to
		// block painting over the panel.
		Camera.main.pixelRect = new Rect (480f, 0f, Screen.width, Screen.height);
		
		savedSessionFileName = "savedSession.sav";
		
		overlayAlpha = .5f;
		
		oldMat = new Material(m.renderer.sharedMaterial);
		tiling = 4;
		
		// ClearFlowMap must run after m is assigned, and before ToggleTiling clones the object, so
		// the copies start from a cleared map.
		ClearFlowMap(); // Null out flows
		
		ToggleTiling();
		
		// Fetch version data
		StartCoroutine(VersionCheck());	
	}
	
	/// <summary>
	/// When off, this places eight clones of the target around it at ±100 on X and Z, scaled by 10
	/// to match the 100-unit tile, forming a 3x3 wrap preview. When on, it destroys the clones. The
	/// parent object itself is not destroyed, so each toggle on creates a new empty parent.
	/// </summary>
	private void ToggleTiling() {
		if (!tilingDisplay) {
			tilingParent = new GameObject().transform;
				
			GameObject obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.right * 100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.right * -100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;	
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.forward * 100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.forward * -100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;	
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.right * 100 + Vector3.forward *100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.right * -100 + Vector3.forward * 100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;	
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.right * 100 -  Vector3.forward * 100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;
			
			obj = Instantiate(targetObject.gameObject) as GameObject;
			obj.transform.position = Vector3.right * -100 -  Vector3.forward * 100;
			obj.transform.localScale = Vector3.one * 10;
			obj.transform.parent = tilingParent;			
			
			tilingDisplay = true;
			
		} else {
			foreach(Transform child in tilingParent) {
				Destroy(child.gameObject);
			}
			tilingDisplay = false;
		}
	}
	
	private void SwapColors() {
		paintColor = bgColor;
		bgColor = vColor;
		vColor = paintColor;
	}

	private void LateUpdate() {
		lastMousePos = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
	}
	
	// Main painting script
	private void Update () {
		tempMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		mouseDelta = tempMousePos - lastMousePos;

		// For efficiency, this is done in Update instead of OnGUI().
		// Also solves input lag issue caused by OnGUI
		camZoom = Mathf.Clamp(camZoom, 10f, 200f/3f);
		camPos.x = Mathf.Clamp(camPos.x, -50, 50);
		camPos.z = Mathf.Clamp(camPos.z, -50, 50);
		Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, camZoom, .125f);
		Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, camPos, .125f);
		
		if (!hideBrush) {
			switch(brush) {
				case brushes.Normal: {
					arrowsPinchInflate.localScale = Vector3.zero;
					arrowsVortexCW.localScale = Vector3.zero;
					arrowsVortexCCW.localScale = Vector3.zero;
					break;
				}
				case brushes.PinchInflate: {
					arrowsVortexCW.localScale = Vector3.zero;
					arrowsVortexCCW.localScale = Vector3.zero;
					if (eraseFlow) {
						arrowsPinchInflate.localScale = Vector3.zero;
					} else {
						arrowsPinchInflate.localScale = Vector3.one;
					}
					break;
				}
				case brushes.Vortex: {
					arrowsPinchInflate.localScale = Vector3.zero;
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
							arrowsVortexCCW.localScale = Vector3.one;
							arrowsVortexCW.localScale = Vector3.zero;
					} else {
							arrowsVortexCW.localScale = Vector3.one;
							arrowsVortexCCW.localScale = Vector3.zero;
					}
					break;
				}
			}
		} 
		
		// A negative Z scale mirrors the pinch arrows, so their direction matches the Shift
		// pinch/inflate toggle.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
			foreach( Transform child in arrowsPinchInflate ) {
					child.localScale = new Vector3(.1f,.1f,.1f);
			}
		} else {
			foreach( Transform child in arrowsPinchInflate ) {
					child.localScale = new Vector3(.1f,.1f,-.1f);
			}
		}
		
		// Record the average velocity of the strokes
		if (modeType == modeTypes.FlowMapPaint) {
			// This is a ring buffer of the last `smoothing` frame deltas, indexed by frame count,
			// so each frame overwrites the oldest slot. For the first frames of a stroke the
			// buffer is zeroed on mouse-down, so the average ramps up from 0.
			delta[(Time.frameCount)%smoothing] = new Vector3(mouseDelta.x, 0, mouseDelta.y);
			avg = Vector3.zero;
			foreach (Vector3 v in delta)
				avg += v;
			avg /= smoothing;
		
			avg.y = 0;
			// fixedDeltaTime acts as a constant scale from pixels to flow units. With the default
			// .02, an average drag of 50 px/frame gives 1.0, which after the remap below becomes
			// 1.0 as a color, i.e. full flow.
			avg *= Time.fixedDeltaTime;
			
			// Remaps direction from [-1,1] to the [0,1] color range, where .5 means still.
			avg.x = avg.x * .5f + .5f;
			avg.z = avg.z * .5f + .5f;
			
		}	

		Ray ray = Camera.main.ScreenPointToRay(mousePos);
		
		if (Physics.Raycast(ray, out hit) && !pieMenuColor) {
			// disable painting in the UI area
			if (Input.mousePosition.x > 480) {
				
				if (Input.GetKeyDown(KeyCode.W)) {
					ToggleTiling();
				}
				
				float mx = mouseDelta.x;
				float my = mouseDelta.y;
				
				Vector3 hitPoint = hit.point;
				Vector3 norm = hit.normal;
				
				
				// hold space to pan/zoom the camera
				if ( Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.LeftAlt) ) {
					pan = true;
				}
				
				if ( Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.LeftAlt) ) {
					pan = false;
				}
				
				
				if (pan) {
					hideBrush = true;
					cursor.renderer.enabled = false;
					cursorStrength.renderer.enabled = false;
					arrowsPinchInflate.localScale = Vector3.zero;
					arrowsVortexCW.localScale = Vector3.zero;
					arrowsVortexCCW.localScale = Vector3.zero;
					
					// Zooming
					float zDel = -Input.GetAxis("Mouse ScrollWheel")*25f;
					camZoom += zDel;
					
					// Zooming in drifts the view toward the point under the cursor, and zooming
					// out above 10 drifts it back toward the start position. Each step moves 10%
					// of the way.
					if (zDel < 0) { // zooming in pans the camera
						if (camZoom > 10) {
							Vector3 panTarget = hit.point;
							panTarget.y = camPos.y;
							camPos = Vector3.Lerp(camPos, panTarget,.1f);
						}
					} else if (zDel>0 && camZoom<50) { //panning out
							camPos = Vector3.Lerp(camPos, origCamPos, .1f);
					}

					if (Input.GetMouseButton(0)) {
						// Drag speed is scaled by the current ortho size over 50, so a pan covers
						// roughly the same screen distance at any zoom.
						camPos += new Vector3(-mx* Time.deltaTime * camDragMul * (Camera.main.orthographicSize/50), 0, -my* Time.deltaTime * camDragMul * (Camera.main.orthographicSize/50));
					} 
					
					if (Input.GetMouseButton(1)) {
						camZoom += ((-my-mx)/2 * Time.deltaTime * camDragMul);
					}
				}else {
					hideBrush = false;
					if ( Input.GetKeyUp(KeyCode.R) ) {
						camZoom = origCamZoom;
						camPos = origCamPos;
						
					}
					
					// *** Updated Shortcuts for shaders, and color channels ***
					if ( Input.GetKeyUp(KeyCode.Alpha1) )
					{
						brush = brushes.Normal;
						airBrush = false;
					}

					if ( Input.GetKeyUp(KeyCode.Alpha2) )
					{
						brush = brushes.PinchInflate;
						airBrush = true;
					}
					
					if ( Input.GetKeyUp(KeyCode.Alpha3) )
					{
						brush = brushes.Vortex;
						airBrush = true;
					}
					
					if ( Input.GetKeyUp(KeyCode.Alpha4) )
					{
	
					}
					
					cursor.renderer.enabled = true;
					cursorStrength.renderer.enabled = true;
					
					if (Input.GetKeyDown(KeyCode.X)&& !pieMenuColor && modeType == modeTypes.VertexPaint) {
						pieMenuColorTime=Time.time;
						oldColor = vColor;
						oldMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);	
						pieMenuColor = true;
					}
						
					if ( Input.GetKeyUp(KeyCode.X) ) {
						if (modeType == modeTypes.VertexPaint) {
							// Tapping X in under .2 s swaps the colors, while holding it opens the
							// color picker. In flow mode the key instead toggles erasing.
							if (Time.time-pieMenuColorTime<.2f) {
								SwapColors();
							}
						} else if (modeType == modeTypes.FlowMapPaint) {
							eraseFlow = !eraseFlow;
						}
						pieMenuColor=false;				
					}
					
					// << AirBrush >>
					if ( Input.GetKeyDown(KeyCode.F)&& !adjustBrush ) {
						if (modeType == modeTypes.VertexPaint) {
							airBrushTime = Time.time;
							adjustFlow=true;
							adjustBrush = true;
							oldMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
						} else if (modeType == modeTypes.FlowMapPaint) {
							previewFlowNormals = !previewFlowNormals;	
						}
					}
						
					if ( Input.GetKeyUp(KeyCode.F) ) {
						if(Time.time-airBrushTime<.2f) {
							airBrush = !airBrush;
						}
						adjustFlow=false;
						adjustBrush = false;
					}
					
					// 'S' adjusts strength and 'A' adjusts radius
					if ( Input.GetKeyDown(KeyCode.A)&& !adjustBrush ) {
						adjustBrush = true;
						oldMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
					}
						
					if ( Input.GetKeyUp(KeyCode.A) ) {
						adjustBrush = false;
					}
					
					// 
					if ( Input.GetKeyDown(KeyCode.S) && !adjustStrength && !adjustBrush ) {
							adjustStrength = true;
							adjustBrush = true;

						oldMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
					}
					
					
					if ( Input.GetKeyUp(KeyCode.S) ) {
						adjustStrength = false;
						adjustBrush = false;
					}
					
					// << Toggle preview colors >>
					// Actually toggles between the flow map shader and the default vertex shader
					if (Input.GetKeyUp(KeyCode.C)) {
						previewVertexColors = !previewVertexColors;
					}
		
					// Render the cursor - using transform.position instead
					cursor.position = hitPoint;
					cursor.localScale=Vector3.one*radius*2;
					cursor.renderer.sharedMaterial.color= eraseFlow ? Color.magenta : Color.white;
					cursorStrength.position = hitPoint;
					cursorStrength.localScale=cursor.localScale*strength;
					
					if (Input.GetMouseButtonDown(0)) {
						lastPos = hitPoint;
						for (int i=0;i<delta.Length;i++) {
							delta[i] = Vector3.zero;
						}
						
						// The snapshot is taken before the first dab, so undo restores the state
						// from before the stroke.
						RegisterUndo();
						
						if (brush!= brushes.Normal) {
							airBrushActive = true;
							timer = Time.time;
						}
					}
					
					// Paint on the mesh
					if( Input.GetMouseButton(0) && mouseDelta.sqrMagnitude>0) {
						PaintVertices(hitPoint, norm, strength, radius);

						if (tilingDisplay) {
							// The plane is 100 units wide and centred on the origin, spanning
							// -50..50. A stroke within `radius` of an edge is also painted shifted
							// by ±100 so it wraps onto the opposite edge and the tile stays
							// seamless. The diagonal cases cover the corners.
							if (hitPoint.x < radius-50)
								PaintVertices(hitPoint + Vector3.right*100, norm, strength, radius);
							if (hitPoint.x > 50-radius)
								PaintVertices(hitPoint - Vector3.right*100, norm, strength, radius);
							if (hitPoint.z < radius-50)
								PaintVertices(hitPoint + Vector3.forward*100, norm, strength, radius);
							if (hitPoint.z > 50-radius)
								PaintVertices(hitPoint - Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x < radius-50 && hitPoint.z < radius-50)
								PaintVertices(hitPoint + Vector3.right*100 + Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x > 50-radius && hitPoint.z < radius-50)
								PaintVertices(hitPoint - Vector3.right*100 + Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x < radius-50 && hitPoint.z > 50-radius)
								PaintVertices(hitPoint + Vector3.right*100 - Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x > 50-radius && hitPoint.z > 50-radius)
								PaintVertices(hitPoint - Vector3.right*100 - Vector3.forward*100, norm, strength, radius);
						}
					}

					// AIRBRUSH
					if (airBrushActive && (Time.time - timer) > (1f - airBrushFlow)*.05f ) {
						PaintVertices(hitPoint, norm, strength, radius);
						

						if (tilingDisplay) {
							if (hitPoint.x < radius-50)
								PaintVertices(hitPoint + Vector3.right*100, norm, strength, radius);
							if (hitPoint.x > 50-radius)
								PaintVertices(hitPoint - Vector3.right*100, norm, strength, radius);
							if (hitPoint.z < radius-50)
								PaintVertices(hitPoint + Vector3.forward*100, norm, strength, radius);
							if (hitPoint.z > 50-radius)
								PaintVertices(hitPoint - Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x < radius-50 && hitPoint.z < radius-50)
								PaintVertices(hitPoint + Vector3.right*100 + Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x > 50-radius && hitPoint.z < radius-50)
								PaintVertices(hitPoint - Vector3.right*100 + Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x < radius-50 && hitPoint.z > 50-radius)
								PaintVertices(hitPoint + Vector3.right*100 - Vector3.forward*100, norm, strength, radius);
							if (hitPoint.x > 50-radius && hitPoint.z > 50-radius)
								PaintVertices(hitPoint - Vector3.right*100 - Vector3.forward*100, norm, strength, radius);
						
						}
						timer = Time.time;
					}
					
					if(Input.GetMouseButtonUp(0)) 
						airBrushActive=false;
				}
				
				
			} else {
				hideBrush = true;
				cursor.renderer.enabled = false;
				cursorStrength.renderer.enabled = false;
				arrowsPinchInflate.localScale = Vector3.zero;
				arrowsVortexCW.localScale = Vector3.zero;
				arrowsVortexCCW.localScale = Vector3.zero;
			}
		} else {
			hideBrush = true;
			cursor.renderer.enabled = false;
			cursorStrength.renderer.enabled = false;
			arrowsPinchInflate.localScale = Vector3.zero;
			arrowsVortexCW.localScale = Vector3.zero;
			arrowsVortexCCW.localScale = Vector3.zero;
		}
		
		// Used for expressing flow in different directions 
		// (useful for tiling textures)
		// (UVs face forwards, flowmap faces in -z) 
		if (m.renderer.sharedMaterial.GetFloat("_Tiling") != tiling)
			m.renderer.sharedMaterial.SetFloat("_Tiling", tiling);
		
		// Optimization
		if (!previewVertexColors && !bake) {
				if (m.renderer.sharedMaterial.shader != flowShader)
					m.renderer.sharedMaterial.shader = flowShader;	
		} else {
				if (m.renderer.sharedMaterial.shader != vertexColorShader)
					m.renderer.sharedMaterial.shader = vertexColorShader;
		}
		
		if (m.renderer.sharedMaterial.shader == vertexColorShader) {
			Vector3 channels = new Vector3(1,1,1);
			
			m.renderer.sharedMaterial.SetVector("cRGB",channels);
			m.renderer.sharedMaterial.SetFloat("showAlpha",0);
		}
	}

	// Put back the original shader and texture
	void OnDisable() {
		m.renderer.sharedMaterial.shader = oldMat.shader;
		m.renderer.sharedMaterial.mainTexture = oldMat.mainTexture;
	}
	
	private void ClampValues() {
			strength = Mathf.Clamp(strength, minStrength, maxStrength);
			radius = Mathf.Clamp(radius, minBrushRadius, maxBrushRadius);
			// Keeps the undo index valid if undoMaxSteps changes.
			undoCurrentStep = Mathf.Clamp(undoCurrentStep, -1, undoMaxSteps-1);
			tiling = (int) Mathf.Clamp(tiling, 1f, 16f);
	}
		
	/// <summary>
	/// Bakes the mesh colors to a PNG of 2^bakeWidth by 2^bakeHeight pixels through rtCam. The flip
	/// and swizzle options are applied only to a copy used for the render, and the original colors
	/// are restored afterward. bake stays true until the end, which keeps the vertex-color shader
	/// active and blocks another bake or a load.
	/// </summary>
	private IEnumerator BakeTexture(string filePath) {
			Color[] oldC = m.sharedMesh.colors;
			Color[] c = m.sharedMesh.colors;
			
			for ( int i = 0 ; i < c.Length ; i++ ) {
				c[i].r = flipRChannel ? 1-c[i].r : c[i].r;
				c[i].g = flipGChannel ? 1-c[i].g : c[i].g;
				c[i].b = c[i].b;
				c[i].a = c[i].a;
				
				if (swizzleRGtoRB) {
					float tempG = c[i].g;
					float tempB = c[i].b;
					c[i].g = tempB;
					c[i].b = tempG;
				}
			}
			
			m.sharedMesh.colors = c;
		
			rtCam.enabled = true;
			// Waiting one frame lets Update switch the material to the vertex-color shader before
			// rtCam renders.
			yield return new WaitForEndOfFrame();
			
			// The slider limits the exponent to 8..12, so a value of 10 gives 1024x1024.
			int w = (int)Mathf.Pow(2,bakeWidth);
			int h = (int)Mathf.Pow(2,bakeHeight);
			
			Texture2D tex = new Texture2D(w,h);
			
			if (rtCam.targetTexture!=null)
				rtCam.targetTexture.Release();
			
			rtCam.targetTexture = new RenderTexture(w, h, 0);
			rtCam.Render();
			RenderTexture.active = rtCam.targetTexture;
			
			
			
			tex.ReadPixels(new Rect(0,0,w, h), 0, 0);
			tex.Apply();
			// Yields once before encoding and writing the file, so the frame completes first.
			yield return 0;

			byte[] bytes = tex.EncodeToPNG();
			File.WriteAllBytes(filePath, bytes);
			
			DestroyImmediate(tex);
			m.sharedMesh.colors = oldC;
			bake=false;
			rtCam.enabled = false;
	}
	
	/// <summary>
	/// Asks the server for the latest version as a dotted string and sets needUpdate if any
	/// component is higher. A longer version string also counts as newer. The current string ends
	/// with '.', so its last component is empty, and int.Parse throws on that empty string if the
	/// comparison reaches that index.
	/// </summary>
	private IEnumerator VersionCheck() {
		WWW www = new WWW(versionURL+"?"+versionNumber);
		yield return www;
		
		latestVersionNumber = www.text;
		
		string[] latestVersion = latestVersionNumber.Split('.');
		string[] currentVersion = versionNumber.Split('.');
		
		for(int i=0;i<Mathf.Min(latestVersion.Length,currentVersion.Length);i++) {
			 if(int.Parse(latestVersion[i])>int.Parse(currentVersion[i]))
			    needUpdate = true;
		}
		if (latestVersion.Length>currentVersion.Length && !needUpdate) 
		    needUpdate = true;
	}
	
	private Texture2D LoadUserTexture(string texPath) {
		if (!File.Exists(texPath))
			return null;
	 	byte[] fileData = File.ReadAllBytes(texPath);
	    Texture2D texLoaded = new Texture2D(4, 4);
	    texLoaded.LoadImage(fileData);

		return texLoaded;
	}
	
	private void ClearFlowMap() {
			// The map is flooded with (.5,.5) in R and G, which is the zero-flow value, with B 0
			// and A 1.
			Color[] flow = new Color[m.mesh.vertices.Length];
		
			for(int i=0;i<flow.Length;i++) {
				flow[i] = new Color(.5f,.5f,0,1);
			}
		
			m.sharedMesh.colors = flow;
	}


	
	/// <summary>
	/// Rewrites the line with the key lhs and keeps all other lines. The buffer holds 10 lines, so
	/// a file with more lines overflows it. A key not already in the file is not added. Unused
	/// slots are null and are written as blank lines.
	/// </summary>
	private void UpdatePrefs(string lhs, string rhs) {
		string[] cachedPref = new string[10];
		
		if (File.Exists(prefsFile)) {	
			StreamReader reader = new StreamReader(prefsFile);
			int count = 0;
			while (!reader.EndOfStream)
			{
				string uLine = reader.ReadLine();
				if (uLine.StartsWith(lhs+"=")) {
					uLine = lhs + "=" + rhs; // This function can get pretty slow with concatenated strings... use non-concatenation op
				}
				
 				cachedPref[count] = uLine;
				count++;
			}
			
			reader.Close();
		}
		
		StreamWriter writer = new StreamWriter(prefsFile);
		foreach (string line in cachedPref) {
			writer.WriteLine(line);
		}
		writer.Close();
	}
	
	// Main use: bake textures to memory
	private void LoadFlowMap(string texPath) {
		Texture2D mapLoaded = LoadUserTexture(texPath);
		
		// Efficiency: do everything in one loop
		if (mapLoaded!=null) {
			// Goal: walk through vertices, get mapped uvs, and get color at the exact coordinates
			Vector3[] verts = m.sharedMesh.vertices;
			Color[] bakedFlow = new Color[verts.Length];

			for(int i = 0;i<verts.Length;i++) {
				Vector3 viewV = m.transform.TransformPoint(verts[i]);
				
				// Normalizing coordinates
				viewV+=(Vector3.right+Vector3.forward)*50;
				// For example, world x = 25 gives (25+50)/100 = .75.
				viewV/=100;

				bakedFlow[i] = mapLoaded.GetPixelBilinear( viewV.x, viewV.z);
				
				// Do post processing if required
				bakedFlow[i].r = flipRChannel ? 1-bakedFlow[i].r : bakedFlow[i].r;
				bakedFlow[i].g = flipGChannel ? 1-bakedFlow[i].g : bakedFlow[i].g;
				bakedFlow[i].b = bakedFlow[i].b;
				bakedFlow[i].a = bakedFlow[i].a;
				
				if (swizzleRGtoRB) {
					float tempG = bakedFlow[i].g;
					float tempB = bakedFlow[i].b;
					bakedFlow[i].g = tempB;
					bakedFlow[i].b = tempG;
				}
			}
			
			m.sharedMesh.colors = bakedFlow;
			Destroy(mapLoaded);
		}
	}
	
	private void OnGUI() {
		EventChecking( Event.current );
		ClampValues();
		
		// The help box moves down when the update banner is shown, because the banner takes up
		// space above it.
		GUILayout.BeginArea(new Rect(250,needUpdate==true?235:140,400,400));
		
		GUILayout.Label ("Quick Help\n"+
						 "\tAlt/Space +\n\t\tLMB: drag view\n\t\tScroll/RMB: zoom"+
						 (!(brush==brushes.Normal) ? "\n\tShift: Toggle " +
						 	(brush==brushes.PinchInflate?"Pinch/Inflate" : brush==brushes.Vortex? "Swirl Clockwise/CCW":string.Empty)
							 : string.Empty)+
						 "\n\tCtrl-Z: Undo\n\tR: Reset view");
		GUILayout.EndArea ();
		
		GUILayout.BeginArea(new Rect(20, 20, 400, Screen.height));

						 
		if (needUpdate && GUILayout.Button("NEW VERSION ("+latestVersionNumber+") AVAILABLE.\n"+
			    	                       "Click to visit page\n\n"+
			    	                       "("+updateURL+")",GUILayout.Height(90))) {
	   		Application.OpenURL(updateURL+"?ref=Update");
		}	
		// FLOW MAP BAKING TOOL
		modeType = modeTypes.FlowMapPaint;
			
		// ** Brush size ** 
		GUILayout.BeginHorizontal();
		GUILayout.Label ("Paint Mode (Key 1,2,3): "+
			(brush==brushes.Normal? "Directional" : 
			brush==brushes.PinchInflate ? "Pinch/Inflate" : "Vortex"));
							 
		// Erase button //
		eraseFlow = GUILayout.Toggle(eraseFlow, "Erase flow mode (X)");
		
		GUILayout.EndHorizontal();
				
		GUILayout.BeginHorizontal();
		GUILayout.Label ("Radius (Key A / MMB) : " + radius.ToString("F2"));
		radius =
			GUILayout.HorizontalSlider (radius,
			                            minBrushRadius, maxBrushRadius,GUILayout.Width(160));

		GUILayout.EndHorizontal();
		
		// ** Brush Strength **
		GUILayout.BeginHorizontal();
		GUILayout.Label ("Strength (Key S/Scroll) : " + (strength*100).ToString("F0")+"%");
		strength =
			GUILayout.HorizontalSlider (strength,
			                            minStrength, maxStrength,GUILayout.Width(160));
		
		
		GUILayout.EndHorizontal();
		
		// for brush radius falloff
		falloff = FalloffPresets.Soft;
		
		// Create and return new flow
		if(GUILayout.Button("Clear flow map (flood fill)",GUILayout.Height(40))) {
			RegisterUndo();
			ClearFlowMap();
		}
		
		GUILayout.BeginHorizontal(GUILayout.Width(200));
		
		previewFlowNormals = GUILayout.Toggle(previewFlowNormals,"Flow Lines (F)");
		previewVertexColors = GUILayout.Toggle(previewVertexColors,"VertColor (C)");

		GUILayout.EndHorizontal();
		
		// ** Always square, no need for this **
			squareBake = true;
		
		if (GUILayout.Button("Toggle Wrap", GUILayout.Height(32),GUILayout.Width(150))) {
			ToggleTiling();
		}
		
		GUILayout.BeginHorizontal();
		flowLineScale = GUILayout.HorizontalSlider (flowLineScale,
			                            1f, 5f,GUILayout.Width(64));
			
		GUILayout.Label ("Flow Line Scale: " + flowLineScale.ToString("F2"));
		GUILayout.EndHorizontal();
		
		// Location of Output Texture
		GUILayout.Label ("Save to:");
		path = GUILayout.TextField (path, GUILayout.MaxWidth(400));
		GUILayout.BeginHorizontal();
		bakedTextureFilename = GUILayout.TextField (bakedTextureFilename);
		GUILayout.Label (".png", GUILayout.Width(25));
		
		GUILayout.EndHorizontal();
		
		// Flip R and G channels
		GUILayout.BeginHorizontal();
		
		flipRChannel = GUILayout.Toggle(flipRChannel,"Flip Red");
		flipGChannel = GUILayout.Toggle(flipGChannel,"Flip Green");
		swizzleRGtoRB = GUILayout.Toggle(swizzleRGtoRB,"Swizzle RG to RB");
		
		GUILayout.EndHorizontal();
		
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Label("Output Texture Size:");
		GUILayout.BeginHorizontal();
		bakeWidth = (int)GUILayout.HorizontalSlider (bakeWidth,8, 12,GUILayout.Width(64));
		bakeHeight = bakeWidth;
		GUILayout.Label ((Mathf.Pow(2,bakeWidth))+"x"+(Mathf.Pow(2,bakeHeight)));
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		// baking texture
		// Ensure that the directory exists
		// also unity's build free does not have the library to encode a jpg from memory
		// needs external dll for that to work (Libjpeg)
		// And, since there's really no difference, PNG is preferable
		if (GUILayout.Button("Bake to Texture", GUILayout.Height(50),GUILayout.Width(120))) {
			if (!bake && Directory.Exists(path)) {
				bake = true;
				StartCoroutine(BakeTexture(path+"/"+bakedTextureFilename +".png"));
				
				UpdatePrefs("bakedTextureFilename", bakedTextureFilename);
				UpdatePrefs("path", path);
				
				Application.OpenURL(path);
			}
		}

		if (GUILayout.Button("Load Flowmap", GUILayout.Height(50),GUILayout.Width(120))) {
			if (!bake && File.Exists(path+"/"+bakedTextureFilename +".png")) {
				LoadFlowMap(path+"/"+bakedTextureFilename +".png");
				
				UpdatePrefs("bakedTextureFilename", bakedTextureFilename);
				UpdatePrefs("path", path);
			}
		}
		
		GUILayout.EndHorizontal();
		
		// *** External Textures ***
		GUILayout.Label ("Custom Texture Path:");
		userTexturePath = GUILayout.TextField (userTexturePath);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical(GUILayout.Width(64));
		GUILayout.Label("UV Tiling:");
		int parsedTiling;
		// Input that does not parse leaves tiling unchanged. ClampValues then holds it to 1..16 on
		// the next GUI pass.
		if (int.TryParse(GUILayout.TextField((tiling).ToString()), out parsedTiling))
			tiling = parsedTiling;
		GUILayout.EndVertical();
		
		
		// Clear automatically labels it as new asset, and uses automatic max size & compression (..)
		if (GUILayout.Button("Load Custom Tiling Texture", GUILayout.Height(50))) {
				Texture2D userTex = LoadUserTexture(userTexturePath);
				
				if (userTex != null) {
					m.renderer.sharedMaterial.mainTexture = userTex;
					oldMat.mainTexture = userTex;
					UpdatePrefs("userTexturePath", userTexturePath);
				}

		}
		GUILayout.EndHorizontal();
		
		GUILayout.Label ("Overlay Texture Path:");
		overlayTexturePath = GUILayout.TextField (overlayTexturePath);
		// Clear automatically labels it as new asset, and uses automatic max size & compression (..)
		if (GUILayout.Button("Load Overlay Texture", GUILayout.Height(50))) {
				Texture2D userTex = LoadUserTexture(overlayTexturePath);
				
				if (userTex != null) {
					overlayObject.renderer.material.mainTexture = userTex;
					UpdatePrefs("overlayTexturePath", overlayTexturePath);
				}
				
				
		}
		
		if (overlayObject.renderer.sharedMaterial.mainTexture != null) {
			GUILayout.Label("Overlay Texture Opacity: " + (overlayAlpha*100).ToString("F2"));
			overlayAlpha = GUILayout.HorizontalSlider(overlayAlpha, 0, 1);
			overlayObject.renderer.material.SetFloat("_Alpha",overlayAlpha);
		}
		
		GUILayout.EndArea();
		
		GUILayout.BeginArea(new Rect(490, 10, 100, 25));
		GUILayout.Box("Zoom: " + ((int)((origCamZoom*100)/camZoom)).ToString()+"%");
		GUILayout.EndArea();
		
		GUILayout.BeginArea(new Rect(20, Screen.height-70, 400, 40));
		GUILayout.BeginHorizontal();
		GUILayout.Label("Flowmap Painter v" + versionNumber + "\nSam Example");
		if (GUILayout.Button("Feedback/Bug Report", GUILayout.Height(32),GUILayout.Width(200))) {
			Application.OpenURL("mailto:support@flowpaint.example?Subject=FlowMap%20Painter%20v" + versionNumber + "%20Feedback/Support");
		}
		
		if (GUILayout.Button("?", GUILayout.Width(32), GUILayout.Height(32))) {
			   string helpManualPath = path;
			   // The first replace strips the last path segment, and the second appends readme.txt
			   // after the final slash or backslash (the default path from Awake uses backslashes).
			   helpManualPath = Regex.Replace(helpManualPath, @"[^/\\]*$", string.Empty);
			   helpManualPath = Regex.Replace(helpManualPath, @"[^/\\]*$", "readme.txt");
			   Application.OpenURL(helpManualPath);
			   Debug.Log(helpManualPath);
			
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
		
		
		if (previewFlowNormals && !pan)
			ShowFlowNormals();
	}
	
	/// <summary>
	/// Draws one GL line per every second vertex, starting at the vertex and pointing along its
	/// normal plus the decoded flow, flattened to a fixed height. It must be called during OnGUI
	/// rendering, after mat.SetPass.
	/// </summary>
	private void ShowFlowNormals() {		
		Vector3[] v = m.mesh.vertices;
		Vector3[] n = m.mesh.normals;
		Color[] flow = m.sharedMesh.colors;
		
		GL.PushMatrix();
		mat.SetPass( 0 );
		GL.Begin( GL.LINES );
		
		for ( int i = 0 ; i < v.Length ; i+=2 ) {
			Vector3 vertexPos = m.transform.TransformPoint(v[i]);
			Vector3 norm = m.transform.TransformDirection(n[i]);
			
			// Decodes color to direction, so (.5,.5) gives zero and (1,.5) gives +X.
			Vector3 flowPush = new Vector3(flow[i].r, 0, flow[i].g)*2 - Vector3.one;
			flowPush*=flowLineScale;
			norm+=flowPush;
			
			norm*=flowLineScale;
			norm.y = flowLineHeight;
			
		
			GL.Color( new Color(1, 1, 1, .25f) );
			GL.Vertex( vertexPos );
			GL.Vertex( vertexPos + norm );
		}
		
		GL.End();
		GL.PopMatrix();
	}
	
	
	private void HighlightVertices( Vector3 pos, Vector3 n, float strength, float brushRadius ) {
	}
	
	/// <summary>
	/// Blends every vertex within brushRadius of pos (world space) toward a target flow. R and G
	/// hold the flow direction mapped from [-1,1] to [0,1], so 0.5 means no flow; B and A are
	/// carried through unchanged. Reads and writes the whole color array once per call, so its cost
	/// grows with vertex count, not brush size.
	/// </summary>
	private void PaintVertices(Vector3 pos, Vector3 n, float strength, float brushRadius) {
		Vector3[] v = m.mesh.vertices;
		Color[] flow = m.sharedMesh.colors;
		
		float sqrR = brushRadius*brushRadius;
		
		for (int i=0;i<v.Length;i++) {
			
			Vector3 vertexPos = m.transform.TransformPoint(v[i]);
			
			float sqrMag = (vertexPos - pos).sqrMagnitude;

			if (sqrMag <= sqrR) {
				
				float dist = Mathf.Sqrt(sqrMag);

				// Normalized distance, 0 at the centre and 1 at the rim. It is the input to the
				// falloff curve, which is only defined on [0,1].
				float falloffMask = dist / brushRadius;
				
				// This is the strength due to the direction of the painting
				float presetStrength = 1;
				
				
				// The final strength coefficient
				// Calculate strength for flow mapping
				// The falloff mask is an approximation
				float str = presetStrength  * Mathf.Clamp01(falloff.Evaluate(falloffMask)) * (strength);
				
				if (eraseFlow) {
					// The erase step runs twice: this whole-color lerp already pulls R and G
					// toward .5, and the two lines below pull them a second time. The effective
					// erase per call is therefore 1-(1-str)^2, which is .4375 for str .25.
					flow[i] = Color.Lerp(flow[i], new Color(.5f,.5f,flow[i].b,flow[i].a), str);
					
					flow[i].r = Mathf.Lerp(flow[i].r, .5f, str);
					flow[i].g = Mathf.Lerp(flow[i].g, .5f, str);
					flow[i].b = flow[i].b;
					
				} else {
				Vector3 newFlow = Vector3.zero;
				
				switch(brush) {
					case brushes.Normal:
						// avg was already remapped to [0,1] in Update, so it can be used directly
						// as a target color.
						flow[i].r = Mathf.Lerp(flow[i].r, avg.x, str);
						flow[i].g = Mathf.Lerp(flow[i].g, avg.z, str);
						flow[i].b = flow[i].b;
					break;
					case brushes.PinchInflate:
						if (pinch) {
							// Shift (pinch) points the vector toward the brush centre, otherwise
							// away from it. Dividing by the radius keeps its length within 0..1
							// inside the brush.
							newFlow = (pos-vertexPos)/brushRadius;
						} else {
							newFlow = (vertexPos-pos)/brushRadius;
						}
						
						// This is a cosine bell, 1 at the centre and 0 at the rim, doubled and
						// scaled by strength. At the centre with strength .25 the factor is .5.
						// The vector length is 0 at the centre, though, so the push is greatest
						// partway out.
						newFlow *= (Mathf.Cos((dist/brushRadius)*Mathf.PI)*.5f+.5f)*2*strength;
						
						// The result is not clamped, so an x above 1 gives a target above 1. Mesh
						// colors are stored as floats and keep that value until the bake.
						flow[i].r = Mathf.Lerp(flow[i].r, newFlow.x*.5f+.5f, str);
						flow[i].g = Mathf.Lerp(flow[i].g, newFlow.z*.5f+.5f, str);
						flow[i].b = flow[i].b;
					break;
					
					case brushes.Vortex:
						if (pinch) {
							newFlow = (pos-vertexPos)/brushRadius;
						} else {
							newFlow = (vertexPos-pos)/brushRadius;
						}
						
						newFlow *= (Mathf.Cos((dist/brushRadius)*Mathf.PI)*.5f+.5f)*2*strength;
						
						// Swapping the axes and negating x rotates the radial vector 90 degrees,
						// which turns a pinch into a swirl. Shift flips the sign and so the
						// direction of rotation.
						flow[i].r = Mathf.Lerp(flow[i].r, newFlow.z*.5f+.5f, str);
						flow[i].g = Mathf.Lerp(flow[i].g, -newFlow.x*.5f+.5f, str);
						flow[i].b = flow[i].b;
					break;
				}
				}
			}
		}

		m.sharedMesh.colors = flow;	
		// lastPos is written here and on mouse-down, but nothing reads it.
		lastPos = pos;
	}
	
	private void GlobalHotkeys(Event e) {
		// Handle hotkeys that don't depend on selection should go here.
	}
	
	/// <summary>
	/// Handles IMGUI events: middle mouse button for radius, right mouse button or scroll for
	/// strength, the Shift state for pinch, and Ctrl+Z for undo. When adjustBrush is set, the brush
	/// is frozen at oldMousePos while mouse motion changes the value.
	/// </summary>
	private void EventChecking(Event e) {
		
		// Store current pressure
		pressure = e.pressure;
		
		if (e.isMouse || e.type==EventType.ScrollWheel) {
			
			if (!e.alt && !pan) {
				if (e.type == EventType.MouseDown) {
					if (e.button == 2 && !adjustBrush) {
						adjustBrush = true;
						oldMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
					} 
					
					if (e.button == 1 && !adjustStrength) {
							adjustBrush = true;
							adjustStrength = true;
							oldMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
					}
				} else if (e.type == EventType.MouseUp) {
					if (e.button==2 || e.button==1) {
						adjustStrength = false;
						adjustBrush = false;
					}
				} else if(e.type==EventType.ScrollWheel) {
					// Changed BACK to scroll to up increase, down decrease
					// Since user feedback says that it is more intuitive this way
						strength = Mathf.Clamp(strength - e.delta.y/100, .01f, 1);
				}
			}
		}

		if (adjustBrush) {
			// revert back to previous mouse pos
			mousePos = oldMousePos;
			
			// Update brush radius
			if (adjustStrength) {
				strength+=(((mouseDelta.y/Screen.height)+(mouseDelta.x/Screen.width)));
			} else if (adjustFlow) {
				airBrushFlow+=((mouseDelta.y/Screen.height)+(mouseDelta.x/Screen.width));
			} else {
				// Made linear falloff
				radius+=(((mouseDelta.y/Screen.height)+(mouseDelta.x/Screen.width)))*radius*brushSizeMod;
			}
			// mouseDelta is per frame and OnGUI runs for several events a frame, so apply it once
			mouseDelta = Vector2.zero;
  		} else {
  			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
  		}
		
		if ( pieMenuColor ) {
		}
		
		if (e.shift)
			pinch = true;
		else
			pinch = false;
		
		
		if (e.control) {
			if ( e.type == EventType.KeyDown && e.keyCode == KeyCode.Z )
				PerformUndo();

			if ( e.type == EventType.KeyDown && e.keyCode == KeyCode.Y )
				PerformRedo();
		}
	}

	protected Vector3 ScreenToWorld( Vector3 pos ) {
		return Camera.main.ScreenToWorldPoint( pos );
	}
	
	protected Vector3 ViewToWorld( Vector3 pos ) {
		return Camera.main.ViewportToWorldPoint( pos );
	}
	
	// Color picker for the lazy who can't be bothered to type it out
	private void EyeDropper() {
		
	}
}
