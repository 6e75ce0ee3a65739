/*
 * Carries a profile into ProfileScreen; a null profile makes it use the cached profile or fetch
 * one.
 */
using UnityEngine;

using UI;

public class ProfileViewInfo : IViewInfo
{
	ProfileInfo profile;

	public ProfileViewInfo(ProfileInfo profile)
	{
		this.profile = profile;
	}

	public ProfileInfo Profile
	{
		get { return this.profile; }
	}
}
