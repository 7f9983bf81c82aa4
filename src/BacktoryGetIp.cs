/*
 * Polls a Backtory-hosted "ServerIP" record and shows the result in an input field with an up or
 * down icon. Every five seconds LoginUser signs in with the username and password saved in
 * PlayerPrefs and, on success, calls CheckIP to read one record by its fixed id. The first
 * successful read cancels the polling, so failed logins or failed reads keep retrying. Update
 * spins and stretches a loading graphic each frame, and Scale stretches it briefly.
 */
using UnityEngine;
using UnityEngine.UI;
using Backtory.Core.Public;
using Backtory.CloudLogic.Public;

public class BacktoryGetIp : MonoBehaviour
{ 
	public InputField input;
	public Image down;
	public Image up;
	public RectTransform loading;
	public Image loadingPng;
	bool scaleUp;
    BacktoryQuery serverIP;
	/// <summary>
	/// Fixed id of the single record that CheckIP fetches from the "ServerIP" query.
	/// </summary>
	string objectID = "59c6503b59102f0001314dc0";

	void Start()
	{
		// Runs at once, then every five seconds, until a successful read in CheckIP calls
		// CancelInvoke.
		InvokeRepeating("LoginUser", 0, 5f);
	}

	public void CheckIP()
	{ loadingPng.enabled = true; up.enabled = false; down.enabled = false;
		// A new query object is built on every call and replaces the previous one in the field.
		serverIP = new BacktoryQuery("ServerIP");
		serverIP.GetInBackground(objectID, response =>
		{
			input.text = "در حال بررسی..";
			if (response.Successful)
			{
				//stop error check
				CancelInvoke("LoginUser");
				// get backendResult
				BacktoryObject backendResult = response.Body;

				input.text = backendResult["reason"].ToString();
				
                // When isDown is true, the field keeps the "reason" text and the down icon shows;
                // otherwise the reason is replaced by the "ip" value.
                bool isDown = backendResult.Get<bool>("isDown");
				if(isDown)//check status
				{
					loadingPng.enabled = false; up.enabled = false; down.enabled = true;
				}
				else
				{
					input.text = backendResult["ip"].ToString();
					loadingPng.enabled = false; up.enabled = true; down.enabled = false;
				}
			}
			else
			{
				input.text = "خطا در ارتباط";
				down.enabled = true; loadingPng.enabled = false;
			}
		});
	}
	
	void Update() 
	{
		// PerlinNoise returns roughly 0 to 1, so the graphic turns an irregular 0 to about 10
		// degrees per frame.
		loading.Rotate(new Vector3(0, 0, Mathf.PerlinNoise(Time.time,Time.time) * 10));
        // Lerp closes part of the gap toward 1.4 (or back toward 1) each frame; at 60 fps, 5 *
        // deltaTime is about 0.083, so roughly 8% per frame.
        if (scaleUp) { loading.localScale = new Vector3(1f, Mathf.Lerp(loading.localScale.y, 1.4f, 5 * Time.deltaTime), 1f); }
        else { loading.localScale = new Vector3(1f, Mathf.Lerp(loading.localScale.y, 1f, 5 * Time.deltaTime), 1f); }
	}

	public void LoginUser()
	{ loadingPng.enabled = true; up.enabled = false; down.enabled = false;
		// The saved "user" key is set by the login screen; "pass" is read without its own check.
		if (PlayerPrefs.HasKey("user"))
		{
			string username =  PlayerPrefs.GetString("user");
			string password = PlayerPrefs.GetString("pass");
			
			BacktoryUser.LoginInBackground(username, password, loginResponse =>
			{
				if (loginResponse.Successful)
				{
					CheckIP();
					Debug.Log("Welcome " + username);
				}
				else if (loginResponse.Code == 401)
				{
					// On a 401 the icons are left as they are and the timer keeps retrying.
					Debug.Log("Either username or password is wrong.");
				}
				else
				{
					input.text = "خطا در ارتباط";
					loadingPng.enabled = false; up.enabled = false; down.enabled = true;
					Debug.Log("Login failed for other reasons like network issues.");
				}
			});
		}
		else
		{
			// No request is made here, so the repeating timer keeps calling this method.
			input.text = "برای ورود عضو شوید";
		}
	}
    public void Scale()
    {
        scaleUp = true;
        // Update eases the height back to 1 once ScaleDown clears the flag half a second later.
        Invoke("ScaleDown", 0.5f);
    }
    void ScaleDown()
    {
        scaleUp = false;
    }
}
