/*
 * One test builds a minimal scene from the example's GameParts: a camera, a paint emitter, a
 * particle launcher wired to it through private fields, and a tracer flare with two child particle
 * systems. It then checks that spraying follows the pointer and the emitter's isAble flag, and
 * that the flare travels a three-point path and stops.
 */
using System.Collections.Generic;
using LansaTo.PaintingGame;
using UnityEngine;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class EffectsTests
{
    public EffectsTests() => TestApp.Reset();

    [Fact]
    public void TheLauncherSpraysWhileHeldWhereAllowedAndTheFlareRunsAlongItsPath()
    {
        Build(() =>
        {
            LansaTo.Example.Boot.BuildCamera();
            var emitter = Add<DrawEmitterControl>("Emitter");
            // Each Set writes a private field and returns the launcher, so pSystem is the last
            // field assigned.
            Add<ParticleLauncher>("Launcher", emitter.transform).Set("particleLauncher", Particles("Launch")).Set("emitterControl", emitter)
                .Set("splatDecal", Add<PaintSplatter>("Splatter")).pSystem = Particles("Spray");
            var flare = Add<TracerFlare>("Flare");
            Particles("Spark", flare.transform);
            Particles("Glow", flare.transform);
        });
        Step();
        var launcher = Find<ParticleLauncher>();
        var emitter = Find<DrawEmitterControl>();
        // After the first frame, the launcher system has emitted exactly one particle.
        Assert.Equal(1, launcher.Get<ParticleSystem>("particleLauncher").EmittedCount);

        // The spray runs only while the pointer is held over a place that allows painting.
        Press(Vector3.zero);
        // The pointer is down, but isAble is still false, so nothing sprays.
        Assert.False(launcher.pSystem.isPlaying);
        emitter.isAble = true;
        Press(Vector3.zero);
        Assert.True(launcher.pSystem.isPlaying);
        Release(Vector3.zero);
        Assert.False(launcher.pSystem.isPlaying);
        Press(Vector3.zero);
        emitter.isAble = false;
        Press(Vector3.zero);
        // Turning isAble off while the pointer is still held stops the spray on the next pressed
        // frame.
        Assert.False(launcher.pSystem.isPlaying);

        // The flare jumps to the first point, sparkles along the path at its pace, and goes out at the end.
        var flare = Find<TracerFlare>();
        // The legs are A to B, 4 units along x, then B to C, 2 units up.
        var path = new List<Transform> { Obj("A", new Vector3(-2, 0, 0), null).transform, Obj("B", new Vector3(2, 0, 0), null).transform, Obj("C", new Vector3(2, 2, 0), null).transform };
        flare.RunInPath(path);
        flare.PlayAll();
        RunFor(0.5f);
        // After 0.5 s, x lies between -0.2 and 0, so the flare has covered about 2 units from A at
        // -2.
        Assert.InRange(flare.transform.position.x, -0.2f, 0f);
        Assert.True(flare.Flare.TrueForAll(f => f.isPlaying));
        // This waits at most 100 frames; the flare must end within 0.1 of C with every system
        // stopped and emptied.
        TestApp.RunUntil(() => !flare.IsPlaying, 100);
        Assert.True(Vector3.Distance(path[2].position, flare.transform.position) <= 0.1f);
        Assert.True(flare.Flare.TrueForAll(f => !f.isPlaying && f.particleCount == 0));
        Assert.Empty(Exceptions);
    }
}
