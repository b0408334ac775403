using UnityEngine;

/// <summary>
/// The follow camera's place behind the plane.
/// </summary>
[System.Serializable]
public class PlaneFollow : MonoBehaviour
{
	public float height;
	public float distance;
}
