/*
 * Checks what MapCamera draws over the map: the plane icon and its shadow, airport labels, the
 * arrow to the destination and the flown path. Fly loads MenuMapLoader, keeps the MapCamera and
 * Settings, waits a second and then feeds input lines, so every test starts from a running map.
 * Lines are read back from the VectorLine printout: Draw prints the name, the points and the
 * segment widths, and Destroy prints "removed".
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The islands map: the map camera at (0, 5000, 0) looks down over 4000 units each way, so a world
// point (x, z) is at (x / 4000, z / 4000) for the GUI camera and (640 + 0.09 x, 360 + 0.09 z) on
// screen.
public class MapCameraTests : GameTest
{
	MapCamera map;
	Settings flight;

	void Fly(params string[] lines)
	{
		Load("MenuMapLoader");
		map = Get<MapCamera>("MapCamera");
		flight = Get<Settings>("Settings");
		// With a zero interval, as the path tests below show, every Plane position input adds a
		// point to the path.
		flight.pathInterval = 0;
		Tap("wait 1");
		Tap(lines);
	}

	string LastLine(string start)
	{
		// Each redraw prints a new line, so the last one with the prefix is the current state.
		return Output.Split('\n').Last(line => line.StartsWith(start));
	}

	[Fact]
	public void EnablingPlacesTheCameraAndDisablingRestoresTheView()
	{
		Fly("MapCamera MissionChanged");
		Assert.True(map.transform.position == new Vector3(0, 5000, 0));
		Assert.Equal(-15000, map.cam.nearClipPlane);
		Assert.Equal(35000, map.cam.farClipPlane);
		Assert.False(RenderSettings.fog);
		// Turning the camera off restores fog, removes the icons and labels, and destroys both
		// lines in the order arrow then path.
		Tap("MapCamera enabled false");
		Assert.True(RenderSettings.fog);
		Assert.False(Shown("MapIconPlane") || Shown("AirportLabel1"));
		Assert.Contains("ArrowLine removed\nPathLine removed", Output);
	}

	[Fact]
	public void IconsAndLabelsStandAtTheirScreenPoints()
	{
		// World (1000, 2000) maps to GUI (0.25, 0.5). A yaw of 30 degrees gives the icon a z angle
		// of -30, and the shadow sits 0.006 right of and below the icon.
		Fly("Plane position 1000,100,2000", "Plane eulerAngles 0,30,0", "MapCamera MissionChanged");
		Assert.Equal(0.25f, map.mapIconPlane.transform.position.x, 3);
		Assert.Equal(0.5f, map.mapIconPlane.transform.position.y, 3);
		Assert.Equal(-30, map.mapIconPlane.transform.eulerAngles.z, 3);
		Assert.Equal(0.256f, map.mapIconPlaneShadow.transform.position.x, 3);
		Assert.Equal(0.494f, map.mapIconPlaneShadow.transform.position.y, 3);
		Assert.Equal(0.75f, map.mapIconDestination.transform.position.x, 3);
		UILabel destination = Get<UILabel>("AirportLabel2"), last = Get<UILabel>("AirportLabel3");
		Assert.Equal(0.52f, destination.transform.position.y, 3);
		Assert.Equal(0.915f, last.transform.position.y, 3);
		// The destination's label is drawn above the other labels.
		Assert.True(destination.depth > last.depth);

		PlayerPrefs.SetString("optionmap", "ny");
		// After a second load with optionmap set to ny, airport 3 moves from 0.915 to 0.925, so
		// label places depend on the saved map.
		Fly();
		Assert.Equal(0.925f, Get<UILabel>("AirportLabel3").transform.position.y, 3);
	}

	[Fact]
	public void ArrowPointsToTheDestinationOnlyWhileThePlaneIsOnScreenAndNotHidden()
	{
		Fly("Plane position 1000,100,2000", "MapCamera MissionChanged");
		// The plane at world (1000, 2000) is screen (640 + 90, 360 + 180) = (730, 540). The arrow
		// runs right from there in three segments that narrow from 10.24 to 1.00.
		Assert.Equal("ArrowLine: (730.0, 540.0) (888.4, 540.0) (892.0, 540.0) (906.4, 540.0) widths 10.24 2.56 1.00", LastLine("ArrowLine"));
		int drawn = Output.Split('\n').Count(line => line.StartsWith("ArrowLine:"));
		// x 9000 lies beyond the 4000 units the map covers, and HideArrow blocks drawing even with
		// the plane back at the centre. Neither case may print another ArrowLine.
		Tap("Plane position 9000,100,0", "MapCamera MissionChanged", "Plane position 0,0,0", "MapCamera HideArrow", "MapCamera MissionChanged");
		Assert.Equal(drawn, Output.Split('\n').Count(line => line.StartsWith("ArrowLine:")));
	}

	[Fact]
	public void PathIsASplineThroughTheFlownPlacesEndingAtThePlaneAndIsRedrawnOnMissionChange()
	{
		// Airports are numbered from 1, so destination 3 is airports[2].
		Fly("Plane position 1000,0,0", "Plane position 2000,0,0", "MapCamera MissionChanged", "Game destinationAirport 3", "MapCamera MissionChanged");
		Assert.Equal(map.destinationAirport, flight.airports[2]);
		string path = LastLine("PathLine");
		// The path runs from the screen centre to (820, 360), which is world x 2000, where the
		// plane is now.
		Assert.StartsWith("PathLine: (640.0, 360.0) ", path);
		Assert.Contains(" (820.0, 360.0) widths", path);
		// Only the second MissionChanged replaces an existing path, so exactly one removal is
		// printed.
		Assert.Equal(1, Output.Split('\n').Count(line => line == "PathLine removed"));
	}

	[Fact]
	public void PathStartsAtTheOldestPlaceOnceTheRecordWraps()
	{
		Fly();
		// A three-slot record is filled with four positions, so it must wrap.
		flight.pathLocs = new Vector3[3];
		flight.pathLocsCount = flight.pathLocsAt = 0;
		Tap("Plane position 0,0,0", "Plane position 1000,0,0", "Plane position 2000,0,0", "Plane position 3000,0,0", "MapCamera MissionChanged");
		Assert.True(flight.pathLocsCycled);
		// After the wrap the path begins at world x 2000 and not at the first position given.
		Assert.StartsWith("PathLine: (820.0, 360.0) ", LastLine("PathLine"));
	}
}
