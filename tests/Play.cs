/*
 * What each test starts from: an empty save folder, English, the printed output captured, and a
 * fresh scene from the player, started as the README says and played through its commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected readonly string saves = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
    protected Scene scene;

    protected Play()
    {
        Directory.CreateDirectory(saves);
        Application.persistentDataPath = saves;
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(saves, true);
    }

    protected GameMgr Game => scene.game;
    protected string Output => output.ToString();

    /// <summary>Launches with these saved values, and runs the launch's 5 seconds.</summary>
    protected void Launch(params (string key, object value)[] saved)
    {
        foreach ((string key, object value) in saved)
        {
            if (value is int number) PlayerPrefs.SetInt(key, number);
            else PlayerPrefs.SetString(key, (string)value);
        }
        scene = new Scene();
        scene.Run(5);
    }

    /// <summary>A launch past every first-time description, with these settings, then START.</summary>
    protected void StartPuzzle(int level = 0, string operators = "1,1,0,0", int max = 0)
    {
        Launch(("DATA_INIT_TITLE", 1), ("DATA_INIT_GAME", 1), ("DATA_INIT_SETTING", 1),
            ("DATA_STAGE_LEVEL", level), ("DATA_HUGO_LEVEL", operators), ("DATA_MAX_LEVEL", max));
        Tap("START");
    }

    protected void Tap(string name, float seconds = 5)
    {
        scene.Tap(name);
        scene.Run(seconds);
    }

    protected int Boxes => Game.boxImgs.Count(b => b.gameObject.activeSelf);

    /// <summary>What belongs in each box, in the panels' own symbols.</summary>
    protected string[] Answer => Game.boxHintTexts.Take(Boxes).Select(t => t.text.Replace("＋", "+").Replace("ー", "-")).ToArray();

    protected IEnumerable<int> LanePanels => Enumerable.Range(0, Boxes)
        .Where(i => Game.panelMgrArray[i].panelBtn.gameObject.activeSelf && !Game.panelMgrArray[i].isSel);

    protected int PanelWith(string text, ICollection<int> taken = null)
    {
        return LanePanels.First(i => Game.panelMgrArray[i].panelText.text == text && (taken == null || !taken.Contains(i)));
    }

    /// <summary>Puts panels with these texts into the empty boxes, from the lit one on.</summary>
    protected void Fill(IEnumerable<string> texts)
    {
        List<int> taken = new List<int>();
        foreach (string text in texts)
        {
            taken.Add(PanelWith(text, taken));
            scene.Panel(taken.Last());
        }
        scene.Run(5);
    }

    protected void Solve()
    {
        Fill(Answer.Where((t, box) => Game.boxBtns[box].gameObject.activeSelf));
    }
}
