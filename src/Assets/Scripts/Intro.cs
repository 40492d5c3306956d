/*
 * Runs the level-selection map scene. Start shows a waiting overlay. Init then sizes a tall map
 * built from _parts_quantity background slices, places level placeholders from the bundled levels
 * JSON in packs of eleven per area, adds friend avatars above the max level, checks area gates and
 * places treasure chests. While the map scrolls, UpdateSlices keeps background textures loaded
 * only within two slices of the visible one, and it grows the placeholder packs up or down. Chest
 * rewards fly out as coin and cash sprites through chained tweens that credit the player model.
 * AMF server calls refresh lives and claim the next area, after which EnableNextLevel adds the new
 * level's placeholder.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Amf;


/// <summary>
/// The transform of this object is the scrolling map itself: CreateMapNew and ThrowTreasue set its
/// local position so that a chosen point lands at the origin. Backgrounds, placeholders and chests
/// are children of the containers assigned below.
/// </summary>
public class Intro : MonoBehaviour
{
    /// <summary>
    /// Holds the PopUpsController that Start fetches; every panel, the waiting overlay and the
    /// shared AudioSource are reached through it.
    /// </summary>
    public GameObject pop_ups_controller;
    /// <summary>
    /// Parent of the background UITextures; CreateMapNew sizes its BoxCollider to the full map
    /// height.
    /// </summary>
    public GameObject texture_container;
    public GameObject top_left_anchor;
    public GameObject hud;
    public GameObject btn_pf;
    public GameObject coin_pf;
    public GameObject cash_pf;
    public GameObject levelPlaceHolder_pf;
    /// <summary>
    /// FindPlaceHolders shifts these three containers down by fullMapCorrector * placeHoldersMulty,
    /// so JSON coordinates must be corrected by the same amount when they are compared with
    /// background positions.
    /// </summary>
    public GameObject levelAvatar;
    public GameObject placeholdersPack_pf;
    public GameObject gate_pf;
    public GameObject chest_pf;
    public GameObject baloon_pf;

    public Transform levelsContainer;
    public Transform chestsContainer;
    public Transform gatesContainer;

    public int min_depth;
    public int max_depth;

    private GameObject _btn;
    private PopUpsController _pop_ups_controller_cs;
    /// <summary>
    /// Maps each 1-based slice number to its background widget. A null value means the slice was
    /// requested but its file could not be loaded, so UpdateSlices does not try to load it again on
    /// every check.
    /// </summary>
    private Dictionary<int, UITexture> _map_backgrounds;
    private List<Transform> _map_backgrounds_tr;

    /// <summary>
    /// Size of one background slice in UI units, after the pixel size is applied and after widening
    /// so that it covers the screen; map_tex_height is the step between slices.
    /// </summary>
    [HideInInspector]
    public float map_tex_width;
    public float map_tex_height;
    /// <summary>
    /// Height of the whole map: ten full slices plus the last one at lastMapPart. CreateMapNew
    /// computes it from map_tex_width, so a width of 1000 gives 10 * 1000 + 1000 * 0.7186 =
    /// 10718.6.
    /// </summary>
    public float mapHeight;
    /// <summary>
    /// Running total of the heights of slices that have a real texture, minus one unit per slice to
    /// match the overlap used when positioning.
    /// </summary>
    public float mapHeightReal;
    /// <summary>
    /// Running total of the heights of slices whose texture file is missing.
    /// </summary>
    public float mapNotLoadedHeight;
    /// <summary>
    /// Offset that puts the centre of slice 1 at the bottom of the map collider: -mapHeight / 2 +
    /// map_tex_height / 2.
    /// </summary>
    public float mapPositionCorrector;
    /// <summary>
    /// Scale from the JSON coordinate space, whose slice height is 1258, to UI units;
    /// FindPlaceHolders sets it, and mapMulty copies it.
    /// </summary>
    private float placeHoldersMulty;

    private Transform tr;

    /// <summary>
    /// Level placeholders by level number; CreatePackLevels and EnableNextLevel fill it, and
    /// ShowBaloon reads it.
    /// </summary>
    private Dictionary<int, LevelPlaceholder> _levels;
    /// <summary>
    /// Disabled placeholders that show friends' photos on levels above max_level; EnableNextLevel
    /// destroys the one on a level once that level is unlocked.
    /// </summary>
    private Dictionary<int, LevelPlaceholder> _levelsFriends;
    private Dictionary<string, Gate> _gates;
    private Dictionary<string, Chest> _chests;

    /// <summary>
    /// Set by CreatePackLevels when it reaches the current level; CreateMapNew waits in a loop
    /// until this is non-null.
    /// </summary>
    private LevelPlaceholder _current_level_placeholder;
    /// <summary>
    /// Placeholder with the highest level id created so far; it stands in for the current one when
    /// the current level is outside the built packs.
    /// </summary>
    private LevelPlaceholder _max_level_placeholder;

    private float _touch_start_distance;
    private float _start_scale;
    private Vector3 _start_position;

    /// <summary>
    /// FIFO queues of thrown reward sprites; each scheduled collect call takes the oldest entry.
    /// </summary>
    private List<GameObject> _coins_award = new List<GameObject>();
    private List<GameObject> _cash_award = new List<GameObject>();

    private float _min_scale = 0.5f;
    private float _max_scale = 1f;

    /// <summary>
    /// StartLevel does nothing while this is true.
    /// </summary>
    private bool _double_touch;

    private int _query_inventory_tries;

    private int currentLevelNum;

    /// <summary>
    /// Number of background slices, numbered 1 to 11; slices 1 and 2 come from Resources and the
    /// rest come from files in persistent data.
    /// </summary>
    private int _parts_quantity = 11;
    /// <summary>
    /// Fraction of a full slice height used by the last slice.
    /// </summary>
    private float lastMapPart = 0.7186f;
    /// <summary>
    /// Slice number seen at the previous UpdateSlices check; comparing it with the new one chooses
    /// the direction in which more packs are built.
    /// </summary>
    private int previousMapSlice;
    /// <summary>
    /// Lowest and highest area numbers whose packs exist. AddCreateLevelPlaceholdersByPack sets
    /// bottom to 0 and top to maxAreaNum + 1 once an edge is finished, so later calls return at
    /// once.
    /// </summary>
    private int levelsAddedTop;
    private int levelsAddedBottom;

    /// <summary>
    /// Vertical offset in JSON units, scaled by placeHoldersMulty; it is applied to the containers
    /// in FindPlaceHolders and added back when centring the map.
    /// </summary>
    private float fullMapCorrector = 11525f;
    private float mapMulty;

    /// <summary>
    /// Set to true once CreateMapNew has placed the current slice and measured all the others.
    /// </summary>
    [HideInInspector]
    public bool mapInited;

    /// <summary>
    /// These throttle UpdateSlices: work happens only when the map has moved, and at most once per
    /// mapTestDelta seconds of real time.
    /// </summary>
    private Vector3 oldMapPosition;
    private float lastMapTest;
    private float mapTestDelta = 0.5f;

    /// <summary>
    /// Created on first use by UpdateLivesFromServer or ClaimArea and then shared, so the headers
    /// and URL are set only once.
    /// </summary>
    private RemoteManager _remote_manager;

    // Use this for initialization
    void Start()
    {
        // Start shows the waiting overlay and lets it fade, starts the Init coroutine, and
        // subscribes to AppModel updates; OnDisable removes the subscription.
        tr = this.transform;
        _levelsFriends = new Dictionary<int, LevelPlaceholder>();

        AppConfig.Instance.Console();

        _pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsController>();

        NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);
        _pop_ups_controller_cs.waiting.isActive = true;
        _pop_ups_controller_cs.waiting.FadeOut(0.04f, 0.6f);

        // Init starts with a wait until the end of the frame, so the map is built on a later frame
        // than the one in which the overlay appeared.
        StartCoroutine(Init());

        AppModel.Instance.DataUpdate += AppModelUpdated;
    }

    /// <summary>
    /// Init clamps the player's level counters to at least 1, because later code uses max_level - 1
    /// and current_level as list indexes and divides them into areas.
    /// </summary>
    IEnumerator Init()
    {
        yield return new WaitForEndOfFrame();

        _map_backgrounds = new Dictionary<int, UITexture>();
        _map_backgrounds_tr = new List<Transform>();

        mapCollider = this.texture_container.gameObject.GetComponent<BoxCollider>();

        // Make sure current level index is correct
        if (PlayerModel.Instance.player.max_level < 1)
        {
            PlayerModel.Instance.player.max_level = 1;
        }
        if (PlayerModel.Instance.player.current_level < 1)
        {
            PlayerModel.Instance.player.current_level = 1;
        }

        // StartCoroutine runs CreateMapNew synchronously up to its first yield, the wait loop.
        // map_tex_height is therefore already set when FindPlaceHolders reads it on the next line.
        StartCoroutine(CreateMapNew());

        // This call must come before RefreshMap builds placeholders, because mapMulty scales every
        // JSON position.
        FindPlaceHolders();

        StartCoroutine(RefreshMap());

        Panels();
    }
    /// <summary>
    /// Panels shows at most one startup panel, in priority order: the daily bonus, a retry of the
    /// current level, or the invite panel. The invite panel needs the level to be listed in
    /// INVITE_DISPLAY, the user type to be "fb" and a non-empty friends list. The bonus and retry
    /// flags are cleared so each is acted on once. OnClaimAreaSuccess calls this again.
    /// </summary>
    public void Panels()
    {
        if (AppModel.Instance.is_bonus)
        {
            _pop_ups_controller_cs.ShowPanel("bonus_daily");
            AppModel.Instance.is_bonus = false;
        }
        else if (AppModel.Instance.try_again)
        {
            AppModel.Instance.try_again = false;

            StartLevel(LevelModel.Instance.current_level);
        }
        else if (AppConfig.Instance.INVITE_DISPLAY.ContainsKey(LevelModel.Instance.current_level) && AppModel.Instance.user_type == "fb" && PlayerModel.Instance.facebook_friends != null && PlayerModel.Instance.facebook_friends.Count > 0)
        {
            ClickSenderEvent _event = new ClickSenderEvent();
            _event.panel_id = "invite";
            _event.id = "invite";
            _pop_ups_controller_cs.ShowPanel(_event);
        }
    }

    public void AppModelUpdated(GameEventArgs gea)
    {
    }


    /// <summary>
    /// RefreshMap runs three steps one frame apart. CreateLevelPlaceholdersByPack is started rather
    /// than awaited, so gates and chests are created while packs may still be arriving.
    /// </summary>
    public IEnumerator RefreshMap()
    {
        yield return new WaitForEndOfFrame();

        StartCoroutine(CreateLevelPlaceholdersByPack());

        yield return new WaitForEndOfFrame();

        CreateGates();

        yield return new WaitForEndOfFrame();

        CreateChests();
    }

    /// <summary>
    /// CreateMapNew measures slice size from the bundled textures and sizes the collider. It then
    /// waits for the current level placeholder, adds the background slice that contains it and
    /// moves the map onto it. After one more frame it measures the remaining slices without drawing
    /// them.
    /// </summary>
    IEnumerator CreateMapNew()
    {
        // Create map prefabs batch
        string suffix = retinaProAtlasController.realDeviceName;

        // These two textures are loaded only to measure slice size: the width comes from map01 and
        // the height from map02.
        Texture2D[] assetPic = new Texture2D[2];
        assetPic[0] = Resources.Load("MapBackgrounds/" + suffix + "/map01", typeof(Texture2D)) as Texture2D;
        assetPic[1] = Resources.Load("MapBackgrounds/" + suffix + "/map02", typeof(Texture2D)) as Texture2D;

        map_tex_width = assetPic[0].width * AppConfig.Instance.pixelSize;
        map_tex_height = assetPic[1].height * AppConfig.Instance.pixelSize;

        // Делаем фоны одинакового размера
        if (AppConfig.Instance.pixelSize == 0.5f)
        {
            map_tex_width *= 1.5f;
            map_tex_height *= 1.5f;
        }

        // A slice narrower than the screen is scaled to 1.2 times the screen width, keeping its
        // aspect ratio. For example, with a screen width of 1280 and a texture width of 800, the
        // factor is 1.6 * 1.2 = 1.92, giving a width of 1536.
        if (map_tex_width < AppConfig.Instance.screenWidth)
        {
            float map_x1_corrector = AppConfig.Instance.screenWidth / map_tex_width;
            map_x1_corrector = map_x1_corrector * 1.2f;

            map_tex_width *= map_x1_corrector;
            map_tex_height *= map_x1_corrector;
        }
        mapHeight = (_parts_quantity - 1) * map_tex_width + map_tex_width * lastMapPart;
        mapCollider.size = new Vector3(map_tex_width, mapHeight, 0);
        mapCollider.center = new Vector3(0, 0, 0);
        // With mapHeight 10718.6 and map_tex_height 1000, the corrector is -5359.3 + 500 =
        // -4859.3.
        mapPositionCorrector = -mapHeight * 0.5f + map_tex_height * 0.5f;

        // Находим в какой зоне находится текущий уровень
        while (_current_level_placeholder == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // The placeholder's y is in levelsContainer space, which FindPlaceHolders shifted down, so
        // the comparisons below subtract fullMapCorrector * placeHoldersMulty to get background
        // space.
        Vector3 placeHolderPosition = _current_level_placeholder.tr.localPosition;

        int selectedBackgroundNum = -1;
        // Finds the 0-based slice i whose band [i*h - h/2 + corrector, i*h + h/2 + corrector)
        // holds the corrected y. With h = 1000 and corrector -4859.3, a corrected y of -2500 falls
        // in the band for i = 2, [-3359.3, -2359.3), so slice 3 is chosen after the increment
        // below.
        for (int i = 0; i < _parts_quantity; i++)
        {
            if (placeHolderPosition.y - fullMapCorrector * placeHoldersMulty >= map_tex_height * i - map_tex_height * 0.5f + mapPositionCorrector)
            {
                if (placeHolderPosition.y - fullMapCorrector * placeHoldersMulty < map_tex_height * i + map_tex_height * 0.5f + mapPositionCorrector)
                {
                    selectedBackgroundNum = i;
                    break;
                }
            }
        }

        // When no band matches, an error stat is sent and the search falls back to the first
        // slice.
        if (selectedBackgroundNum == -1)
        {
            AppModel.Instance.SendStats_error("map", "Cannot find background for current level placeholder [" + _current_level_placeholder.level_id + "]");
            selectedBackgroundNum = 0;
        }

        // Добавляем фон, в котором есть текущий уровень и докручиваем его до текущего уровня
        selectedBackgroundNum++;

        // This is the only slice drawn here, and it counts toward mapHeightReal because
        // addGlobalSize defaults to true.
        AddMapBackground(selectedBackgroundNum);

        previousMapSlice = selectedBackgroundNum;

        // Move map to placeholder y value
        Vector3 center_point = new Vector3(0, 0, 0);
        // Moving the map by minus the placeholder position brings the current level to the screen
        // centre; the next step cancels the container shift.
        center_point.x = -placeHolderPosition.x;
        center_point.y = -placeHolderPosition.y;

        Debug.Log("current level center_point = " + center_point);

        center_point.y += fullMapCorrector * placeHoldersMulty;
        tr.localPosition = center_point;

        float currentBackgroundPosition = (selectedBackgroundNum - 1) * map_tex_height + mapPositionCorrector;
        if (selectedBackgroundNum > 1)
        {
            currentBackgroundPosition -= selectedBackgroundNum - 2;
        }
        int direction = 1;
        if (placeHolderPosition.y < currentBackgroundPosition)
        {
            direction = -1;
        }

        yield return new WaitForEndOfFrame();

        // Подгружаем остальную карту пачкой
        int currentBackgroundNum = selectedBackgroundNum;
        for (int i = 1; i <= _parts_quantity; i++)
        {
            // The other slices are not drawn here: AddMapBackgroundFake only adds their expected
            // height to mapHeightReal when the file exists, or to mapNotLoadedHeight when it does
            // not.
            if (i != currentBackgroundNum)
            {
                if (GetMapBackgroudFake(i))
                {
                    AddMapBackgroundFake(i, false);
                }
                else
                {
                    AddMapBackgroundFake(i, true);
                }
            }
        }

        mapInited = true;

        yield break;
    }

    /// <summary>
    /// UpdateSlices keeps a window of five slices around the visible one. For example, when slice 5
    /// is visible, slices 3 to 7 are loaded and all others are destroyed. A change in slice number
    /// also starts building packs toward the new side.
    /// </summary>
    public void UpdateSlices()
    {
        if (oldMapPosition != tr.localPosition)
        {
            if (lastMapTest + mapTestDelta < Time.realtimeSinceStartup)
            {
                oldMapPosition = tr.localPosition;
                lastMapTest = Time.realtimeSinceStartup;

                int currentSlice = GetCurrentSlice();

                if (_map_backgrounds != null)
                {
                    for (int i = 1; i <= _parts_quantity; i++)
                    {
                        // Slices more than two steps away from the visible slice are destroyed
                        // together with their material.
                        if (Mathf.Abs(currentSlice - i) > 2)
                        {
                            if (_map_backgrounds.ContainsKey(i))
                            {
                                if (_map_backgrounds[i] != null)
                                {
                                    // Textures for slices 1 and 2 are Resources assets and are
                                    // kept. Slices from 3 up own a Texture2D created in
                                    // GetMapBackground, so that texture is destroyed to free
                                    // memory.
                                    if (i != 1 && i != 2)
                                    {
                                        Destroy(_map_backgrounds[i].material.mainTexture);
                                    }
                                    Destroy(_map_backgrounds[i].material);
                                    Destroy(_map_backgrounds[i].gameObject);
                                }
                                _map_backgrounds.Remove(i);
                            }
                        }
                        else
                        {
                            if (!_map_backgrounds.ContainsKey(i))
                            {
                                // The null entry reserves the slot first. AddMapBackground
                                // replaces it only if a texture loads, and addGlobalSize is false
                                // so the map height totals are not counted twice.
                                _map_backgrounds.Add(i, null);
                                AddMapBackground(i, false);
                            }
                        }
                    }
                }

                // A higher slice number asks for packs in the positive direction, toward higher
                // areas; a lower one asks for the negative direction.
                if (previousMapSlice < currentSlice) // вниз
                {
                    StartCoroutine(AddCreateLevelPlaceholdersByPack(1));
                }
                else if (previousMapSlice > currentSlice) // вверх
                {
                    StartCoroutine(AddCreateLevelPlaceholdersByPack(-1));
                }
                previousMapSlice = currentSlice;
            }
        }
    }

    /// <summary>
    /// GetCurrentSlice converts the map's y offset to a 1-based slice number. For example, with y =
    /// 2141, corrector -4859.3 and h = 1000: |-2718.3| / 1000 = 2.72, which rounds to 3, giving
    /// slice 4.
    /// </summary>
    private int GetCurrentSlice()
    {
        int t = Mathf.RoundToInt(Mathf.Abs(tr.localPosition.y + mapPositionCorrector) / map_tex_height);
        return t + 1;
    }

    /// <summary>
    /// Reports whether a slice's image is available without loading it. Slices 1 and 2 are bundled
    /// and always count as available. Other slices count only if a file exists in persistent data
    /// under the device-suffix folder, named map0N.jpg for N below 10, mapN.jpg otherwise, and
    /// map07_.jpg for slice 7.
    /// </summary>
    private bool GetMapBackgroudFake(int pic_id)
    {
        if (pic_id == 1 || pic_id == 2)
        {
            return true;
        }
        else
        {
            string suffix = retinaProAtlasController.realDeviceName;
            string pathToFilesDir = Application.persistentDataPath;

            string cpath = System.IO.Path.Combine(pathToFilesDir, "MapBackgrounds_03_2015");
            cpath = System.IO.Path.Combine(cpath, suffix);
            if (pic_id < 10)
            {
                cpath = System.IO.Path.Combine(cpath, "map0" + pic_id + ".jpg");
            }
            else
            {
                cpath = System.IO.Path.Combine(cpath, "map" + pic_id + ".jpg");
            }
            if (pic_id == 7)
            {
                cpath = cpath.Replace("map07.jpg", "map07_.jpg");
            }

            if (File.Exists(cpath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Builds the same path as GetMapBackgroudFake and decodes the file. LoadImage replaces the
    /// 256x256 starting size and format with those of the image. The result is null when the file
    /// is missing or empty, and callers treat null as "not loaded". Each call makes a new Texture2D
    /// that UpdateSlices destroys later.
    /// </summary>
    private Texture2D GetMapBackground(int pic_id)
    {
        string suffix = retinaProAtlasController.realDeviceName;
        string pathToFilesDir = Application.persistentDataPath;

        string cpath = System.IO.Path.Combine(pathToFilesDir, "MapBackgrounds_03_2015");
        cpath = System.IO.Path.Combine(cpath, suffix);
        if (pic_id < 10)
        {
            cpath = System.IO.Path.Combine(cpath, "map0" + pic_id + ".jpg");
        }
        else
        {
            cpath = System.IO.Path.Combine(cpath, "map" + pic_id + ".jpg");
        }

        if (pic_id == 7)
        {
            cpath = cpath.Replace("map07.jpg", "map07_.jpg");
        }

        Texture2D tex = null;

        if (!File.Exists(cpath))
        {
            Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot load map background from persistent data by link [" + cpath + "]");
        }
        else
        {
            byte[] fileData = File.ReadAllBytes(cpath);
            if (fileData.Length > 0)
            {
                tex = new Texture2D(256, 256, TextureFormat.DXT1, false);
                tex.filterMode = FilterMode.Bilinear;
                tex.LoadImage(fileData);
                tex.Apply();
            }
            else
            {
                Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot read file [pathTofile] " + cpath);
            }
        }
        return tex;
    } 

    /// <summary>
    /// This is the BoxCollider of texture_container, fetched in Init and sized to the whole map in
    /// CreateMapNew.
    /// </summary>
    BoxCollider mapCollider;

    /// <summary>
    /// Measures a slice as if it had slice 1's size, without reading its file. With notLoaded set,
    /// the height becomes 0, so the expected height is added to mapNotLoadedHeight instead (the
    /// last slice adds lastMapPart of it).
    /// </summary>
    private void AddMapBackgroundFake(int num, bool notLoaded = false)
    {
        float cur_map_tex_width = map_tex_width;
        float cur_map_tex_height = map_tex_height;

        // Делаем фоны одинакового размера
        cur_map_tex_width *= AppConfig.Instance.pixelSize;
        cur_map_tex_height *= AppConfig.Instance.pixelSize;
        // For a pixel size of 0.5, multiplying by the pixel size and then by 2 leaves the size as
        // it was.
        if (AppConfig.Instance.pixelSize == 0.5f)
        {
            cur_map_tex_width *= 2;
            cur_map_tex_height *= 2;
        }

        if (cur_map_tex_width < AppConfig.Instance.screenWidth)
        {
            float map_x1_corrector = AppConfig.Instance.screenWidth / cur_map_tex_width;
            map_x1_corrector = map_x1_corrector * 1.2f;

            cur_map_tex_width *= map_x1_corrector;
            cur_map_tex_height *= map_x1_corrector;
        }

        if (notLoaded)
        {
            cur_map_tex_height = 0;
        }

        if (num == _parts_quantity)
        {
            cur_map_tex_height *= lastMapPart;

            if(cur_map_tex_height == 0)
            {
                mapNotLoadedHeight += map_tex_height * lastMapPart;
            }
        }
        else
        {
            if(cur_map_tex_height == 0)
            {
                mapNotLoadedHeight += map_tex_height;
            }
        }

        if (cur_map_tex_height != 0)
        {
            // One unit is subtracted per slice to match the one-unit overlap that AddMapBackground
            // applies between neighbouring slices.
            mapHeightReal += cur_map_tex_height - 1;
        }
    }

    /// <summary>
    /// AddMapBackground loads a slice, either from Resources for slices 1 and 2 or from persistent
    /// data, then scales it like CreateMapNew does and places it as a UITexture. A slice that fails
    /// to load adds nothing to the scene; with addGlobalSize set, its expected height goes to
    /// mapNotLoadedHeight.
    /// </summary>
    private void AddMapBackground(int num, bool addGlobalSize = true)
    {
        Texture2D tex = null;
        if (num == 1 || num == 2)
        {
            tex = Resources.Load("MapBackgrounds/" + retinaProAtlasController.realDeviceName + "/map0" + num, typeof(Texture2D)) as Texture2D;
        }
        else
        {
            tex = GetMapBackground(num);
        }

        float cur_map_tex_width = 0;
        float cur_map_tex_height = 0;

        if (tex != null)
        {
            cur_map_tex_width = tex.width * AppConfig.Instance.pixelSize;
            cur_map_tex_height = tex.height * AppConfig.Instance.pixelSize;

            // Делаем фоны одинакового размера
            if (AppConfig.Instance.pixelSize == 0.5f)
            {
                cur_map_tex_width *= 1.5f;
                cur_map_tex_height *= 1.5f;
            }

            if (cur_map_tex_width < AppConfig.Instance.screenWidth)
            {
                float map_x1_corrector = AppConfig.Instance.screenWidth / cur_map_tex_width;
                map_x1_corrector = map_x1_corrector * 1.2f;

                cur_map_tex_width *= map_x1_corrector;
                cur_map_tex_height *= map_x1_corrector;
            }
        }

        // With a null texture the height is still 0 here, so this branch only chooses which
        // missing height to record: the partial height for the last slice, the full height
        // otherwise.
        if (tex == null && num == _parts_quantity)
        {
            cur_map_tex_height *= lastMapPart;

            if (cur_map_tex_height == 0 && addGlobalSize)
            {
                mapNotLoadedHeight += map_tex_height * lastMapPart;
            }
        }
        else
        {
            if (cur_map_tex_height == 0 && addGlobalSize)
            {
                mapNotLoadedHeight += map_tex_height;
            }
        }

        if (cur_map_tex_height != 0)
        {
            Vector3 bg_vec3 = new Vector3(0, 0, 0);
            // The slice centre is (num - 1) * h + corrector, lowered by num - 2 units from slice 2
            // upward so that neighbours overlap by one unit. For example, with h = 1000 and
            // corrector -4859.3, slice 3 sits at 2000 - 4859.3 - 1 = -2860.3.
            bg_vec3.y = (num - 1) * map_tex_height + mapPositionCorrector;
            if (num == _parts_quantity)
            {
                // The shorter last slice is moved down by half the height difference so that its
                // bottom edge lines up with a full slice's bottom edge.
                bg_vec3.y = bg_vec3.y - map_tex_height * 0.5f + cur_map_tex_height * 0.5f;
            }
            if (num > 1)
            {
                bg_vec3.y -= (num - 2);
            }
            // z is set to the slice number, giving each slice its own depth.
            bg_vec3.z = num;

            UITexture new_map_texture = NGUITools.AddWidget<UITexture>(texture_container);
            new_map_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            new_map_texture.material.mainTexture = tex;
            new_map_texture.transform.localScale = new Vector3(cur_map_tex_width, cur_map_tex_height, 0);
            new_map_texture.transform.localPosition = bg_vec3;

            // Any existing entry, including the null marker from UpdateSlices, is replaced by the
            // new widget.
            if (_map_backgrounds.ContainsKey(num))
            {
                _map_backgrounds.Remove(num);
            }
            _map_backgrounds.Add(num, new_map_texture);


            float basePosition = this.transform.localPosition.y;

            if (addGlobalSize)
            {
                mapHeightReal += cur_map_tex_height - 1;
            }
        }
    }

    /// <summary>
    /// FindPlaceHolders derives the JSON-to-UI scale and creates the level, gate and chest
    /// dictionaries. It also shifts the three containers, using +=, so a second call would shift
    /// them again. For example, with h = 1000, placeHoldersMulty = 1000 / 1258 ≈ 0.795.
    /// </summary>
    private void FindPlaceHolders()
    {
        float placeHolderFullSize1 = 1258;
        placeHoldersMulty = map_tex_height / placeHolderFullSize1;

        mapMulty = 1f * placeHoldersMulty;


        _levels = new Dictionary<int, LevelPlaceholder>();
        _gates = new Dictionary<string, Gate>();
        _chests = new Dictionary<string, Chest>();

        // The containers are also moved one unit along -z, in front of the backgrounds, which sit
        // at z = 1 to 11.
        levelsContainer.localPosition += new Vector3(0, -fullMapCorrector * placeHoldersMulty, -1);
        gatesContainer.localPosition += new Vector3(0, -fullMapCorrector * placeHoldersMulty, -1);
        chestsContainer.localPosition += new Vector3(0, -fullMapCorrector * placeHoldersMulty, -1);
    }

    /// <summary>
    /// Called after a claim has raised max_level. It restyles the previous max level as normal and
    /// creates a fresh placeholder for the new max level, destroying any friend avatar already on
    /// that level. It then hides every gate in _gates.
    /// </summary>
    private void EnableNextLevel()
    {
        TextAsset levelsAsset = (TextAsset)Resources.Load("levels");
        JSONObject levelsJSON = new JSONObject(levelsAsset.text);
        foreach (JSONObject level in levelsJSON ["levels"].list)
        {
            int iNum = (int)level ["num"].n;
            int areaIndex = iNum / 11;
            if(areaIndex * 11 != iNum)
            {
                areaIndex++;
            }

            // max_level is already the new value here, so max_level - 1 is the level that was
            // "new" until now.
            if (iNum == (PlayerModel.Instance.player.max_level - 1))
            {
                // Делаем предыдущий новым уровнем нормальным
                if (_levels.ContainsKey(iNum))
                {
                    _levels[iNum].LookNormal();
                }
            }
            else if (iNum == PlayerModel.Instance.player.max_level)
            {
                GameObject placeholder = NGUITools.AddChild(levelsContainer.gameObject, levelPlaceHolder_pf);

                Vector3 diffPos = new Vector3((float)level["x"].n, (float)level["y"].n, 0) * mapMulty;

                diffPos.z = -1;
                placeholder.transform.localPosition = diffPos;
                LevelPlaceholder levelPlaceholder = placeholder.GetComponent<LevelPlaceholder>();

                if (_levelsFriends.ContainsKey(iNum))
                {
                    if(_levelsFriends[iNum].gameObject != null)
                    {
                        Destroy(_levelsFriends[iNum].gameObject);
                    }
                }

                _levels[iNum] = levelPlaceholder;
                levelPlaceholder.level_id = iNum;
                levelPlaceholder.ui_label.text = iNum.ToString();
                levelPlaceholder.MouseClick += StartLevel;
                levelPlaceholder.LookNew();
            }
        }

        if (_gates.Count > 0)
        {
            foreach (KeyValuePair<string, Gate> gate in _gates)
            {
                NGUITools.SetActive(gate.Value.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Builds whole areas beyond the ones already present, one pack every 0.1 s. An area is
    /// ceil(level / 11); for example, max_level 25 gives area 3.
    /// </summary>
    private IEnumerator AddCreateLevelPlaceholdersByPack(int direction)
    {
        int maxLevelNum = PlayerModel.Instance.player.max_level;
        int maxAreaNum = maxLevelNum / 11;
        if (maxAreaNum * 11 != maxLevelNum)
        {
            maxAreaNum++;
        }

        // The bottom edge is reached at area 1 and the top edge at maxAreaNum; in both cases
        // nothing more is built.
        if (direction < 0 && levelsAddedBottom <= 1)
        {
            yield break;
        }
        if (direction > 0 && levelsAddedTop >= maxAreaNum)
        {
            yield break;
        }

        TextAsset levelsAsset = (TextAsset)Resources.Load("levels");
        JSONObject levelsJSON = new JSONObject(levelsAsset.text);

        int startAreaNum = 0;
        int endAreaNum = 0;
        // Going down, areas from levelsAddedBottom - 1 to 1 are built in one go and the bottom is
        // marked 0. For example, a bottom of 4 builds 3, 2 and 1. Going up, areas from
        // levelsAddedTop + 1 to maxAreaNum are built and the top is marked maxAreaNum + 1.
        if (direction < 0)
        {
            startAreaNum = levelsAddedBottom - 1;
            endAreaNum = 0;

            levelsAddedBottom = endAreaNum;
        }
        else
        {
            startAreaNum = levelsAddedTop + 1;
            endAreaNum = maxAreaNum + 1;

            levelsAddedTop = endAreaNum;
        }

        float startDelay = 0.1f;

        int workAreaNum = startAreaNum;
        while (workAreaNum != endAreaNum)
        {
            CreatePackLevels(workAreaNum, levelsJSON);
            yield return new WaitForSeconds(startDelay);

            workAreaNum += direction;
        }
    }


    /// <summary>
    /// Builds the packs for up to three areas on each side of the current level's area, from the
    /// highest area down, one per frame. After a one-second wait it adds friend avatars on levels
    /// above max_level. On the first map load the max level is treated as current.
    /// </summary>
    private IEnumerator CreateLevelPlaceholdersByPack()
    {
        TextAsset levelsAsset = (TextAsset)Resources.Load("levels");
        JSONObject levelsJSON = new JSONObject(levelsAsset.text);
        currentLevelNum = PlayerModel.Instance.player.current_level;
        if(AppConfig.Instance.mapFirstLoad)
        {
            currentLevelNum = PlayerModel.Instance.player.max_level;
            AppConfig.Instance.mapFirstLoad = false;
        }

        int currentAreaNum = currentLevelNum / 11;
        if(currentAreaNum * 11 != currentLevelNum)
        {
            currentAreaNum++;
        }

        int maxLevelNum = PlayerModel.Instance.player.max_level;
        int maxAreaNum = maxLevelNum / 11;
        if (maxAreaNum * 11 != maxLevelNum)
        {
            maxAreaNum++;
        }

        // Window example: current level 40 is area 4 (40 / 11 = 3, remainder 7). The window 1 to 7
        // is then clamped to maxAreaNum, for instance 5.
        int startAreaNum = currentAreaNum - 3;
        int endAreaNum = currentAreaNum + 3;

        if(startAreaNum < 1)
        {
            startAreaNum = 1;
        }
        if(endAreaNum > maxAreaNum)
        {
            endAreaNum = maxAreaNum;
        }
        levelsAddedBottom = startAreaNum;
        levelsAddedTop = endAreaNum;

        int createdCounter = 0;

        float startDelay = 0.1f;
        
        int workAreaNum = endAreaNum;
        while (workAreaNum >= startAreaNum)
        {
            CreatePackLevels(workAreaNum, levelsJSON);

            // After the first (highest) pack, if the current level has not been placed, the
            // highest placeholder stands in, which also ends the wait loop in CreateMapNew.
            if (createdCounter == 0)
            {
                if (_current_level_placeholder == null)
                {
                    _current_level_placeholder = _max_level_placeholder;
                }
            }

            yield return new WaitForEndOfFrame();

            createdCounter++;

            workAreaNum--;
        }
        yield return new WaitForSeconds(1);

        // Add friends avatars now
        for (int i = PlayerModel.Instance.player.max_level + 1; i <= levelsJSON["levels"].list.Count; i++)
        {
            if (PlayerModel.Instance.friendsToLevels.ContainsKey(i))
            {
                string imageURL = PlayerModel.Instance.friendsToLevels[i].photo_Path;

                GameObject levelAvatar = NGUITools.AddChild(levelsContainer.gameObject, levelPlaceHolder_pf);

                LevelPlaceholder lp = levelAvatar.GetComponent<LevelPlaceholder>();
                if (!_levelsFriends.ContainsKey(i))
                {
                    _levelsFriends[i] = lp;
                }

                // The JSON list is 0-based and level numbers start at 1, so level i is entry i -
                // 1.
                JSONObject level = levelsJSON["levels"].list[i - 1];
                Vector3 pos = new Vector3((float)level["x"].n, (float)level["y"].n, 0) * mapMulty;

                pos.z = -1;
                lp.transform.parent = levelsContainer;
                lp.transform.localPosition = pos;

                // The optional "t" field chooses the avatar side: "l" for left, "r" for right, "b"
                // for bottom.
                if (level["t"] != null)
                {
                    if (level["t"].str == "l")
                    {
                        lp.avatarPosition = AvatarPosition.Left;
                    }
                    if (level["t"].str == "r")
                    {
                        lp.avatarPosition = AvatarPosition.Right;
                    }
                    if (level["t"].str == "b")
                    {
                        lp.avatarPosition = AvatarPosition.Bottom;
                    }
                }

                lp.level_id = i;
                lp.ui_label.text = i.ToString();
                lp.LookDisabled();
                lp.ShowPhoto(imageURL, PlayerModel.Instance.friendsToLevels[i]);
            }
        }
    }

    /// <summary>
    /// Area n covers levels 11n - 10 to 11n, capped at max_level. For example, area 3 covers levels
    /// 23 to 33, cut to 23 to 25 when max_level is 25.
    /// </summary>
    private void CreatePackLevels(int workAreaNum, JSONObject levelsJSON)
    {
        int startWorkIteration = workAreaNum * 11 - 10;
        int endWorkIteration = workAreaNum * 11;

        if (endWorkIteration > PlayerModel.Instance.player.max_level)
        {
            endWorkIteration = PlayerModel.Instance.player.max_level;
        }

        // The pack prefab is placed off-screen at twice the screen width. Its child placeholders
        // are moved one by one into levelsContainer, so the pack must hold at least as many
        // placeholders as the area has levels.
        GameObject levelspack = NGUITools.AddChild(levelsContainer.gameObject, placeholdersPack_pf);
        levelspack.transform.localPosition = new Vector3(Screen.width * 2, 0, 0);
        PlaceholdersPackManager packManager = levelspack.GetComponent<PlaceholdersPackManager>();

        int localNum = 0;

        for (int iNum = startWorkIteration; iNum <= endWorkIteration; iNum++)
        {
            LevelPlaceholder levelPlaceholder;

            levelPlaceholder = packManager.levels[localNum];

            JSONObject level = levelsJSON["levels"].list[iNum-1];
            Vector3 pos = new Vector3((float)level["x"].n, (float)level["y"].n, 0) * mapMulty;

            pos.z = -1;
            levelPlaceholder.tr.parent = levelsContainer;
            levelPlaceholder.tr.localPosition = pos;

            if (level["t"] != null)
            {
                if (level["t"].str == "l")
                {
                    levelPlaceholder.avatarPosition = AvatarPosition.Left;
                }
                if (level["t"].str == "r")
                {
                    levelPlaceholder.avatarPosition = AvatarPosition.Right;
                }
                if (level["t"].str == "b")
                {
                    levelPlaceholder.avatarPosition = AvatarPosition.Bottom;
                }
            }

            NGUITools.SetActive(levelPlaceholder.gameObject, true);
            _levels[iNum] = levelPlaceholder;
            levelPlaceholder.level_id = iNum;
            levelPlaceholder.ui_label.text = iNum.ToString();
            levelPlaceholder.MouseClick += StartLevel;

            // Stars are keyed by level - 1. A max level that already has stars looks normal.
            // Otherwise it looks new, and if an advanced level is pending, it is hidden while
            // ShowBaloon animates from the previous level; iNum >= 2 guarantees that the previous
            // level exists.
            if (iNum == PlayerModel.Instance.player.max_level)
            {
                if (PlayerModel.Instance.player.stars.ContainsKey(iNum - 1))
                {
                    levelPlaceholder.ShowStars(PlayerModel.Instance.player.stars[iNum - 1]);
                    levelPlaceholder.LookNormal();
                }
                else
                {
                    levelPlaceholder.LookNew();
                    if (LevelModel.Instance.has_advanced_level && iNum >= 2)
                    {
                        // Switch off not passed etc level
                        NGUITools.SetActive(levelPlaceholder.gameObject, false);

                        StartCoroutine(ShowBaloon(iNum));
                    }
                }
            }
            else
            {
                if (PlayerModel.Instance.player.stars.ContainsKey(iNum - 1))
                {
                    levelPlaceholder.ShowStars(PlayerModel.Instance.player.stars[iNum - 1]);
                }
                levelPlaceholder.LookNormal();
            }

            // The player's photo goes on the current level, and that placeholder becomes
            // _current_level_placeholder; on any other level, a friend's photo is shown if one is
            // mapped there.
            if (iNum == currentLevelNum)
            {
                string imageURL = PlayerModel.Instance.player.photo_Path;
                levelPlaceholder.ShowPhoto(imageURL, PlayerModel.Instance.player);
                _current_level_placeholder = levelPlaceholder;
            }
            else if (PlayerModel.Instance.friendsToLevels.ContainsKey(iNum))
            {
                string imageURL = PlayerModel.Instance.friendsToLevels[iNum].photo_Path;
                levelPlaceholder.ShowPhoto(imageURL, PlayerModel.Instance.friendsToLevels[iNum]);
            }

            // Tracks the placeholder with the highest level id across all packs built so far.
            if (_max_level_placeholder == null)
            {
                _max_level_placeholder = levelPlaceholder;
            }
            else
            {
                if (_max_level_placeholder.level_id < levelPlaceholder.level_id)
                {
                    _max_level_placeholder = levelPlaceholder;
                }
            }

            localNum++;
        }
    }

    /// <summary>
    /// Creates no gate objects itself; it checks each gate entry against the area library. If an
    /// owned area's last level equals max_level and that level has at least one star while the next
    /// area is not owned, it claims the next area through the server. The loop stops at the first
    /// gate numbered beyond the library.
    /// </summary>
    private void CreateGates()
    {
        Debug.Log("[Intro] [CreateGates]");
        if(PlayerModel.Instance.player.max_level < 1)
        {
            PlayerModel.Instance.player.max_level = 1;
        }
        _gates = new Dictionary<string, Gate>();

        TextAsset gatesAsset = (TextAsset)Resources.Load("gates");
        JSONObject gatesJSON = new JSONObject(gatesAsset.text);

        Debug.Log("gates num=" + gatesJSON["gates"].list.Count);
        foreach (JSONObject gate in gatesJSON["gates"].list)
        {
            int iNum = (int)gate["num"].n;
            if(AppModel.Instance.areas_library.Count < iNum)
            {
                break;
            }
            AreaVO cur_area_vo = AppModel.Instance.areas_library[iNum - 1];
            if (cur_area_vo.owned)
            {
                AreaVO next_area_vo = null;
                if (AppModel.Instance.areas_library.Count > iNum)
                {
                    next_area_vo = AppModel.Instance.areas_library[iNum];
                }

                bool next_area_owned = false;
                if (next_area_vo != null && next_area_vo.owned)
                {
                    next_area_owned = true;
                }
                else
                {
                    next_area_owned = false;
                }

                if (cur_area_vo.levels_library.Count > 0 && PlayerModel.Instance.player.max_level == cur_area_vo.levels_library[cur_area_vo.levels_library.Count - 1].number)
                {
                    if (PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.max_level - 1) && PlayerModel.Instance.player.stars[PlayerModel.Instance.player.max_level - 1] > 0)
                    {
                        if (!next_area_owned)
                        {
                            ClaimArea(null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places a chest for each entry numbered within TREASURES whose area is owned, sets its star
    /// cost, unlocks it, and opens it when overall stars meet the cost. After a treasure win, the
    /// first chest whose cost is within 3 of the overall stars plays the reward (for example, a
    /// cost of 30 with 32 stars). The loop then ends, so later chests are not placed.
    /// </summary>
    private void CreateChests()
    {
        TextAsset chestsAsset = (TextAsset)Resources.Load("chests");
        JSONObject chestsJSON = new JSONObject(chestsAsset.text);

        foreach (JSONObject chest in chestsJSON["chests"].list)
        {
            int iNum = (int)chest["num"].n;
            if (iNum <= AppConfig.Instance.TREASURES.Count)
            {
                if (AppModel.Instance.areas_library[iNum - 1].owned)
                {
                    GameObject chestLock = NGUITools.AddChild(chestsContainer.gameObject, chest_pf);

                    Vector3 diffPos = new Vector3((float)chest["x"].n, (float)chest["y"].n, 0) * mapMulty;

                    diffPos.z = -1;
                    chestLock.transform.localPosition = diffPos;

                    Chest tmp = chestLock.GetComponent<Chest>();
                    tmp.Descripion(AppConfig.Instance.TREASURES[iNum - 1].stars);
                    tmp.Unlock();

                    if (PlayerModel.Instance.player.overall_stars >= AppConfig.Instance.TREASURES[iNum - 1].stars)
                    {
                        tmp.Open();
                    }

                    if (LevelModel.Instance.is_treasure_won)
                    {
                        TreasureVO _dto = AppConfig.Instance.TREASURES[iNum - 1];

                        if (_dto.stars - 3 <= PlayerModel.Instance.player.overall_stars & _dto.stars + 3 >= PlayerModel.Instance.player.overall_stars)
                        {
                            StartCoroutine(ThrowTreasue(tmp, _dto));

                            LevelModel.Instance.is_treasure_won = false;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After one second, starts a balloon between the max level and the level before it, then
    /// clears the advanced-level flag; both placeholders must be in _levels.
    /// </summary>
    private IEnumerator ShowBaloon(int maxLevelNum)
    {
        yield return new WaitForSeconds(1);

        GameObject baloon = NGUITools.AddChild(levelsContainer.gameObject, baloon_pf);

        baloon.GetComponent<BaloonManager>().StartBaloon(_levels[maxLevelNum].tr, _levels[maxLevelNum - 1].tr);

        LevelModel.Instance.has_advanced_level = false;
    }

    /// <summary>
    /// Plays the chest sound, throws one coin sprite per 15 coins and one cash sprite per cash unit
    /// from the chest, then centres the map on the chest, raised by 2700 * placeHoldersMulty. For
    /// example, 45 coins gives 3 coin sprites.
    /// </summary>
    private IEnumerator ThrowTreasue(Chest chest, TreasureVO treasure)
    {
        yield return new WaitForSeconds(1);

        if (_pop_ups_controller_cs.Audio_Source)
        {
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("chest"));
        }

        Vector3 point = chest.transform.localPosition;

        float coins = treasure.coins / 15;
        for (int i = 0; i < coins; i++)
        {
            ThrowCoins(15, point, false);
        }

        float cash = treasure.cash;
        for (int i = 0; i < cash; i++)
        {
            ThrowCash(1, point, false);
        }

        Vector3 center_point = new Vector3(0, 0, 0);
        center_point.x = -chest.gameObject.transform.localPosition.x;
        center_point.y = -chest.gameObject.transform.localPosition.y;
        center_point.y += 2700 * placeHoldersMulty;
        tr.localPosition = center_point;

        yield break;
    }

    /// <summary>
    /// Coins hop 40 to 60 units toward the horizontal centre (the sign flips right of centre) and
    /// 20 to 40 units up over 0.1 s. OnThrowCoinFinished then drops each coin and OnThrowCoinOut
    /// schedules its collection.
    /// </summary>
    private void ThrowCoins(int coins, Vector3 point, bool spent = true)
    {
        GameObject coin = NGUITools.AddChild(levelsContainer.gameObject, coin_pf);

        _coins_award.Add(coin);
        coin.transform.localPosition = point;

        int sign = 1;
        if (point.x > 0)
        {
            sign = -1;
        }

        Vector3 new_location = new Vector3(UnityEngine.Random.Range(point.x + 40 * sign, point.x + 60 * sign), UnityEngine.Random.Range(point.y + 20, point.y + 40), 0);

        TweenPosition tween = coin.GetComponent<TweenPosition>();

        if (tween != null)
        {
            tween.duration = 0.1f;
            tween.delay = 0;
            tween.method = UITweener.Method.EaseIn;
            tween.from = point;
            tween.to = new_location;
            tween.onFinished += OnThrowCoinFinished;
            tween.Reset();
            tween.enabled = true;
        }
        else
        {
            OnThrowCoinFinished(null);
        }
    }

    /// <summary>
    /// Second hop: swaps its handler for OnThrowCoinOut, then moves the coin 40 to 60 units further
    /// toward the centre and about 20 to 40 units down.
    /// </summary>
    void OnThrowCoinFinished(UITweener tween)
    {
        TweenPosition tp = tween.gameObject.GetComponent<TweenPosition>();
        Vector3 point = tp.gameObject.transform.localPosition;
        int sign = 1;
        if (point.x > 0)
        {
            sign = -1;
        }
        Vector3 new_location = new Vector3(UnityEngine.Random.Range(point.x + 40 * sign, point.x + 60 * sign), UnityEngine.Random.Range(point.y - 20, point.y - 40), 0);

        if (tp != null)
        {
            tween.onFinished -= OnThrowCoinFinished;
            tp.duration = 0.1f;
            tp.delay = 0;
            tp.method = UITweener.Method.EaseIn;
            tp.from = point;
            tp.to = new_location;
            tp.onFinished += OnThrowCoinOut;

            tp.Reset();
            tp.enabled = true;
        }
        else
        {
            OnThrowCoinOut(null);
        }
    }

    /// <summary>
    /// Schedules one collection call per landed coin after 3 s; each call takes the oldest queued
    /// coin, not necessarily this one.
    /// </summary>
    void OnThrowCoinOut(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished -= OnThrowCoinOut;
            Invoke("CollectCoinsInvoke", 3f);
        }
    }

    void CollectCoinsInvoke()
    {
        CollectCoins(null);
    }

    /// <summary>
    /// Takes the clicked coin, or otherwise the oldest queued coin. It tweens the coin half a
    /// screen width left and half a screen height up, both scaled by pixelSize, while fading it out
    /// over 1 s.
    /// </summary>
    void CollectCoins(ClickSenderEvent cse)
    {
        GameObject coin = null;

        if (cse != null)
        {
            coin = cse.clicked_game_object;
        }
        else
        {
            if (_coins_award.Count > 0)
            {
                coin = _coins_award[0];
                _coins_award.RemoveAt(0);
            }
        }

        if (coin != null)
        {
            HUD globalHUD = hud.GetComponent<HUD>();

            TweenPosition tp = coin.GetComponent<TweenPosition>();

            Vector3 point = tp.gameObject.transform.localPosition;
            float new_x = point.x - Screen.width * 0.5f * AppConfig.Instance.pixelSize;
            float new_y = point.y + Screen.height * 0.5f * AppConfig.Instance.pixelSize;
            Vector3 new_location = new Vector3(new_x, new_y, 0);

            TweenAlpha.Begin(coin, 1f, 0);

            if (tp != null)
            {
                tp.duration = 1f;
                tp.method = UITweener.Method.EaseIn;
                tp.from = point;
                tp.to = new_location;
                tp.onFinished += OnCollecCoinstFinish;
                tp.Reset();
                tp.enabled = true;
            }
            else
            {
                OnCollecCoinstFinish(null);
            }
        }
    }

    /// <summary>
    /// Each coin that finishes its collect tween credits 15 coins and notifies listeners of
    /// PlayerModel.
    /// </summary>
    void OnCollecCoinstFinish(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished -= OnCollecCoinstFinish;
            PlayerModel.Instance.player.coins += 15;
            PlayerModel.Instance.Updated();
        }
    }

    /// <summary>
    /// Same flight as ThrowCoins, except the first hop moves within 10 units of the start height.
    /// </summary>
    private void ThrowCash(int cash, Vector3 point, bool spent = true)
    {
        Debug.Log("ThrowCash | cash = " + cash);
        GameObject cash_go = NGUITools.AddChild(levelsContainer.gameObject, cash_pf);

        _cash_award.Add(cash_go);
        cash_go.transform.localPosition = point;

        int sign = 1;
        if (point.x > 0)
        {
            sign = -1;
        }

        Vector3 new_location = new Vector3(UnityEngine.Random.Range(point.x + 40 * sign, point.x + 60 * sign), UnityEngine.Random.Range(point.y - 10, point.y + 10), 0);

        TweenPosition tween = cash_go.GetComponent<TweenPosition>();

        if (tween != null)
        {
            tween.duration = 0.1f;
            tween.delay = 0;
            tween.method = UITweener.Method.EaseIn;
            tween.from = point;
            tween.to = new_location;
            tween.onFinished += OnThrowCashIn;
            tween.Reset();
            tween.enabled = true;
        }
        else
        {
            OnThrowCashIn(null);
        }
    }

    /// <summary>
    /// Second hop for cash: moves 40 to 60 units toward the centre and about 10 to 20 units down,
    /// then hands over to OnThrowCashOut.
    /// </summary>
    void OnThrowCashIn(UITweener tween)
    {
        TweenPosition tp = tween.gameObject.GetComponent<TweenPosition>();
        Vector3 point = tp.gameObject.transform.localPosition;

        int sign = 1;
        if (point.x > 0)
        {
            sign = -1;
        }

        Vector3 new_location = new Vector3(UnityEngine.Random.Range(point.x + 40 * sign, point.x + 60 * sign), UnityEngine.Random.Range(point.y - 10, point.y - 20), 0);

        if (tp != null)
        {
            tween.onFinished -= OnThrowCashIn;
            tp.duration = 0.1f;
            tp.delay = 0;
            tp.method = UITweener.Method.EaseIn;
            tp.from = point;
            tp.to = new_location;
            tp.onFinished += OnThrowCashOut;
            tp.Reset();
            tp.enabled = true;
        }
        else
        {
            OnThrowCashOut(null);
        }
    }

    /// <summary>
    /// Collection is scheduled 3.1 s after landing, slightly later than coins.
    /// </summary>
    void OnThrowCashOut(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished -= OnThrowCashOut;
            Invoke("CollectCashInvoke", 3.1f);
        }
    }

    void CollectCashInvoke()
    {
        CollectCash(null);
    }

    /// <summary>
    /// Same as CollectCoins, but the target is 0.4 of the screen width to the left instead of 0.5.
    /// </summary>
    void CollectCash(ClickSenderEvent cse)
    {
        GameObject cash_go = null;

        if (cse != null)
        {
            cash_go = cse.clicked_game_object;
        }
        else
        {
            if (_cash_award.Count > 0)
            {
                cash_go = _cash_award[0];
                _cash_award.RemoveAt(0);
            }
        }

        if (cash_go != null)
        {
            HUD globalHUD = hud.GetComponent<HUD>();
            TweenPosition tp = cash_go.GetComponent<TweenPosition>();
            Vector3 point = tp.gameObject.transform.localPosition;
            float new_x = point.x - Screen.width * 0.4f * AppConfig.Instance.pixelSize;
            float new_y = point.y + Screen.height * 0.5f * AppConfig.Instance.pixelSize;
            Vector3 new_location = new Vector3(new_x, new_y, 0);

            TweenAlpha.Begin(cash_go, 1f, 0);

            if (tp != null)
            {
                tp.duration = 1f;
                tp.method = UITweener.Method.EaseIn;
                tp.from = point;
                tp.to = new_location;
                tp.onFinished += OnCollectCashFinish;
                tp.Reset();
                tp.enabled = true;
            }
            else
            {
                OnCollectCashFinish(null);
            }
        }
    }

    /// <summary>
    /// Each collected cash sprite adds 1 cash to the player.
    /// </summary>
    void OnCollectCashFinish(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished -= OnCollectCashFinish;
            PlayerModel.Instance.player.cash += 1;
            PlayerModel.Instance.Updated();
        }
    }

    /// <summary>
    /// Moves this map object with iTween to a local point over 0.4 s with linear easing, then calls
    /// PlayerCanContinue on this object.
    /// </summary>
    void ZoomToPoint(Vector3 point)
    {
        Hashtable _take_param = new Hashtable();

        _take_param.Add("position", point);
        _take_param.Add("islocal", true);
        _take_param.Add("time", 0.4f);
        _take_param.Add("easetype", iTween.EaseType.linear);
        // Discription oncomplete method
        _take_param.Add("oncomplete", "PlayerCanContinue");
        // Set target from where method called
        _take_param.Add("oncompletetarget", this.gameObject);

        iTween.MoveTo(this.gameObject, _take_param);
    }

    /// <summary>
    /// Completion target for ZoomToPoint; it has no body.
    /// </summary>
    void PlayerCanContinue()
    {

    }

    #region SERVER

    /// <summary>
    /// Sets up the shared RemoteManager with AMF headers and the gateway URL on first use, then
    /// calls the lives method with no parameters.
    /// </summary>
    public void UpdateLivesFromServer()
    {
        if (_remote_manager == null)
        {
            _remote_manager = this.gameObject.GetComponent<RemoteManager>();

            // set header's
            _remote_manager.AddHeader("Content-Type", "application/x-amf");
            _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");

            _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
        }

        Amf3Array _parameters = new Amf3Array();

        AMFRequest _request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, _parameters);
        _request.successHandler += OnRefreshLivesSuccess;
        _request.failHandler += OnRefreshLivesFail;
        _remote_manager.Call(_request);
    }

    /// <summary>
    /// The server sends lives as a fraction. The whole part is the life count, and the fractional
    /// part times LIFE_REFILL_TIME is the progress of the next life. For example, 3.25 lives with a
    /// refill time of 1800 gives 3 lives, 450 done and 1350 left, so the refill is at current time
    /// + 1350; at full slots the refill time is 0.
    /// </summary>
    void OnRefreshLivesSuccess(object data)
    {
        if (data != null)
        {
            object _response = ((AMFResponse)data).body.Content;

            double lives_count = Math.Floor((double) Resolver.Resolve(_response, "lives"));
            PlayerModel.Instance.player.lives = (int)lives_count;
            PlayerModel.Instance.player.life_slots = (int)Resolver.Resolve(_response, "lifeSlots");

            if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots)
            {
                double life_remain = ((double)Resolver.Resolve(_response, "lives") - (int)lives_count) * AppConfig.Instance.LIFE_REFILL_TIME;
                life_remain = AppConfig.Instance.LIFE_REFILL_TIME - life_remain;
                life_remain = Math.Round(life_remain);

                double life_refill = ChronoModel.Instance.current_time + life_remain;

                ChronoModel.Instance.life_refill_time = (int)life_refill;
            }
            else
            {
                ChronoModel.Instance.life_refill_time = 0;
            }
            int unlimited_lifes_time;

            string unlimStr = Resolver.Resolve(_response, "freeLives").ToString();
            // A freeLives value that does not parse leaves 0 after TryParse.
            int.TryParse(unlimStr, out unlimited_lifes_time);
            ChronoModel.Instance.SetUnlimitedLivesTime(unlimited_lifes_time);

            ChronoModel.Instance.InitTimer();
        }
        // PlayerModel is notified even when the response data is null.
        PlayerModel.Instance.Updated();
    }

    void OnRefreshLivesFail(object data)
    {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    private void UnlockArea (ClickSenderEvent cse)
    {
        _pop_ups_controller_cs.ShowPanel("unlock_area");
    }

    /// <summary>
    /// ClaimArea looks up the player's max level, then areas_library at index player_level.area. If
    /// the library is that short, it shows simple_message and sends nothing. Otherwise it sends
    /// that area's number to the claim method and plays the unlock sound before the reply arrives.
    /// </summary>
    private void ClaimArea(ClickSenderEvent cse)
    {
        LevelVO player_level = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];
        AreaVO cur_area = null;

        if (AppModel.Instance.areas_library.Count > player_level.area)
        {
            cur_area = AppModel.Instance.areas_library[player_level.area];
        }
        else
        {
            _pop_ups_controller_cs.ShowPanel("simple_message");
            return;
        }

        if (_remote_manager == null)
        {
            _remote_manager = this.gameObject.GetComponent<RemoteManager>();

            // set header's
            _remote_manager.AddHeader("Content-Type", "application/x-amf");
            _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");

            _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
        }

        Amf3Array _parameters = new Amf3Array();
        _parameters.DenseArray.Add(cur_area.number);

        AMFRequest _request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.CLAIM_AREA_METHOD, _parameters);

        if (_pop_ups_controller_cs.Audio_Source)
        {
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationUnlock"));
        }

        _request.successHandler += OnClaimAreaSuccess;
        _request.failHandler += OnClaimAreFail;
        _remote_manager.Call(_request);
    }

    /// <summary>
    /// OnClaimAreaSuccess appends returned levels numbered above the last known level, which skips
    /// repeats. It then marks the area owned and raises max_level. Next come the unlock-zone call
    /// with number - 1, EnableNextLevel and Panels; max_level must be raised before
    /// EnableNextLevel, which places the new max level.
    /// </summary>
    void OnClaimAreaSuccess(object data)
    {
        if (PlayerModel.Instance.player.max_level < 1)
        {
            PlayerModel.Instance.player.max_level = 1;
        }

        if (data != null)
        {
            object _response = ((AMFResponse)data).body.Content;

            Amf3Array _next_area_levels = (Amf3Array)Resolver.Resolve(_response, "nextAreaLevels");
            int _count = _next_area_levels.DenseArray.Count;

            LevelVO parsed_vo = null;

            LevelVO lastLevelVO = null;
            if(AppModel.Instance.levels_library.Count > 0)
            {
                lastLevelVO = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1];
            }
            
            for (int i = 0; i < _count; i++)
            {
                Amf3Object _level_object = (Amf3Object)_next_area_levels.DenseArray[i];
                parsed_vo = new LevelVO();
                parsed_vo.FillData(_level_object);

                if (lastLevelVO == null || parsed_vo.number > lastLevelVO.number)
                {
                    AppModel.Instance.levels_library.Add(parsed_vo);
                }
            }
        }

        // This lookup uses max_level before the increment, so it finds the same area that
        // ClaimArea sent.
        LevelVO player_level = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];
        AreaVO cur_area = AppModel.Instance.areas_library[player_level.area];

        cur_area.owned = true;
        PlayerModel.Instance.player.max_level++;
        PlayerModel.Instance.Updated();

        FacebookController.Instance.DoUnlockZoneCall(cur_area.number - 1);

        EnableNextLevel();

        Panels();
    }

    void OnClaimAreFail(object data)
    {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    #endregion SERVER

    /// <summary>
    /// StartLevel stores the chosen level in the level and player models, initialising level data
    /// when its mode is empty. With lives left or an unlimited-lives time above -1, it opens a
    /// pre-level panel; otherwise it opens the life panel. Heights of 800 or more, or exactly 768,
    /// get the tablet panel; 720 gets the phone panel.
    /// </summary>
    private void StartLevel(int level_id)
    {
        if (!_double_touch)
        {
            if (_pop_ups_controller_cs.Audio_Source)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationClick"));
            }

            LevelModel.Instance.current_level = level_id;
            LevelModel.Instance.level = AppModel.Instance.levels_library[level_id - 1];

            PlayerModel.Instance.player.current_level = level_id;

            if (string.IsNullOrEmpty(LevelModel.Instance.level.mode))
            {
                LevelModel.Instance.level.InitLevelData();
            }

            if (PlayerModel.Instance.player.lives > 0 || ChronoModel.Instance.unlimited_lifes_time > -1)
            {
                if (AppConfig.Instance.screenHeight >= 800 || AppConfig.Instance.screenHeight == 768)
                {
                    _pop_ups_controller_cs.ShowPanel("pre_level_puzzle_tablet");
                }
                else
                {
                    _pop_ups_controller_cs.ShowPanel("pre_level_puzzle");
                }
            }
            else
            {
                _pop_ups_controller_cs.ShowPanel("life");
            }
        }
    }

    /// <summary>
    /// Removes the AppModel subscription added in Start.
    /// </summary>
    void OnDisable()
    {
        AppModel.Instance.DataUpdate -= AppModelUpdated;
    }

    /// <summary>
    /// Only min_depth is set.
    /// </summary>
    public void SetDepth(int my_depth)
    {
        min_depth = my_depth;
    }
}
