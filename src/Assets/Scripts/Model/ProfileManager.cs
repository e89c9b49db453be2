using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public static class ProfileManager
{


	#region Game profile

	/// <summary>
	/// Loads the game profile.
	/// </summary>
	/// <returns>The game profile.</returns>
	public static Profile LoadGameProfile()
	{
		Debug.LogWarning("Load game profile invoked");
		// Load returns null when the file is missing or cannot be read. An empty profile is used
		// then, and it overwrites the file on the next save.
		Profile profile = Load<Profile>("Profile.dat");

		// Create a new one if profile didn't exist
		if (profile == null)
            profile = new Profile();

		return profile;
	}
	
	/// <summary>
	/// Sets the game profile.
	/// </summary>
	/// <param name="profile">Profile.</param>
	public static void SaveGameProfile(Profile profile)
	{
		Debug.LogWarning("SaveGameProfile invoked");
		Save(profile, "Profile.dat");
	}
	#endregion
	
	#region Save and load methods

	/// <summary>
	/// Swaps the argument order and forwards.
	/// </summary>
	private static void Save<T>(T profile, string filePath)
	{
		Save<T>(filePath, profile);
	}
	
	private static void Save<T>(string filePath, T profile)
	{
		Debug.LogWarning ("Save in Profile manager invoked");
		// FileMode.Create truncates any existing file first. An exception in Serialize is only
		// logged and leaves the file partly written.
		Stream xmlStream = File.Open(Application.dataPath + "/" + filePath, FileMode.Create);
		try {
			// Create a new XmlSerializer instance with the type of the profile
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			
			// Serialize the profile to XML
			serializer.Serialize(xmlStream, profile);
		}
		catch (System.Exception e){
			Debug.LogWarning ("Save in Profile manager: Exceptions "+e.ToString ());
		}
		xmlStream.Close ();
	}
	
	private static T Load<T>(string filePath)
	{
		Debug.LogWarning ("Load in Profile manager invoked");
		T profile = default(T);
		try {
			using (Stream xmlStream = File.Open(Application.dataPath + "/" + filePath, FileMode.Open))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));

				XmlReaderSettings readerSettings = new XmlReaderSettings();
				// DTDs are rejected and no resolver is set, so the reader never fetches external
				// entities.
				readerSettings.ProhibitDtd = true;
				readerSettings.XmlResolver = null;
				XmlReader reader = XmlReader.Create(xmlStream, readerSettings);
				
				// Deserialize data
				profile = (T)serializer.Deserialize(reader);
				xmlStream.Close();
			}
		}
		catch(System.Exception e) {
			Debug.LogWarning("Load in Profile Manager: Failed to load profile:"+e.ToString ());
			// Any failure, including a missing file, yields default(T), which is null for Profile.
			profile = default (T);
		}
		return profile;
	}
	#endregion
}
