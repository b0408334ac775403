using UnityEngine;

/// <summary>
/// A map's overhead camera position; the map's airport labels are its children.
/// </summary>
[System.Serializable]
public class CameraSettings : MonoBehaviour
{
	public float x;
	public float y;
	public float z;
}
