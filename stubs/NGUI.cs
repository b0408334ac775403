// Stand-in for the NGUI interface kit: a label prints its text when it changes, a slider holds its
// value, a texture its image, and a button takes taps while it is enabled.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	string shown;
	public int depth;

	public string text
	{
		get { return shown; }
		set
		{
			if(shown != value) Console.WriteLine(name + ": " + value);
			shown = value;
		}
	}
}

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

public class UIButton : MonoBehaviour { }
