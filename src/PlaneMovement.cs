using UnityEngine;

/// <summary>
/// Marks the plane that the player flies.
/// </summary>
[System.Serializable]
public class PlaneMovement : MonoBehaviour
{
}
