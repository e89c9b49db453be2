/*
 * Holds the one Profile for the app. It loads the Profile once in Awake and writes it through
 * ProfileManager on SaveState and when the application quits.
 */
using UnityEngine;

public class AppInstance : Singleton<AppInstance>
{
	public Profile Profile { get; private set; }

	void Awake () {
		LoadState ();
	}
	
	void Start ()
    {
    }


    void LoadState ()
    {
		if (Profile != null)
        {
            Debug.LogWarning("Profile is already loaded!");
            return;
        }

        Profile = ProfileManager.LoadGameProfile();
    }

	public void SaveState() {
		if (Profile != null) {
			ProfileManager.SaveGameProfile( Profile );
		}
	}
	
	void OnApplicationQuit () {
		SaveState();
	}
}
