/*
 * Runs a letter-grid word game in a Unity scene: it builds a board of letter tiles, loads word
 * lists into buckets by length, and checks the letters a player gathers against those lists as
 * anagrams. Matched letters are scored or greyed, and RefreshTiles then refills those tiles and
 * bubbles each new letter to the top of its column. Goals, countdowns, hints and an idle check run
 * as coroutines and Invoke calls started by name. They share isPaused, isWaiting and IsPauseHints,
 * which the loops poll, so the options panel or a held tile suspends them. Start looks up each UI
 * object once, and every other method reuses those references.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BoardManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start to this component, so it is null until Start has run.
    /// </summary>
    public static BoardManager instance;
    public GameObject tile;
    public GameObject confetti;
    public GameObject emoji;
    public GameObject emoji2;
    private GameObject journal;
    private GameObject journalHint;
    private GameObject score;
    private GameObject bestword;

    private GameObject volumen;
    private GameObject volumensfx;
    private GameObject columns;
    private GameObject rows;
    private GameObject numberRowsCols;
    private GameObject gridLabel;
    private GameObject panelboard;
    private GameObject btnHint;
    private GameObject btnOpt;
    private GameObject btnReload;
    private GameObject btnQuit;
    private GameObject goalgot;
    private GameObject goalActual;
    private GameObject timeSub;
    private GameObject hinter;
    private GameObject sliderTimer;

    public int xSize;
    public int ySize;
    public Texture love;
    public Texture happy;
    public Texture worry;
    /// <summary>
    /// Filled by CreateBoard in the same order as indices, but every lookup in this class goes
    /// through indices.
    /// </summary>
    private GameObject[,] tiles;
    /// <summary>
    /// Index into indices of the tile most recently pressed. CrossScramble and TrickleUp move it as
    /// a cursor and then restore it.
    /// </summary>
    [HideInInspector] public int selectedIndex;
    /// <summary>
    /// Tiles in creation order, so the tile in column x and row y sits at x * ySize + y. Every
    /// neighbour and column test in this class depends on that layout.
    /// </summary>
    [HideInInspector] public List<GameObject> indices;
    [HideInInspector] public List<bool> indicesPaired;
    [HideInInspector] public bool isPressed;
    /// <summary>
    /// Set when a grid-size slider changes, so the board is rebuilt only once the options panel
    /// closes.
    /// </summary>
    [HideInInspector] public bool shouldRefreshBoard;
    [HideInInspector] public bool isMatched;
    /// <summary>
    /// Flipped by OptionsToggle and set by ClearBoard. Each timer and hint coroutine waits in place
    /// while it is true.
    /// </summary>
    [HideInInspector] public bool isPaused;
    /// <summary>
    /// Set while a tile is held (SelectTile) and cleared by DeScramble. It pauses only the hint
    /// search and the journal scroll.
    /// </summary>
    [HideInInspector] public bool IsPauseHints;
    [HideInInspector] public bool IsShifting {get; set;}
    public bool ShowsTip;
    public bool ChecksAFK;
    public bool OverrideGoals;
    public bool GoalIsScore;
    public bool GoalIsWordCount;
    public bool GoalIsMatchCount;
    public bool GoalIsNumberMoves;
    public bool GoalIsTime;
    [HideInInspector] public int UserScore;
    [HideInInspector] public int bestWordCount;
    [HideInInspector] public int numberMatchedWords;
    [HideInInspector] public int numberTries;
    [HideInInspector] public int numberTriesLeft;
    public int numVowels;
    public int GoalScore;
    public int GoalWord;
    public int GoalMatch;
    public int MinLetters = 3;
    public int MaxLetters = 11;
    public int hinterAid = 4;
    public int PlayerLevel;
    public int LevelSwitchMinimum;
    public int levelSwitchCount;
    /// <summary>
    /// Starts true so no goal or sub-timer counts as running before HideTip clears it.
    /// </summary>
    [HideInInspector] public bool isWaiting = true;
    [HideInInspector] public bool isTipped = true;
    [HideInInspector] public string UserMade = string.Empty;
    [HideInInspector] public Vector2 pressedMouseCoords = new Vector2(0f, 0f);
    public float GoalTime = 60;
    public float SubTimer = 20;
    public float subTimeTotal = 20;
    public float AFKTime = 7;
    public int LevelGoalWordMax = 9;
    public string nextLevel = string.Empty;
    /// <summary>
    /// Word lists keyed by word length, from MinLetters up to MaxLetters - 1, filled by
    /// CreateDictionary.
    /// </summary>
    Dictionary<int, List<string>> words = new Dictionary<int, List<string>>();
    public List<char> LetterOptions = new List<char>();
    public List<char> LettersShouldBeUnique = new List<char>();
    /// <summary>
    /// Letters already placed. CreateBoard and RefreshTiles use it to avoid drawing a
    /// LettersShouldBeUnique letter twice.
    /// </summary>
    List<char> UniqueLetters = new List<char>();
    /// <summary>
    /// Words found on the board by ProcessHints. JournalScroll shows them and ResetHintStuff trims
    /// them.
    /// </summary>
    List<string> HintScrambles = new List<string>();
    List<string> HintsDisplayed = new List<string>();
    /// <summary>
    /// Every matched word in upper case, used to pick the idle-screen text.
    /// </summary>
    List<string> WordsFound = new List<string>();

    public List<TextAsset> theDictionary = new List<TextAsset>();

    void Start()
    {
      // GameObject.Find cannot see inactive objects, so every option control is found first and
      // only then hidden. OptionsToggle later shows them again through these stored references.
      journal = GameObject.Find("Journal");
      journalHint = GameObject.Find("JournalHint");
      score = GameObject.Find("Score");
      bestword = GameObject.Find("BestWordCount");
      gridLabel = GameObject.Find("GridSize");
      gridLabel.SetActive(false);
      numberRowsCols = GameObject.Find("NumberRowsCol");
      numberRowsCols.SetActive(false);
      rows = GameObject.Find("Rows");
      rows.SetActive(false);
      columns = GameObject.Find("Columns");
      columns.SetActive(false);
      volumen = GameObject.Find("Volumen");
      volumen.SetActive(false);
      volumensfx = GameObject.Find("VolumenSFX");
      volumensfx.SetActive(false);
      panelboard = GameObject.Find("Panel");
      btnReload = GameObject.Find("Button_Reload");
      btnOpt = GameObject.Find("Button_Options");
      btnQuit = GameObject.Find("Button_Quit");
      btnHint = GameObject.Find("Button_Hint");
      goalgot = GameObject.Find("GoalGot");
      timeSub = GameObject.Find("Tip");
      hinter = GameObject.Find("Hint");
      sliderTimer = GameObject.Find("SliderTimer");
      goalActual = GameObject.Find("Goal");
      instance = GetComponent<BoardManager>();

      // The Rows slider sets xSize (columns of tiles across) and the Columns slider sets ySize
      // (tiles per column). BaheElRows and BaheElColumns follow the same mapping.
      xSize = Mathf.CeilToInt(rows.GetComponent<Slider>().value);
      ySize = Mathf.CeilToInt(columns.GetComponent<Slider>().value);
      Vector2 tileSize = tile.GetComponent<BoxCollider>().size;
      // Tiles are spaced four collider widths apart across and six collider heights apart upward.
      // ReloadTiles uses the same spacing.
      CreateBoard(tileSize.x * 4, 6 * tileSize.y);
      CreateDictionary();
      // Reads the saved level back, with the inspector value as the default when nothing has been
      // saved yet.
      PlayerLevel = PlayerPrefs.GetInt("PlayerLevel", PlayerLevel);
      if (ShowsTip) {
        Invoke("HideTip", 3f);
      }
      else {
        HideTip();
      }
      // The first goal starts one second after the three-second tip is hidden, so the goal text
      // does not appear under the tip.
      Invoke("NewGoal", 4f);
      if (ChecksAFK) {Invoke("AFK", AFKTime);}
    }
    /// <summary>
    /// Resetting hinterAid to 4 makes the idle hint look only for words of four or more letters,
    /// even after PressGiveHint raised it.
    /// </summary>
    public void AFK() {
        hinterAid = 4;
        StartCoroutine("CheckAFK");
    }
    public void HideTip() {
        if (timeSub != null) {
          timeSub.GetComponent<Text>().text = string.Empty;
        }
        isWaiting = isTipped = false;
    }

    IEnumerator CheckAFK() {
      // Counts down from AFKTime by about one frame per pass. Time spent paused is not counted.
      float timer = AFKTime;
      while(true) {
        while (isPaused) { yield return new WaitForSeconds(0.1f);}
        yield return new WaitForSeconds(Time.deltaTime);
        if ((timer = timer - Time.deltaTime) <= 0) {
          if (GameObject.Find("AFKText") != null && WordsFound.Count > 0) {
            GameObject.Find("AFKText").GetComponent<Text>().text = WordsFound[Random.Range(0, WordsFound.Count)];
          }
          GiveHint();
          ThrowCheers(worry, emoji2);
          // Re-arms itself, so an idle player keeps getting hints until DeScramble or
          // FinishHintStuff stops the loop.
          Invoke("AFK", AFKTime);
          break;
        }
      }
    }

    IEnumerator TrackTime() {
      while(true) {
          while (isPaused) { yield return new WaitForSeconds(0.2f);}
          // Takes 0.1 s off every 0.1 s and is clamped at zero.
          GoalTime = Mathf.Max(0, GoalTime - 0.1f);
          // Shown as minutes and two-digit seconds. For example, GoalTime 65.3 gives
          // Floor(65.3/60) = 1 and Floor(5.3) = 5, which is padded to "1:05".
          goalgot.GetComponent<Text>().text = Mathf.Floor(GoalTime/60) + ":" + (Mathf.Floor(GoalTime % 60) < 10 ? "0" : string.Empty) + Mathf.Floor(GoalTime % 60);
          yield return new WaitForSeconds(0.1f);
          if (GoalTime <= 0) {
            Invoke("TimeCallback", 0.5f);
            break;
          }
        }
    }

    IEnumerator SubTime() {
      while(true) {
          while (isPaused) { yield return new WaitForSeconds(0.2f);}
          SubTimer = Mathf.Max(0, SubTimer - 0.1f);
          // Shows only the seconds, padded to two digits. For example, 7.4 shows as "07".
          hinter.GetComponent<Text>().text = (Mathf.Floor(SubTimer % 60) < 10 ? "0" : string.Empty) + Mathf.Floor(SubTimer % 60);
          yield return new WaitForSeconds(0.1f);
          if (SubTimer <= 0) {
            Invoke("SubTimeCallback", 0.5f);
            break;
          }
        }
    }

    IEnumerator ProcessHints() {
      while(true) {
        while (isPaused || IsPauseHints) { yield return new WaitForSeconds(0.2f);}
        int count = 0;
        Dictionary<int,List<string>>.Enumerator thisIterator = words.GetEnumerator();
        string boardLetters = string.Empty;
        // Joins the letters of every tile on the board into one string, which is then compared in
        // sorted order.
        for (int indx = 0; indx < indices.Count; indx++) {
          boardLetters += indices[indx].GetComponent<TextMesh>().text;
        }
        // Checks at most GoalWord length buckets per sweep, and pauses 0.7 s between buckets so a
        // large dictionary does not stall a frame.
        while (thisIterator.MoveNext() && ++count <= GoalWord) {
          foreach (string word in thisIterator.Current.Value) {
            // A word qualifies when the goal and the word are both at least hinterAid letters
            // long, and the word's sorted letters appear as one run inside the board's sorted
            // letters. For example, board DOGX sorts to "dgox", which contains "dgo" from "dog".
            // Words already hinted are skipped.
            if (GoalWord >= hinterAid && hinterAid <= word.Length && OrderUp(boardLetters).Contains(OrderUp(word)) && !HintScrambles.Contains(word)) {
              HintScrambles.Add(word);
              thisIterator.Dispose();
              // One hint is produced per run. FinishHintStuff stops this search and the scroll
              // after 3 s and shows the hint button again.
              Invoke("FinishHintStuff", 3f);
              yield break;
            }
          }
          yield return new WaitForSeconds(0.7f);
        }
      }
    }

    IEnumerator JournalScroll() {
      while(true) {
        while (isPaused || IsPauseHints) { yield return new WaitForSeconds(0.2f);}
        int rndm = Random.Range(0, HintScrambles.Count - 1);
        // Always shows the newest hint.
        rndm = HintScrambles.Count - 1;
        // After more than three entries have been shown, the hint text is wiped to a single space
        // and counting starts again.
        if (HintsDisplayed.Count > 3) {
          journalHint.GetComponent<Text>().text = " ";
          HintsDisplayed.Clear();
        }
        if (HintScrambles.Count > 0) {
          journalHint.GetComponent<Text>().text += HintScrambles[rndm].ToUpper() + "\n";
          HintsDisplayed.Add(HintScrambles[rndm]);
        }
        yield return new WaitForSeconds(3f);
      }
    }

    IEnumerator ClearBoard() {
      goalActual.GetComponent<AudioSource>().Play();
      sliderTimer.SetActive(false);
      timeSub.SetActive(false);
      // Setting isPaused freezes every polling coroutine while the tiles are removed one at a
      // time.
      isPaused = isWaiting = true;
      for (int i = 0; i < indices.Count; i++) {
        // i % ySize == ySize - 1 marks the top tile of each column, so confetti bursts once per
        // column.
        if (i % ySize == ySize-1) {
          Instantiate(confetti, indices[i].transform.position, Quaternion.identity);
        }
        Destroy(indices[i]);
        yield return new WaitForSeconds(0.2f);
      }
    }

    IEnumerator TallyScore() {
      while(true) {
        while (isPaused) { yield return new WaitForSeconds(0.2f);}
        // Steps the shown score up by one every 0.33 s until it reaches UserScore. The Score text
        // must hold a plain integer, or int.Parse throws.
        if (int.Parse(score.GetComponent<Text>().text) < UserScore) {
          score.GetComponent<Text>().text = (int.Parse(score.GetComponent<Text>().text) + 1).ToString();
        }
        else {break;}
        yield return new WaitForSeconds(0.33f);
      }
    }

    /// <summary>
    /// A time goal moves to the next level. Any other goal reloads the board, sets a new goal and
    /// resets the clock to 45 seconds.
    /// </summary>
    public void TimeCallback() {
      goalgot.GetComponent<AudioSource>().Play();
      goalgot.GetComponent<Text>().text = "Out of Time";
      isWaiting = true;
      if (GoalIsTime) {
        Invoke("NextLevel", 3f);
      }
      else {
        Invoke("ReloadTiles", 2f);
        Invoke("NewGoal", 5f);
        GoalTime = 45;
      }
      emoji.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", worry);
      emoji.GetComponent<AudioSource>().volume = volumensfx.GetComponent<Slider>().value;
      Destroy(Instantiate(emoji, goalActual.GetComponent<RectTransform>().position + new Vector3(200f, 0f, 0f), Quaternion.identity), emoji.GetComponent<ParticleSystem>().main.duration * 2);
      Destroy(Instantiate(emoji, goalActual.GetComponent<RectTransform>().position - new Vector3(200f, 0f, 0f), Quaternion.identity), emoji.GetComponent<ParticleSystem>().main.duration * 2);
    }

    public void SubTimeCallback() {
      timeSub.GetComponent<AudioSource>().Play();
      goalgot.GetComponent<Text>().text = "Missed it!";
      // A missed sub-goal lowers the target length by one, but never below three letters.
      GoalWord = Mathf.Max(GoalWord - 1, 3);
      StopCoroutine("SubTime");
      Invoke("StartSubTimer", 3f);
      emoji.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", worry);
      emoji.GetComponent<AudioSource>().volume = volumensfx.GetComponent<Slider>().value;
      Destroy(Instantiate(emoji, btnOpt.GetComponent<RectTransform>().position, Quaternion.identity), emoji.GetComponent<ParticleSystem>().main.duration * 2);
    }

    public void StartSubTimer() {
      // The countdown runs only for 3- to 6-letter targets. Longer targets get no sub-timer.
      if (GoalWord > 2 && GoalWord <= 6) {
        StartCoroutine("SubTime");
      }
      // Resetting after the coroutine starts still works: the coroutine's first step runs at once
      // with the old value, but it checks for zero only after its first yield, and by then this
      // reset has happened.
      SubTimer = subTimeTotal;
      isWaiting = false;
      goalgot.GetComponent<Text>().text = "Match Goal:";
      goalActual.GetComponent<Text>().text = GoalWord + " Letter Word";
    }

    /// <summary>
    /// Unlike StartSubTimer, this keeps the remaining SubTimer and the goal text.
    /// </summary>
    public void ResumeSubTimer() {
      if (GoalWord > 2 && GoalWord <= 6) {
        StartCoroutine("SubTime");
      }
      isWaiting = false;
    }

    public void ScoreCallback() {
      isMatched = true;
      // numberTries is counted on every call, because the increment sits before the
      // GoalIsNumberMoves test.
      if ((++numberTries) >= numberTriesLeft && GoalIsNumberMoves) {
        goalgot.GetComponent<Text>().text = "Out of Moves";
        isWaiting = true;
      }
      if (GoalIsScore && UserScore >= GoalScore) {
        goalgot.GetComponent<Text>().text = "Got it!";
        // NewGoal raises GoalScore by 21 for the next score goal.
        Invoke("NewGoal", 3f);
        ThrowCheers(love, emoji);
        // The level ends once the score reaches 120, whatever PlayerLevel is.
        if (UserScore >= 120 + (PlayerLevel * 0)) {
          goalActual.GetComponent<Text>().text = "Level Complete!";
          journal.GetComponent<Text>().text = string.Empty;
          journalHint.GetComponent<Text>().text = string.Empty;
          StartCoroutine("ClearBoard");
          Invoke("NextLevel", 5f);
          isWaiting = true;
          ThrowCheers(love, emoji);
          btnReload.SetActive(false);
          btnQuit.SetActive(false);
          btnOpt.SetActive(false);
          sliderTimer.SetActive(false);
          if (btnHint != null) {btnHint.SetActive(false);}
          StopCoroutine("RefreshTiles");
        }
      }
      else if (GoalIsScore) {
        ThrowCheers(happy, emoji);
      }
      else if (GoalIsMatchCount)
      {
        if (++numberMatchedWords >= GoalMatch)
        {
          goalgot.GetComponent<Text>().text = "Got it!";
          Invoke("NewGoal", 3f);
        }
      }
      // Stopping before starting keeps a single fade running, so a new match restarts the journal
      // fade from full alpha.
      StopCoroutine("JournalFade");
      StartCoroutine("JournalFade");
    }

    public void ThrowCheers(Texture txr, GameObject prefab) {
        // The texture is set on the shared material and the volume on the source prefab, so the
        // clone and every other user of that material pick them up. The particle duration always
        // comes from emoji, even when another prefab is passed.
        emoji.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", txr);
        emoji.GetComponent<AudioSource>().volume = volumensfx.GetComponent<Slider>().value;
        Destroy(Instantiate(prefab,
          goalActual.GetComponent<RectTransform>().position,
          Quaternion.identity), emoji.GetComponent<ParticleSystem>().main.duration * 2);
    }

    public void PressGiveHint() {
      // For word-length goals, the hint search then only accepts words at least as long as the
      // current target.
      if (OverrideGoals && !GoalIsScore && !GoalIsTime){
        hinterAid = GoalWord;
      }
      GiveHint();
    }

    public void GiveHint() {
      if (OverrideGoals) {
        if (GoalIsScore || GoalIsTime)
        {
          GoalWord = Mathf.Clamp(GoalWord, 3, 5); // when used so early, BIG drop to conserve hintscrambles
        }
      }
      // The button stays hidden until FinishHintStuff turns it back on.
      if (btnHint != null) {btnHint.SetActive(false);}
      // Once more than two hints have been displayed, the hint history is trimmed and the search
      // restarted instead of a second search being stacked.
      if (HintsDisplayed.Count > 2) {
        ResetHintStuff();
      }
      else {
        StartCoroutine("ProcessHints");
        StartCoroutine("JournalScroll");
      }
    }

    public void NextLevel() {
      // The level is saved before the scene load, so the next scene's Start reads the higher
      // level.
      PlayerPrefs.SetInt("PlayerLevel", PlayerLevel += 1);
      SceneManager.LoadScene(nextLevel);
    }

    public void NewGoal()
    {
        isMatched = false;
        goalgot.GetComponent<Text>().text = "Match Goal: ";
        // Any running countdown is stopped first, so starting a new goal never leaves two copies
        // of the same coroutine running.
        if (OverrideGoals) {StopCoroutine("SubTime");}
        if (GoalIsTime) {StopCoroutine("TrackTime");}
        if (OverrideGoals)
        {
            if (GoalIsMatchCount)
            {
                goalActual.GetComponent<Text>().text = GoalMatch + " Words Matched";
            }
            else if (GoalIsScore)
            {
                GoalScore += 21;
                goalActual.GetComponent<Text>().text = "Score Of " + GoalScore;
            }
            else if(GoalIsWordCount)
            {
                if (LevelGoalWordMax > 3) {
                  // A coin flip either raises the target by one letter or keeps it, clamped to
                  // 3..LevelGoalWordMax. For example, 5 with a max of 9 becomes 5 or 6, and 9
                  // stays 9.
                  GoalWord = Mathf.Clamp(Random.Range(0f, 1f) < 0.5f ? GoalWord + 1 : GoalWord, 3, LevelGoalWordMax);
                } else {
                    GoalWord = LevelGoalWordMax;
                }
                goalActual.GetComponent<Text>().text = GoalWord + " Letter Word";
                Invoke("StartSubTimer", 0.2f);
            }
        }
        else if(GoalIsTime) {
            StartCoroutine("TrackTime");
        }
    }

    public void DelayBestScore() { bestword.GetComponent<Text>().text = bestWordCount.ToString();}
    public void BestWordCountCallback() {
        if (UserMade.Length > bestWordCount) {
          bestWordCount = UserMade.Length;
          // The displayed best length updates halfway through the particle effect, in step with
          // the cheer.
          Invoke("DelayBestScore", emoji.GetComponent<ParticleSystem>().main.duration * 0.5f);
          if (GoalIsTime) {ThrowCheers(love, emoji);}
        }
        else {if (GoalIsTime) {ThrowCheers(happy, emoji);}}
        // Each match in a word-length game pauses the sub-timer and resumes it after 3 s without a
        // reset.
        if (GoalIsWordCount) {
          Invoke("ResumeSubTimer", 3f);
          StopCoroutine("SubTime");
          isWaiting = true;
        }
        if (GoalIsWordCount && UserMade.Length >= GoalWord) {
          // Each word that meets the length target adds one to the progress slider. For example,
          // with LevelSwitchMinimum 5, the fifth such word completes the level.
          sliderTimer.GetComponent<Slider>().value = ++levelSwitchCount;
          sliderTimer.GetComponent<Slider>().maxValue = LevelSwitchMinimum;
            if (levelSwitchCount >= LevelSwitchMinimum) {
				goalActual.GetComponent<Text>().text = "Level Complete!";
				StartCoroutine("ClearBoard");
				Invoke("NextLevel", 7f);
				isWaiting = true;
                btnReload.SetActive(false);
                btnQuit.SetActive(false);
                btnOpt.SetActive(false);
                sliderTimer.SetActive(false);
                journal.GetComponent<Text>().text = string.Empty;
                journalHint.GetComponent<Text>().text = string.Empty;
                if (btnHint != null) {btnHint.SetActive(false);}
                ResetHintStuff();
                StopCoroutine("RefreshTiles");
                emoji.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", love);
            } else {
                goalgot.GetComponent<Text>().text = "Got it!";
                Invoke("NewGoal", 3f);
                emoji.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", happy);
            }
            emoji.GetComponent<AudioSource>().volume = volumensfx.GetComponent<Slider>().value;
            Destroy(Instantiate(emoji, btnOpt.GetComponent<RectTransform>().position, Quaternion.identity), emoji.GetComponent<ParticleSystem>().main.duration * 2f);
            StopCoroutine("SubTime");
        }
    }

    private void CreateBoard(float xOffset, float yOffset) {
        int randomIndex = 0;
        int counter = 0;
        tiles = new GameObject[xSize, ySize];
        UniqueLetters.Clear();
        indices.Clear();
        // Small grids are shifted by 64 units horizontally, and by 64 or 32 units vertically,
        // relative to the default start corner.
        float startX = transform.position.x - 128 + (xSize < 5 ? 64 : 0);
        float startY = transform.position.y - 128 + (ySize < 4 ? 64 : ySize < 5 ? 32 : -64);
        for (int x = 0; x < xSize; x++)  {
            for (int y = 0; y < ySize; y++) {
                GameObject letter = Instantiate(tile, new Vector3(startX + (xOffset * x), startY + (yOffset * y), 0), tile.transform.rotation);
                tiles[x, y] = letter;
                letter.transform.SetParent(panelboard.transform);
                // Redraws while the letter must be unique and has already been placed.
                // LetterOptions must therefore hold enough letters outside LettersShouldBeUnique
                // to fill the grid.
                do {
                  letter.GetComponent<TextMesh>().text = LetterOptions[Random.Range(0, LetterOptions.Count)].ToString();
                } while (LettersShouldBeUnique.Contains(letter.GetComponent<TextMesh>().text[0])
                    && UniqueLetters.Contains(letter.GetComponent<TextMesh>().text[0]));
                // Every letter placed here is recorded, not only the unique ones.
                UniqueLetters.Add(letter.GetComponent<TextMesh>().text[0]);
                indices.Add(letter);
            }
        }

        // Boards with fewer than three tiles per column keep their random letters without vowel
        // top-up.
        if (ySize < 3) {return;}
        for (int indx = 0; indx < indices.Count; indx++) {
            if (IsVowel(indices[indx].GetComponent<TextMesh>().text)) {
                counter++;
            }
        }
        // Turns random non-vowels into vowels until the board has numVowels vowels, so numVowels
        // must not exceed the tile count or this loop never ends.
        while (counter < numVowels) {
            randomIndex = Random.Range(0, ySize * xSize);
            if (!IsVowel(indices[randomIndex].GetComponent<TextMesh>().text)) {
                indices[randomIndex].GetComponent<TextMesh>().text =
                Random.value < 0.5f ? "A" :
                Random.value < 0.5f ? "E" :
                Random.value < 0.5f ? "I" :
                Random.value < 0.5f ? "O" : "U";
                counter++;
            }
        }
        if (counter > numVowels && numVowels == (xSize * ySize)) {
          for (int indx = 0; indx < indices.Count; indx++) {Destroy(indices[indx]);}
          CreateBoard(xOffset, yOffset);
        }
    }

    public bool IsVowel(string text) {return text == "A" || text == "E" || text == "I" || text == "O" || text == "U";}
    public void CreateDictionary() {
        for (int i = MinLetters; i < MaxLetters; i++) {
          words[i] = new List<string>();
        }
        for (int i = 0; i < theDictionary.Count; i++) {
            char[] delimiterChars = { '\n' };
            // Each line of each text asset is one candidate word.
            string[] text = theDictionary[i].text.Split(delimiterChars);
            foreach (string s in text) {
                // Keeps lines within MinLetters..MaxLetters-1 characters that contain none of - .
                // ' / & or any digit.
                if (s.Length >= MinLetters && s.Length < MaxLetters && !(s.Contains("-")
                    || s.Contains(".") || s.Contains("'") || s.Contains("/")
                    || s.Contains("&") || s.Contains("1") || s.Contains("2")
                    || s.Contains("3") || s.Contains("4") || s.Contains("5")
                    || s.Contains("6") || s.Contains("7") || s.Contains("8") || s.Contains("9") || s.Contains("0"))) {
                    words[s.Length].Add(s);
                }
            }
        }
    }

    /// <summary>
    /// Fades the word journal's alpha from 1 to 0 in about 6 steps of 0.17 seconds each.
    /// </summary>
    IEnumerator JournalFade() {
        float colorA = 1.0f;
        while(colorA > 0) {
            colorA -= 0.17f;
            Mathf.Clamp(colorA, 0, 1);
            journal.GetComponent<Text>().color =
              new Color(journal.GetComponent<Text>().color.r,
              journal.GetComponent<Text>().color.g,
              journal.GetComponent<Text>().color.b, colorA);
            yield return new WaitForSeconds(0.17f);
        }
    }
    /// <summary>
    /// Pauses hint processing while the tile is held. The returned index is -1 when the tile is not
    /// on the board, and selectedIndex is then left unchanged.
    /// </summary>
    public int SelectTile(GameObject Tile, Vector2 cursor) {
      IsPauseHints = true;
      pressedMouseCoords = cursor;
      for (int i = 0; i < indices.Count; i++) {
        if (indices[i] == Tile) {
            selectedIndex = i;
            return i;
        }
      }
      return -1;
    }

    public void QuitApp()
    {
        btnQuit.GetComponent<AudioSource>().Play();
        SceneManager.LoadScene("01Splash", LoadSceneMode.Single);
    }

    public void OptionsToggle()
    {
        // Ignored while the opening tip is still shown, because HideTip clears isTipped.
        if (isTipped)
            return;
        volumen.SetActive(!volumen.activeSelf);
        volumensfx.SetActive(!volumensfx.activeSelf);
        panelboard.SetActive(!panelboard.activeSelf);
        btnQuit.SetActive(!btnQuit.activeSelf);
        btnReload.SetActive(!btnReload.activeSelf);
        gridLabel.SetActive(!gridLabel.activeSelf);
        numberRowsCols.SetActive(!numberRowsCols.activeSelf);
        rows.SetActive(!rows.activeSelf);
        columns.SetActive(!columns.activeSelf);
        goalgot.SetActive(!goalgot.activeSelf);
        if (sliderTimer != null) {sliderTimer.SetActive(!sliderTimer.activeSelf);}
        if (timeSub != null) {timeSub.SetActive(!timeSub.activeSelf);}
        if (btnHint != null) {btnHint.SetActive(!btnHint.activeSelf);}
        goalActual.SetActive(!goalActual.activeSelf);
        // Every polling coroutine freezes while the panel is open and resumes on the next toggle.
        isPaused = !isPaused;
        btnOpt.GetComponent<AudioSource>().Play();
        // A grid size changed in the panel takes effect only when the panel closes.
        if (shouldRefreshBoard) {
            ReloadTiles();
            shouldRefreshBoard = false;
        }
    }

    public void BaheElVolumen() {GameObject.Find("Canvas").GetComponent<AudioSource>().volume = volumen.GetComponent<Slider>().value;}
    public void BaheElRows() {
        // Half the tiles, rounded down, become the vowel target. For example, 5 x 4 gives 10 and 5
        // x 5 gives 12.
        xSize = Mathf.CeilToInt(rows.GetComponent<Slider>().value);
        numberRowsCols.GetComponent<Text>().text = xSize.ToString() + " x " + ySize;
        shouldRefreshBoard = true;
        numVowels = Mathf.FloorToInt(ySize * xSize * 0.5f);
    }
    public void BaheElColumns() {
        ySize = Mathf.CeilToInt(columns.GetComponent<Slider>().value);
        numberRowsCols.GetComponent<Text>().text = xSize.ToString() + " x " + ySize;
        shouldRefreshBoard = true;
        numVowels = Mathf.FloorToInt(ySize * xSize * 0.5f);
    }
    public void BaheElVolumenSFX() {
        // Applies the sound-effects slider to each effect source, including every current tile.
        GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        btnOpt.GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        btnQuit.GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        btnReload.GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        goalActual.GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        timeSub.GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        for (int i = 0; i < indices.Count; i++) {
            indices[i].GetComponent<AudioSource>().volume =  volumensfx.GetComponent<Slider>().value;
        }
    }

    /// <summary>
    /// Swaps each tile's letter with that of a random tile.
    /// </summary>
    public void ScrambleTiles() {
        string temp;
        int randomIndex = 0;
        for (int i = 0; i < indices.Count; i++) {
            randomIndex = Random.Range(0, indices.Count);
            temp = indices[randomIndex].GetComponent<TextMesh>().text;
            indices[randomIndex].GetComponent<TextMesh>().text = indices[i].GetComponent<TextMesh>().text;
            indices[i].GetComponent<TextMesh>().text = temp;
        }
        btnReload.GetComponent<AudioSource>().Play();
    }

    public void ReloadTiles() {
        // A reload during an active word-length goal restarts the sub-timer and clears hint and
        // journal state, so the old board's hints do not carry over.
        if (GoalIsWordCount && !isWaiting) {
        Invoke("StartSubTimer", 0.2f);
        StopCoroutine("SubTime");
        isWaiting = true;
        ResetHintStuff();
        journal.GetComponent<Text>().text = string.Empty;
        journalHint.GetComponent<Text>().text = string.Empty;
        }
    btnReload.GetComponent<AudioSource>().Play();
    for (int i = 0; i < indices.Count; i++) {
        Destroy(indices[i]);
      }
    // The list is emptied after the tiles are destroyed. CreateBoard clears it as well, then
    // refills it in the x * ySize + y order.
    indices.Clear();
    Vector2 tileSize = tile.GetComponent<BoxCollider>().size;
    CreateBoard(tileSize.x * 4, 6 * tileSize.y);
    }

    IEnumerator RefreshTiles() {
        // The two-second wait keeps the grey highlight visible before the matched tiles are
        // replaced.
        yield return new WaitForSeconds(2f);
        int vowelTally = 0;
        // Letters just used in a word are freed, so refills may draw them again.
        foreach (char chr in UserMade) {
            if (UniqueLetters.Contains(chr)) {
                UniqueLetters.Remove(chr);
            }
        }
        for (int i = 0; i < indices.Count; i++) {
            if (IsVowel(indices[i].GetComponent<TextMesh>().text)) {
              vowelTally++;
            }
        }
        // From the top down, so the letters that trickle down into a refilled tile are never used
        // ones.
        for (int i = indices.Count - 1; i >= 0; i--) {
          // Only tiles greyed by HighlightBoard (any colour other than white) are refilled.
          if (indices[i].GetComponent<TextMesh>().color != Color.white) {
            int randomIndex = Random.Range(0, LetterOptions.Count);
            indices[i].GetComponent<TextMesh>().color = Color.white;
            // Refills are vowels until the board holds numVowels of them, and other letters after
            // that.
            if (vowelTally < numVowels) {
              vowelTally++;
              indices[i].GetComponent<TextMesh>().text =
              Random.value < 0.5f ? "A" :
              Random.value < 0.5f ? "E" :
              Random.value < 0.5f ? "I" :
              Random.value < 0.5f ? "O" : "U";
            } else {
              // Keeps drawing until the letter is absent from UniqueLetters, so LetterOptions
              // needs at least one letter not in that list.
              while (UniqueLetters.Contains(LetterOptions[randomIndex])) {randomIndex = Random.Range(0, LetterOptions.Count);}
              indices[i].GetComponent<TextMesh>().text = LetterOptions[randomIndex].ToString();
              if (LettersShouldBeUnique.Contains(LetterOptions[randomIndex])) {UniqueLetters.Add(LetterOptions[randomIndex]);}
            }
            selectedIndex = i;
            // TrickleUp bubbles the new letter to the top of the column, and the letters above
            // each move down one place.
            TrickleUp();
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(0.2f);
          }
        }
        isWaiting = false;
        // A time goal earns one second per letter of the word made. Otherwise the clock goes back
        // to 45.
        if (GoalIsTime) {GoalTime += UserMade.Length;}
        else {GoalTime = 45;}
        // Hint history is dropped after more than 21 found words, so old hints can be found again.
        if (HintScrambles.Count > 21) {
          HintScrambles.Clear();
          HintsDisplayed.Clear();
        }
    }

    public void SwapTile(GameObject Tile) {
      // Only the letter text is exchanged; the tiles themselves do not move. An out-of-range
      // selectedIndex does nothing.
      if (0 <= selectedIndex && indices.Count > selectedIndex) {
        string temp = Tile.GetComponent<TextMesh>().text;
        Tile.GetComponent<TextMesh>().text = indices[selectedIndex].GetComponent<TextMesh>().text;
        indices[selectedIndex].GetComponent<TextMesh>().text = temp;
      }
    }

    public void TrickleLerp(GameObject Tile) {
      Tile.GetComponent<RectTransform>().SetPositionAndRotation(Tile.GetComponent<RectTransform>().position, Tile.GetComponent<RectTransform>().rotation);
    }

    public void TrickleUp() {
        int startIndex = selectedIndex;
        // Walks from the selected tile to the column top. For example, with ySize 4 and selection
        // 1 in column a,b,c,d, the swaps give a,c,b,d and then a,c,d,b, so b ends on top.
        while (selectedIndex % ySize < ySize - 1) {
          SwapTile(indices[selectedIndex++]);
        }
        selectedIndex = startIndex;
    }

    public void DelayScore() {
        StartCoroutine("TallyScore");
    }

    public bool DeScramble() {
        // Every dictionary word that is an anagram of the player's letters counts. For example,
        // TEA also matches eat and ate, and each scores its own length.
        List<string> words = UnScramble(UserMade);
        journal.GetComponent<Text>().text = string.Empty;
        journal.GetComponent<Text>().color = Color.yellow;
        foreach (string s in words) {
            UserScore += s.Length;
            Invoke("DelayScore", emoji.GetComponent<ParticleSystem>().main.duration * 0.5f);
            WordsFound.Add(s.ToUpper());
            journal.GetComponent<Text>().text += " \n" + s.ToUpper();
            // Each word adds two seconds per letter to the sub-timer, capped at subTimeTotal. For
            // example, 10 with a 3-letter word and a total of 20 becomes 16.
            SubTimer = Mathf.Min(SubTimer + s.Length * 2, subTimeTotal);
        }
        if (words.Count > 0 && GameObject.Find("AFKText") != null) {
          GameObject.Find("AFKText").GetComponent<Text>().text = words[Random.Range(0, words.Count)].ToUpper();
        }
        if (words.Count > 0) {
            StartCoroutine("RefreshTiles");
            ScoreCallback();
            BestWordCountCallback();
            journalHint.GetComponent<Text>().text = string.Empty;
            ResetHintStuff();
        }
        // Any attempt, matched or not, restarts the idle countdown.
        if (ChecksAFK) {
          StopCoroutine("CheckAFK");
          Invoke("AFK", AFKTime);
        }
        IsPauseHints = false;
        return words.Count > 0;
    }

    public void ResetHintStuff() {
      // After more than 21 found words, the hint history is cleared before the search restarts.
      if (HintScrambles.Count > 21) {
        HintScrambles.Clear();
        HintsDisplayed.Clear();
      }
      FinishHintStuff();
      StartCoroutine("ProcessHints");
      StartCoroutine("JournalScroll");
    }

    public void FinishHintStuff() {
        StopCoroutine("ProcessHints");
        StopCoroutine("JournalScroll");
        if (btnHint != null) {btnHint.SetActive(true);}
        if (ChecksAFK) {
          StopCoroutine("CheckAFK");
          Invoke("AFK", AFKTime);
        }
    }

    public void HighlightBoard(string built, List<int> trackers) {
        // At least three letters, and at least one dictionary word with exactly those letters, are
        // needed before the tiles turn grey for RefreshTiles.
        if (built.Length > 2 && UnScramble(built).Count > 0 ) {
          for (int ind = 0; ind < trackers.Count; ind++) {
            indices[trackers[ind]].GetComponent<TextMesh>().color = Color.gray;
          }
        }
    }

    /// <summary>
    /// Collects letters in a straight line from the selected tile to the board's edges. The first
    /// pass goes up its column and then down, and the second pass goes left and then right. After
    /// each step, the letters built so far are checked as a word. Any tile that was greyed by a
    /// match is then refilled by RefreshTiles.
    /// </summary>
    public void CrossScramble() {
      string build = string.Empty;
      List<int> IDs = new List<int>();
      int startIndex = selectedIndex;
      while (selectedIndex == startIndex || HasTileAbove(selectedIndex - 1)) {
        // The ID check keeps the start tile from being added twice when the walk turns back
        // through it.
        if (!IDs.Contains(selectedIndex)) {
          IDs.Add(selectedIndex);
          build += indices[selectedIndex].GetComponent<TextMesh>().text;
        }
        selectedIndex++;
        HighlightBoard(build, IDs);
      }
      selectedIndex = startIndex;
      while (selectedIndex == startIndex || HasTileBelow(selectedIndex + 1)) {
        if (!IDs.Contains(selectedIndex)) {
          IDs.Add(selectedIndex);
          build += indices[selectedIndex].GetComponent<TextMesh>().text;
        }
        selectedIndex--;
        HighlightBoard(build, IDs);
      }
      // Row letters are built separately from column letters, so a word never mixes a column with
      // a row.
      build = string.Empty;
      IDs.Clear();
      selectedIndex = startIndex;
      while (selectedIndex == startIndex || HasColumnLeft(selectedIndex + ySize)) {
        if (!IDs.Contains(selectedIndex)) {
          IDs.Add(selectedIndex);
          build += indices[selectedIndex].GetComponent<TextMesh>().text;
        }
        selectedIndex -= ySize;
        HighlightBoard(build, IDs);
      }
      selectedIndex = startIndex;
      while (selectedIndex == startIndex || HasColumnRight(selectedIndex - ySize)) {
        if (!IDs.Contains(selectedIndex)) {
          IDs.Add(selectedIndex);
          build += indices[selectedIndex].GetComponent<TextMesh>().text;
        }
        selectedIndex += ySize;
        HighlightBoard(build, IDs);
      }
      selectedIndex = startIndex;
      if (IDs.Count > 0) {
        StartCoroutine("RefreshTiles");
      }
    }
    public List<string> UnScramble(string word) {
        List<string> anagrams = new List<string>();
        Dictionary<int, List<string>>.Enumerator thisIterator = words.GetEnumerator();
        while (thisIterator.MoveNext()) {
         foreach (string wordString in thisIterator.Current.Value) {
           // With equal lengths, Contains on the sorted forms amounts to equality, so this is an
           // exact anagram test that ignores case. For example, TAE and eat both sort to "aet".
           if (word.Length == wordString.Length && OrderUp(wordString).Contains(OrderUp(word)))
             anagrams.Add(wordString);
         }
       }
       thisIterator.Dispose();
       return anagrams;
    }

    public string OrderUp(string wrd)  {
      List<string> letters = new List<string>();
      foreach (char chr in wrd) {
        letters.Add(chr.ToString());
      }
      // Letters are sorted as one-character strings and lower-cased only afterwards. For example,
      // "DOG" sorts to "DGO" and returns "dgo".
      letters.Sort();
      string sorted = string.Empty;
      foreach (string s in letters){
        sorted += s;
      }
      return sorted.ToLower();
    }

    public bool DoSpritesMatch(GameObject A, GameObject B) { return A.GetComponent<TextMesh>().text == B.GetComponent<TextMesh>().text; }

    /// <summary>
    /// The four edge checks assume the index order set up in CreateBoard. HasTileAbove and
    /// HasTileBelow look for a neighbour in the same column. HasColumnLeft and HasColumnRight look
    /// for a column ySize indices away.
    /// </summary>
    public bool HasTileAbove(int selection) { return ySize - 1 > selection % ySize; }
    /// <summary>
    /// For example, with ySize 4, index 6 is row 2 of column 1, so a tile above exists (2 &lt; 3)
    /// and so does one below (2 &gt; 0).
    /// </summary>
    public bool HasTileBelow(int selection) { return 0 < selection % ySize; }
    public bool HasColumnLeft(int selection) { return -1 < selection - ySize; }
    public bool HasColumnRight(int selection) { return indices.Count > selection + ySize; }
}
