/*
 * Reports initialization as successful but login as never available, and OneKeyLogin does nothing,
 * so one-tap login is always off.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Newtonsoft.Json.Linq;
using Org.Json;

namespace Com.Ixnotec.SmartDialog.Student.Services;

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
