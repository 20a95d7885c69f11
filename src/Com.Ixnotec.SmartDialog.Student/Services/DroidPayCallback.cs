/*
 * Wraps a payment callback in a Java object so it can pass through Android code, holding the
 * target only through a weak reference. OnSuccess and OnFailed forward to the target while it is
 * still alive and drop the result without error once it has been collected.
 */
using Android.App;
using Android.Content;
using Java.IO;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Tencent.MM.Opensdk.Modelbase;
using Com.Tencent.MM.Opensdk.Modelpay;
using Com.Tencent.MM.Opensdk.Openapi;
using Microsoft.Maui.Controls;
namespace Com.Ixnotec.SmartDialog.Student.Services;

/// <summary>
/// 支付回调包裹类
/// </summary>
internal class DroidPayCallback : Java.Lang.Object, ISerializable
{
    private readonly WeakReference<IPaymentCallback> _callbackRef;

    public DroidPayCallback(IPaymentCallback callback)
    {
        _callbackRef = new(callback);
    }

    public void OnSuccess(string data, ZhifuPlatform platform)
    {
        if (_callbackRef.TryGetTarget(out var callback) && callback is not null)
        {
            callback.OnSuccess(data, platform);
        }
    }

    public void OnFailed(string data, ZhifuPlatform platform)
    {
        if (_callbackRef.TryGetTarget(out var callback) && callback is not null)
        {
            callback.OnFailed(data, platform);
        }
    }
}
