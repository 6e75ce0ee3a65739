// Stand-in for UnityEngine.SocialPlatforms.ILocalUser: the signed-in user of the platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
