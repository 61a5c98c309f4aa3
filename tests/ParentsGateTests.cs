using UnityEngine;
using Xunit;

public class ParentsGateTests : SceneTest
{
    [Fact]
    public void Job02_ParentsGate_RightDigitLoadsForParents_WrongDigitGivesNewPuzzle()
    {
        var gate = GateRulesTests.BuildGate();
        var parents = Obj("Parents");
        Add<ParentsButtonController>(parents);
        Play();
        Tap(parents);
        Assert.True(GateRulesTests.Shown(gate));
        // A wrong digit keeps the gate up and loads nothing; only the right digit closes it.
        GateRulesTests.Solve(gate, false);
        Assert.True(GateRulesTests.Shown(gate));
        Assert.Empty(EngineHost.LoadedLevels);
        GateRulesTests.Solve(gate);
        Assert.False(GateRulesTests.Shown(gate));
        // The level is checked only after half a second of frames have run.
        Run(0.5f);
        Assert.Equal(new[] { "ForParents" }, EngineHost.LoadedLevels);
    }
}
