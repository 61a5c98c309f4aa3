using UnityEngine;
using Xunit;

public class ParentsGateTests : SceneTest
{
    GameObject _content, _ok, _close, _parents;
    GameObject[] _digits = new GameObject[10];
    tk2dTextMesh _puzzle;

    void BuildGate()
    {
        var gate = Obj("MathUnlocker");
        _content = Obj("Content", gate);
        _puzzle = Add<tk2dTextMesh>(Obj("Puzzle", _content));
        var answer = Add<TextInput>(Obj("Answer", _content));
        for (int i = 0; i < 10; i++)
        {
            _digits[i] = Obj("Digit" + i, _content);
            Add<Animation>(_digits[i]);
        }
        _ok = Obj("OK", _content);
        Add<Animation>(_ok);
        _close = Obj("Close", _content);
        Add<MathUnlocker>(gate, "_puzzleText", _puzzle, "_answer", answer, "_content", _content,
            "_calcButtons", _digits, "_okButton", _ok, "_closeButton", _close);
        _content.SetActive(false);
        _parents = Obj("Parents");
        Add<ParentsButtonController>(_parents);
    }

    internal static int Answer(MathUnlocker gate)
    {
        var members = (int[])Get(gate, "_members");
        return members[(int)Get(gate, "_xElement")];
    }

    [Fact]
    public void Job02_ParentsGate_RightDigitLoadsForParents_WrongDigitGivesNewPuzzle()
    {
        BuildGate();
        Play();
        Tap(_parents);
        Assert.True(_content.activeSelf);
        var gate = Object.FindObjectOfType(typeof(MathUnlocker)) as MathUnlocker;
        int right = Answer(gate);
        Tap(_digits[(right + 1) % 10]);
        Tap(_ok);
        Assert.True(_content.activeSelf);
        Assert.Empty(EngineHost.LoadedLevels);
        right = Answer(gate);
        Tap(_digits[right]);
        Tap(_ok);
        Assert.False(_content.activeSelf);
        Run(0.5f);
        Assert.Equal(new[] { "ForParents" }, EngineHost.LoadedLevels);
    }
}
