using UnityEngine;

/// <summary>
/// The flight in play; airports count from 1.
/// </summary>
[System.Serializable]
public class Game : MonoBehaviour
{
	public static bool lastPlaneLocation;
	public static int takeoffAirport = 1;
	public static int destinationAirport = 2;
}
