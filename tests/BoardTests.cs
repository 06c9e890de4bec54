/*
 * xUnit tests that play the levels through Host, just as typed commands would, and then read the
 * results from BoardManager.instance, the named Text objects and the tiles' TextMesh components.
 * The engine keeps its scene, timers, PlayerPrefs and the current scene name in static fields,
 * which is why the assembly turns off parallel tests. Each test starts its own scene through
 * Host.Start. Spell writes letters straight onto tiles so that a drag spells a known word. Waits
 * are in simulated seconds, so a test takes no real time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoardTests
{
    /// <summary>
    /// Finds only active objects; a missing or hidden one throws NullReferenceException.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    // Starts a level and waits until the tip is gone and the first goal is set.
    static BoardManager Play(string scene)
    {
        Host.Start(scene);
        Host.Run("wait 5");
        return BoardManager.instance;
    }

    static void Spell(BoardManager board, string letters, params int[] at)
    {
        // Letter i goes on tile at[i]; only the text changes, not the colour.
        for (int i = 0; i < at.Length; i++) board.indices[at[i]].GetComponent<TextMesh>().text = letters[i].ToString();
    }

    // Trails C A T over tiles 0, 1 and 2.
    static void TrailCat(BoardManager board)
    {
        // Tiles 0, 1 and 2 are rows 0 to 2 of column 0, so the word reads upward.
        Spell(board, "CAT", 0, 1, 2);
        Host.Run("drag 0 1 2");
    }

    [Fact]
    public void BoardSetUp()
    {
        Host.Start("02Level0");
        var board = BoardManager.instance;
        // A 5 by 5 board has 25 tiles.
        Assert.Equal(25, board.indices.Count);
        Assert.All(board.indices, t => Assert.Equal(GameObject.Find("Panel").transform, t.transform.parent));
        // Column by column: index 6 is column 1, row 1.
        Vector3 at(int i) => board.indices[i].transform.position;
        // Index 1 is column 0, row 1, and index 5 is column 1, row 0, so tile 6 shares a row with
        // 1 and a column with 5.
        Assert.True(at(6).x > at(1).x && at(6).y == at(1).y);
        Assert.True(at(6).y > at(5).y && at(6).x == at(5).x);
        var letters = board.indices.Select(t => t.GetComponent<TextMesh>().text[0]).ToList();
        Assert.All(letters, c => Assert.Contains(c, board.LetterOptions));
        Assert.All(board.LettersShouldBeUnique, c => Assert.True(letters.Count(l => l == c) <= 1));
        // Scenes sets numVowels to 8.
        Assert.True(letters.Count(c => "AEIOU".Contains(c)) >= board.numVowels);
        // The dictionary keeps 3..10-letter words without digits or - . ' / &.
        Assert.Contains("eat", board.UnScramble("TEA"));
        // "abbreviate" has ten letters and is found; "abbreviated" has eleven and "an" two, so
        // both give nothing.
        Assert.Contains("abbreviate", board.UnScramble("abbreviate"));
        Assert.Empty(board.UnScramble("abbreviated"));
        Assert.Empty(board.UnScramble("an"));
        Assert.Empty(board.UnScramble("I'd"));
        // While the tip shows, the board is waiting: a drag does nothing.
        Host.Run("drag 0 1 2");
        // The drag is sent while the tip is still up.
        Assert.Empty(board.UserMade);
        Assert.Equal(Color.white, board.indices[1].GetComponent<TextMesh>().color);
        // Counting the frames of Start and the drag, the game clock reads 2.96 s after this wait
        // and 3.16 s after the next one, so the tip is expected to clear between those two times.
        Host.Run("wait 2.9");
        Assert.NotEmpty(Text("Tip"));
        Assert.Empty(Text("Goal"));
        Host.Run("wait 0.2");
        Assert.Empty(Text("Tip"));
        Host.Run("wait 1");
        Assert.EndsWith("Letter Word", Text("Goal"));
    }

    [Fact]
    public void TrailAWord()
    {
        var board = Play("LevelScore");
        // J and Q sit on rows 3 and 4, just above the word.
        Spell(board, "CATJQ", 0, 1, 2, 3, 4);
        // The score is the total length of the words found for C A T; if only act and cat are
        // found, that is 3 + 3 = 6.
        int expected = board.UnScramble("CAT").Sum(w => w.Length);
        Host.Run("drag 0 1 2");
        Assert.Contains("ACT", Text("Journal"));
        Assert.Contains("CAT", Text("Journal"));
        Assert.Equal(expected, board.UserScore);
        Assert.Equal(Color.green, board.indices[1].GetComponent<TextMesh>().color);
        // A tap while the board waits does not score the word again.
        Host.Run("tap 5");
        // Tile 5 is column 1, row 0.
        Assert.Equal(expected, board.UserScore);
        Host.Run("wait 3");
        Assert.Equal(expected.ToString(), Text("Score"));
        // The unused letters above the word move down; the used ones are gone.
        Assert.Equal("J", board.indices[0].GetComponent<TextMesh>().text);
        // Rows 0 to 2 of column 0 are used, so J and Q fall from rows 3 and 4 to rows 0 and 1.
        Assert.Equal("Q", board.indices[1].GetComponent<TextMesh>().text);
        Assert.Equal("3", Text("BestWordCount"));
        Assert.All(board.indices, t => Assert.Equal(Color.white, t.GetComponent<TextMesh>().color));

        // Too short, and no word: the tiles turn white and nothing scores.
        Spell(board, "XQJ", 5, 6, 7);
        // Two letters are too short, and X Q J is not a word.
        Host.Run("drag 5 6");
        Host.Run("drag 5 6 7");
        Assert.Equal(expected, board.UserScore);
        Assert.All(board.indices, t => Assert.Equal(Color.white, t.GetComponent<TextMesh>().color));
    }

    [Fact]
    public void SwipesSwapWithTheNeighbourAndATapGreysWords()
    {
        var board = Play("02Level0");
        // Every tile is allowed to swipe, and the Q fill keeps any word from forming.
        foreach (var t in board.indices) t.GetComponent<TileScript>().CanSwipe = true;
        Spell(board, new string('Q', 25), Enumerable.Range(0, 25).ToArray());
        // Tile 12 is column 2, row 2, so its neighbours are 13 above, 11 below, 7 to the left and
        // 17 to the right.
        foreach (var (way, neighbour) in new[] { ("up", 13), ("down", 11), ("left", 7), ("right", 17) })
        {
            Spell(board, "AB", 12, neighbour);
            Host.Run("swipe 12 " + way);
            Assert.Equal("B", board.indices[12].GetComponent<TextMesh>().text);
            Assert.Equal("A", board.indices[neighbour].GetComponent<TextMesh>().text);
        }
        // Up from the top row there is no neighbour: nothing is swapped.
        Spell(board, "J", 4);
        // Tile 4 is the top of column 0.
        Host.Run("swipe 4 up");
        Assert.Equal("J", board.indices[4].GetComponent<TextMesh>().text);

        // A tap reads up the column from tile 6 (C A T) and along its row (C Q Q).
        Spell(board, "CAT", 6, 7, 8);
        // Tiles 6, 7 and 8 are rows 1 to 3 of column 1; only those three are expected to turn
        // grey.
        Host.Run("tap 6");
        var grey = board.indices.FindAll(t => t.GetComponent<TextMesh>().color == Color.gray);
        Assert.Equal(new[] { board.indices[6], board.indices[7], board.indices[8] }, grey);
        Host.Run("wait 3");
        Assert.All(board.indices, t => Assert.Equal(Color.white, t.GetComponent<TextMesh>().color));

        // A word that reaches the board's edge is found too.
        Spell(board, new string('Q', 25), Enumerable.Range(0, 25).ToArray());
        // Tiles 22 to 24 are rows 2 to 4 of column 4, so the word ends in the top corner.
        Spell(board, "CAT", 22, 23, 24);
        Host.Run("tap 22");
        grey = board.indices.FindAll(t => t.GetComponent<TextMesh>().color == Color.gray);
        Assert.Equal(new[] { board.indices[22], board.indices[23], board.indices[24] }, grey);
    }

    [Fact]
    public void WordLengthGoals()
    {
        var board = Play("02Level0");
        // The goal starts at 3 or 4 letters, and the hint is a countdown from 10 to 29.
        Assert.Matches("^[34] Letter Word$", Text("Goal"));
        Assert.Matches("^[12][0-9]$", Text("Hint"));
        // At zero the goal drops by one, but not below 3.
        board.GoalWord = 4;
        // After 20 seconds the goal of 4 is missed and drops to 3; the next miss leaves it at 3.
        Host.Run("wait 20");
        Assert.Equal("Missed it!", Text("GoalGot"));
        Assert.Equal(3, board.GoalWord);
        Host.Run("wait 24");
        Assert.Equal("Missed it!", Text("GoalGot"));
        Assert.Equal(3, board.GoalWord);

        Host.Run("wait 3");
        TrailCat(board);
        Assert.Equal("Got it!", Text("GoalGot"));
        // Meeting the goal sets the timer slider back to full.
        Assert.Equal(1, GameObject.Find("SliderTimer").GetComponent<Slider>().value);
        Host.Run("wait 3.5");
        Assert.EndsWith("Letter Word", Text("Goal"));

        board.GoalWord = 3;
        // With LevelSwitchMinimum 5 from Scenes, the count becomes 4, so this match completes the
        // level.
        board.levelSwitchCount = board.LevelSwitchMinimum - 1;
        TrailCat(board);
        Assert.Equal("Level Complete!", Text("Goal"));
        Host.Run("wait 1");
        Assert.NotNull(GameObject.Find("Confetti(Clone)"));
        Host.Run("wait 6");
        // LevelScore is the nextLevel that Scenes gives 02Level0.
        Assert.Equal("LevelScore", Scenes.Current);
    }

    [Fact]
    public void ScoreGoals()
    {
        var board = Play("LevelScore");
        Assert.Equal("Score Of 21", Text("Goal"));
        // 20 plus the points for C A T reaches the goal of 21.
        board.UserScore = 20;
        TrailCat(board);
        Assert.Equal("Got it!", Text("GoalGot"));
        Host.Run("wait 3");
        Assert.Equal("Score Of 42", Text("Goal"));
        // 117 plus the word's points is expected to complete the level.
        board.UserScore = 117;
        TrailCat(board);
        Assert.Equal("Level Complete!", Text("Goal"));
        Host.Run("wait 5");
        Assert.Equal("LevelTime", Scenes.Current);
    }

    [Fact]
    public void TimeGoalRunsOutAfterAMatchedWord()
    {
        Host.Start("LevelTime");
        var board = BoardManager.instance;
        board.GoalTime = 10.5f;
        Host.Run("wait 5");
        // The countdown is shown as minutes:seconds.
        Assert.Equal("0:09", Text("GoalGot"));
        TrailCat(board);
        Host.Run("wait 3");
        // Each word adds a second a letter: 10.5 - 4 + 3.
        Assert.Equal("0:09", Text("GoalGot"));
        // Ten more seconds run the clock out, and three after that the level moves on to its
        // nextLevel.
        Host.Run("wait 10");
        Assert.Equal("Out of Time", Text("GoalGot"));
        Host.Run("wait 3");
        Assert.Equal("LevelCredits", Scenes.Current);
    }

    [Fact]
    public void MatchCountAndMovesGoals()
    {
        Host.Start("LevelScore");
        var board = BoardManager.instance;
        // The score goal is replaced by a match goal of 3 with a limit of 2 moves.
        board.GoalIsScore = false;
        board.GoalIsMatchCount = board.GoalIsNumberMoves = true;
        board.GoalMatch = 3;
        board.numberTriesLeft = 2;
        Host.Run("wait 5");
        Assert.Equal("3 Words Matched", Text("Goal"));
        // The GoalGot text expected after each of three C A T trails, in order.
        foreach (string expected in new[] { "Match Goal: ", "Out of Moves", "Got it!" })
        {
            TrailCat(board);
            Assert.Equal(expected, Text("GoalGot"));
            Host.Run("wait 3");
        }
    }

    [Fact]
    public void HintsFindAWordOfTheBoardsLetters()
    {
        var board = Play("LevelScore");
        board.GoalWord = 9;
        // All tiles are Z except T E S T on tiles 0, 6, 12 and 18, one step up and right each
        // time.
        Spell(board, new string('Z', 25), Enumerable.Range(0, 25).ToArray());
        Spell(board, "TEST", 0, 6, 12, 18);
        Host.Run("click PressGiveHint");
        // A score goal keeps the search on short words.
        Assert.Equal(5, board.GoalWord);
        // The hint button is hidden while the hint is searched for.
        Assert.Null(GameObject.Find("Button_Hint"));
        Host.Run("wait 4");
        // Only the sorted letters are checked, so any word made of e, s, t and t passes.
        Assert.Equal("estt", board.OrderUp(Text("JournalHint").Trim()));
        Assert.NotNull(GameObject.Find("Button_Hint"));
    }

    [Fact]
    public void IdleShowsAFoundWordAndThrowsAWorriedEmoji()
    {
        var board = Play("LevelScore");
        TrailCat(board);
        for (int round = 0; round < 2; round++)
        {
            GameObject.Find("AFKText").GetComponent<Text>().text = string.Empty;
            // Each round clears the idle text and then waits in 0.1-second steps, for at most 30
            // seconds, until it is shown again.
            float from = Time.time;
            while (Text("AFKText").Length == 0 && Time.time < from + 30) Host.Run("wait 0.1");
            // The first round must last at least AFKTime; the second may end at once.
            Assert.InRange(Time.time - from, round == 0 ? board.AFKTime : 0, 30);
            Assert.Contains(Text("AFKText"), new[] { "ACT", "CAT" });
            Assert.NotNull(GameObject.Find("Emoji2(Clone)"));
            Assert.Equal(board.worry, board.emoji.GetComponent<Renderer>().sharedMaterial.mainTexture);
        }
    }

    [Fact]
    public void OptionsPauseTheBoardAndResizeIt()
    {
        Host.Start("02Level0");
        var board = BoardManager.instance;
        // The first click comes while the tip shows, and the options are not expected to open.
        Host.Run("click OptionsToggle");
        Assert.Null(GameObject.Find("Volumen"));
        Host.Run("wait 5");
        Host.Run("click OptionsToggle");
        // With the options open, the panel and every tile are hidden.
        Assert.Null(GameObject.Find("Panel"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Tile"));
        string countdown = Text("Hint");
        Host.Run("wait 2");
        // The countdown must not move while the options are open.
        Assert.Equal(countdown, Text("Hint"));
        Host.Run("slide Rows 4");
        Host.Run("slide Columns 6");
        Assert.Equal("4 x 6", Text("NumberRowsCol"));
        Host.Run("slide Volumen 0.5");
        Host.Run("slide VolumenSFX 0.25");
        // The music volume is on the Canvas; the effects volume goes to every tile and to the
        // camera.
        Assert.Equal(0.5f, GameObject.Find("Canvas").GetComponent<AudioSource>().volume);
        Assert.All(board.indices, t => Assert.Equal(0.25f, t.GetComponent<AudioSource>().volume));
        Assert.Equal(0.25f, board.GetComponent<AudioSource>().volume);

        Host.Run("click OptionsToggle");
        Assert.Null(GameObject.Find("Volumen"));
        // 4 rows by 6 columns give 24 tiles.
        Assert.Equal(24, GameObject.FindGameObjectsWithTag("Tile").Length);
        // At least 12 of the 24 letters are expected to be vowels.
        Assert.True(board.indices.Count(t => board.IsVowel(t.GetComponent<TextMesh>().text)) >= 12);
        Host.Run("wait 2");
        Assert.NotEqual(countdown, Text("Hint"));
    }

    [Fact]
    public void ReloadBuildsANewBoardAndScrambleShuffles()
    {
        var board = Play("02Level0");
        Host.Run("wait 5");
        var old = board.indices.ToList();
        Host.Run("click ReloadTiles");
        Host.Run("wait 0.5");
        Assert.Equal(25, board.indices.Count);
        // The old tiles leave the scene and a new set of 25 takes their place.
        Assert.All(old, t => Assert.False(t.activeInHierarchy));
        // The countdown restarts: 20, or 19 once a second has passed.
        Assert.Matches("^(20|19)$", Text("Hint"));

        var letters = board.indices.Select(t => t.GetComponent<TextMesh>().text).ToList();
        Host.Run("click ScrambleTiles");
        var shuffled = board.indices.Select(t => t.GetComponent<TextMesh>().text).ToList();
        Assert.NotEqual(letters, shuffled);
        // A shuffle keeps the same letters in a different order.
        Assert.Equal(letters.OrderBy(l => l), shuffled.OrderBy(l => l));
    }

    [Fact]
    public void QuitGoesBackToTheMenu()
    {
        Play("LevelTime");
        Host.Run("click QuitApp");
        // The quit button loads the menu within the same command.
        Assert.Equal("01Splash", Scenes.Current);
    }

    [Fact]
    public void NextLevelSavesThePlayerLevelAndTheNextReadsItBack()
    {
        // PlayerPrefs stays in memory across scene loads, so the next level reads the saved value
        // back.
        int level = Play("02Level0").PlayerLevel;
        Host.Run("click NextLevel");
        Assert.Equal("LevelScore", Scenes.Current);
        Assert.Equal(level + 1, BoardManager.instance.PlayerLevel);
    }

    [Fact]
    public void EdgeChecksAndAnagrams()
    {
        Host.Start("02Level0");
        var board = BoardManager.instance;
        // 5 x 5: index 4 is the top of column 0, 20 the bottom of the last column.
        Assert.False(board.HasTileAbove(4));
        // Index 3 is row 3 of column 0, which has a tile above it.
        Assert.True(board.HasTileAbove(3));
        // Index 5 is row 0 of column 1, with nothing below it.
        Assert.False(board.HasTileBelow(5));
        Assert.True(board.HasTileBelow(6));
        Assert.False(board.HasColumnLeft(4));
        Assert.True(board.HasColumnLeft(5));
        Assert.False(board.HasColumnRight(20));
        // Index 19 is the top of column 3, which has a column to its right.
        Assert.True(board.HasColumnRight(19));
        // OrderUp gives the letters in lower case and sorted.
        Assert.Equal("aet", board.OrderUp("TEA"));
        // The results are put in lower case and duplicates are dropped before comparing, so case
        // variants in the word list count once.
        Assert.Equal(new[] { "dens", "ends", "send" }, board.UnScramble("SEND").Select(w => w.ToLower()).Distinct().OrderBy(w => w));
    }
}
