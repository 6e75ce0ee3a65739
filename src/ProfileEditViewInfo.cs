/*
 * Carries a profile into ProfileEditScreen.Init; a null profile makes that screen use the cache.
 */
using UnityEngine;

using UI;

public class ProfileEditViewInfo : IViewInfo
{
	ProfileInfo profile;

	public ProfileEditViewInfo(ProfileInfo profile)
	{
		this.profile = profile;
	}

	public ProfileInfo Profile
	{
		get { return this.profile; }
	}
}
