// Each test builds the example's scene from a cleared engine and empty PlayerPrefs in a temporary file, then plays it
// as a player does. The engine loop is static, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    private readonly string prefsFile = Path.GetTempFileName();
    protected Ui_Manager ui;

    protected GameTest()
    {
        SceneLoop.Clear();
        SceneLoop.PrefsPath = prefsFile;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        SceneLoop.Clear();
        File.Delete(prefsFile);
    }

    /// <summary>Builds the scene (adjusted before it wakes, where set is given), loads it and lets the loading screen end.</summary>
    protected Ui_Manager Launch(Action<Ui_Manager> set = null)
    {
        ui = GameScene.Build();
        set?.Invoke(ui);
        SceneLoop.Load();
        SceneLoop.Run(1.2f);
        return ui;
    }

    /// <summary>Runs a command as typed; asserts it printed nothing (no refusal).</summary>
    protected void Do(string command) => Assert.Equal("", Commands.Run(command));

    protected static void Wait(float seconds) => SceneLoop.Run(seconds);

    protected PlayerMovement Ball => ui.playerMovement;

    /// <summary>A tap on the main menu, and the game screen's fade.</summary>
    protected void StartRun()
    {
        Do("tap");
        Wait(0.7f);
    }

    /// <summary>The nearest ring ahead of the ball.</summary>
    protected Obstacle NextRing() => ui.level_Manager.chunks.Where(c => c.gameObject.activeInHierarchy && c.transform.position.z > Ball.transform.position.z)
                                                            .OrderBy(c => c.transform.position.z).First();

    protected static float Angle(Vector3 p) => (MathF.Atan2(p.x, -p.y) * Mathf.Rad2Deg + 360) % 360;

    /// <summary>Drags the ball round to the next ring's part of that colour (or, with match false, of another colour).</summary>
    protected void SteerToPart(bool match)
    {
        MeshRenderer part = NextRing().transform.GetChild(0).GetComponentsInChildren<MeshRenderer>()
                                      .First(p => (p.name == Ball.myColor.colorString) == match);
        float turn = (Angle(part.transform.position) - Angle(Ball.mesh.transform.position) + 540) % 360 - 180;
        Do("drag " + (int)(turn * 10));
    }

    /// <summary>Steers to the next ring's part of the ball's colour and rolls through it.</summary>
    protected void PassRing()
    {
        int score = ui.Score;
        SteerToPart(true);
        for (int i = 0; i < 300 && ui.Score == score; i++) SceneLoop.Step();
        Assert.Equal(score + 1, ui.Score);
    }

    /// <summary>Steers into a part of another colour: the ball bursts; then the game-over screen has time to open.</summary>
    protected void Die()
    {
        SteerToPart(false);
        for (int i = 0; i < 300 && Ball.mesh.activeSelf; i++) SceneLoop.Step();
        Assert.False(Ball.mesh.activeSelf);
        Wait(1.5f);
    }

    protected static bool Shown(GameObject go) => go.activeInHierarchy;

    /// <summary>What the stand-ins print (the ads shown, the services opened) meanwhile.</summary>
    protected static string Printed(Action play)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try { play(); } finally { Console.SetOut(console); }
        return printed.ToString();
    }
}
