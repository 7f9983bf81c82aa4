/*
 * Per frame, it advances a timer that enables the animator after 4.5 seconds and starts a
 * two-stage white fade after goWhiteAfter seconds. Escape turns shadows on, and the camera can
 * copy another camera's field of view.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
	public int goWhiteAfter;

	public Animator anim;
	float timer;
	public float speed;
	public GUITexture white;
	public GUITexture white2;
	public bool copyFOV;
	public Camera camF;
	public bool shadow;

	void Start()
	{
		shadow = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (timer > 4.5f)
		{
			anim.enabled = true;
		}

		// Nothing here sets shadow back to false after Start.
		if (Input.GetKeyDown ("escape"))
		{
			shadow = true;
		}

		if (shadow == false) 
		{
			QualitySettings.shadowDistance = 0;
		}
		else 
		{
			QualitySettings.shadowDistance = 20;
		}

		timer += Time.deltaTime;
		if (timer > goWhiteAfter)
		{
			Color colorAlpha = white2.color;
			// Alpha grows by speed per frame, not per second; with speed 0.01 it passes 0.5 after
			// about 50 frames.
			colorAlpha.a += speed;
			white2.color = colorAlpha;
		}
		if (copyFOV == true)
		{
			GetComponent<Camera> ().fieldOfView = camF.fieldOfView;
		}

		// The second fade starts only once white2 is over half opaque.
		if (white2.color.a > 0.5f)
		{
			Color colorAlpha = white.color;
			colorAlpha.a += speed;
			white.color = colorAlpha;
		}
	}
}
