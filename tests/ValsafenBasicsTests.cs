/*
 * These tests check two small helpers. UvTransform recovers a rotation and scale from a material's
 * two texture vectors. The destroy-token wrapper hands out cancellation tokens that are cancelled
 * on request, on Dispose, and when the owning object is destroyed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using StandIn;
using UnityEngine;
using Valsafen;
using Xunit;

public class ValsafenBasicsTests
{
    public ValsafenBasicsTests() => Host.Boot();

    /// <summary>
    /// This is an empty component that exists only to own the wrapper's tokens.
    /// </summary>
    private class Owner : MonoBehaviour { }

    [Fact]
    public void UvTransformReadsRotationAndScaleFromMaterial()
    {
        int st = Shader.PropertyToID("_MainTex_ST"), rot = Shader.PropertyToID("_MainTex_Rot");
        var material = new Material((Shader)null);
        // Scale (2, 3) rotated by 30 degrees; float2x2 takes the four numbers row by row, so the
        // sine's sign is the rotation's x, not the scale-transform's y.
        material.SetVector(st, new Vector4(2 * Mathf.Cos(30 * Mathf.Deg2Rad), -1.5f, 0, 0));
        // With sin 30° = 0.5, -1.5 is -3·sin 30° and 1 is 2·sin 30°, so each vector mixes the two
        // scales.
        material.SetVector(rot, new Vector4(3 * Mathf.Cos(30 * Mathf.Deg2Rad), 1f, 0, 0));
        var uv = UvTransform.FromMaterial(material, st, rot);
        Assert.Equal(30f, uv.rotation, 3);
        Assert.Equal(2f, uv.scale.x, 4);
        Assert.Equal(3f, uv.scale.y, 4);

        // A negative sine puts the angle in the second half turn.
        material.SetVector(rot, new Vector4(-3 * Mathf.Cos(30 * Mathf.Deg2Rad), 1f, 0, 0));
        Assert.Equal(330f, UvTransform.FromMaterial(material, st, rot).rotation, 3);
    }

    [Fact]
    public void DestroyTokenCancelsOnDestroyAndOnRequest()
    {
        var owner = new GameObject("owner").AddComponent<Owner>();
        var wrapper = DestroyTokenWrapperFactory.CreateIDestroyTokenWrapper(owner);

        var first = Task.Delay(Timeout.Infinite, wrapper.CancellationToken);
        // Cancelling affects only the token already handed out; the next read of CancellationToken
        // gives a fresh token that is not cancelled.
        wrapper.CancelActiveToken();
        Assert.True(first.IsCanceled);
        var second = Task.Delay(Timeout.Infinite, wrapper.CancellationToken);
        Assert.False(second.IsCompleted);

        UnityEngine.Object.Destroy(owner.gameObject);
        // Destroy takes effect only at the end of the frame, so the token is still live until the
        // engine steps.
        Assert.False(second.IsCompleted);
        Engine.Step();
        Assert.True(second.IsCanceled);
        Assert.True(wrapper.CancellationToken.IsCancellationRequested);
    }

    [Fact]
    public void DisposedDestroyTokenIsCancelled()
    {
        var owner = new GameObject("owner").AddComponent<Owner>();
        var wrapper = DestroyTokenWrapperFactory.CreateIDestroyTokenWrapper(owner);
        var pending = Task.Delay(Timeout.Infinite, wrapper.CancellationToken);
        wrapper.Dispose();
        // A second Dispose and a cancel after Dispose must not throw.
        wrapper.Dispose();
        wrapper.CancelActiveToken();
        Assert.True(pending.IsCanceled);
        Assert.True(wrapper.CancellationToken.IsCancellationRequested);
    }
}
