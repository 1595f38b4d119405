/*
 * The rules that the jobs rest on: how an answer is judged, which panels a level fixes, what
 * the settings make, the interstitial's count and the clear count's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    /// <summary>
    /// Only the first character is tested, so a multi-digit panel such as "12" counts as a digit,
    /// and an empty text would throw.
    /// </summary>
    static bool IsDigit(string text) => char.IsDigit(text[0]);

    /// <summary>
    /// Reads the texts of the first Boxes panels whether or not they have been placed, so it
    /// reflects the whole puzzle's panel set.
    /// </summary>
    string[] Panels => Game.panelMgrArray.Take(Boxes).Select(p => p.panelText.text).ToArray();

    /// <summary>Skips to new puzzles until one fits.</summary>
    void Until(Func<bool> fits)
    {
        // The test is checked before each skip, so a puzzle that already fits is kept; after 100
        // skips the assert below reports failure.
        for (int i = 0; i < 100 && !fits(); i++) Tap("SKIP");
        Assert.True(fits(), "no puzzle fitted");
    }

    /// <summary>
    /// The panels in this order first, then the rest, a digit after each symbol while there are
    /// symbols, and "=" as the last symbol, so that what follows is well formed.
    /// </summary>
    string Judge(params string[] first)
    {
        // Remove takes out only one occurrence per listed text, so a duplicate digit still leaves
        // its twin in the rest.
        List<string> rest = Panels.ToList();
        foreach (string text in first) rest.Remove(text);
        // OrderBy is stable and false sorts before true, so "=" keeps its place after every other
        // symbol.
        Queue<string> symbols = new Queue<string>(rest.Where(t => !IsDigit(t)).OrderBy(t => t == "="));
        Queue<string> digits = new Queue<string>(rest.Where(IsDigit));
        List<string> order = first.ToList();
        while (symbols.Count + digits.Count > 0)
        {
            // A symbol is taken only after a digit, or when digits have run out; for example first
            // "+" with rest 3, 4, "=" gives "+", 3, "=", 4.
            order.Add(symbols.Count > 0 && (digits.Count == 0 || IsDigit(order.Last())) ? symbols.Dequeue() : digits.Dequeue());
        }
        Fill(order);
        // The message must be read before SKIP, which replaces the puzzle and its text.
        string message = Game.incorrectText.text;
        Tap("SKIP");
        return message;
    }

    [Fact]
    public void AWrongAnswerSaysWhatIsWrong()
    {
        StartPuzzle(4, "1,0,0,0");
        Assert.Equal("It begins with the symbol", Judge("+"));
        string Digit() => Panels.First(IsDigit);
        Assert.Equal("Symbols are consecutive", Judge(Digit(), "+", "="));
        Assert.Equal("Equal next is the symbol", Judge(Digit(), "=", Panels.Where(IsDigit).Skip(1).First(), "+"));
        // The key puts digits first (0), then "=" (1), then "+" (2), so the filled row ends with
        // the plus.
        List<string> endsWithPlus = Panels.OrderBy(t => t == "+" ? 2 : t == "=" ? 1 : 0).ToList();
        Fill(endsWithPlus);
        Assert.Equal("The end is other than numbers", Game.incorrectText.text);
        Tap("SKIP");

        // With the first and last panels of the answer swapped, the left side adds up to another sum.
        string[] swapped = null;
        int left = 0;
        Until(() =>
        {
            // The answer is read afresh on each check because each SKIP brings a new puzzle.
            swapped = Answer.ToArray();
            (swapped[0], swapped[^1]) = (swapped[^1], swapped[0]);
            // Only addition is on, so the left side's value is the sum of its digits; for 3+4=7
            // swapped to 7+4=3 this gives 11, which differs from 3.
            left = swapped.TakeWhile(t => t != "=").Where(IsDigit).Sum(int.Parse);
            return left != int.Parse(swapped.Last());
        });
        Fill(swapped);
        // The message uses a full-width colon before the number.
        Assert.Equal("Left：" + left, Game.incorrectText.text);
    }

    [Fact]
    public void ADivisionMustBeByMoreThanZeroAndWhole()
    {
        StartPuzzle(4, "0,0,0,1", 1);
        // Needs a 0 panel to divide by and a nonzero digit to put in front of it.
        Until(() => Panels.Contains("0") && Panels.Any(t => IsDigit(t) && t != "0"));
        Assert.Equal("It is divided by 0", Judge(Panels.First(t => IsDigit(t) && t != "0"), "÷", "0"));

        int[] digits = null;
        // Any pair that leaves a remainder must be two different digits, since x % x is 0.
        Until(() => (digits = Panels.Where(IsDigit).Select(int.Parse).ToArray()).Contains(0) == false
            && digits.Any(x => digits.Any(y => x % y != 0)));
        int a = digits.First(x => digits.Any(y => x % y != 0));
        // For digits 7 and 2, a is 7 and b is 2, since 7 % 2 is 1.
        int b = digits.First(y => a % y != 0);
        Assert.Equal("The answer is a decimal number", Judge(a.ToString(), "÷", b.ToString()));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void ALevelFixesItsPanelsInTheirBoxes(int level)
    {
        StartPuzzle(level, "1,1,0,0");
        string[] answer = Answer;
        int equal = Array.IndexOf(answer, "=");
        for (int box = 0; box < answer.Length; box++)
        {
            bool symbol = !IsDigit(answer[box]);
            // An active box button means the box is open; at level 1, for example, left-side
            // digits and symbols are open while "=" and everything right of it are fixed.
            bool fixedHere = answer[box] == "=" ? level <= 3
                : symbol ? level == 0 || level == 2 || box > equal
                : box > equal && level <= 1;
            Assert.Equal(!fixedHere, Game.boxBtns[box].gameObject.activeSelf);
        }
        // Each open box must have exactly one unplaced panel in the lane.
        Assert.Equal(Game.boxBtns.Take(Boxes).Count(b => b.gameObject.activeSelf), LanePanels.Count());
    }

    [Theory]
    [InlineData(0, "1,1,0,0")]
    [InlineData(1, "1,0,1,0")]
    [InlineData(2, "0,1,0,1")]
    public void APuzzleKeepsToTheLargestNumberAndTheChosenOperators(int max, string operators)
    {
        StartPuzzle(4, operators, max);
        // The flags map by position onto + - × ÷, so "1,0,1,0" allows + and ×.
        string[] chosen = new[] { "+", "-", "×", "÷" }.Where((o, i) => operators.Split(',')[i] == "1").ToArray();
        for (int i = 0; i < 5; i++)
        {
            string[] answer = Answer;
            int equal = Array.IndexOf(answer, "=");
            Assert.All(answer.Take(equal).Where(t => !IsDigit(t)), t => Assert.Contains(t, chosen));
            // The right side is joined and parsed with any sign, then bounded by max: 0 allows 0
            // to 9 and 2 allows 0 to 999.
            Assert.InRange(Math.Abs(int.Parse(string.Concat(answer.Skip(equal + 1)))), 0, Math.Pow(10, max + 1) - 1);
            Tap("SKIP");
        }
    }

    [Fact]
    public void EveryThirtyFiveCountedShowsTheInterstitialAndLoadsAnother()
    {
        StartPuzzle();
        Tap("SKIP");
        Tap("HINT");
        Assert.Equal(7, PlayerPrefs.GetInt("DATA_PLAY_COUNT", 0));
        Assert.DoesNotContain("interstitial shown", Output);
        for (int i = 0; i < 6; i++) Tap("SKIP");
        // After six more skips the count shows 2 rather than a larger number, so it has passed 35
        // and started again.
        Assert.Equal(2, PlayerPrefs.GetInt("DATA_PLAY_COUNT", 0));
        // Only text after the shown line is searched, so the load must follow the showing; IndexOf
        // gives -1 and Substring throws if nothing was shown.
        string after = Output.Substring(Output.IndexOf("ad: interstitial shown"));
        Assert.Contains("ad: interstitial loaded", after);
    }

    [Fact]
    public void TheClearCountStopsAt9999()
    {
        // The count starts one short of 9999, so the first solve reaches it and the second must
        // not pass it.
        Launch(("DATA_INIT_TITLE", 1), ("DATA_INIT_GAME", 1), ("DATA_CLEAR_COUNT", 9998));
        Tap("START");
        Solve();
        Tap("RES_NEXT");
        Solve();
        Assert.Equal("9999", string.Concat(Game.stageNoTexts.Select(t => t.text)));
        Assert.Equal(9999, PlayerPrefs.GetInt("DATA_CLEAR_COUNT", 0));
        Assert.True(Game.resBgImg.gameObject.activeSelf);
    }

    [Fact]
    public void PuzzlesWithOnlyMultiplicationKeepComing()
    {
        StartPuzzle(4, "0,0,1,0");
        Task skips = Task.Run(() =>
        {
            // The skips run on a worker task so that the wait below can time out if making a
            // puzzle never ends.
            for (int i = 0; i < 60; i++) Tap("SKIP", 3);
        });
        Assert.True(skips.Wait(TimeSpan.FromSeconds(30)), "making a puzzle hung");
        // Apart from "=" and "-", every symbol in the last answer must be ×.
        Assert.All(Answer.Where(t => !IsDigit(t) && t != "=" && t != "-"), t => Assert.Equal("×", t));
    }
}
