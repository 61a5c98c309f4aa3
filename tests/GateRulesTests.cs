using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GateRulesTests : SceneTest
{
    // The parents gate, hidden until asked; the other tests that go through the gate build it here too.
    internal static MathUnlocker BuildGate()
    {
        var gate = Obj("MathUnlocker");
        var content = Obj("Content", gate);
        var digits = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            Add<Animation>(digits[i] = Obj("Digit" + i, content));
        }
        var ok = Obj("OK", content);
        Add<Animation>(ok);
        var unlocker = Add<MathUnlocker>(gate, "_puzzleText", Add<tk2dTextMesh>(Obj("Puzzle", content)),
            "_answer", Add<TextInput>(Obj("Answer", content)), "_content", content, "_calcButtons", digits,
            "_okButton", ok, "_closeButton", Obj("Close", content));
        content.SetActive(false);
        return unlocker;
    }

    internal static int Answer(MathUnlocker gate)
    {
        return ((int[])Get(gate, "_members"))[(int)Get(gate, "_xElement")];
    }

    internal static bool Shown(MathUnlocker gate)
    {
        return ((GameObject)Get(gate, "_content")).activeSelf;
    }

    // Taps the right (or a wrong) digit on the gate's keypad, then OK.
    internal static void Solve(MathUnlocker gate, bool right = true)
    {
        Tap(((GameObject[])Get(gate, "_calcButtons"))[(Answer(gate) + (right ? 0 : 1)) % 10]);
        Tap((GameObject)Get(gate, "_okButton"));
    }

    [Fact]
    public void Gate_EveryPuzzle_HasOneDigitAnswer_AndDividesOnlyExactly()
    {
        var gate = BuildGate();
        Play();
        var text = (tk2dTextMesh)Get(gate, "_puzzleText");
        var ops = new System.Collections.Generic.HashSet<char>();
        Random.InitState(20240);
        for (int i = 0; i < 3000; i++)
        {
            SceneMessenger.Instance.Send(MathUnlocker.ShowMessage, gate);
            int answer = Answer(gate);
            Assert.InRange(answer, 0, 9);
            // The puzzle as shown, its blank filled with the answer: one digit in every place, and it holds.
            string eq = Regex.Replace(text.text, " +", answer.ToString());
            Assert.Matches("^[0-9][+−×÷][0-9]=[0-9]$", eq);
            int a = eq[0] - '0', b = eq[2] - '0', c = eq[4] - '0';
            ops.Add(eq[1]);
            Assert.True(eq[1] == '+' ? a + b == c : eq[1] == '−' ? a - b == c : eq[1] == '×' ? a * b == c : b * c == a, eq);
        }
        Assert.Equal(4, ops.Count);
    }

    [Theory]
    [InlineData("3{0}", true)]  // the last character is a digit: it alone is the answer
    [InlineData("{0}x", false)] // the last is not a digit: the field is cleared, so the answer is wrong
    public void Gate_Ok_TakesOnlyATrailingDigit(string typed, bool opens)
    {
        var gate = BuildGate();
        Play();
        Listen(MathUnlocker.RemoveProtectionMessage);
        SceneMessenger.Instance.Send(MathUnlocker.ShowMessage, gate);
        ((TextInput)Get(gate, "_answer")).Text = string.Format(typed, Answer(gate));
        Tap((GameObject)Get(gate, "_okButton"));
        Assert.Equal(opens ? 1 : 0, Count(MathUnlocker.RemoveProtectionMessage));
        Assert.Equal(!opens, Shown(gate));
        Assert.Equal("", ((TextInput)Get(gate, "_answer")).Text);
    }
}
