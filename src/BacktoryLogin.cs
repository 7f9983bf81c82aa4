/*
 * Drives a sign-up and sign-in menu against Backtory user accounts. Update copies the registration
 * fields into the shared newUser object every frame, so RegisterUser sends whatever is typed at
 * that moment. LoginUser reuses the same object for the login fields' username and password. A
 * successful register or login saves the pair in PlayerPrefs under "user" and "pass", and two
 * seconds later MenuControl switches to the main menu. That saved pair also refills the login
 * fields on Start and is what BacktoryGetIp signs in with. Logout deletes both keys and returns to
 * the login menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Backtory.Core.Public;
using Backtory.CloudLogic.Public;

public class BacktoryLogin : MonoBehaviour
{
	BacktoryQuery playerQuery;
	BacktoryObject player;
	public MenuControl menuControl;
	public Text stats;
	public Text loginLogout;
	public RectTransform loading;
	public Image loadingPng;
    bool scaleUp;

	[Header("Registery inputs")]
	public InputField fnIn;
	public InputField lnIn;
	public InputField unIn;
	public InputField emIn;
	public InputField pasIn;

	[Header("Login inputs")]
	public InputField unLogIn;
	public InputField passLogIn;

	//newUser
	BacktoryUser newUser = new BacktoryUser()
	{
		FirstName = string.Empty,
		LastName = string.Empty,
		Username = string.Empty,
		Email = string.Empty,
		Password = string.Empty,
		PhoneNumber = string.Empty
	};

	void Start()
	{
		loadingPng.enabled = false;
		stats.text = "برای آنلاین بازی کردن نیاز به ثبت نام میباشد";
		if (PlayerPrefs.HasKey("user"))
		{
			// Prefills the login form from credentials saved by an earlier successful login or
			// registration.
			unLogIn.text = PlayerPrefs.GetString("user");
			passLogIn.text = PlayerPrefs.GetString("pass");
		}
	}

	void Update()
	{
		loading.Rotate(new Vector3(0, 0, Mathf.PerlinNoise(5*Time.time,Time.time) * 10));
        if (scaleUp) { loading.localScale = new Vector3(1f, Mathf.Lerp(loading.localScale.y, 1.4f, 5 * Time.deltaTime), 1f); }
        else { loading.localScale = new Vector3(1f, Mathf.Lerp(loading.localScale.y, 1f, 5 * Time.deltaTime), 1f); }
		
		
		// These assignments run every frame, so a username set by LoginUser is overwritten by the
		// registration field on the next frame.
		newUser.FirstName = fnIn.text;
		newUser.LastName = lnIn.text;
		newUser.Username = unIn.text;
		newUser.Email = emIn.text;
		newUser.Password = pasIn.text;

		   if (PlayerPrefs.HasKey("user"))
		   {
			   // Right Shift held while X is pressed logs out, and only while a saved user exists.
			   if (Input.GetKey (KeyCode.RightShift)) 
               {
				   if ( Input.GetKeyDown(KeyCode.X)) 
                   {
					   LogoutUser ();
				   }
			   }
			   loginLogout.text = "خروج از حساب";
		   }
		   else
		   {
			   loginLogout.text = "ورود به حساب";

		   }
		
		if(unLogIn.isFocused || passLogIn.isFocused)
		{
			// Only the keypad Enter key submits; the main Return key does nothing here.
			if(Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				LoginUser();
			}
		}

		// With a registration field focused, keypad Enter registers the user.
		if(fnIn.isFocused || lnIn.isFocused || unIn.isFocused || emIn.isFocused || pasIn.isFocused)
		{
			if(Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				RegisterUser();
			}
		}
	}

	public void LogoutUser()
	{
        // The name is read for the log before the keys are deleted.
        print("user: " + PlayerPrefs.GetString("user") + " deleted");
        PlayerPrefs.DeleteKey("user");
        PlayerPrefs.DeleteKey("pass");
		GoLoginMenu();
	}

	public void RegisterUser()
	{ loadingPng.enabled = true;
		newUser.RegisterInBackground(response =>
		{
			if (response.Successful)
			{

				stats.text = "با موفقیت ثبت نام شدید: " + response.Body.Username;
				// The saved values are the ones sent with the registration, and they are copied
				// into the login form as well.
				PlayerPrefs.SetString("user",newUser.Username);
				PlayerPrefs.SetString("pass",newUser.Password);
				unLogIn.text = newUser.Username;
				passLogIn.text = newUser.Password;
				loadingPng.enabled = false;
				// The success message stays up for two seconds before the menu switches.
				Invoke("GoMainMenu",2);
                

			}
			else if (response.Code == 409)
			{
				// A 409 response is reported as a username that already exists.
				stats.text = "نام کاربری: " + newUser.Username + " قبلا وجود داشته";
				loadingPng.enabled = false;
			}
			else
			{
				stats.text = "خطا: " + response.Message;
				loadingPng.enabled = false;
			}
		});
	}
	
	public void LoginUser()
	{ loadingPng.enabled = true;
        // The login fields are written into newUser, and that object is what gets sent.
        newUser.Username = unLogIn.text;
		newUser.Password = passLogIn.text;
		
		BacktoryUser.LoginInBackground(newUser.Username, newUser.Password, loginResponse =>
		{
			if (loginResponse.Successful)
			{
				stats.text = unLogIn.text + " خوش آمدید!";
				// Saves the login fields' text, which matches what was sent in this frame's call.
				PlayerPrefs.SetString("user",unLogIn.text);
				PlayerPrefs.SetString("pass",passLogIn.text);
				loadingPng.enabled = false;
				Invoke("GoMainMenu",2);
			}
			else if (loginResponse.Code == 401)
			{
				// A 401 response is reported as wrong credentials.
				stats.text = "رمز عبور یا نام کاربری اشتباه است یا قبلا وجود داشته";
				loadingPng.enabled = false;
			}
			else
			{
				stats.text = "خطا در ارتباط";
				loadingPng.enabled = false;
			}
		});
	}

	void GoMainMenu()
	{
		menuControl.GoMainMenu();
	}
	void GoLoginMenu()
	{
		menuControl.GoLoginMenu();
	}

    public void Scale()
    {
        scaleUp = true;
        // Update eases the graphic back to normal height after half a second.
        Invoke("ScaleDown", 0.5f);
    }
    void ScaleDown()
    {
        scaleUp = false;
    }
}
