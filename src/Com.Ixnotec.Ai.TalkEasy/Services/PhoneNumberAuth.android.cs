/*
 * Android phone-number login in which SDK setup reports success, availability reports false, and
 * one-key login does nothing and never invokes its callback.
 */
using Com.Ixnotec.Ai.TalkEasy.Core;

namespace Com.Ixnotec.Ai.TalkEasy.Services;

public class PhoneNumberAuth : IPhoneNumberAuth
{
    public PhoneNumberAuth()
	{
    }

    public Task<bool> InitSDK()
    {
        return Task.FromResult(true);
    }

    public Task<bool> IsAvailable()
    {
        return Task.FromResult(false);
    }

    public void OneKeyLogin(IOneKeyAuthResult callback)
    {

    }
}
