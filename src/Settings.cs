using UnityEngine;

/// <summary>
/// The flight's airports and plane (target), and the path flown: target's position every
/// pathInterval seconds of game time, in a ring buffer. pathLocsAt is the newest sample; when the
/// buffer is full it wraps and pathLocsCycled is set.
/// </summary>
[System.Serializable]
public class Settings : MonoBehaviour
{
	public Transform[] airports;
	public Transform target;

	public float pathInterval = 1;
	public Vector3[] pathLocs = new Vector3[60];
	public int pathLocsAt;
	public int pathLocsCount;
	public bool pathLocsCycled;
	float nextPathTime;

	public void Update()
	{
		if(Time.time < nextPathTime) return;
		nextPathTime = Time.time + pathInterval;

		if(pathLocsCount > 0) pathLocsAt++;
		if(pathLocsAt == pathLocs.Length)
		{
			pathLocsAt = 0;
			pathLocsCycled = true;
		}
		pathLocs[pathLocsAt] = target.position;
		if(pathLocsCount < pathLocs.Length) pathLocsCount++;
	}
}
