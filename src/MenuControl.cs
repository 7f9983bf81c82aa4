using UnityEngine;

/// <summary>
/// Shows the Main panel after a sign-up or log-in and the Login panel after a log-out.
/// </summary>
public class MenuControl : MonoBehaviour
{
	public GameObject loginPanel;
	public GameObject mainPanel;

	public void GoMainMenu()
	{
		mainPanel.SetActive(true);
		loginPanel.SetActive(false);
	}

	public void GoLoginMenu()
	{
		loginPanel.SetActive(true);
		mainPanel.SetActive(false);
	}
}
