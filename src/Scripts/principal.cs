/*
 * Runs a tile-matching board game on a layered grid. A layout string of 3400 cells (5 layers × 20
 * rows × 34 columns) is read, pooled tile objects are placed on its '1' cells, and faces are dealt
 * in pairs by simulating a removal order, so the dealt board can be cleared in that order. Two
 * index maps link grid and tiles: f maps a cell to a 1-based tile number and w maps back, and the
 * free-tile test, dealing, matching and undo all read or write f. Input arrives through OnGUI
 * buttons and selecciona, while coroutines animate menus, hints and matches and bloquea holds off
 * overlapping moves. Settings and progress persist in PlayerPrefs, and Update eases the camera,
 * board and table toward their targets each frame.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

[Serializable]
public class principal : MonoBehaviour
{
    /// <summary>
    /// Labels for the four option buttons: slot 0 shadow, 1 moving layouts, 2 music, 3 sound.
    /// textos_opciones fills them and OnGUI draws them in that order.
    /// </summary>
    public string[] textosop;
    private bool musica;
    private bool sonido;
    private bool animated;
    /// <summary>
    /// When true, tiles that are not free are painted with the dimmed mate2 set, so only playable
    /// tiles look bright.
    /// </summary>
    private bool luz;
    public AudioClip click;
    public AudioClip click2;
    public AudioClip tlin;
    public AudioClip win;
    /// <summary>
    /// Suffix for the level number on the level button. It is a check mark when PlayerPrefs holds 1
    /// under "n" plus the level index, and empty otherwise.
    /// </summary>
    private string tilde;
    /// <summary>
    /// Base button size in pixels, recomputed on every OnGUI call. Windows and buttons are sized as
    /// multiples of it.
    /// </summary>
    private float dim_boton;
    public Transform trapo;
    public Transform mesa;
    public Transform excelent;
    /// <summary>
    /// While true, OnGUI shows the rating window (ID 2) and hides the "Play Next Layout" button.
    /// </summary>
    private bool elrate;
    private bool opciones;
    /// <summary>
    /// True from a win until salegane. Update slides the table away while it is set, and OnGUI
    /// offers the next layout.
    /// </summary>
    private bool gane;
    /// <summary>
    /// Update eases the board toward the origin while this is set, and clears it once the board
    /// arrives.
    /// </summary>
    private bool entra;
    /// <summary>
    /// While set, Update slides the board toward x = -75; siguiente sets it for its 0.3 s exit.
    /// </summary>
    private bool sale;
    /// <summary>
    /// Slides the board toward x = +75 while set. It also tells armado to bring the next board in
    /// from x = -45 instead of +45; armado clears it there.
    /// </summary>
    private bool sale2;
    /// <summary>
    /// Set once the player drags the camera. It stops Update's easing toward trapo until armado
    /// clears it for the next layout.
    /// </summary>
    private bool rotando;
    /// <summary>
    /// Slide fraction of the in-game button bar: 0 is hidden, 1 is fully shown. It is stepped by
    /// gomete and gosaca and used by OnGUI to place the buttons.
    /// </summary>
    private float mete;
    /// <summary>
    /// Same kind of slide fraction for the options column, stepped by gometeopciones and gosaca.
    /// </summary>
    private float meteo;
    private bool enhome;
    [NonSerialized]
    public static bool metido;
    public GameObject fxhome;
    public GameObject fxcongratulation;
    public GameObject logo;
    public Font myFont;
    public ParticleEmitter fx;
    /// <summary>
    /// Set when distribuye fails to deal every pair after repeated attempts; OnGUI then shows
    /// window 0.
    /// </summary>
    public bool trancado;
    /// <summary>
    /// Set by tocables when tiles remain but no two free tiles share a face; OnGUI then shows
    /// window 1.
    /// </summary>
    public bool trancado2;
    public GameObject estrellitas;
    public GameObject explosion1;
    public GameObject explosion2;
    public GameObject fx1;
    public GameObject fx2;
    /// <summary>
    /// Orbit point 30 units ahead of trapo along its forward axis. Drags rotate the camera around
    /// it, and Update eases the camera back to 30 units behind it.
    /// </summary>
    public Vector3 centro;
    public Material mat_base;
    /// <summary>
    /// mate1, mate2 and mate3 each hold 42 materials, one per face, indexed by face number minus 1.
    /// Start gives each set a different tint.
    /// </summary>
    public Material[] mate1;
    public Material[] mate2;
    public Material[] mate3;
    public Material mbajo1;
    public Material mbajo2;
    public Material mbajo3;
    public GameObject juego;
    /// <summary>
    /// Layout string. Its first 3400 characters are read one per grid cell, and only '1' places a
    /// tile.
    /// </summary>
    public string s;
    /// <summary>
    /// Cell grid indexed by layer*680 + row*34 + column. 0 means empty; otherwise the value is the
    /// fichas index plus 1. Example: layer 1, row 2, column 5 is 680 + 68 + 5 = 753.
    /// </summary>
    public int[] f;
    /// <summary>
    /// Inverse of f: w[tile number] is that tile's cell. Pool tile q therefore sits at cell w[q +
    /// 1].
    /// </summary>
    public int[] w;
    public GameObject tile;
    /// <summary>
    /// Face queue of 76 entries: faces 1..34 twice and 35..42 once, in shuffled order. distribuye
    /// gives the j-th dealt pair face tiles[j].
    /// </summary>
    public int[] tiles;
    /// <summary>
    /// Tiles left on the board. A match lowers it by 2, undo raises it by 2, and reaching 0 is a
    /// win.
    /// </summary>
    public int ntiles;
    /// <summary>
    /// Failed dealing attempts in the current shuffle; distribuye gives up once it passes 10.
    /// </summary>
    public int cuentashuf;
    /// <summary>
    /// Pool of 144 tile objects made once by inicio. armado deactivates the entries a layout does
    /// not use.
    /// </summary>
    public GameObject[] fichas;
    /// <summary>
    /// fichas indices of the tiles found free by the latest tocables.
    /// </summary>
    public UnityScript.Lang.Array tocarray;
    /// <summary>
    /// One matching pair of free tiles from the latest tocables, animated by gohint.
    /// </summary>
    public GameObject[] hints;
    public UnityScript.Lang.Array tempArr;
    public string[] files;
    public string texto;
    public int current_level;
    public string niv_nuevos;
    /// <summary>
    /// Set while a selection, match animation or hint runs. selecciona, goshuffle and gohint do
    /// nothing while it is set.
    /// </summary>
    public bool bloquea;
    /// <summary>
    /// bl/br are the minimum and maximum tile x, and bb/bt the minimum and maximum tile z. armado
    /// resets them to 0, so each range always includes 0.
    /// </summary>
    public float bl;
    public float br;
    public float bt;
    public float bb;
    /// <summary>
    /// The tile that last set each bound, in the order min x, max x, min z, max z.
    /// </summary>
    public GameObject[] extremos_fichas;
    public bool asignadas;
    private Vector3 camrota;
    [NonSerialized]
    public static bool puedo_rotar;
    private bool acomoda_rot;
    private Quaternion orig_cam;
    [NonSerialized]
    public static int num_clicks;
    /// <summary>
    /// Slot 0 holds the first tile of the pending pair.
    /// </summary>
    public GameObject[] f_click;
    /// <summary>
    /// Number of undo entries, and the index one past the top of the stack. It is always even,
    /// because matches push two and undo pops two.
    /// </summary>
    private int nllevo;
    /// <summary>
    /// Undo stack, read together with undoh: undoh holds a cell index and undof the tile number
    /// that occupied it.
    /// </summary>
    public int[] undof;
    public int[] undoh;
    public float ancho;
    public float alto;
    public Rect windowRect;
    /// <summary>
    /// Win counter for the rating prompt. -1 after rating stops the counting.
    /// </summary>
    private int brate;

    public principal()
    {
        // Starting on the home screen makes the first OnGUI calls draw only the Play button.
        enhome = true;
    }

    /// <summary>
    /// Rebuilds all four labels from the current flags. Every toggle and Start call it, so a label
    /// always matches the stored setting.
    /// </summary>
    public virtual void textos_opciones()
    {
        if (luz)
            textosop[0] = "Shadow: On";
        else
            textosop[0] = "Shadow: Off";
        if (animated)
            textosop[1] = "Moving Layouts: On";
        else
            textosop[1] = "Moving Layouts: Off";
        if (musica)
            textosop[2] = "Music: On";
        else
            textosop[2] = "Music: Off";
        if (sonido)
            textosop[3] = "Sound FX: On";
        else
            textosop[3] = "SoundFX: Off";
    }

    /// <summary>
    /// Reads settings, writing defaults on first run, and builds the face materials and the tile
    /// pool. After one frame it loads the saved level's layout and restores the logo.
    /// </summary>
    public virtual IEnumerator Start()
    {
        ancho = Screen.width;
        alto = Screen.height;
        bloquea = false;
        excelent.active = false;
        // An unset "primera" reads as 0. The first launch therefore stores defaults: all four
        // options on, rating counter 0, level 0.
        if (PlayerPrefs.GetInt("primera") == 0)
        {
            PlayerPrefs.SetInt("primera", 1);
            PlayerPrefs.SetInt("luz", 1);
            PlayerPrefs.SetInt("animated", 1);
            PlayerPrefs.SetInt("musica", 1);
            PlayerPrefs.SetInt("sonido", 1);
            PlayerPrefs.SetInt("rate", 0);
            PlayerPrefs.SetInt("current_level", 0);
            brate = 0;
        }
        if (PlayerPrefs.GetInt("luz") == 1)
            luz = true;
        if (PlayerPrefs.GetInt("animated") == 1)
            animated = true;
        if (PlayerPrefs.GetInt("musica") == 1)
            musica = true;
        if (PlayerPrefs.GetInt("sonido") == 1)
            sonido = true;
        // Read back in every case, so the brate = 0 set above is overwritten by the stored value.
        brate = PlayerPrefs.GetInt("rate");
        current_level = PlayerPrefs.GetInt("current_level");
        if (musica)
            fx.audio.Play();
        textos_opciones();
        camrota = transform.eulerAngles;
        orig_cam = transform.rotation;
        // Cuts a 7 × 6 texture atlas into 42 faces, with three material copies per face. Row
        // counts from 1, so the first row gets v offset 5/6 and the sixth gets 0. Example: i = 8
        // gives column 1 and row 2, so offset (0.143, 0.667).
        for (int i = 0; i < 42; i++)
        {
            float column = i % 7;
            float row = 1 + i / 7;
            mate1[i] = (Material)UnityEngine.Object.Instantiate(mat_base);
            mate2[i] = (Material)UnityEngine.Object.Instantiate(mat_base);
            mate3[i] = (Material)UnityEngine.Object.Instantiate(mat_base);
            mate1[i].mainTextureOffset = new Vector2(column / 7f, 1f - row / 6f);
            mate2[i].mainTextureOffset = new Vector2(column / 7f, 1f - row / 6f);
            mate3[i].mainTextureOffset = new Vector2(column / 7f, 1f - row / 6f);
            // mate2 is the grey tint for blocked tiles under shadow; mate3 is the yellow tint for
            // the selected tile.
            mate2[i].color = new Vector4(0.6f, 0.6f, 0.6f, 1f);
            mate3[i].color = new Vector4(1f, 1f, 0.4f, 1f);
        }
        texto = "dale";
        inicio();
        // The layout string is read one frame after the tile pool is created.
        yield return null;
        s = Convert.ToString(niveles.nivel[current_level]);
        fx.emit = true;
        // Restores full opacity on the shared logo material, because goplay fades it to alpha 0.
        Color color = logo.renderer.sharedMaterial.color;
        color.a = 1f;
        logo.renderer.sharedMaterial.color = color;
        yield return null;
    }

    /// <summary>
    /// Creates the 144 tiles far away at (-50, 500.56, -18). Each stores its pool index in
    /// mitile.f, which selecciona uses to find the partner's cell through w.
    /// </summary>
    public virtual void inicio()
    {
        for (int i = 0; i < 144; i++)
        {
            fichas[i] = (GameObject)UnityEngine.Object.Instantiate(tile,
                new Vector3(-50f, 500.56f, -18f), Quaternion.identity);
            ((mitile) fichas[i].GetComponent(typeof(mitile))).f = i;
        }
    }

    /// <summary>
    /// Leaves the home screen. It starts the bar slide-in, fades the logo alpha from 1.0 to 0.0 in
    /// 0.1 steps over 11 frames, hides the home effects, waits 0.3 s and builds the current layout.
    /// </summary>
    public virtual IEnumerator goplay()
    {
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        enhome = false;
        StartCoroutine_Auto(gomete());
        for (int i = 0; i <= 10; i++)
        {
            float a = 1f - i * 0.1f;
            Color color = logo.renderer.sharedMaterial.color;
            color.a = a;
            logo.renderer.sharedMaterial.color = color;
            yield return null;
        }
        fxhome.active = false;
        logo.active = false;
        yield return new WaitForSeconds(0.3f);
        armado();
    }

    /// <summary>
    /// Sets metido and steps mete through 0, 0.1, … 1.0, one step per frame, so the bar buttons
    /// slide in over 11 frames.
    /// </summary>
    public virtual IEnumerator gomete()
    {
        metido = true;
        for (int i = 0; i <= 10; i++)
        {
            mete = i * 0.1f;
            yield return null;
        }
    }

    /// <summary>
    /// Steps both slide fractions from 1.0 down to 0. The flags are cleared only after the last
    /// step, so the buttons stay drawn while they slide out.
    /// </summary>
    public virtual IEnumerator gosaca()
    {
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        for (int i = 0; i <= 10; i++)
        {
            mete = 1f - i * 0.1f;
            meteo = 1f - i * 0.1f;
            yield return null;
        }
        opciones = false;
        metido = false;
    }

    /// <summary>
    /// Slides the options column in over 11 frames.
    /// </summary>
    public virtual IEnumerator gometeopciones()
    {
        for (int i = 0; i <= 10; i++)
        {
            meteo = i * 0.1f;
            yield return null;
        }
    }

    /// <summary>
    /// Clears both stuck flags so their windows close. Unless a move is running, it swaps 500
    /// random pairs in the face queue and re-deals faces to the tiles still in f. Range(0, 76)
    /// excludes 76, so indices 0..75 cover the whole queue.
    /// </summary>
    public virtual void goshuffle()
    {
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        trancado = false;
        trancado2 = false;
        if (!bloquea)
        {
            for (int i = 0; i < 500; i++)
            {
                int index = UnityEngine.Random.Range(0, 76);
                int index2 = UnityEngine.Random.Range(0, 76);
                int temp = tiles[index];
                tiles[index] = tiles[index2];
                tiles[index2] = temp;
            }
            shuffle();
        }
    }

    /// <summary>
    /// Toggles shadow, stores it, and repaints at once with the matching pass.
    /// </summary>
    public virtual void goenciende()
    {
        if (!luz)
        {
            PlayerPrefs.SetInt("luz", 1);
            luz = true;
            enciende();
        }
        else
        {
            PlayerPrefs.SetInt("luz", 0);
            luz = false;
            apaga();
        }
        textos_opciones();
    }

    /// <summary>
    /// Paints pool entries 0..ntiles-1 with the plain face material and the plain base material.
    /// </summary>
    public virtual void apaga()
    {
        for (int i = 0; i < ntiles; i++)
        {
            fichas[i].renderer.sharedMaterial =
                mate1[((mitile) fichas[i].GetComponent(typeof(mitile))).num - 1];
            fichas[i].transform.GetChild(0).renderer.sharedMaterial = mbajo1;
        }
    }

    /// <summary>
    /// Recomputes free tiles, dims pool entries 0..ntiles-1, then repaints each free tile in plain
    /// colours. The dim pass must come first, or the free tiles would end up dimmed.
    /// </summary>
    public virtual void enciende()
    {
        tocables();
        for (int i = 0; i < ntiles; i++)
        {
            fichas[i].renderer.sharedMaterial =
                mate2[((mitile) fichas[i].GetComponent(typeof(mitile))).num - 1];
            fichas[i].transform.GetChild(0).renderer.sharedMaterial = mbajo2;
        }
        for (int i = 0; i < tocarray.Count; i++)
        {
            fichas[Convert.ToInt32(tocarray[i])].renderer.sharedMaterial =
                mate1[((mitile) fichas[Convert.ToInt32(tocarray[i])].GetComponent(typeof(mitile))).num - 1];
            fichas[Convert.ToInt32(tocarray[i])].transform.GetChild(0).renderer.sharedMaterial = mbajo1;
        }
    }

    /// <summary>
    /// Reverses the latest match. It pops two undo entries, writes each tile number back into its
    /// cell in f and reactivates that tile, then clears the pending selection, unblocks input and
    /// recomputes free tiles. Faces are unchanged, because removal only deactivates tiles.
    /// </summary>
    public virtual void goundo()
    {
        // Entries are pushed in pairs, so any positive count has a full pair to pop.
        if (nllevo <= 0)
            return;
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        ntiles += 2;
        nllevo--;
        // nllevo points one past the top, so it is decremented before each read.
        f[undoh[nllevo]] = undof[nllevo];
        fichas[undof[nllevo] - 1].active = true;
        nllevo--;
        f[undoh[nllevo]] = undof[nllevo];
        fichas[undof[nllevo] - 1].active = true;
        f_click[0] = null;
        f_click[1] = null;
        num_clicks = 0;
        estrellitas.active = false;
        bloquea = false;
        if (luz)
            enciende();
        else
            tocables();
    }

    /// <summary>
    /// Handles a click on pool tile q. A first click highlights the tile and stores it. A second
    /// click on the same face removes both tiles with effects, and a different face moves the
    /// selection to q. Nothing happens if q is already selected or bloquea is set.
    /// </summary>
    public virtual IEnumerator selecciona(int q)
    {
        if (fichas[q] != f_click[0] && !bloquea)
        {
            if (sonido)
            {
                base.audio.clip = click;
                base.audio.Play();
            }
            // bloquea stays held through the 0.8 s of waits in a match, so clicks, hints and
            // shuffles in that time are ignored.
            bloquea = true;
            fichas[q].renderer.sharedMaterial =
                mate3[((mitile) fichas[q].GetComponent(typeof(mitile))).num - 1];
            fichas[q].transform.GetChild(0).renderer.sharedMaterial = mbajo3;
            estrellitas.transform.position =
                fichas[q].transform.position + new Vector3(0f, 0.3f, 0f);
            estrellitas.active = true;
            if (num_clicks == 0)
            {
                f_click[0] = fichas[q];
                num_clicks++;
            }
            else if (((mitile) f_click[0].GetComponent(typeof(mitile))).num ==
                     ((mitile) fichas[q].GetComponent(typeof(mitile))).num)
            {
                ntiles -= 2;
                num_clicks = 0;
                estrellitas.active = false;
                explosion1.transform.position =
                    fichas[q].transform.position + new Vector3(0f, 0.3f, 0f);
                explosion2.transform.position =
                    f_click[0].transform.position + new Vector3(0f, 0.3f, 0f);
                fx1.transform.position = fichas[q].transform.position;
                fx2.transform.position = f_click[0].transform.position;
                fx1.active = true;
                fx2.active = true;
                // Tile numbers are 1-based, so tile q's cell is w[q + 1] and undof records q + 1.
                // Example: q = 9 stores cell w[10] and tile 10. The clicked tile is pushed first,
                // so undo restores the partner first.
                undoh[nllevo] = w[q + 1];
                undof[nllevo] = f[w[q + 1]];
                nllevo++;
                undoh[nllevo] =
                    w[((mitile) f_click[0].GetComponent(typeof(mitile))).f + 1];
                undof[nllevo] =
                    f[w[((mitile) f_click[0].GetComponent(typeof(mitile))).f + 1]];
                nllevo++;
                // Emptying both cells in f before tocables runs lets their neighbours become free.
                f[w[q + 1]] = 0;
                f[w[((mitile) f_click[0].GetComponent(typeof(mitile))).f + 1]] = 0;
                yield return new WaitForSeconds(0.3f);
                f_click[0].active = false;
                fichas[q].active = false;
                if (luz)
                    enciende();
                else
                    tocables();
                bloquea = false;
                explosion1.particleEmitter.emit = true;
                explosion2.particleEmitter.emit = true;
                if (sonido)
                {
                    base.audio.clip = tlin;
                    base.audio.Play();
                }
                fx1.active = false;
                fx2.active = false;
                yield return new WaitForSeconds(0.5f);
                explosion1.particleEmitter.emit = false;
                explosion2.particleEmitter.emit = false;
                // The win is triggered only after the last pair's effects have finished.
                if (ntiles == 0)
                    gogane();
            }
            else
            {
                // Different face: the old tile gets its plain look back and q becomes the pending
                // tile, while num_clicks stays 1.
                f_click[0].renderer.sharedMaterial =
                    mate1[((mitile) f_click[0].GetComponent(typeof(mitile))).num - 1];
                f_click[0].transform.GetChild(0).renderer.sharedMaterial = mbajo1;
                f_click[0] = fichas[q];
            }
            bloquea = false;
        }
    }

    /// <summary>
    /// Marks the level done under "n" plus the level index, shows the win state and advances the
    /// rating counter. Example: brate 5 becomes 6, and since 6 &gt;= 5 and 6 % 3 == 0 the rating
    /// window replaces the banner; it appears again at 9, 12 and so on. A counter of -1 is left as
    /// it is.
    /// </summary>
    public virtual void gogane()
    {
        PlayerPrefs.SetInt("n" + current_level, 1);
        excelent.active = true;
        gane = true;
        fxcongratulation.active = true;
        if (sonido)
        {
            base.audio.clip = win;
            base.audio.Play();
        }
        if (brate >= 0)
        {
            brate++;
            PlayerPrefs.SetInt("rate", brate);
        }
        print("brate vale" + brate + " brate%3=" + (brate % 3));
        if (brate >= 5 && brate % 3 == 0)
        {
            elrate = true;
            excelent.active = false;
        }
    }

    /// <summary>
    /// Opens the game's store page through Application.OpenURL. It stores -1 so gogane stops
    /// counting, then closes the prompt through ratelater.
    /// </summary>
    public virtual void ratenow()
    {
        Application.OpenURL("market://details?id=com.example.tilegame");
        PlayerPrefs.SetInt("rate", -1);
        brate = -1;
        ratelater();
    }

    /// <summary>
    /// Hides the rating window and shows the win banner; the counter keeps running.
    /// </summary>
    public virtual void ratelater()
    {
        elrate = false;
        excelent.active = true;
    }

    /// <summary>
    /// Builds the current layout. It stores the level, clears per-layout state and the grid, and
    /// places a pool tile on each '1' cell while recording f, w and the bounds. It then refills and
    /// shuffles the face queue, sets the camera target from the bounds and deals faces through
    /// shuffle.
    /// </summary>
    public virtual void armado()
    {
        // Storing the level here lets the next Start resume on it.
        PlayerPrefs.SetInt("current_level", current_level);
        if (PlayerPrefs.GetInt("n" + current_level) == 1)
            tilde = " ✓";
        else
            tilde = string.Empty;
        rotando = false;
        fx.emit = false;
        nllevo = 0;
        estrellitas.active = false;
        trancado = false;
        trancado2 = false;
        asignadas = false;
        cuentashuf = 0;
        bl = 0f;
        br = 0f;
        bt = 0f;
        bb = 0f;
        juego.transform.position = Vector3.zero;
        // Clearing all 3400 cells first keeps tile numbers from the previous layout out of f.
        for (int i = 0; i < 3400; i++)
            f[i] = 0;
        Vector3 position = new Vector3();
        int j = 0;
        int k = 0;
        float top = 0f;
        // Reads s in layer, row, column order, so k = l*680 + m*34 + n matches f's index. Tile j
        // goes to x = 23 - 1.5n, y = 0.56 + 1.1l, z = -18 + 2m. Example: l = 1, m = 2, n = 4 gives
        // (17, 1.66, -14).
        for (int l = 0; l < 5; l++)
        {
            for (int m = 0; m < 20; m++)
            {
                for (int n = 0; n < 34; n++)
                {
                    if (s.Substring(k,1) == "1")
                    {
                        position = new Vector3(23f, 0.56f, -18f) + new Vector3(-n * 1.5f, l * 1.1f, m * 2);
                        fichas[j].transform.position = position;
                        fichas[j].transform.parent = juego.transform;
                        // The comparisons use <= and >=, so on ties the later tile becomes the
                        // extreme. top only considers tiles that move a bound.
                        if (position.x <= bl)
                        {
                            bl = position.x;
                            extremos_fichas[0] = fichas[j];
                            if (fichas[j].transform.position.y > top)
                                top = fichas[j].transform.position.y;
                        }
                        if (position.x >= br)
                        {
                            br = position.x;
                            extremos_fichas[1] = fichas[j];
                            if (fichas[j].transform.position.y > top)
                                top = fichas[j].transform.position.y;
                        }
                        if (position.z <= bb)
                        {
                            bb = position.z;
                            extremos_fichas[2] = fichas[j];
                            if (fichas[j].transform.position.y > top)
                                top = fichas[j].transform.position.y;
                        }
                        if (position.z >= bt)
                        {
                            bt = position.z;
                            extremos_fichas[3] = fichas[j];
                            if (fichas[j].transform.position.y > top)
                                top = fichas[j].transform.position.y;
                        }
                        // j is incremented before it is stored, so f holds 1-based numbers and 0
                        // can mean empty.
                        j++;
                        f[k] = j;
                        w[j] = k;
                    }
                    k++;
                }
            }
        }
        // Reactivates the whole pool, then deactivates and unparents the entries past the layout's
        // tile count.
        for (int i = 0; i < 144; i++)
            fichas[i].active = true;
        for (int i = j; i < 144; i++)
        {
            fichas[i].active = false;
            fichas[i].transform.parent = null;
        }
        ntiles = j;
        // An odd tile count cannot be fully paired; the case only sets a marker string in texto.
        if (j % 2 == 1)
        {
            print("MALOOOO");
            texto = "MALOOOO";
        }
        else
            texto = "dale";
        // Fills faces 1..34 twice into entries 0..67 and faces 35..42 once into 68..75. A full
        // pool of 144 tiles needs 72 pairs, within the 76 entries.
        int next = 0;
        for (int face = 1; face < 35; face++)
        {
            tiles[next] = face;
            next++;
            tiles[next] = face;
            next++;
        }
        for (int face = 35; face < 43; face++)
        {
            tiles[next] = face;
            next++;
        }
        for (int i = 0; i < 1000; i++)
        {
            int index = UnityEngine.Random.Range(0, 76);
            int index2 = UnityEngine.Random.Range(0, 76);
            int temp = tiles[index];
            tiles[index] = tiles[index2];
            tiles[index2] = temp;
        }
        // Scale starts at the aspect ratio and then gets per-screen and per-level offsets.
        // Example: 1920×1080 is 1.778, above 1.7, so scale is 1.578; 1024×768 is 1.333, below
        // 1.55, so scale is 1.433. The camera terms are divided by scale, so a larger scale brings
        // the camera closer.
        float aspect = Screen.width / (1f * Screen.height);
        float scale = aspect;
        if (aspect < 1.55f)
            scale = aspect + 0.1f;
        if (aspect > 1.7f)
            scale = aspect - 0.2f;
        if (current_level == 490)
            scale -= 0.1f;
        if (current_level == 0 || current_level == 563 || current_level == 561 || current_level == 6)
            scale += 0.3f;
        if (current_level == 562)
            scale += 0.1f;
        transform.eulerAngles = camrota;
        // The camera target is centred in x between the bounds. Its height grows with the top tile
        // and the board's width and depth, and its z follows the board's z centre plus depth and
        // height terms.
        trapo.position = new Vector3((br + bl) / 2f,
            34f / scale + (1.3f * top + 0.12f * (br - bl) + 0.42f * (bt - bb)) / scale,
            9f / scale + (((bt + bb) / 2f + 0.25f * (bt - bb) + 0.2f * top) / scale));
        centro = trapo.position + 30f * trapo.forward;
        // Without animation the camera jumps to its target; with animation Update eases it there.
        if (!animated)
            transform.position = trapo.position;
        if (animated)
        {
            // Starts the new board off to one side, -45 after stepping back and +45 otherwise.
            // entra then lets Update slide it to the origin.
            if (sale2)
            {
                Vector3 pos = juego.transform.position;
                pos.x = -45f;
                juego.transform.position = pos;
                sale2 = false;
            }
            else
            {
                Vector3 pos2 = juego.transform.position;
                pos2.x = 45f;
                juego.transform.position = pos2;
            }
            shuffle();
            entra = true;
        }
        else
            shuffle();
    }

    /// <summary>
    /// Resets the attempt counter and deals faces. If dealing did not give up, it recomputes free
    /// tiles with the paint pass that matches the shadow setting. After a failed deal the free-tile
    /// pass is skipped and window 0 asks for a restart.
    /// </summary>
    public virtual void shuffle()
    {
        cuentashuf = 0;
        distribuye();
        if (!trancado && !trancado2)
            if (luz)
                enciende();
            else
                tocables();
    }

    /// <summary>
    /// A filled cell is free when the cells two columns to one side are all empty in rows -1, 0 and
    /// +1, or when it lies in edge column 0, 1, 32 or 33. Any filled cell among the nine around it
    /// (columns ±1, rows ±1) in a higher layer blocks it. Example: for cell 753 the left check
    /// reads 751, 717 and 785, and the check above starts at 1433.
    /// </summary>
    public virtual void tocables()
    {
        tocarray = new UnityScript.Lang.Array();
        for (int i = 0; i < 3400; i++)
            if (f[i] != 0)
            {
                bool flag = false;
                // For cells below 36 the row above would give a negative index, so only the same
                // row and the next row are checked.
                if (i - 2 - 34 >= 0)
                {
                    if (f[i - 2] == 0 && f[i - 2 - 34] == 0 && f[i - 2 + 34] == 0)
                        flag = true;
                    if (f[i + 2] == 0 && f[i + 2 - 34] == 0 && f[i + 2 + 34] == 0)
                        flag = true;
                }
                else
                {
                    if (i - 2 >= 0 && f[i - 2] == 0 && f[i - 2 + 34] == 0)
                        flag = true;
                    if (f[i + 2] == 0 && f[i + 2 + 34] == 0)
                        flag = true;
                }
                if (i % 34 == 0 || i % 34 == 33 || i % 34 == 32 || i % 34 == 1)
                    flag = true;
                // Cells below 2720 are in layers 0–3; the top layer has nothing above it.
                if (i < 2720)
                {
                    for (int j = 1; j < 5; j++)
                        if (i + 680 * j < 3400)
                        {
                            if (f[i + 680 * j] != 0 || f[i + 680 * j + 1] != 0 || f[i + 680 * j - 1] != 0)
                                flag = false;
                            if (f[i + 680 * j - 34] != 0 || f[i + 680 * j + 1 - 34] != 0 ||
                                f[i + 680 * j - 1 - 34] != 0)
                                flag = false;
                            if (f[i + 680 * j + 34] != 0 || f[i + 680 * j + 1 + 34] != 0 ||
                                f[i + 680 * j - 1 + 34] != 0)
                                flag = false;
                        }
                }
                if (flag)
                    tocarray.Add(f[i] - 1);
            }
        // Clears clicable on pool entries 0..ntiles-1, then sets it on each free tile.
        for (int k = 0; k < ntiles; k++)
            ((mitile) fichas[k].GetComponent(typeof(mitile))).clicable = false;
        for (int l = 0; l < tocarray.Count; l++)
            ((mitile) fichas[Convert.ToInt32(tocarray[l])].GetComponent(typeof(mitile))).clicable = true;
        // The break ends only the inner loop. Later m values can therefore overwrite hints, which
        // ends with the pair found for the last m that has a match.
        bool pairFound = false;
        for (int m = 0; m < tocarray.Count - 1; m++)
        {
            int n = m + 1;
            while (n < tocarray.Count)
            {
                if (((mitile) fichas[Convert.ToInt32(tocarray[m])].GetComponent(typeof(mitile))).num ==
                    ((mitile) fichas[Convert.ToInt32(tocarray[n])].GetComponent(typeof(mitile))).num)
                {
                    pairFound = true;
                    hints[0] = fichas[Convert.ToInt32(tocarray[m])];
                    hints[1] = fichas[Convert.ToInt32(tocarray[n])];
                    break;
                }
                n++;
            }
        }
        // Tiles remaining with no matching free pair raises the no-moves window.
        if (!pairFound && ntiles > 0)
            trancado2 = true;
    }

    /// <summary>
    /// Deals faces in reverse of play. On a copy of f it finds the free cells with the same rule as
    /// tocables, puts two at random, gives both the next face in tiles and empties them in the
    /// copy, ntiles/2 times. Each pair was free when removed, so the board can be cleared in that
    /// order. With fewer than two free cells it restarts from f.
    /// </summary>
    public virtual void distribuye()
    {
        // The copy is 4400 long so lookups in higher layers stay inside it. With k + 680l < 4365
        // guarded, the largest index read is 4364 + 35 = 4399.
        int[] array = new int[4400];
        for (int i = 0; i < 3400; i++)
            array[i] = f[i];
        for (int j = 0; j < ntiles / 2; j++)
        {
            ArrayList arrayList = new ArrayList();
            for (int k = 0; k < 3400; k++)
                if (array[k] != 0)
                {
                    bool flag = false;
                    if (k - 2 - 34 >= 0)
                    {
                        if (array[k - 2] == 0 && array[k - 2 - 34] == 0 && array[k - 2 + 34] == 0)
                            flag = true;
                        if (array[k + 2] == 0 && array[k + 2 - 34] == 0 && array[k + 2 + 34] == 0)
                            flag = true;
                    }
                    else
                    {
                        // Unlike tocables, cells 0 and 1 count as free here when nothing is to
                        // their left; both are edge columns anyway.
                        if (k - 2 >= 0)
                        {
                            if (array[k - 2] == 0 && array[k - 2 + 34] == 0)
                                flag = true;
                        }
                        else
                            flag = true;
                        if (array[k + 2] == 0 && array[k + 2 + 34] == 0)
                            flag = true;
                    }
                    if (k % 34 == 0 || k % 34 == 33 || k % 34 == 32 || k % 34 == 1)
                        flag = true;
                    if (k < 2720)
                    {
                        for (int l = 1; l < 5; l++)
                            if (k + 680 * l < 4365)
                            {
                                if (array[k + 680 * l] != 0 || array[k + 680 * l + 1] != 0 ||
                                    array[k + 680 * l - 1] != 0)
                                    flag = false;
                                if (array[k + 680 * l - 34] != 0 || array[k + 680 * l + 1 - 34] != 0 ||
                                    array[k + 680 * l - 1 - 34] != 0)
                                    flag = false;
                                if (array[k + 680 * l + 34] != 0 || array[k + 680 * l + 1 + 34] != 0 ||
                                    array[k + 680 * l - 1 + 34] != 0)
                                    flag = false;
                            }
                    }
                    if (flag)
                        arrayList.Add(k);
                }
            if (arrayList.Count > 1)
            {
                int index = 0;
                // Each position is swapped with a random one; only the first two entries are used
                // afterwards.
                for (int m = 0; m < arrayList.Count; m++)
                {
                    int pick = UnityEngine.Random.Range(0, arrayList.Count);
                    object temp = arrayList[pick];
                    arrayList[pick] = arrayList[index];
                    arrayList[index] = temp;
                    index++;
                }
                ((mitile) fichas[array[Convert.ToInt32(arrayList[0])] - 1].GetComponent(typeof(mitile))).num =
                    tiles[j];
                ((mitile) fichas[array[Convert.ToInt32(arrayList[1])] - 1].GetComponent(typeof(mitile))).num =
                    tiles[j];
                // Paints the new faces with the shadow setting's material set; a successful
                // shuffle repaints afterwards in any case.
                if (luz)
                {
                    fichas[array[Convert.ToInt32(arrayList[0])] - 1].renderer.sharedMaterial =
                        mate2[tiles[j] - 1];
                    fichas[array[Convert.ToInt32(arrayList[1])] - 1].renderer.sharedMaterial =
                        mate2[tiles[j] - 1];
                    fichas[array[Convert.ToInt32(arrayList[0])] - 1].transform.GetChild(0)
                        .renderer.sharedMaterial = mbajo2;
                    fichas[array[Convert.ToInt32(arrayList[1])] - 1].transform.GetChild(0)
                        .renderer.sharedMaterial = mbajo2;
                }
                else
                {
                    fichas[array[Convert.ToInt32(arrayList[0])] - 1].renderer.sharedMaterial =
                        mate1[tiles[j] - 1];
                    fichas[array[Convert.ToInt32(arrayList[1])] - 1].renderer.sharedMaterial =
                        mate1[tiles[j] - 1];
                    fichas[array[Convert.ToInt32(arrayList[0])] - 1].transform.GetChild(0)
                        .renderer.sharedMaterial = mbajo1;
                    fichas[array[Convert.ToInt32(arrayList[1])] - 1].transform.GetChild(0)
                        .renderer.sharedMaterial = mbajo1;
                }
                // Emptying both cells in the copy can free their neighbours for the next round.
                array[Convert.ToInt32(arrayList[0])] = 0;
                array[Convert.ToInt32(arrayList[1])] = 0;
            }
            else
            {
                // shuffle resets the counter to 0 and each failure adds one, so the 11th failure
                // gives 11 > 10 and sets trancado. Each retry restarts the whole deal from f. The
                // break stops this call's loop once the retry returns.
                cuentashuf++;
                if (cuentashuf > 10)
                {
                    cuentashuf = 0;
                    trancado = true;
                    break;
                }
                arrayList = new ArrayList();
                vuelve_distribuye();
                break;
            }
        }
    }

    /// <summary>
    /// Restarts dealing from f; each retry nests one more call.
    /// </summary>
    public virtual void vuelve_distribuye()
    {
        distribuye();
    }

    public virtual void asigna()
    {
    }

    /// <summary>
    /// Each Lerp at 0.07 covers 7% of the remaining gap per frame. Example: a board entering from x
    /// = 45 is 45 × 0.93^n away after n frames. Unity's Vector3 == counts gaps under about 1e-5 as
    /// equal, which takes roughly 210 frames, and entra then clears.
    /// </summary>
    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
        // Follows trapo until the player drags in this layout.
        if (!rotando && animated)
            transform.position = Vector3.Lerp(transform.position, trapo.position, 0.07f);
        // When no drag is allowed, eases the camera back behind centro and toward its starting
        // rotation; this may run in the same frame as the easing above.
        if (!puedo_rotar && !enhome)
        {
            transform.position = Vector3.Lerp(transform.position, centro - 30f * transform.forward, 0.07f);
            transform.rotation = Quaternion.Lerp(transform.rotation, orig_cam, 0.07f);
        }
        if (entra)
        {
            juego.transform.position = Vector3.Lerp(juego.transform.position, Vector3.zero, 0.07f);
            if (juego.transform.position == Vector3.zero)
                entra = false;
        }
        // The exit slides run only during the 0.3 s wait in siguiente or anterior, so the board
        // leaves only partway before armado moves it.
        if (sale)
            juego.transform.position =
                Vector3.Lerp(juego.transform.position, new Vector3(-75f, 0f, 0f), 0.07f);
        if (sale2)
            juego.transform.position =
                Vector3.Lerp(juego.transform.position, new Vector3(75f, 0f, 0f), 0.07f);
        // The table slides to z = -100 after a win and back to the origin otherwise.
        if (gane)
            mesa.transform.position =
                Vector3.Lerp(mesa.transform.position, new Vector3(0f, 0f, -100f), 0.07f);
        else
            mesa.transform.position =
                Vector3.Lerp(mesa.transform.position, new Vector3(0f, 0f, 0f), 0.07f);
    }

    /// <summary>
    /// Appends the current layout's first 3400 characters, quoted and followed by a comma and
    /// newline, to niv_nuevos; imprime prints the text gathered so far. Substring throws if s is
    /// shorter than 3400.
    /// </summary>
    public virtual void anadir()
    {
        niv_nuevos = niv_nuevos + "\"" + s.Substring(0, 3400) + "\",\n";
    }

    public virtual void imprime()
    {
        print(niv_nuevos);
    }

    /// <summary>
    /// The click sound plays even while input is blocked. Otherwise the hint pair grows from scale
    /// 1 to 1.3 and rises 2 units along each tile's up over 11 frames, holds 0.5 s, then returns.
    /// Example: step 5 gives scale 1.15 and a 1 unit rise. The last step restores the saved values
    /// exactly.
    /// </summary>
    public virtual IEnumerator gohint()
    {
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        if (!bloquea)
        {
            bloquea = true;
            Vector3 sc = hints[0].transform.localScale;
            Vector3 pos0 = hints[0].transform.position;
            Vector3 pos1 = hints[1].transform.position;
            for (int m = 0; m <= 10; m++)
            {
                hints[0].transform.localScale = (1f + 0.3f * m / 10f) * sc;
                hints[1].transform.localScale = (1f + 0.3f * m / 10f) * sc;
                hints[0].transform.position = pos0 + m * 2 * hints[0].transform.up / 10f;
                hints[1].transform.position = pos1 + m * 2 * hints[1].transform.up / 10f;
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            for (int n = 10; n >= 0; n--)
            {
                hints[0].transform.localScale = (1f + 0.3f * n / 10f) * sc;
                hints[1].transform.localScale = (1f + 0.3f * n / 10f) * sc;
                hints[0].transform.position = pos0 + n * 2 * hints[0].transform.up / 10f;
                hints[1].transform.position = pos1 + n * 2 * hints[1].transform.up / 10f;
                yield return null;
            }
            bloquea = false;
        }
    }

    /// <summary>
    /// Shows the options column and slides it in over 11 frames.
    /// </summary>
    public virtual void options()
    {
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        opciones = true;
        StartCoroutine_Auto(gometeopciones());
    }

    /// <summary>
    /// Only stores the flag; it takes effect in Update and the next armado.
    /// </summary>
    public virtual void goanimated()
    {
        if (!animated)
        {
            PlayerPrefs.SetInt("animated", 1);
            animated = true;
        }
        else
        {
            PlayerPrefs.SetInt("animated", 0);
            animated = false;
        }
        textos_opciones();
    }

    public virtual void gosonido()
    {
        if (!sonido)
        {
            PlayerPrefs.SetInt("sonido", 1);
            sonido = true;
        }
        else
        {
            PlayerPrefs.SetInt("sonido", 0);
            sonido = false;
        }
        textos_opciones();
    }

    /// <summary>
    /// Starts or stops the music on fx's audio source along with the stored flag.
    /// </summary>
    public virtual void gomusica()
    {
        if (!musica)
        {
            PlayerPrefs.SetInt("musica", 1);
            musica = true;
            fx.audio.Play();
        }
        else
        {
            PlayerPrefs.SetInt("musica", 0);
            musica = false;
            fx.audio.Stop();
        }
        textos_opciones();
    }

    /// <summary>
    /// Draws the body of a window by ID: 0 cannot be solved, 1 no moves, 2 rating. Two buttons sit
    /// at the bottom, each dim_boton wide and half as tall, 10 px either side of centre. Example:
    /// with dim_boton 130 the window is 390 × 143 and the buttons start at x 55 and 205, y 73.
    /// </summary>
    public virtual void DoMyWindow(int windowID)
    {
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        if (windowID == 0)
        {
            GUI.Label(new Rect(0f, 10f, windowRect.width, 200f),
                "The game cannot be solved.\nDo you want to restart this game?");
            if (GUI.Button(new Rect(windowRect.width / 2f - dim_boton - 10f,
                windowRect.height - dim_boton / 2f - 5f, dim_boton, dim_boton / 2f), "Yes"))
                gorestart();
            if (GUI.Button(new Rect(windowRect.width / 2f + 10f,
                windowRect.height - dim_boton / 2f - 5f, dim_boton, dim_boton / 2f), "No"))
                trancado = false;
        }
        if (windowID == 1)
        {
            GUI.Label(new Rect(0f, 10f, windowRect.width, 200f),
                "No More Moves Left.\nDo you want to shuffle?");
            if (GUI.Button(new Rect(windowRect.width / 2f - dim_boton - 10f,
                windowRect.height - dim_boton / 2f - 5f, dim_boton, dim_boton / 2f), "Yes"))
                goshuffle();
            if (GUI.Button(new Rect(windowRect.width / 2f + 10f, windowRect.height - dim_boton / 2f - 5f,
                dim_boton, dim_boton / 2f), "No"))
                trancado2 = false;
        }
        if (windowID == 2)
        {
            GUI.Label(new Rect(0f, 10f, windowRect.width, 200f),
                "Rate this Game!\nIf you like this game, please rate it");
            if (GUI.Button(new Rect(windowRect.width / 2f - dim_boton - 10f,
                windowRect.height - dim_boton / 2f - 5f, dim_boton, dim_boton / 2f), "OK"))
                ratenow();
            if (GUI.Button(new Rect(windowRect.width / 2f + 10f,
                windowRect.height - dim_boton / 2f - 5f, dim_boton, dim_boton / 2f), "Later"))
                ratelater();
        }
    }

    /// <summary>
    /// Steps back one level so siguiente's increment rebuilds the same layout with newly dealt
    /// faces. From level 0 this goes to -1 and back to 0.
    /// </summary>
    public virtual void gorestart()
    {
        current_level--;
        StartCoroutine_Auto(siguiente());
    }

    /// <summary>
    /// Sets fonts and sizes, then draws the windows, bar, options, win button or home Play button,
    /// and finally handles camera drags. Example: 1920×1080 is taller than 640, so the font is 38
    /// (1920/50 truncated) and dim_boton is 192.
    /// </summary>
    public virtual void OnGUI()
    {
        GUI.skin.font = myFont;
        GUI.skin.button.font = myFont;
        GUI.skin.label.font = myFont;
        if (alto <= 640f)
        {
            GUI.skin.button.fontSize = 26;
            dim_boton = 130f;
        }
        else
        {
            GUI.skin.button.fontSize = (int) (ancho / 50f);
            dim_boton = ancho / 10f;
        }
        if (!enhome)
        {
            // All three windows share windowRect and the same centred size, so two raised flags
            // draw overlapping windows.
            if (trancado)
            {
                GUI.skin.label.fontSize = (int)(GUI.skin.button.fontSize * 0.95f);
                windowRect = new Rect(ancho / 2f - 3f * dim_boton / 2f, alto / 2f - 1.1f * dim_boton / 2f,
                    3f * dim_boton, 1.1f * dim_boton);
                windowRect = GUI.Window(0, windowRect, DoMyWindow, string.Empty);
            }
            if (trancado2)
            {
                GUI.skin.label.fontSize = (int)(GUI.skin.button.fontSize * 0.95f);
                windowRect = new Rect(ancho / 2f - 3f * dim_boton / 2f, alto / 2f - 1.1f * dim_boton / 2f,
                    3f * dim_boton, 1.1f * dim_boton);
                windowRect = GUI.Window(1, windowRect, DoMyWindow, string.Empty);
            }
            if (elrate)
            {
                GUI.skin.label.fontSize = (int)(GUI.skin.button.fontSize * 0.95f);
                windowRect = new Rect(ancho / 2f - 3f * dim_boton / 2f, alto / 2f - 1.1f * dim_boton / 2f,
                    3f * dim_boton, 1.1f * dim_boton);
                windowRect = GUI.Window(2, windowRect, DoMyWindow, string.Empty);
            }
            if (metido)
            {
                // y = 1 - (1 - mete) * dim_boton / 2 puts the button exactly its height above the
                // screen at mete 0 and at y = 1 at mete 1. The side buttons use the same rule
                // along x.
                if (GUI.Button(new Rect(ancho / 2f - dim_boton / 2f, 1f - (1f - mete) * dim_boton / 2f,
                    dim_boton, dim_boton / 2f), current_level + 1 + tilde))
                    StartCoroutine_Auto(gosaca());
                if (GUI.Button(new Rect(ancho / 2f - dim_boton / 2f - dim_boton - 10f,
                    1f - (1f - mete) * dim_boton / 2f, dim_boton, dim_boton / 2f), "←"))
                    StartCoroutine_Auto(anterior());
                if (GUI.Button(new Rect(ancho / 2f - dim_boton / 2f + dim_boton + 10f,
                    1f - (1f - mete) * dim_boton / 2f, dim_boton, dim_boton / 2f), "→"))
                    StartCoroutine_Auto(siguiente());
                if (GUI.Button(new Rect(1f - (1f - mete) * dim_boton, 1f, dim_boton, dim_boton / 2f),
                    "Shuffle"))
                    goshuffle();
                if (GUI.Button(new Rect(1f - (1f - mete) * dim_boton, alto - dim_boton / 2f - 1f, dim_boton,
                    dim_boton / 2f), "Undo"))
                    goundo();
                if (GUI.Button(new Rect(ancho - mete * dim_boton - 1f, alto - dim_boton / 2f - 1f,
                    dim_boton, dim_boton / 2f), "Hint"))
                    StartCoroutine_Auto(gohint());
                if (GUI.Button(new Rect(ancho - mete * dim_boton - 1f, 1f, dim_boton, dim_boton / 2f),
                    "Options"))
                    options();
            }
            // Uses 1 - mete, so this button shows while the bar is hidden and moves off the right
            // edge as the bar slides in.
            if (GUI.Button(new Rect(ancho - (1f - mete) * dim_boton / 2f - 1f, 1f, dim_boton / 2f,
                dim_boton / 2f), "↙"))
                StartCoroutine_Auto(gomete());
            if (opciones)
            {
                // The options column slides in from the right edge by meteo × 2 × dim_boton. Rows
                // are half a button apart, starting half a button below the top.
                if (GUI.Button(new Rect(ancho - meteo * 2f * dim_boton - 1f, dim_boton / 2f, dim_boton * 2f,
                    dim_boton / 2f), textosop[0]))
                    goenciende();
                if (GUI.Button(new Rect(ancho - meteo * 2f * dim_boton - 1f, 2 * dim_boton / 2f, dim_boton * 2f,
                    dim_boton / 2f), textosop[1]))
                    goanimated();
                if (GUI.Button(new Rect(ancho - meteo * 2f * dim_boton - 1f, 3 * dim_boton / 2f, dim_boton * 2f,
                    dim_boton / 2f), textosop[2]))
                    gomusica();
                if (GUI.Button(new Rect(ancho - meteo * 2f * dim_boton - 1f, 4 * dim_boton / 2f, dim_boton * 2f,
                    dim_boton / 2f), textosop[3]))
                    gosonido();
            }
            // Offered only after a win and while the rating prompt is closed.
            if (gane && !elrate &&
                GUI.Button(
                    new Rect(ancho / 2f - dim_boton, alto / 1.3f - dim_boton / 2f, dim_boton * 2f,
                        dim_boton / 2f), "Play Next Layout"))
                StartCoroutine_Auto(siguiente());
        }
        else if (GUI.Button(
            new Rect(ancho / 2f - dim_boton / 2f, alto / 1.3f - dim_boton / 2f, dim_boton, dim_boton / 2f),
            "Play"))
            StartCoroutine_Auto(goplay());
        // Runs on every OnGUI event, so mouse-up handling happens whichever buttons were drawn.
        Event current = Event.current;
        if (current.type == EventType.MouseUp)
        {
            puedo_rotar = false;
            fx.emit = false;
        }
        // A 50-pixel drag turns the camera 10° around centro: horizontal movement about world up,
        // vertical about the camera's own right axis.
        if (current.isMouse && puedo_rotar && !enhome && current.type == EventType.MouseDrag)
        {
            fx.emit = true;
            transform.RotateAround(centro, Vector3.up, current.delta.x * 0.2f);
            transform.RotateAround(centro, transform.right, -current.delta.y * 0.2f);
            rotando = true;
        }
    }

    /// <summary>
    /// Clears the win state and re-enables the renderers on the table and its first child.
    /// </summary>
    public virtual void salegane()
    {
        excelent.active = false;
        gane = false;
        mesa.renderer.enabled = true;
        mesa.GetChild(0).renderer.enabled = true;
        fxcongratulation.active = false;
    }

    /// <summary>
    /// Slides the board out for 0.3 s when animated, then advances one level and rebuilds. With N
    /// layouts, level N-1 wraps to 0.
    /// </summary>
    public virtual IEnumerator siguiente()
    {
        if (gane)
            salegane();
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        if (animated)
        {
            entra = false;
            sale = true;
            yield return new WaitForSeconds(0.3f);
            // Cleared before armado so Update stops pulling the board out once it is repositioned.
            sale = false;
        }
        current_level++;
        if (current_level == niveles.nivel.length)
            current_level = 0;
        s = Convert.ToString(niveles.nivel[current_level]);
        armado();
    }

    /// <summary>
    /// Steps back one level with wrap: level 0 goes to the last layout. sale2 is not cleared here,
    /// because armado reads it to bring the next board in from the left.
    /// </summary>
    public virtual IEnumerator anterior()
    {
        if (gane)
            salegane();
        if (sonido)
        {
            base.audio.clip = click2;
            base.audio.Play();
        }
        if (animated)
        {
            entra = false;
            sale2 = true;
            yield return new WaitForSeconds(0.3f);
        }
        current_level--;
        if (current_level < 0)
            current_level = niveles.nivel.length - 1;
        s = Convert.ToString(niveles.nivel[current_level]);
        armado();
    }

    /// <summary>
    /// Advances through files and stays on the last one, by undoing the increment past the end. It
    /// reads the layout from the file's third line, split on '\n'. A file with fewer than three
    /// lines throws when line index 2 is read.
    /// </summary>
    public virtual IEnumerator siguiente_file()
    {
        current_level++;
        if (current_level == files.Length)
            current_level--;
        string text = File.ReadAllText(files[current_level]);
        string[] array = text.Split('\n');
        s = array[2];
        armado();
        yield return null;
    }

    /// <summary>
    /// Steps back through files, stopping at 0, and loads the third line as the layout.
    /// </summary>
    public virtual void anterior_file()
    {
        current_level--;
        if (current_level < 0)
            current_level = 0;
        string text = File.ReadAllText(files[current_level]);
        string[] array = text.Split('\n');
        s = array[2];
        armado();
    }

    /// <summary>
    /// Forwards to peo2, which starts siguiente_file as a coroutine.
    /// </summary>
    public virtual void peo1()
    {
        peo2();
    }

    public virtual void peo2()
    {
        StartCoroutine_Auto(siguiente_file());
    }
}
