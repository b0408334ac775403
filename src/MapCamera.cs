/*
 * Builds a 2D map overlay for the target: it places this camera from CameraSettings, projects the
 * target, the destination airport and every airport label into GUI space, and uses Vectrosity to
 * draw an arrow to the destination and a spline along the target's recorded path. LateUpdate does
 * all the projection and drawing, but only while lineComputed is false. SetPosition (when the
 * camera actually moves), OnEnable and MissionChanged clear that flag, so the overlay is rebuilt
 * once on the next frame. OnEnable saves the fog setting and turns fog off. OnDisable restores
 * fog, destroys both lines and hides the icons and labels.
 */
using UnityEngine;
using Vectrosity;

public class MapCamera : MonoBehaviour
{
	public Material arrowLineMaterial;
	public Material pathLineMaterial;
	public Texture2D frontTex;
	public float lineStartMod = 0.045f;
	public int lineSmoothnessMultiplier = 5;
	public UILabel missionSelectTitle;
	bool fog;
	float fogDensity;
	bool lineComputed;
	UILabel raisedLabel;
	public float shadowOffset = 0.006f;
	public int yAngleOffset = -90;
	public Camera guiCam;
	public GameObject mapIconPlane;
	public GameObject mapIconPlaneShadow;
	public GameObject mapIconDestination;
	public Transform destinationAirport;
	public Transform takeoffAirport;
	public float mapDistance = 30;
	public Camera followCamera;
	public Settings settings;
	
	private float distance;
	private float curDistance;
	private float height;
	private bool alwaysTrue = true;
	private Vector2 downPosition;
	private Vector3 origRot;
	private Rect touchZone;
	private bool dragging;
	
	private float rotDelta;
	private float rotDeltaCurrent;
	private float xMin = 48.5f;

	private PlaneMovement planeMovement;
	
	public bool allowPositioning;
	
	public VectorLine arrowLine;
	public VectorLine pathLine;

	private float rotDeltaVert;
	private float rotDeltaVertCurrent;
	
	public float touchMargin = 0.25f;
	public bool hideArrow = false;
	
	public Transform[] airportTransforms;
	public UILabel[] airportLabels;
	public float[] airportLabelOffsets;
	public Camera nguiCamera;

	public float labelOffset = 0;
	public CameraSettings cameraSettings;
	public Camera cam;

	public void SetPosition()
	{
		// cam and cameraSettings are looked up only while cam is unassigned. If no
		// "CameraSettings" object exists, cameraSettings keeps its inspector value, and the next
		// line reads it.
		if(!cam)
		{
			cam = (Camera) GetComponent(typeof(Camera));
			GameObject go = GameObject.Find ("CameraSettings");
			if(go) cameraSettings = (CameraSettings) go.GetComponent(typeof(CameraSettings));
		}

		Vector3 origPos = transform.position;
		transform.position = new Vector3(cameraSettings.x, cameraSettings.y, cameraSettings.z);

		// Only a real move invalidates the projected screen positions, so an unchanged position
		// leaves the overlay as it is.
		if(origPos != transform.position) lineComputed = false;

		// The clip range runs from 20000 below to 30000 above the camera's height. For example, y
		// = 25000 gives near 5000 and far 55000.
		cam.nearClipPlane = transform.position.y-20000;
		cam.farClipPlane = transform.position.y+30000;
	}
	
	public void Start()
	{
		SetPosition();

		airportTransforms = new Transform[settings.airports.Length];
		// Array index i maps to the object named for airport number i+1. The array length follows
		// settings.airports.
		for(int i=0;i<airportTransforms.Length;i++) airportTransforms[i] = GameObject.Find("Airport" + (i+1) + "FinishPoint").transform;
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		float touchZoneWidthX = Screen.width * touchMargin;
		float touchZoneWidthY = Screen.height * touchMargin;
		// For example, a 1000×800 screen with touchMargin 0.25 gives Rect(250, 200, 750, 600).
		touchZone = new Rect(touchZoneWidthX, touchZoneWidthY, screenWidth-touchZoneWidthX, screenHeight-touchZoneWidthY);
		rotDelta = 233;
		rotDeltaVert = xMin;

		// Both Vectrosity cameras are this map camera. The canvas sits 10 units past the near clip
		// plane so the lines fall inside the visible range.
		VectorLine.SetCamera3D(cam);
		VectorLine.SetCanvasCamera(cam);
		VectorLine.canvas.planeDistance = cam.nearClipPlane+10;

		// Game.takeoffAirport and Game.destinationAirport are 1-based numbers, matching the names
		// built in the loop above.
		takeoffAirport = GameObject.Find("Airport" + Game.takeoffAirport + "FinishPoint").transform;
		destinationAirport = GameObject.Find("Airport" + Game.destinationAirport + "FinishPoint").transform;

		// Replaces the inspector value with the camera's own yaw in whole degrees. The plane
		// icon's rotation is measured against this value.
		yAngleOffset = (int)this.transform.eulerAngles.y;
	}
	
	public void HideArrow()
	{
		hideArrow = true;
	}
	
	public void LateUpdate ()
	{
		if(!lineComputed)
		{
			// Set first, so this rebuild runs once until something clears the flag again.
			lineComputed = true;

			Camera thisCam = (Camera) GetComponent(typeof(Camera));

			// The target goes from world space to this camera's 0..1 viewport, then out to
			// guiCam's world space. The icon then sits over the target, with z forced to 0.
			Vector3 scrPos = thisCam.WorldToViewportPoint(settings.target.position);
			scrPos = guiCam.ViewportToWorldPoint(scrPos);
			
			mapIconPlane.transform.position = new Vector3(scrPos.x, scrPos.y, 0);

			//rotate icon
			float zAngle = -settings.target.eulerAngles.y + yAngleOffset;
			mapIconPlane.transform.eulerAngles = new Vector3(
				mapIconPlane.transform.eulerAngles.x,
				mapIconPlane.transform.eulerAngles.y,
				zAngle);

			mapIconPlaneShadow.transform.position = mapIconPlane.transform.position;

			//rotate shadow
			float zAngle2 = mapIconPlane.transform.eulerAngles.z;
			mapIconPlaneShadow.transform.eulerAngles = new Vector3(
				mapIconPlaneShadow.transform.eulerAngles.x,
				mapIconPlaneShadow.transform.eulerAngles.y,
				zAngle2);

			mapIconPlaneShadow.transform.position = new Vector3(
				mapIconPlaneShadow.transform.position.x+shadowOffset,
				mapIconPlaneShadow.transform.position.y-shadowOffset,
				mapIconPlaneShadow.transform.position.z
			);

			//position destination icon
			scrPos = thisCam.WorldToViewportPoint(destinationAirport.position);
			scrPos = guiCam.ViewportToWorldPoint(scrPos);
			mapIconDestination.transform.position = new Vector3(scrPos.x, scrPos.y, 0);

			bool useOldMap=false;
			// "islands" is also the default when no map option is saved.
			string map = PlayerPrefs.GetString("optionmap", "islands");
			
			if(map.Equals("islands"))
			{
				useOldMap = true;
			}

			//NGUI LABELS

			int i = 0;
			// A new array is built on each rebuild. An entry stays null when its label object is
			// not found.
			airportLabels = new UILabel[settings.airports.Length];

			if(cameraSettings)
			{
				// GameObject.Find only returns active objects. Activating these children first
				// lets the lookups below reach any labels among them.
				for(int j=0;j<cameraSettings.gameObject.transform.childCount;j++)cameraSettings.gameObject.transform.GetChild(j).gameObject.SetActive(true);

			}

			// The label raised by the last pass drops back first, so only the destination stays raised.
			if(raisedLabel != null) raisedLabel.depth = raisedLabel.depth - 1;
			raisedLabel = null;

			for(i=0;i<airportTransforms.Length;i++)
			{
				GameObject go = GameObject.Find("AirportLabel" + (i+1));

				if(go)
				{
					go.SetActive(true);
					airportLabels[i] =
						(UILabel) go.GetComponent(typeof(UILabel));
				}

				Transform circle = null;

				// The label's marker is its single child, used only when the label has exactly one
				// child.
				if( go && go.transform.childCount == 1 ) circle = go.transform.GetChild(0);

				if(airportLabels[i] == null) continue;

				float offset = 0;

				// The destination label gets the extra labelOffset and one more depth so it draws
				// above the others. raisedLabel remembers it so the next pass can undo the raise.
				if(i == Game.destinationAirport-1)
				{
					offset = labelOffset;

					airportLabels[i].depth = airportLabels[i].depth + 1;
					raisedLabel = airportLabels[i];
				}

				//old map

				if(useOldMap)
				{
					// On the islands map, each airport uses its own offset, so airportLabelOffsets
					// needs an entry for every airport. Other maps use a flat 0.05.
					offset += airportLabelOffsets[i];
				}
				else
				{
					offset += 0.05f;
				}

				scrPos = thisCam.WorldToViewportPoint(airportTransforms[i].position);
				// Labels are projected through nguiCamera, not guiCam.
				scrPos = nguiCamera.ViewportToWorldPoint(scrPos);

				airportLabels[i].transform.position = new Vector3(scrPos.x, scrPos.y + offset, 0);
				// The marker ignores the label offset and sits 0.005 below the airport's own
				// projected point.
				if(circle) circle.position = new Vector3(scrPos.x, scrPos.y-0.005f, 0);

				airportLabels[i].gameObject.SetActive(true);
			}

			//ARROW

			Vector3 scrPos1 = thisCam.WorldToViewportPoint(settings.target.position);
			Vector3 scrPos2 = thisCam.WorldToViewportPoint(destinationAirport.position);
			if(!hideArrow)
			{

				float centerX = Screen.width/2.0f;
			
				//Arrow line
				Vector2[] points = new Vector2[]
				{
					new Vector2(Screen.width*(scrPos1.x), Screen.height*(scrPos1.y)),
					new Vector2(Screen.width*(scrPos2.x), Screen.height*(scrPos2.y))
				};
			
				if(arrowLine != null) VectorLine.Destroy(ref arrowLine);

				// The width scales with screen size. For example, a 1920-wide screen gives centerX
				// 960 and a width of 15.36.
				arrowLine = new VectorLine("ArrowLine", points, arrowLineMaterial, centerX*0.016f, LineType.Continuous);

				// The two-point line is resampled at 0, 0.88, 0.9 and 0.98 of its length, which
				// gives three segments. Resize must follow the change in point count before widths
				// can be set.
				Vector2 p0 = arrowLine.GetPoint01(0f);
				Vector2 p1 = arrowLine.GetPoint01(0.88f);
				Vector2 p2 = arrowLine.GetPoint01(0.9f);
				Vector2 p3 = arrowLine.GetPoint01(0.98f);
				arrowLine.points2.Clear();
				arrowLine.points2.Add(p0);
				arrowLine.points2.Add(p1);
				arrowLine.points2.Add(p2);
				arrowLine.points2.Add(p3);
				arrowLine.Resize(); // This resizes the default width list to match the number of points/segments
				
				// The three widths go to the three segments (full width, a quarter of it, then 1),
				// and smoothWidth blends between them.
				float[] widths = { arrowLine.lineWidth, arrowLine.lineWidth*0.25f, 1 };
				arrowLine.smoothWidth = true;

				arrowLine.SetWidths (widths);
			
				bool drawArrow = true;
			
				// The arrow is not drawn when its start point, the target, is off screen. The line
				// object still exists until the next rebuild or OnDisable.
				if(p0.x < 0 || p0.x > Screen.width || p0.y < 0 || p0.y > Screen.height) drawArrow = false;
			
				if(drawArrow) arrowLine.Draw();
				
			}
			
			/*
			 * TARGET PATH LINE
			 * */
			
			if(settings.pathLocsCount > 1)
			{

				float centerX = Screen.width/2.0f;
				
				//Path line
				Vector2[] points = new Vector2[settings.pathLocsCount+1];
				
				int pInt = 0;
				
				if(settings.pathLocsCycled)
				{
					// Once the buffer has wrapped, reading starts just after pathLocsAt and wraps
					// to 0. For example, with a length of 5, pathLocsAt 2 and count 5, the order
					// is 3, 4, 0, 1, 2.
					pInt = settings.pathLocsAt+1;
				}
				
				for(i=0;i<settings.pathLocsCount;i++)
				{
					if(pInt >= settings.pathLocs.Length) pInt = 0;
				
					Vector3 pVect = thisCam.WorldToViewportPoint(settings.pathLocs[pInt]);
					pInt++;
					points[i] = new Vector2(Screen.width*(pVect.x), Screen.height*(pVect.y));
				}
				
				//Add the plane offset to the end of the line
				points[points.Length-1] = new Vector2(Screen.width*(scrPos1.x), Screen.height*(scrPos1.y));
				
				// The previous path is destroyed first, as the arrow is.
				if(pathLine != null) VectorLine.Destroy(ref pathLine);

				// For example, with pathLocsCount 4 there are 5 points. With a multiplier of 5,
				// the spline has 25 segments, which is why the buffer holds 26 points.
				pathLine = new VectorLine("PathLine", new Vector2[points.Length*lineSmoothnessMultiplier + 1], pathLineMaterial, centerX*0.006f, LineType.Continuous);
				pathLine.MakeSpline(points, points.Length*lineSmoothnessMultiplier);
				pathLine.Draw();
				
			}
		}
	}
	
	public void OnEnable ()
	{
		SetPosition();

		// The plane's movement component and the follow camera's height and distance are captured
		// each time the map is enabled.
		planeMovement = (PlaneMovement) settings.target.GetComponent(typeof(PlaneMovement));

		PlaneFollow pf = (PlaneFollow) followCamera.GetComponent("PlaneFollow");
		height = pf.height;
		distance = pf.distance;

		lineComputed = false;
		mapIconPlane.SetActive(true);
		mapIconPlaneShadow.SetActive(true);
		if(mapIconDestination != null) mapIconDestination.SetActive(true);

		// The current fog setting is kept so OnDisable can restore it.
		fog = RenderSettings.fog;
		if(fog) RenderSettings.fog = false;
	}
	
	public void MissionChanged()
	{
		lineComputed = false;
		// The airports are looked up again for the new mission, and clearing lineComputed redraws
		// the overlay on the next LateUpdate.
		takeoffAirport = GameObject.Find("Airport" + Game.takeoffAirport + "FinishPoint").transform;
		destinationAirport = GameObject.Find("Airport" + Game.destinationAirport + "FinishPoint").transform;
	}

	public void OnDisable ()
	{
		RenderSettings.fog = fog;

		// Both lines are destroyed here, as LateUpdate does before it makes a new one.
		VectorLine.Destroy(ref arrowLine);
		VectorLine.Destroy(ref pathLine);
		
		arrowLine = null;
		
		if(mapIconPlane != null) mapIconPlane.SetActive(false);
		if(mapIconPlaneShadow != null) mapIconPlaneShadow.SetActive(false);
		if(mapIconDestination != null) mapIconDestination.SetActive(false);

		for(int i=0;i<airportLabels.Length;i++)
		{
			if(airportLabels[i] == null) continue;

			airportLabels[i].gameObject.SetActive(false);
		}
	}
}
