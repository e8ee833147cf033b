// Each job of the game, played through example/'s scene and commands as a player does; then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test builds a new Escena over its own temporary prefs and layout files. It drives the
/// scene only through Do, Frames and ScreenText, then checks the screen text, the prefs file or the
/// game's fields. Tests run one at a time (the assembly attribute) because Engine, PlayerPrefs and
/// Application are static and shared by every scene.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates the file empty, so the first Open finds no key and every GetInt
    /// gives 0 until the game writes its defaults. Tests that need a starting state write lines
    /// into it before Start.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();
    /// <summary>
    /// Empty until PlayFile writes a layout into it. Start passes it twice as the game's files, so
    /// there are two file layouts with the same content.
    /// </summary>
    readonly string layout = Path.GetTempFileName();
    Escena escena;
    /// <summary>
    /// Kept so a test can take the same pair again after Undo has put it back.
    /// </summary>
    int[] taken; // the last pair taken off
    principal game => escena.game;

    /// <summary>
    /// Only the two temp files need removing: the next Escena resets the engine itself.
    /// </summary>
    public void Dispose()
    {
        File.Delete(prefs);
        File.Delete(layout);
    }

    string Start()
    {
        escena = new Escena(prefs, new[] { layout, layout });
        // 120 frames let the start-up waits finish before the first screen is read. ScreenText
        // also clears the log, so each later screen shows only new sounds and prints.
        escena.Frames(Escena.frames);
        return escena.ScreenText();
    }

    string Run(string command, int frames = Escena.frames)
    {
        // A command that Do does not accept fails the test, with the command as the message,
        // instead of silently running frames.
        Assert.True(escena.Do(command), command);
        escena.Frames(frames);
        return escena.ScreenText();
    }

    string Play()
    {
        Start();
        return Run("click Play");
    }

    // a layout file (its third line) with a tile at each (layer, row, column), laid with peo1
    string PlayFile(params (int layer, int row, int column)[] tiles)
    {
        // 3400 cells are 5 layers of 680, each 20 rows of 34 columns. For example, (1, 5, 10) sets
        // cell 680 + 170 + 10 = 860.
        char[] cells = new string('0', 3400).ToCharArray();
        foreach (var t in tiles)
            cells[t.layer * 680 + t.row * 34 + t.column] = '1';
        // The first line and the empty second line come before the cells, so the cells are the
        // file's third line.
        File.WriteAllText(layout, "layout\n\n" + new string(cells) + "\n");
        Play();
        // peo1 is sent to a game already in play, and the screen returned is the one after the
        // file's layout is laid.
        return Run("send peo1");
    }

    // the tiles shown on the screen, as index:face and shading
    static string[] TilesOf(string screen) => screen.Split('\n').First(l => l.StartsWith("tiles:")).Split(' ')[1..];

    /// <summary>
    /// Valid only after frames have run: before that, fichas holds nulls (see the test that sends
    /// tile 5 to a fresh scene).
    /// </summary>
    mitile Tile(int i) => (mitile)game.fichas[i].GetComponent(typeof(mitile));
    int Face(int i) => Tile(i).num;
    /// <summary>
    /// A layout of fewer than 144 tiles leaves the rest inactive, so the length of this array is
    /// the number of tiles on the table.
    /// </summary>
    int[] OnTable() => Enumerable.Range(0, 144).Where(i => game.fichas[i].active).ToArray();

    // a free pair of one face, as the game finds it for Hint
    int[] Pair() => game.hints.Select(h => ((mitile)h.GetComponent(typeof(mitile))).f).ToArray();

    string Take(int[] pair)
    {
        taken = pair;
        // Two frames are enough to see the first tile marked selected. The second click gets 50
        // frames, fewer than Escena.frames, before the screen is read.
        Run("tile " + pair[0], 2);
        return Run("tile " + pair[1], 50);
    }

    // takes pairs off until the layout is cleared or, unless shuffling, no free pair is left
    void Clear(bool shuffle = true)
    {
        // At most 200 moves: a full 144-tile layout needs 72 takes plus any shuffles. When the
        // game has no free pair (trancado2), Yes accepts its shuffle; with shuffle false the loop
        // stops there instead and leaves the prompt on screen.
        for (int move = 0; move < 200 && game.ntiles > 0 && !(game.trancado2 && !shuffle); move++)
            if (game.trancado2)
                Run("click Yes", 2);
            else
                Take(Pair());
    }

    [Fact]
    public void StartWritesTheDefaultsShowsHomeAndLaterResumesTheSavedLayout()
    {
        // Start writes six defaults into the empty prefs file, and there are 3 × 42 = 126 distinct
        // face materials, one set per shade. Moving on with → is saved, so a second Escena over
        // the same prefs file resumes at [2].
        string home = Start();
        Assert.Contains("[Play]", home);
        Assert.Contains("shown: fxhome logo fx", home);
        Assert.Contains("play music", home);
        Assert.Equal(144, game.fichas.Count(t => t != null));
        Assert.Equal(3 * 42, game.mate1.Concat(game.mate2).Concat(game.mate3).Distinct().Count());
        foreach (string pref in new[] { "primera=1", "luz=1", "animated=1", "musica=1", "sonido=1", "rate=0" })
            Assert.Contains(pref, File.ReadAllLines(prefs));
        Run("click Play");
        Run("click →");
        Start();
        Assert.Contains("[2]", Run("click Play"));
    }

    [Fact]
    public void PlayLaysTheLayoutDealsItInPairsAndGreysTheTilesThatAreNotFree()
    {
        string screen = Play();
        Assert.Contains("[Options]", screen);
        // With a layout in play, no effect object is active and no emitter is emitting, so the
        // shown line is empty.
        Assert.Contains("shown: \n", screen);
        // 38 is the size of the first layout. Every face appears an even number of times, so the
        // deal can be cleared in pairs.
        Assert.Equal(38, OnTable().Length);
        Assert.All(OnTable().GroupBy(Face), face => Assert.Equal(0, face.Count() % 2));
        // Assert.Contains on a collection needs an exact element, so a free tile must show no
        // suffix and a covered one exactly g.
        foreach (int i in OnTable())
            Assert.Contains($"{i}:{Face(i)}{(Tile(i).clicable ? "" : "g")}", TilesOf(screen));
    }

    [Fact]
    public void MatchingAFreePairTakesItOffTheBoard()
    {
        Play();
        int[] pair = Pair();
        Assert.Contains($"{pair[0]}:{Face(pair[0])}*", TilesOf(Run("tile " + pair[0], 2)));
        Run("tile " + pair[1], 50);
        Assert.Equal(36, game.ntiles);
        Assert.All(pair, i => Assert.False(game.fichas[i].active));
        // f holds tile index + 1 for each cell, and w[i + 1] is the cell of tile i. A taken tile
        // leaves its cell at 0.
        Assert.All(pair, i => Assert.Equal(0, game.f[game.w[i + 1]]));
    }

    [Fact]
    public void SelectingFollowsTheRulesOfFreeTilesFacesAndTheMenu()
    {
        // Before any frame the 144 slots are null, so Do finds no tile and sends no message, but
        // it still accepts the command.
        Assert.True(new Escena(prefs, new string[0]).Do("tile 5")); // before the game has made its tiles
        Play();
        Run("click ←");
        // A covered tile is ignored: no tile gets the * mark.
        int covered = OnTable().First(i => !Tile(i).clicable);
        string screen = Run("tile " + covered);
        Assert.False(principal.metido); // a click on a tile hides the menu
        Assert.Contains("[↙]", screen);
        Assert.DoesNotContain(TilesOf(screen), t => t.EndsWith("*"));
        int first = OnTable().First(i => Tile(i).clicable);
        int other = OnTable().First(i => Tile(i).clicable && Face(i) != Face(first));
        Run("tile " + first);
        // Two free tiles of different faces do not match: the first loses its mark, the second
        // becomes selected, and no tile is taken off (ntiles stays 144 on this layout).
        screen = Run("tile " + other);
        Assert.Contains($"{first}:{Face(first)}", TilesOf(screen));
        Assert.Contains($"{other}:{Face(other)}*", TilesOf(screen));
        Assert.Equal(144, game.ntiles);
    }

    [Fact]
    public void WinningMarksTheLayoutSolvedAndOffersTheNextOne()
    {
        Play();
        Clear();
        // Clear returns as soon as ntiles is 0. The extra frames let the win sequence reach its
        // end screen, with the table moved to z = -100.
        escena.Frames(Escena.frames);
        string screen = escena.ScreenText();
        Assert.Contains("[Play Next Layout]", screen);
        Assert.Contains("excelent", screen);
        Assert.Contains("table (0.0, 0.0, -100.0)", screen);
        // The first layout's key n0 becomes 1; it is later shown as [1 ✓] in the layout menu.
        Assert.Equal(1, PlayerPrefs.GetInt("n0"));
        Run("click Play Next Layout");
        Run("click ↙");
        Assert.Contains("[1 ✓]", Run("click ←"));
    }

    [Theory]
    [InlineData("OK", -1)]
    [InlineData("Later", 6)]
    public void FromTheFifthWinEveryThirdAsksForARating(string answer, int rate)
    {
        // With rate=5 this win asks for a rating. OK sets rate to -1 and opens an address; Later
        // counts it on to 6.
        File.WriteAllLines(prefs, new[] { "primera=1", "rate=5" });
        Play();
        Clear();
        string screen = escena.ScreenText();
        Assert.Contains("Rate this Game! If you like this game, please rate it", screen);
        Assert.DoesNotContain("[Play Next Layout]", screen);
        screen = Run("click " + answer);
        // Only OK opens an address, seen as the open line that the stub logs.
        Assert.Equal(answer == "OK", screen.Contains("open market://details?id=com.example.tilegame"));
        Assert.Contains("[Play Next Layout]", screen);
        Assert.Equal(rate, PlayerPrefs.GetInt("rate"));
    }

    [Fact]
    public void UndoPutsTheLastPairBack()
    {
        Play();
        int[] pair = Pair();
        // The cells are read before taking, because taking sets them to 0.
        int[] cells = pair.Select(i => game.w[i + 1]).ToArray();
        Take(pair);
        Run("click ↙");
        string screen = Run("click Undo");
        Assert.Equal(38, game.ntiles);
        Assert.All(pair, i => Assert.Contains($"{i}:{Face(i)}", TilesOf(screen)));
        // Each cell holds its tile's index + 1 again, so the pair is back in the very cells it
        // left.
        Assert.Equal(pair.Select(i => i + 1), cells.Select(c => game.f[c]));
    }

    [Fact]
    public void HintLiftsAFreePairOfOneFaceForAMoment()
    {
        Play();
        int[] pair = Pair();
        Assert.Equal(Face(pair[0]), Face(pair[1]));
        Assert.True(Tile(pair[0]).clicable && Tile(pair[1]).clicable);
        // The ^ comes from Escena marking any tile whose x scale passed 1 during the frames.
        // Exactly the pair from game.hints is lifted, in the same order.
        string[] lifted = TilesOf(Run("click Hint")).Where(t => t.EndsWith("^")).ToArray();
        Assert.Equal(pair.Select(i => $"{i}:{Face(i)}^"), lifted);
        // ScreenText cleared the marks, so no ^ after another 120 frames means the lift does not
        // repeat.
        escena.Frames(Escena.frames);
        Assert.DoesNotContain(TilesOf(escena.ScreenText()), t => t.EndsWith("^"));
    }

    [Fact]
    public void ShuffleDealsTheTilesOnTheTableAnew()
    {
        Play();
        Take(Pair());
        Run("click ↙");
        int[] before = OnTable().Select(Face).ToArray();
        Run("click Shuffle");
        Assert.Equal(36, OnTable().Length);
        // The same 36 indices stay active; only their face sequence must differ from before.
        Assert.NotEqual(before, OnTable().Select(Face));
        Assert.All(OnTable().GroupBy(Face), face => Assert.Equal(0, face.Count() % 2));
    }

    [Fact]
    public void WithNoFreePairLeftTheGameOffersToShuffle()
    {
        File.WriteAllLines(prefs, new[] { "primera=1", "current_level=2" });
        // Random deals are tried up to 20 times until one ends with no free pair. tries == 0 skips
        // reading game, which does not exist before the first Play.
        for (int tries = 0; tries < 20 && (tries == 0 || !game.trancado2); tries++)
        {
            Play();
            Clear(shuffle: false);
        }
        Assert.Contains("No More Moves Left. Do you want to shuffle?", escena.ScreenText());
        // No closes the prompt without shuffling. Undo puts back the pair taken last, and taking
        // that same pair again brings the prompt back.
        Assert.DoesNotContain("No More Moves", Run("click No"));
        Run("click ↙");
        Run("click Undo");
        Assert.Contains("No More Moves", Take(taken));
        Assert.DoesNotContain("No More Moves", Run("click Yes"));
        // After Yes shuffles, Pair finds two active, free tiles of one face.
        Assert.Equal(Face(Pair()[0]), Face(Pair()[1]));
        Assert.All(Pair(), i => Assert.True(game.fichas[i].active && Tile(i).clicable));
    }

    [Fact]
    public void ALayoutThatCannotBeDealtOffersARestart()
    {
        string screen = PlayFile((0, 5, 10), (1, 5, 10)); // one tile on another: never a free pair
        Assert.Contains("The game cannot be solved. Do you want to restart this game?", screen);
        Assert.DoesNotContain("cannot be solved", Run("click Yes"));
        Assert.Equal(90, OnTable().Length); // the layout of the same number in niveles
        // Going back to the file layout blocks the game again (trancado), and No only closes the
        // prompt.
        Run("send anterior_file");
        Assert.True(game.trancado);
        Assert.DoesNotContain("cannot be solved", Run("click No"));
        // three in a stack and one alone: every deal pairs the top with the lone tile, then only one is free
        Assert.Contains("cannot be solved", PlayFile((0, 5, 10), (1, 5, 10), (2, 5, 10), (0, 9, 20)));
    }

    [Fact]
    public void TheArrowsGoRoundTheLayoutsAndTheNumberHidesTheMenu()
    {
        Play();
        // ← from layout 1 wraps round to layout 3 with 144 tiles; → returns to layout 1 with 38.
        Assert.Contains("[3]", Run("click ←"));
        Assert.Equal(144, OnTable().Length);
        Assert.Contains("[1]", Run("click →"));
        Assert.Equal(38, OnTable().Length);
        // Clicking the layout number hides the game menu, and ↙ brings it back.
        string screen = Run("click 1");
        Assert.DoesNotContain("[Shuffle]", screen);
        Assert.Contains("[Shuffle]", Run("click ↙"));
    }

    [Fact]
    public void OptionsToggleAndAreRememberedInTheNextRun()
    {
        Play();
        Run("click Options");
        string screen = Run("click Shadow: On");
        // With shadow off, no tile carries g, not even covered ones: every active tile shows
        // exactly index:face.
        Assert.All(OnTable(), i => Assert.Contains($"{i}:{Face(i)}", TilesOf(screen)));
        Run("click Moving Layouts: On");
        Assert.Contains("stop music", Run("click Music: On"));
        Run("click Sound FX: On");
        // A new Start over the same prefs file reads the options back, so music stays off from the
        // first frame.
        Assert.DoesNotContain("play music", Start());
        Run("click Play");
        screen = Run("click Options");
        foreach (string option in new[] { "[Shadow: Off]", "[Moving Layouts: Off]", "[Music: Off]", "[SoundFX: Off]" })
            Assert.Contains(option, screen);
        // One frame after changing layout with sound off, no play line is logged.
        Assert.DoesNotContain("play", Run("click →", 1));
        Assert.Equal(Vector3.zero, game.juego.transform.position); // the layout does not slide in
    }

    [Fact]
    public void DraggingTurnsTheViewAndReleasingBringsItBack()
    {
        string screen = Play();
        // The first screen line holds the camera and table positions, which the drag must change.
        string camera = screen.Split('\n')[0];
        Assert.NotEqual(camera, Run("drag 100 -40").Split('\n')[0]);
        // An empty command is rejected, but Do first releases a held drag, so this line is the
        // release. 120 frames later the view is back where it started.
        escena.Do("");
        escena.Frames(Escena.frames);
        Assert.Equal(camera, escena.ScreenText().Split('\n')[0]);
    }

    [Fact]
    public void EscapeQuits()
    {
        Play();
        // Input.Press holds Escape for the next frame, so one frame is enough for the game to
        // quit.
        Run("esc", 1);
        Assert.True(Application.quitting);
    }

    [Fact]
    public void AnadirCollectsTheLayoutAndImprimePrintsTheCollection()
    {
        Play();
        Run("send anadir");
        Run("click →");
        Run("send anadir");
        // Each anadir collects the current built-in layout string. imprime prints them as quoted
        // lines that each end in a comma, logged by the stub after print.
        string line = $"\"{niveles.nivel[0]}\",\n\"{niveles.nivel[1]}\",\n";
        Assert.Contains("print " + line, Run("send imprime"));
    }

    [Fact]
    public void PeoLoadsTheLayoutOnTheThirdLineOfAFile()
    {
        PlayFile((0, 5, 10), (0, 5, 12), (1, 5, 11), (0, 9, 20));
        Assert.Equal(4, game.ntiles);
        Assert.Equal(new[] { 0, 1, 2, 3 }, OnTable());
        // current_level counts the file layouts from 0, so the second of the two files is 1.
        // anterior_file goes back to 0, which lays the same four tiles.
        Run("send peo1"); // on the last file: it is laid again
        Assert.Equal(1, game.current_level);
        Assert.Equal(4, OnTable().Length);
        Run("send anterior_file");
        Assert.Equal(0, game.current_level);
        Assert.Equal(4, OnTable().Length);
    }

    [Fact]
    public void FreeTilesHaveASideOpenAndNothingOnTopAndTheEdgeColumnsAreFree()
    {
        // three in a row, the last half a row lower; a tile under another; and a tile in the last column, whose
        // right side is the next row's first
        string screen = PlayFile((0, 3, 10), (0, 3, 12), (0, 4, 14), (0, 3, 20), (0, 9, 31), (0, 9, 33), (0, 10, 1), (1, 3, 20));
        // Tiles take indices in cell order: 0 (3,10), 1 (3,12), 2 (3,20), 3 (4,14), 4 (9,31), 5
        // (9,33), 6 (10,1), and 7 on layer 1 over 2. Tile 1 has 0 on its left and 3, half a row
        // lower, on its right; 2 lies under 7. Tile 5's right neighbour cell is 9·34 + 33 + 2 =
        // 341, which is tile 6 at (10,1), yet both stay free.
        Assert.Equal(new[] { 0, 3, 4, 5, 6, 7 }, OnTable().Where(i => Tile(i).clicable));
        Assert.Equal(new[] { "1", "2" }, TilesOf(screen).Where(t => t.EndsWith("g")).Select(t => t.Split(':')[0]));
    }

    [Fact]
    public void DealingPairsOnlyTilesThatCanBeTakenOffTogether()
    {
        PlayFile((0, 5, 10), (1, 5, 10), (0, 9, 4), (0, 9, 24)); // tile 3 lies on tile 0
        for (int deal = 0; deal < 12; deal++)
        {
            // Twelve rounds sample the random dealing; each deal must leave every face an even
            // number of times.
            Assert.Equal(0, OnTable().GroupBy(Face).Sum(face => face.Count() % 2));
            // Tile 3 lies on tile 0, so they can't be taken off together. The two may share a face
            // only when all four tiles do.
            Assert.False(Face(0) == Face(3) && Face(1) != Face(0), "the covered tile is dealt with the one on it");
            // One frame is enough here, since only faces are read, not the screen.
            Run("click Shuffle", 1);
        }
    }
}
