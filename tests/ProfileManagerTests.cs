/*
 * Checks that a saved recording loads back exactly, and that a file holding other text loads as an
 * empty profile.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class ProfileManagerTests : IDisposable
{
	[Fact]
	public void SavedRecordingsComeBackAndAnythingElseLoadsEmpty () {
		// The milliseconds check that the start time survives saving exactly.
		DateTime start = new DateTime (2026, 12, 11, 4, 30, 15, 250);
		Profile profile = new Profile ();
		profile.recordings.Add (new CellData (start, 42.5f));
		ProfileManager.SaveGameProfile (profile);

		CellData loaded = Assert.Single (ProfileManager.LoadGameProfile ().recordings);
		Assert.Equal (start, loaded.startTime);
		Assert.Equal (42.5f, loaded.elapsedTime);

		File.WriteAllText ("Profile.dat", "not a profile");
		Assert.Empty (ProfileManager.LoadGameProfile ().recordings);
	}

	public void Dispose () {
		File.Delete ("Profile.dat");
	}
}
