/*
 * A serializable base whose save-load hook and value updater do nothing.
 */
using System;

[Serializable]
public class ProfileSection
{
	public virtual void SaveLoadValues () {
	}

	protected void UpdateValue<T> (ref T value) {
	}
}
