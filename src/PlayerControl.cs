/*
 * Drives a networked character. The local player's Update reads input, eases it, moves the
 * CharacterController and turns by touch or mouse, then sends state to the server through
 * commands, which relay it to other clients by RPCs. Every copy blends animator layers and plays
 * footsteps from clientSpeed, which FixedUpdate measures from position change, so remote copies
 * get footsteps from synced movement alone. The display name travels through the myName SyncVar.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using CnControls;
using UnityEngine.UI;

public class PlayerControl : NetworkBehaviour
{

	public bool controlable = true;
	public bool keyboard = false;
	public string _playerID;
	public SmoothFollowClip mainCam;
	Transform publicCam;
	Animator _anim;
	CharacterController _characterController;
	Vector3 moveDirection = Vector3.zero;
	private float playerSpeed = 3;
	public float lookSens = 2;
	private float inputX;
	private float inputY;
	private float joy;
	public float slideX;
	[SyncVar] public float slideY;
	private float slide;
	public Transform aimPoint;
	[SyncVar] bool isRunning;
	private float runWeight;
	private bool isFalling = false;
	private float fallWeight;
	private bool fallOnce = false;
	private bool waveHand;
	private bool waveOnce = false;
	private float actionWeight;
	public AudioSource footstep;
	public AudioClip[] sounds;
	public float clientSpeed;
	private Vector3 lastPosition = Vector3.zero;


    [SyncVar] public string myName;

    CanvasGroup[] canv;
	/// <summary>
	/// Only the local player sends a name: the stored user string, or _playerID when that string is
	/// empty. With no stored key, nothing is sent. slideX starts at the current yaw so Aim does not
	/// turn the body toward zero.
	/// </summary>
	void Start ()
	{      
        if (!isLocalPlayer) {
			controlable = false;
		} else {
            if ( PlayerPrefs.HasKey("user"))
            {
                 if (PlayerPrefs.GetString("user").Length>0)
                {
                   CmdChat(PlayerPrefs.GetString("user"));
                   transform.name = PlayerPrefs.GetString("user");
                }
                else
                {
                     CmdChat(_playerID);
                }
            }
           
        }
        slideX = transform.rotation.eulerAngles.y;
        // Captured once, so canvas groups created later are not faded in Update.
        canv= FindObjectsOfType<CanvasGroup>();
		_anim = GetComponent<Animator>();
		_characterController = GetComponent<CharacterController>();

		if(!Application.isMobilePlatform)
		{
			keyboard = true;
		}
		InvokeRepeating("UpdateNet",0,0.1f);
	}

	void FixedUpdate ()
	{
		// Distance per fixed step times 10. For example, moving 0.05 units gives 0.5, which is
		// above the 0.3 footstep threshold.
		clientSpeed = (transform.position - lastPosition).magnitude *10 ;
		lastPosition = transform.position;
	}

	void UpdateNet()
	{
		if(isLocalPlayer)
		{
			// slide holds the last pitch sent, so an unchanged pitch sends nothing.
			if(slide!=slideY)
			{
				slide = slideY;
				CmdAimPoint(slideY);
			}
		}
	}



    [Command]
	void CmdChat (string _name)
	{
		myName = _name;
		transform.name = myName;
	}


    void Update ()
	{
        // Applies the synced name on every copy, including remote ones that never ran CmdChat.
        if (myName != transform.name && !string.IsNullOrEmpty(myName))
        {
            transform.name = myName;
        }
        if (mainCam==null || publicCam ==null)
		{
            
            mainCam = GameObject.FindWithTag("MainCamera").transform.parent.GetComponent<SmoothFollowClip>();
			publicCam = GameObject.FindWithTag("MainCamera").transform.parent;
		}
        
        if (isLocalPlayer)
		{
			// Toggling on both press and release makes running last only while the key is held,
			// since the flag starts false.
			if(CnInputManager.GetButtonDown("LeftShift"))
			{
				isRunning = !isRunning;
				CmdRunning(isRunning);
			}

			if(CnInputManager.GetButtonUp("LeftShift"))
			{
				isRunning = !isRunning;
				CmdRunning(isRunning);
			}
			if(CnInputManager.GetButtonDown("T") && !waveHand)
			{
				waveHand = true;
			}
			// Uses last frame's eased input. Dividing by √2 maps a full diagonal (1,1) to 1, and
			// any nonzero value cancels waving below.
			joy = new Vector2 (inputX,inputY).magnitude/Mathf.Sqrt(2);
			float vectorX = CnInputManager.GetAxis("Horizontal");
			float vectorY = CnInputManager.GetAxis("Vertical");
			// Eases toward the raw axis at 2 per second, so going from 0 to full takes 0.5 s.
			inputX = Mathf.MoveTowards (inputX, vectorX, 2 * Time.deltaTime);
			inputY = Mathf.MoveTowards (inputY, vectorY, 2 * Time.deltaTime);
		}

		// Sound 
		if(!footstep.isPlaying)footstep.Play();

		if(clientSpeed >0.3f)
		{
			footstep.UnPause();
		}
		else
		{
			footstep.Pause();
		}
		// Sound



		// Running Check
		if(isRunning)
		{
            // While running, backward input is capped at half, and Move ignores sideways input.
            inputY = Mathf.Clamp(inputY,-0.5f,1);
			playerSpeed = 7;
			runWeight = Mathf.MoveTowards(runWeight,1,3*Time.deltaTime);

			footstep.pitch = clientSpeed+footStepOffset ;
		}
		else
		{
			playerSpeed = 3;
			runWeight = Mathf.MoveTowards(runWeight,0,3*Time.deltaTime);
			footstep.pitch = clientSpeed+footStepOffset ;
		}
		if(Time.timeScale < 1)
		{
			footstep.pitch = footstep.pitch/2;
		}
		// Running Check

		if(isFalling)
		{
			footstep.volume = 0;
			if(!fallOnce)
			{
				fallOnce = true;

			}
		}
		else
		{
			if(fallOnce) 
			{
				fallOnce = false;
			}
		}
		if(joy > 0)
		{
			waveHand = false;
		}

		if(waveHand)
		{
			// waveOnce makes the command, the crossfade and the 3 s WaveDelay reset fire once per
			// wave. The clip is picked at random from two.
			if(!waveOnce)
			{
				if(isLocalPlayer)
				CmdWaveHand(waveHand);
				waveOnce=true;
				Invoke("WaveDelay",3);
				int rand = Random.Range(0,2);
				if(rand == 0)_anim.CrossFade("waving",0.2f);
				if(rand == 1)_anim.CrossFade("waving2",0.2f);

			}
			actionWeight = Mathf.MoveTowards(actionWeight,1,5*Time.deltaTime);
		}
		else
		{
			actionWeight = Mathf.MoveTowards(actionWeight,0,5*Time.deltaTime);
		}
		_anim.SetLayerWeight(3,actionWeight);
		_anim.SetLayerWeight(2,fallWeight);
		_anim.SetLayerWeight(1,runWeight);
		if(isLocalPlayer)
		{
			if(controlable)
			{
				Move(inputX,inputY);
				Aim(slideX,slideY);
				AimPoint(slideY);

				// UI Control Code!!
				foreach(CanvasGroup cav in canv)
				{
                    // Every canvas group except the one named Exit fades in and becomes
                    // interactable while controlable, and fades out otherwise.
                    if (cav.name != "Exit")
                    {
                        cav.interactable = true;
                      cav.alpha = Mathf.Lerp(cav.alpha,1,3*Time.deltaTime);
                    }
				}
			}
			else
			{
				Move(0,0);
				foreach(CanvasGroup cav in canv)
				{
                    if (cav.name != "Exit")
                    {
                        cav.interactable = false;
                      cav.alpha = Mathf.Lerp(cav.alpha,0,3*Time.deltaTime);
                    }
				}
			}

		}

	}

	/// <summary>
	/// Applies the previous frame's velocity first, then rebuilds it from input only when grounded.
	/// In the air, horizontal velocity is kept and gravity adds 15 per second, so 0.5 s airborne
	/// gives a downward speed of about 7.5.
	/// </summary>
	private void Move (float x, float y)
	{
		_anim.SetFloat ("MoveX", x);
		_anim.SetFloat ("MoveY", y);
		_characterController.Move(moveDirection*Time.deltaTime);
		if (_characterController.isGrounded)
		{
			if(isRunning)
			{
				moveDirection = new Vector3 (0, 0, y);
			}
			else
			{
				moveDirection = new Vector3 (x, 0, y);
			}
			moveDirection = transform.TransformDirection (moveDirection);
			moveDirection *= playerSpeed;
			isFalling = false;
		}
		else
		{
			isFalling = true;
		}
		moveDirection.y -= 15 * Time.deltaTime;
	}

    /// <summary>
    /// Only touches on the right half of the screen turn the view. A touch exactly on the middle
    /// fails both tests. Pitch is clamped to ±80 degrees.
    /// </summary>
    void Aim (float x, float y)
	{

		Touch[] myTouches = Input.touches;
		for(int i = 0; i < myTouches.Length; i++)
		{
			if(myTouches[i].position.x < Screen.width/2)
			{
				continue;
			}
			if(myTouches[i].position.x > Screen.width/2)
			{
				Vector2 deltaPos = myTouches[i].deltaPosition;
				slideY = slideY - deltaPos.y * lookSens;
				slideX = slideX + deltaPos.x * lookSens;
			}
		}

		if(Input.GetKeyDown(KeyCode.K))keyboard = !keyboard;
		if(keyboard)
		{
			slideX = slideX + CnInputManager.GetAxis("Mouse X") * lookSens;
			slideY = slideY - CnInputManager.GetAxis("Mouse Y") * lookSens;

		}
		slideY = Mathf.Clamp (slideY, -80, 80);
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (new Vector3 (0, slideX, 0)), 5 * Time.deltaTime);
	}

	void AimPoint(float _aimAngle)
	{
		Vector3 _aim = aimPoint.localPosition;
		// A pitch of 80 puts the target at y = -2, and a pitch of -80 puts it at +2.
		_aim.y = Mathf.Lerp(_aim.y,-_aimAngle/40,6*Time.deltaTime);
		aimPoint.localPosition = _aim;
	}

	void WaveDelay()
	{
		waveHand = false;
		waveOnce = false;
	}

	/// <summary>
	/// The local player skips the relayed pitch, since Update already moved its own aim point.
	/// </summary>
	[ClientRpc]
	void RpcAimPoint(float _aimAngle)
	{
		if(!isLocalPlayer)
		{
			AimPoint(_aimAngle);
		}
	}
	[Command]
	void CmdAimPoint(float _aim)
	{
		RpcAimPoint(_aim);
	}

	[Command]
	void CmdRunning(bool _run)
	{
		isRunning = _run;
	}

	[Command]
	void CmdFalling(bool _fall)
	{
		RpcFalling(_fall);
	}

	[ClientRpc]
	void RpcFalling(bool _falls)
	{
		if(!isLocalPlayer)
		{
			isFalling = _falls;
		}
	}
	[Command]
	void CmdWaveHand(bool _wave)
	{
		RpcWaveHand(_wave);
	}
	[ClientRpc]
	void RpcWaveHand(bool _hand)
	{
		if(!isLocalPlayer)
		{
			waveHand = _hand;
		}
	}

	[Command]
	void CmdColHit(int _hit)
	{
	}


	float footStepOffset ;
	/// <summary>
	/// Wooden and untagged surfaces choose the first clip and Metal the second. Other tags keep the
	/// last choice. Update adds footStepOffset to the pitch.
	/// </summary>
	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		
		if (hit.transform.tag == "Wooden" || hit.transform.tag == "Untagged" ) 
		{
			footstep.clip = sounds[0];
			footstep.volume = 1;
			footStepOffset = 0.8f;
		}
		if (hit.transform.tag == "Metal" ) 
		{
			footstep.clip = sounds[1];
			footstep.volume = 0.8f;
			footStepOffset = 0.2f;
		}
	}
    


    void OnAnimatorIK()
	{
        _anim.SetLookAtPosition(aimPoint.position);
		_anim.SetLookAtWeight(0.8f);
	}
}
