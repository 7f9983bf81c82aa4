/*
 * Third-person follow camera. Each LateUpdate eases distance, smoothing, field of view and angle
 * toward fixed values, places the camera by the target's yaw at a height set by the player's
 * pitch, pulls it in front of walls, then lerps toward that spot. Non-local copies untag their
 * first child, and the local copy detaches after 0.2 s.
 */
using UnityEngine;
using System.Collections;

public class SmoothFollowClip : MonoBehaviour
{
	[Header ("Camera Properties")]
	public float DistanceAway;
	public float distAway;
	public float DistanceUp;
	public float smooth;
	[Header ("Player to follow")]
	public Transform target;
	public Transform faceTo;
	[Header ("Layer(s) to include")]
	public LayerMask CamOcclusion;	
	RaycastHit hit;
	float cameraPan;
	public float offsetAngle = 45;
	Vector3 camPosition;
	private Vector3 camMask;
	private Vector3 followMask;
	private float rotateAround = 70;
	private float cameraHeight = 55;

	public bool direct = false;

	private float smFloat;
	public Camera cam;
	public PlayerControl playerControl;
	void Dirr()
	{
		StartCoroutine("DirectIt");
	}

	void Start ()
	{
		if(playerControl.isLocalPlayer)
		{
			Invoke("Assign",0.2f);
		}
		else
		{
			transform.GetChild(0).tag = "Untagged";
		}
	}
	void Assign()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		playerControl = player.GetComponent<PlayerControl>();
		transform.parent = null;
	}
	/// <summary>
	/// Reads distAway before easing it, so distance lags by one frame. For height, a pitch of 38
	/// gives -1.5.
	/// </summary>
	void LateLateUpdate ()
	{
		DistanceAway = distAway;
		float slideY = playerControl.slideY;
		DistanceUp = slideY/38 - 2.5f;
		smooth = Mathf.Lerp(smooth,4,10*Time.deltaTime);
		distAway = Mathf.Lerp(distAway,2,5 * Time.deltaTime);
		cam.fieldOfView = Mathf.Lerp(cam.fieldOfView,61,2*Time.deltaTime);
		offsetAngle = Mathf.Lerp(offsetAngle,55,15 * Time.deltaTime);
		rotateAround = target.eulerAngles.y - offsetAngle;
	}

	void LateUpdate ()
	{
		if (target != null) 
		{
			LateLateUpdate();
			Vector3 follow = new Vector3 (target.position.x, target.position.y + 2, target.position.z);
			Quaternion rotation = Quaternion.Euler (cameraHeight, rotateAround, cameraPan);
			// The offset runs along the rotated (1,1,1) vector, not along forward.
			Vector3 direction = rotation * Vector3.one;
			camPosition = follow + ((Vector3.up * DistanceUp) - (direction * DistanceAway));
			camMask = camPosition;
			occludeRay (ref follow);
			smoothCamMethod ();
		}
	}

	void smoothCamMethod ()
	{
		transform.position = Vector3.Lerp (transform.position, camPosition, Time.deltaTime * smooth);
		// Once DirectIt sets direct, the camera looks at faceTo and stops its coroutines every
		// frame.
		if(!direct)
		{
			transform.rotation = Quaternion.Lerp (transform.rotation, target.rotation, Time.deltaTime * smooth);		
		}
		else
		{
			transform.LookAt(faceTo);		
			StopAllCoroutines();
		}

	}

	void occludeRay (ref Vector3 targetFollow)
	{

		RaycastHit wallHit;
		// On a hit, only x and z move, to the hit point plus 0.5 along the normal. Height is kept.
		if (Physics.Linecast (targetFollow, camMask, out wallHit, CamOcclusion)) {

			camPosition = new Vector3 (wallHit.point.x + wallHit.normal.x * 0.5f, camPosition.y, wallHit.point.z + wallHit.normal.z * 0.5f);
		}
	}
	IEnumerator DirectIt()
	{
		yield return new WaitForSeconds(1f);
		direct = true;
		print("direct ENABLED");
	}
}
