/*
 * Collects the shared fixed values the game reads: analytics event names, bundle server address
 * parts, gameplay tuning numbers, text keys, FMOD event paths, Unity layer names, animation names
 * and prefab folder prefixes. Beyond static initialization there is no state and no required call
 * order. A few helpers build analytics names from an index, snap tiny floats to zero, compare
 * floats within a tolerance and turn layer names into Unity layer masks. Members declared const
 * are copied into compiled callers, while the plain static fields can be reassigned at runtime and
 * every later reader sees the new value.
 */
using System;
using System.Collections.Generic;
using TetragonConstants;

/// <summary>
/// Sits in the global namespace, unlike the other classes here, so callers reach it without the
/// TetragonConstants import.
/// </summary>
public class AnalyticsNames
{

    /// <summary>
    /// Appends the index in plain decimal to AMBIENT with no padding, so 3 gives "Ambient_3" and 12
    /// gives "Ambient_12". AMBIENT is read at each call, so a reassignment elsewhere changes every
    /// later result.
    /// </summary>
    public static string GetAmbientString(int ambientIndex)
    {
        return AMBIENT + ambientIndex;
    }

    /// <summary>
    /// The "00" format pads to at least two digits: 5 gives "Level_05", 12 gives "Level_12", 123
    /// gives "Level_123", and -3 keeps its sign as "Level_-03". Text order matches numeric order
    /// only below 100, since "Level_100" sorts before "Level_99".
    /// </summary>
    public static string GetLevelString(int levelIndex)
    {
        return LEVEL + levelIndex.ToString("00") ;
    }
    
    /// <summary>
    /// Lower snake case event names; these are public static and not readonly, so any assignment
    /// elsewhere changes what every later reader gets.
    /// </summary>
    public static string LEVEL_START = "level_start";
    public static string LEVEL_FINISH = "level_finish";
    public static string LEVEL_QUIT = "level_quit";        
    public static string CUTSCENE_START = "cutscene_start";
    public static string CUTSCENE_FINISH = "cutscene_finish";
    public static string DIALOGUE_START = "dialogue_start";
    public static string DIALOGUE_FINISH = "dialogue_finish";
    public static string PLAYER_DEATH = "player_death";

    /// <summary>
    /// Prefixes used by GetAmbientString and GetLevelString; the trailing underscore is what
    /// separates the word from the number in the built name.
    /// </summary>
    public static string AMBIENT = "Ambient_";
    public static string LEVEL = "Level_";
    
    /// <summary>
    /// PascalCase without underscores, unlike the lower snake case event names above.
    /// </summary>
    public static string MAIN_MENU = "MainMenu";

    /// <summary>
    /// Field names and values are worded differently, for example BUY_GAME_SCREEN holds
    /// "open_buy_screen", so search by value when tracing a name back to its field.
    /// </summary>
    public static string BUY_GAME_SCREEN = "open_buy_screen";
    public static string BUY_GAME_BUTTON = "press_buy_button";
    public static string CLOSE_BUY_GAME_SCREEN = "close_buy_screen";

}

namespace TetragonConstants
{
    /// <summary>
    /// Address parts for the bundle server. Every path constant here starts with a slash and
    /// BASE_URL has none at its end, so joining them by plain concatenation gives exactly one
    /// separator per segment.
    /// </summary>
    public class BundleServer
    {
        /// <summary>
        /// As a const this value is copied into each compiled use site, so code in another assembly
        /// keeps the old address until it is rebuilt.
        /// </summary>
        public const string BASE_URL = "http://bundles.example:8080";
        
        /// <summary>
        /// Ends without a slash, so a following slash-led path such as BUNDLE_INFO_URL can be
        /// appended directly.
        /// </summary>
        public const string BUILD_TYPE_URL = "/production";        

        public const string BUNDLE_INFO_URL = "/version";
        public const string BUNDLES_URL = "/bundle";
        /// <summary>
        /// A float, unlike the int TIMEOUT below, and no unit is stated for it, so check how its
        /// readers use it before changing it.
        /// </summary>
        public const float WAIT_TIME = 0.2f;


        public const string KEYS_URL = "/keys";

        // UPLOAD STUFF
        public const string UPLOAD_URL = "/upload";
        public const string UPDATE_URL = "/update";
        public const string PUBLISH_URL = "/publish";
        /// <summary>
        /// Lower case name, unlike its neighbours, but the value follows the same leading slash
        /// pattern.
        /// </summary>
        public const string platform = "/android";

        //Timeout in seconds
        public const int TIMEOUT = 30;
    }

    /// <summary>
    /// Shared tuning values. Most are const, but BACKGROUND_PRINT_POSITION is static readonly and
    /// PLAYER_HEIGHT_FALL_LIMIT is a plain static field, so only the latter can change after
    /// startup.
    /// </summary>
    public class Constants 
    {
        public const float PIXELS_PER_UNIT = 100f;
        /// <summary>
        /// A Vector3 is a struct and cannot be const, hence static readonly; the field cannot be
        /// reassigned once the type is initialized.
        /// </summary>
        public static readonly UnityEngine.Vector3 BACKGROUND_PRINT_POSITION = new UnityEngine.Vector3(1000, 0, 0);        
        public const int TOTAL_TOWER_PER_SIDE = 13;
        public const float TILE_SIZE = 0.5f;
        public const float CANVAS_PORTRAIT_ROTATION = -90;
        public const float OFFSET_TO_CLIMB_VALIDATION = 0.3f;
        public const float TIME_BEFORE_WALK_UP = 5f;
        /// <summary>
        /// Threshold read by IsZero and, through it, by IsEqual; raising it makes more small values
        /// snap to 0 and more pairs compare equal.
        /// </summary>
        public const float MINIMUM_SIGNIFICANT_VALUE = 0.001f;
        /// <summary>
        /// Ten times MINIMUM_SIGNIFICANT_VALUE; neither IsZero nor IsEqual reads it, so changing it
        /// does not affect those helpers.
        /// </summary>
        public const float DISTANCE_TOLERANCE = 0.01f;

        /// <summary>
        /// Snaps values whose magnitude is strictly below 0.001 to exactly 0 and returns all others
        /// unchanged: 0.0004 and -0.0009 become 0, while 0.001 and -0.002 come back as they are.
        /// NaN fails the comparison and comes back as NaN. The result is a float, not a bool, so
        /// callers test it against 0.
        /// </summary>
        public static float IsZero(float value) => Math.Abs(value) < MINIMUM_SIGNIFICANT_VALUE ? 0 : value;

        /// <summary>
        /// Equal when the difference snaps to zero, that is when |v1 - v2| &lt; 0.001: 1.0005 and
        /// 1.0 are equal, while 1.0 and 1.002 are not. The test is not transitive: 0.0 equals
        /// 0.0008 and 0.0008 equals 0.0016, yet 0.0 does not equal 0.0016.
        /// </summary>
        public static bool IsEqual(float v1, float v2)
        {
            return IsZero(v1-v2) == 0;
        }

        public const float DEFAULT_TOWER_MOVE_TIME = 1f;

        public const float NF_TEMPLE_GATE_MOVEMENT_SCALE = -1.415f;

        public const float WORLD_ROTATION_FEEDBACK_MAX_ANGLE = 85;
        public const float WORLD_ROTATION_FINISH_ANIMATION_DURATION = 0.5f;
        public const float WORLD_ROTATION_CANCEL_ANIMATION_DURATION = 0.35f;
        /// <summary>
        /// An enum member is a compile-time constant, so the ease choice can be const like the
        /// durations beside it.
        /// </summary>
        public const Ease.Equation WORLD_ROTATION_FINISH_ANIMATION_EASE = Ease.Equation.EaseOutQuart;
        public const Ease.Equation WORLD_ROTATION_CANCEL_ANIMATION_EASE = Ease.Equation.EaseOutElastic;

        /// <summary>
        /// Declared static rather than const, so it can be reassigned at runtime and every reader
        /// after that sees the new limit.
        /// </summary>
        public static float PLAYER_HEIGHT_FALL_LIMIT = 3.5f;

        /// <summary>
        /// As a fraction, 0.05 is one in twenty.
        /// </summary>
        public const float BOSS_CRAZY_MODE_CHANCE = 0.05f;

        public const float MUSIC_SCALE_DURING_CINEMATICS = 0.5f;
    }

    /// <summary>
    /// Field names map to upper snake case key strings. Every field is a plain static, so a
    /// reassignment at runtime changes the key every later reader gets.
    /// </summary>
    public class DialogueTextKeys
    {
        //BUNDLES
        public static string BundleName_General = "BUNDLE_NAME_GENERAL";
        public static string BundleName_FruitfulForest = "BUNDLE_NAME_FRUITFULFOREST";
        public static string BundleName_GnikCastle = "BUNDLE_NAME_GNIKCASTLE";
        public static string BundleName_NightForest = "BUNDLE_NAME_NIGHTFOREST";
        public static string BundleName_AncientStones = "BUNDLE_NAME_ANCIENTSTONES";

        //CONNECTION POPUP
        public static string ConnectionPanel_Title = "CONNECTION_PANEL_TITLE";
        public static string ConnectionPanel_Message = "CONNECTION_PANEL_MESSAGE";

        //DOWNLOAD POPUP
        public static string DownloadPanel_Title = "DOWNLOAD_PANEL_TITLE";
        public static string DownloadPanel_Message = "DOWNLOAD_PANEL_MESSAGE";

        //ERROR POPUP
        public static string ErrorPanel_TitleConnection = "ERROR_PANEL_TITLE_CONNECTION";
        public static string ErrorPanel_MessageConnection = "ERROR_PANEL_MESSAGE_CONNECTION";
        public static string ErrorPanel_TitleDownloadFailed = "ERROR_PANEL_TITLE_DOWNLOADFAILED";
        public static string ErrorPanel_TitleHardUpdatePending = "ERROR_PANEL_TITLE_HARDUPDATEPENDING";
        /// <summary>
        /// The value ends in HARDUPDATE without the PENDING that the field name carries, and the
        /// soft update message does the same, so search by value when tracing a key back to its
        /// field.
        /// </summary>
        public static string ErrorPanel_MessageHardUpdatePending = "ERROR_PANEL_MESSAGE_HARDUPDATE";
        public static string ErrorPanel_TitleSoftUpdatePending = "ERROR_PANEL_TITLE_SOFTUPDATEPENDING";
        public static string ErrorPanel_MessageSoftUpdatePending = "ERROR_PANEL_MESSAGE_SOFTUPDATE";
        public static string ErrorPanel_RetryButton = "ERROR_PANEL_RETRY_BUTTON";
        public static string ErrorPanel_ContinueButton = "ERROR_PANEL_CONTINUE_BUTTON";
        public static string ErrorPanel_SkipUpdateButton = "ERROR_PANEL_SKIPUPDATE_BUTTON";
    }

    /// <summary>
    /// Maps sound identifiers to FMOD event path strings for effects, music and ambience.
    /// </summary>
    public class FMODEventsPath
    {
        /// <summary>
        /// Keys are boxed values of SoundEffectName, MusicName and AmbienceName. Boxed enums are
        /// equal only when type and value both match, so members of different enums never collide,
        /// even with the same number. Keys must be unique, since a repeated key makes the
        /// initializer throw and the class fail to initialize. Paths may repeat: SPIKE_TOWER_SMOKE
        /// shares its path with TOWER_SMOKE_STEAM. The indexer throws KeyNotFoundException for an
        /// identifier with no entry, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<Enum, string> eventPaths = new Dictionary<Enum, string>()
        {
            //Player SFX
            {SoundEffectName.PLAYER_DYING, "event:/SFX/PLAYER_ACTIONS/Player_Dying"},
            {SoundEffectName.PLAYER_DYING_CRUSHED, "event:/SFX/PLAYER_ACTIONS/Player_Dying_by_Tower"},
            {SoundEffectName.PLAYER_USINGPOWER, "event:/SFX/PLAYER_ACTIONS/Player_UsingPower"},
            {SoundEffectName.PLAYER_FALL, "event:/SFX/PLAYER_ACTIONS/Player_Fall"},
            {SoundEffectName.PLAYER_WAKING_UP, "event:/SFX/PLAYER_ACTIONS/Player_WakingUp"},
            {SoundEffectName.PLAYER_WALL_BUMP, "event:/SFX/PLAYER_ACTIONS/Player_WallBump"},
            {SoundEffectName.PLAYER_WALL_BUMP_STONE, "event:/SFX/PLAYER_ACTIONS/Player_WallBump_stone"},
            {SoundEffectName.PLAYER_TAKING_LANTERN, "event:/SFX/PLAYER_ACTIONS/Player_TakingLantern"},

            {SoundEffectName.PLAYER_CLIMBING1_GRASS, "event:/SFX/MATERIAL_DEPENDENT/GRASS/Player_Climbing1_Grass"},
            {SoundEffectName.PLAYER_CLIMBING2_GRASS, "event:/SFX/MATERIAL_DEPENDENT/GRASS/Player_Climbing2_Grass"},
            {SoundEffectName.PLAYER_CLIMBING3_GRASS, "event:/SFX/MATERIAL_DEPENDENT/GRASS/Player_Climbing3_Grass"},
            {SoundEffectName.PLAYER_JUMPING_GRASS, "event:/SFX/MATERIAL_DEPENDENT/GRASS/Player_Jumping_Grass"},
            {SoundEffectName.PLAYER_STEPS_GRASS, "event:/SFX/MATERIAL_DEPENDENT/GRASS/Player_Steps_Grass"},
            {SoundEffectName.PLAYER_TOUCHGROUND_GRASS, "event:/SFX/MATERIAL_DEPENDENT/GRASS/Player_TouchGround_Grass"},

            {SoundEffectName.PLAYER_CLIMBING1_STONE, "event:/SFX/MATERIAL_DEPENDENT/STONE/Player_Climbing1_Stone"},
            {SoundEffectName.PLAYER_CLIMBING2_STONE, "event:/SFX/MATERIAL_DEPENDENT/STONE/Player_Climbing2_Stone"},
            {SoundEffectName.PLAYER_CLIMBING3_STONE, "event:/SFX/MATERIAL_DEPENDENT/STONE/Player_Climbing3_Stone"},
            {SoundEffectName.PLAYER_JUMPING_STONE, "event:/SFX/MATERIAL_DEPENDENT/STONE/Player_Jumping_Stone"},
            {SoundEffectName.PLAYER_STEPS_STONE, "event:/SFX/MATERIAL_DEPENDENT/STONE/Player_Steps_Stone"},
            {SoundEffectName.PLAYER_TOUCHGROUND_STONE, "event:/SFX/MATERIAL_DEPENDENT/STONE/Player_TouchGround_Stone"},

            {SoundEffectName.PLAYER_CLIMBING1_ASSTONE, "event:/SFX/MATERIAL_DEPENDENT/AS_STONE/Player_Climbing1_Stone"},
            {SoundEffectName.PLAYER_CLIMBING2_ASSTONE, "event:/SFX/MATERIAL_DEPENDENT/AS_STONE/Player_Climbing2_Stone"},
            {SoundEffectName.PLAYER_CLIMBING3_ASSTONE, "event:/SFX/MATERIAL_DEPENDENT/AS_STONE/Player_Climbing3_Stone"},
            {SoundEffectName.PLAYER_JUMPING_ASSTONE, "event:/SFX/MATERIAL_DEPENDENT/AS_STONE/Player_Jumping_Stone"},
            {SoundEffectName.PLAYER_STEPS_ASSTONE, "event:/SFX/MATERIAL_DEPENDENT/AS_STONE/Player_Steps_Stone"},
            {SoundEffectName.PLAYER_TOUCHGROUND_ASSTONE, "event:/SFX/MATERIAL_DEPENDENT/AS_STONE/Player_TouchGround_Stone"},

            //Will of the World
            {SoundEffectName.WILLOFTHEWORLD_IN, "event:/SFX/WILL_OF_THE_WORLD/WillOfTheWorld_in"},
            {SoundEffectName.WILLOFTHEWORLD_OUT, "event:/SFX/WILL_OF_THE_WORLD/WillOfTheWorld_Out"},
            {SoundEffectName.WILLOFTHEWORLD_SHAKE, "event:/SFX/WILL_OF_THE_WORLD/WillOfTheWorld_Shake"},
            {SoundEffectName.WILLOFTHEWORLD_MAD, "event:/SFX/WILL_OF_THE_WORLD/WillOfTheWorld_Mad"},
            {SoundEffectName.WILLOFTHEWORLD_OPENING_PORTAL, "event:/SFX/WILL_OF_THE_WORLD/WillOfTheWorld_OpeningPortal"},
            {SoundEffectName.WILLOFTHEWORLD_PETRIFYING_LASER, "event:/SFX/WILL_OF_THE_WORLD/WillOfTheWorld_PetrifyingLaser"},

            //Tower SFX
            {SoundEffectName.TOWER_GRAB_DEFAULT, "event:/SFX/TOWER/DEFAULT/Tower_Grab_Default"},
            {SoundEffectName.TOWER_MOVING_DEFAULT, "event:/SFX/TOWER/DEFAULT/Tower_Moving_Default"},
            {SoundEffectName.TOWER_SNAP_DEFAULT, "event:/SFX/TOWER/DEFAULT/Tower_Snap_Default"},
            {SoundEffectName.TOWER_SMOKE_STEAM, "event:/SFX/TOWER/STEAM/Tower_Smoke_Steam"},
            {SoundEffectName.TOWER_BURNING_STEAM, "event:/SFX/TOWER/STEAM/Tower_Burning_Steam"},
            {SoundEffectName.TOWER_STEPMOVEMENT_STEAM, "event:/SFX/TOWER/STEAM/Tower_StepMovement_Steam"},
            {SoundEffectName.SPIKE_TOWER_SMOKE, "event:/SFX/TOWER/STEAM/Tower_Smoke_Steam"},
            {SoundEffectName.SPIKE_TOWER_IN, "event:/SFX/TOWER/SPIKE/Spike_Tower_In"},
            {SoundEffectName.SPIKE_TOWER_OUT, "event:/SFX/TOWER/SPIKE/Spike_Tower_Out"},

            {SoundEffectName.TOWER_BUMP_LOOSE, "event:/SFX/TOWER/DROP/AS_LooseTower_bump"},
            {SoundEffectName.TOWER_FALL_LOOSE, "event:/SFX/TOWER/DROP/AS_LooseTower_fall"},

            //The Wall
            {SoundEffectName.THEWALL_CASTLESHAKE, "event:/Unsorted/FF_lvl_TheWall/Castle_Shake"},
            {SoundEffectName.THEWALL_GATECLANGS, "event:/Unsorted/FF_lvl_TheWall/Gate_clangs"},
            {SoundEffectName.THEWALL_OPENEDLIGHTS, "event:/Unsorted/FF_lvl_TheWall/Gate_shine"},
            {SoundEffectName.THEWALL_GATESHINE, "event:/Unsorted/FF_lvl_TheWall/Gate_shine"},
            {SoundEffectName.THEWALL_SYMBOLSHINE, "event:/Unsorted/FF_lvl_TheWall/Symbol_shine"},

            //Dialogue Adv.
            {SoundEffectName.DIALOGUE_ADVANCE_JERRY, "event:/Unsorted/Jerry_Dialogue"},
            {SoundEffectName.DIALOGUE_ADVANCE, "event:/Unsorted/UI_AdvanceDialogue"},
            {SoundEffectName.DIALOGUE_ADVANCE_MAD, "event:/Unsorted/UI_AdvanceDialogue_MAD"},

            {SoundEffectName.ITEM_PICKUP, "event:/STINGS/Item_PickUp"},

            //Music
            {MusicName.THE_INTRODUCTION_COLD_MORNING, "event:/MUSIC/Menu/The Introduction - Cold Morning"},
            {MusicName.FF_THEME1_FRUITFUL_FOREST, "event:/MUSIC/Fruitful_Forest/FF Theme 1 - Fruitful Forest"},
            {MusicName.FF_THEME2_THE_CASTLE, "event:/MUSIC/Fruitful_Forest/FF Theme 2 - The Wall"},
            {MusicName.AS_THEME, "event:/MUSIC/Ancient_Stones/AS_Theme"},
            {MusicName.FF_THEME3_4_SIDES, "event:/MUSIC/Fruitful_Forest/FF Theme 3 - 4 Sides"},
            {MusicName.GC_THEME1_THE_CASTLE, "event:/MUSIC/Gnik_Castle/GC Theme 1 - The Castle (novo)"},
            {MusicName.GC_THEME2_WILL_OF_THE_WORLD, "event:/MUSIC/Gnik_Castle/GC Theme 2 - Will of the World"},            
            {MusicName.WILL_THEME_1, "event:/MUSIC/Will_Theme/WW_theme_loop_1"},
            {MusicName.WILL_THEME_2, "event:/MUSIC/Will_Theme/WW_theme_loop_2"},
            {MusicName.WILL_THEME_3, "event:/MUSIC/Will_Theme/WW_theme_loop_3"},
            {MusicName.NF_THEME, "event:/MUSIC/Night_Forest/NF_Theme"},
            {MusicName.BOSS_THEME, "event:/MUSIC/Boss_Fight_Theme/Boss_Fight_theme"},

            //Ambience
            {AmbienceName.FF_AMBIENCE, "event:/AMBIENCE/FF_Ambience"},
            {AmbienceName.GC_CASTLE, "event:/AMBIENCE/GC_Castle"},
            {AmbienceName.GC_DUNGEON, "event:/AMBIENCE/GC_Dungeon"},
            {AmbienceName.GC_GARDEN, "event:/AMBIENCE/GC_Garden"},
            {AmbienceName.AS_AMBIENCE, "event:/AMBIENCE/AS_Ambience"},
            {AmbienceName.JERRY_GHOST_PROXIMITY, "event:/Unsorted/Jerry_AreaEffect"},
            {AmbienceName.PENDANT_CHEST_PROXIMITY, "event:/Unsorted/GC_chest_area"},
            {AmbienceName.CLOCK_TICK, "event:/SFX/GENERAL/Clock_tick"},
            {AmbienceName.NF_AMBIENCE, "event:/AMBIENCE/NF_Ambience"},
            {AmbienceName.MENU_AMBIENCE, "event:/AMBIENCE/HOME_Ambience"},

            //Noom
            {AmbienceName.NOOM_FLOATING, "event:/SFX/NPC_ACTIONS/NOOM/Noon_Floating"},
            {AmbienceName.NOOM_POWER_LOOP, "event:/SFX/NPC_ACTIONS/NOOM/Noom_Power_Loop"},
            {AmbienceName.WIND_TUNNEL, "event:/SFX/NPC_ACTIONS/NOOM/Wind_Tunnel"},

            //Misc effects
            {SoundEffectName.ZOOM_IN, "event:/SFX/GENERAL/ZOOM_IN" },
            {SoundEffectName.ZOOM_OUT, "event:/SFX/GENERAL/ZOOM_OUT" },
            {SoundEffectName.DOOR_OPEN, "event:/SFX/GENERAL/Door_Open"},
            {SoundEffectName.DOOR_CLOSE, "event:/SFX/GENERAL/Door_Close"},
            {SoundEffectName.FOUNTAIN_OPEN_1, "event:/SFX/GENERAL/Fountain_Open_1"},
            {SoundEffectName.FOUNTAIN_OPEN_2, "event:/SFX/GENERAL/Fountain_Open_2"},
            {SoundEffectName.FOUNTAIN_SPLASH, "event:/SFX/GENERAL/Fountain_Splash"},
            {SoundEffectName.SUPERJUMP_IDLE, "event:/SFX/GENERAL/SuperJump_Idle"},
            {SoundEffectName.SUPERJUMP_JUMP, "event:/SFX/GENERAL/SuperJump_Jump"},
            {SoundEffectName.TEMPLE_GATE_CLOSING, "event:/SFX/GENERAL/Temple_GateClosing"},
            {SoundEffectName.THEWALL_GATE_OPEN, "event:/SFX/GENERAL/TheWall_GateOpen"},
            {SoundEffectName.BREAKABLE_TOTEM, "event:/SFX/GENERAL/Breakable_Totem"},
            {SoundEffectName.CHEST_OPENING, "event:/SFX/GENERAL/Chest_Opening"},
            {SoundEffectName.LEVEL_TRANSITION, "event:/Unsorted/Level_Transition"},

            //Menu
            {SoundEffectName.MENU_BUTTON_CLICK, "event:/SFX/BUTTONS/Home_Screen_Button" },
            {SoundEffectName.MENU_LEVEL_SWIPE, "event:/SFX/BUTTONS/Home_Screen_Swipe"},
            {SoundEffectName.SPEECH_BUBBLE_IN, "event:/SFX/BUTTONS/Lucios_Balloon_1" },
            {SoundEffectName.SPEECH_BUBBLE_OUT, "event:/SFX/BUTTONS/Lucios_Balloon_2" },

            //Level Frame
            {SoundEffectName.FF_FRAME_OPENING, "event:/SFX/Frame_opening/FF_frame_opening"},
            {SoundEffectName.GC_FRAME_OPENING, "event:/SFX/Frame_opening/GC_frame_opening"},
            {SoundEffectName.NF_FRAME_OPENING, "event:/SFX/Frame_opening/NF_frame_opening"},
            {SoundEffectName.AS_FRAME_OPENING, "event:/SFX/Frame_opening/AS_frame_opening"},

            //Portals
            {SoundEffectName.FF_PORTAL_IN, "event:/SFX/PORTALS/Portal_in_FF"},
            {SoundEffectName.GC_PORTAL_IN, "event:/SFX/PORTALS/Portal_in_GC"},
            {SoundEffectName.NF_PORTAL_IN, "event:/SFX/PORTALS/Portal_in_NF"},
            {SoundEffectName.AS_PORTAL_IN, "event:/SFX/PORTALS/Portal_in_AS"},
            {SoundEffectName.PORTAL_OUT, "event:/SFX/PORTALS/Portal_out"},

            //Master SFX
            {SoundEffectName.MASTER_BREAK_CHAIN, "event:/SFX/NPC_ACTIONS/MASTER/Master_BreakChain"},
            {SoundEffectName.MASTER_BREAK_STONES, "event:/SFX/NPC_ACTIONS/MASTER/Master_BreakStones"},
            {SoundEffectName.MASTER_ENERGIZING_POWER, "event:/SFX/NPC_ACTIONS/MASTER/Master_EnergizingPower"},
            {SoundEffectName.MASTER_FLYING, "event:/SFX/NPC_ACTIONS/MASTER/Master_Flying"},
            {SoundEffectName.MASTER_SHOW_SYMBOLS, "event:/SFX/NPC_ACTIONS/MASTER/Master_ShowSymbols"},

            //Noom
            {SoundEffectName.NOOM_RISING_UP, "event:/SFX/NPC_ACTIONS/NOOM/Noom_Rise_up"},
            {SoundEffectName.NOOM_USING_POWER, "event:/SFX/NPC_ACTIONS/NOOM/Noom_Using_Power"},
            {SoundEffectName.NOOM_DIALOGUE_ADVANCE, "event:/SFX/NPC_ACTIONS/NOOM/Noon_VOICE"},

            //Thief
            {SoundEffectName.THIEF_INSIDE_ARMOR, "event:/SFX/NPC_ACTIONS/THIEF/Thief_AppearingInsideArmor"},
            {SoundEffectName.THIEF_DISAPPEARING, "event:/SFX/NPC_ACTIONS/THIEF/Thief_Disappearing"},
            {SoundEffectName.THIEF_FRAME, "event:/SFX/NPC_ACTIONS/THIEF/Thief_Frame"},
            {SoundEffectName.THIEF_PICKING_UP_BAG, "event:/SFX/NPC_ACTIONS/THIEF/Thief_PickingUpBag"},
            {SoundEffectName.THIEF_SCARED, "event:/SFX/NPC_ACTIONS/THIEF/Thief_Scared"},
            {SoundEffectName.THIEF_SURPRISED, "event:/SFX/NPC_ACTIONS/THIEF/Thief_Surprised"},
            {SoundEffectName.THIEF_USING_POWER, "event:/SFX/NPC_ACTIONS/THIEF/Thief_UsingPower"},
            {SoundEffectName.THIEF_WALK, "event:/SFX/NPC_ACTIONS/THIEF/Thief_Walk"},

           //Boss
           {SoundEffectName.BOSS_APPEAR, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Appear"},
            {SoundEffectName.BOSS_CHARGE_BACKENERGY, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Charge_back_energy"},
            {SoundEffectName.BOSS_CHARGE_LASER, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Charge_Laser"},
            {SoundEffectName.BOSS_CHARGE_MOVETOWER, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Charge_MoveTower"},
            {SoundEffectName.BOSS_CHARGE_ULTRALASER, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Charge_UltraLaser"},
            {SoundEffectName.BOSS_CHARGE_WORLDROTATION, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Charge_WorldRotation"},
            {SoundEffectName.BOSS_LASER_HITWALL, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Laser_HitWall"},
            {SoundEffectName.BOSS_LASER_SHOT, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Laser_Shot"},
            {SoundEffectName.BOSS_TAKING_HIT, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_Taking_hit"},
            {SoundEffectName.BOSS_ULTRALASER_REFLECT, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_UltraLaser_Reflect"},
            {SoundEffectName.BOSS_ULTRALASER_SHOT, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_UltraLaser_Shot"},
            {SoundEffectName.BOSS_WORLDROTATION, "event:/SFX/NPC_ACTIONS/BOSS/BOSS_WorldRotation"},

            //Cinematic Events
            {SoundEffectName.CINEMATIC_BOSS_ATK1, "event:/CINEMATICS/AS_Boss_atk_1_cine" },
            {SoundEffectName.CINEMATIC_BOSS_ATK2, "event:/CINEMATICS/AS_Boss_atk_2_cine" },
            {SoundEffectName.CINEMATIC_STONEWARRIOR, "event:/CINEMATICS/AS_StoneWarrior_cine" },
            {SoundEffectName.CINEMATIC_FF_CASTLEOPEN, "event:/CINEMATICS/FF_Castle_opening_cine" },
            {SoundEffectName.CINEMATIC_JERRY, "event:/CINEMATICS/FF_Jerrys_cine" },
            {SoundEffectName.CINEMATIC_NF_TEMPLE, "event:/CINEMATICS/NOOM_slashing_cine" }
        };
    }

    /// <summary>
    /// Unity layer names, plus helpers that turn them into bit masks through LayerMask.GetMask,
    /// which sets one bit per named layer. If Tower were layer 8 and Door layer 9, the tower and
    /// door mask would be (1 &lt;&lt; 8) | (1 &lt;&lt; 9) = 768. The names must match layers
    /// defined in the project settings.
    /// </summary>
    public class Layers
    {
        public const string SPEECH_BUBBLE_LAYER = "SpeechBubble";
        public const string SOFT_LANDING = "SoftFallArea";
        public const string DEFAULT = "Default";
        public const string TOWER_LAYER = "Tower";
        public const string PLAYER_LAYER = "Player";
        public const string PLAYER_TRIGGER_LAYER = "PlayerTrigger";
        public const string DIALOGUE_TRIGGER = "DialogTrigger";
        public const string DOOR_LAYER = "Door";
        public const string BOSS_LAYER = "Boss";
        public const string TEMPLE_GATE = "TempleGate";
        public const string WIND_TUNNEL = "WindTunnel";

        /// <summary>
        /// Towers and doors only; builds the same mask as GetTowerMaskWithoutPlayer.
        /// </summary>
        public static int GetPlayerMask()
        {
            return UnityEngine.LayerMask.GetMask(TOWER_LAYER, DOOR_LAYER);
        }

        /// <summary>
        /// Adds the Player layer to towers and doors.
        /// </summary>
        public static int GetTowerMask()
        {
            return UnityEngine.LayerMask.GetMask(TOWER_LAYER, DOOR_LAYER, PLAYER_LAYER);
        }

        /// <summary>
        /// Computes the same mask as GetPlayerMask independently, so editing one method does not
        /// change the other.
        /// </summary>
        public static int GetTowerMaskWithoutPlayer()
        {
            return UnityEngine.LayerMask.GetMask(TOWER_LAYER, DOOR_LAYER);
        }

        /// <summary>
        /// The widest mask here, adding the Boss layer to towers, doors and the player; like the
        /// others, it calls GetMask anew on each call rather than caching.
        /// </summary>
        public static int GetBossMask()
        {
            return UnityEngine.LayerMask.GetMask(TOWER_LAYER, DOOR_LAYER, PLAYER_LAYER, BOSS_LAYER);
        }
    }

    /// <summary>
    /// Open and close animation name strings. They are plain statics, so unlike the const layer
    /// names they can be reassigned at runtime.
    /// </summary>
    public class LeverAnimations
    {
        public static string OPEN_ANIMATION = "Open";
        public static string CLOSE_ANIMATION = "Close";
    }

    /// <summary>
    /// Folder prefixes ending in a slash, so a name can be appended directly: THEME_TOWER_PREFABS +
    /// "Stone" gives "TowerThemes/Stone".
    /// </summary>
    public class LocalPaths
    {
        public static string THEME_TOWER_PREFABS = "TowerThemes/";
        public static string CORNERS_PREFABS = "Corners/";
    }
}
