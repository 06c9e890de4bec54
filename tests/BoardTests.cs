using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoardTests
{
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
        for (int i = 0; i < at.Length; i++) board.indices[at[i]].GetComponent<TextMesh>().text = letters[i].ToString();
    }

    [Fact]
    public void BoardSetUp()
    {
        Host.Start("02Level0");
        var board = BoardManager.instance;
        Assert.Equal(25, board.indices.Count);
        Assert.All(board.indices, t => Assert.Equal(GameObject.Find("Panel").transform, t.transform.parent));
        // Column by column: index 6 is column 1, row 1.
        Vector3 at(int i) => board.indices[i].transform.position;
        Assert.True(at(6).x > at(1).x && at(6).y == at(1).y);
        Assert.True(at(6).y > at(5).y && at(6).x == at(5).x);
        var letters = board.indices.Select(t => t.GetComponent<TextMesh>().text[0]).ToList();
        Assert.All(letters, c => Assert.Contains(c, board.LetterOptions));
        Assert.All(board.LettersShouldBeUnique, c => Assert.True(letters.Count(l => l == c) <= 1));
        Assert.True(letters.Count(c => "AEIOU".Contains(c)) >= board.numVowels);
        // The dictionary keeps 3..10-letter words without digits or - . ' / &.
        Assert.Contains("eat", board.UnScramble("TEA"));
        Assert.Contains("abbreviate", board.UnScramble("abbreviate"));
        Assert.Empty(board.UnScramble("abbreviated"));
        Assert.Empty(board.UnScramble("an"));
        Assert.Empty(board.UnScramble("I'd"));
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
        Spell(board, "CAT", 0, 1, 2);
        int expected = board.UnScramble("CAT").Sum(w => w.Length);
        Host.Run("drag 0 1 2");
        Assert.Contains("ACT", Text("Journal"));
        Assert.Contains("CAT", Text("Journal"));
        Assert.Equal(expected, board.UserScore);
        Assert.Equal(Color.green, board.indices[1].GetComponent<TextMesh>().color);
        Host.Run("wait 3");
        Assert.Equal(expected.ToString(), Text("Score"));
        Assert.Equal("3", Text("BestWordCount"));
        Assert.All(board.indices, t => Assert.Equal(Color.white, t.GetComponent<TextMesh>().color));

        // Too short, and no word: the tiles turn white and nothing scores.
        Spell(board, "XQJ", 5, 6, 7);
        Host.Run("drag 5 6");
        Host.Run("drag 5 6 7");
        Assert.Equal(expected, board.UserScore);
        Assert.All(board.indices, t => Assert.Equal(Color.white, t.GetComponent<TextMesh>().color));
    }
}
