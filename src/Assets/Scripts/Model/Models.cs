/*
 * Data model stored as the profile. Profile nests UserInfo, Settings and the recordings list, and
 * its SaveLoadValues passes each of them through UpdateValue after the base values. Its
 * constructor creates all three, so a new or default profile starts with default settings and no
 * recordings.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;


#region UserInfo

[Serializable]
public class UserInfo : ProfileSection
{
}
#endregion

#region Settings

[Serializable]
public class Settings : ProfileSection
{
    public float fieldOfView;
    public float cameraDistance;
    public string playerName;
    public float gameVolume;


    public Settings()
    {
        #region Set sensible default values

        cameraDistance = 20;
        fieldOfView = 50;
        playerName = "Unnamed";

        gameVolume = 1;

        #endregion
    }


}
#endregion

#region Profile

/// <summary>
/// Represents information about the current user.
/// </summary>
[Serializable]
public class Profile : ProfileSection
{
    #region Fields

    public UserInfo userInfo;
    public Settings settings;

	/// <summary>
	/// MainScript sorts this list by start time and treats its last entry as the newest recording.
	/// </summary>
	public List<CellData> recordings;

    #endregion

    public Profile()
    {
        // Create new instances for all nested models
        userInfo = new UserInfo();
        settings = new Settings();
		recordings = new List<CellData>();
    }
    
    public static Profile DefaultProfile
    {
        get
        {
            Profile profile = new Profile();

            return profile;
        }
    }
    
    public override void SaveLoadValues()
    {
        base.SaveLoadValues();
       
        this.UpdateValue(ref userInfo);
        this.UpdateValue(ref settings);
		this.UpdateValue(ref recordings);
    }    
}
#endregion
