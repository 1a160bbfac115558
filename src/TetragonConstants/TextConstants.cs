namespace TetragonConstants
{
    public class TextConstants
    {
        /// <summary>
        /// Scene names. MAIN_LEVEL_NAME is the game scene SceneLoadManager reloads, the same one as
        /// SceneNames.MAIN.
        /// </summary>
        public const string MAIN_LEVEL_NAME = SceneNames.MAIN;
        public const string DEBUG_SCENE = "DebugScene";

        /// <summary>
        /// Asset bundle names, as the last part of their download URL. Unity keeps bundle names in
        /// lower case.
        /// </summary>
        public const string GENERAL = "general";
        public const string FRUITFUL_FOREST = "fruitful_forest";
        public const string GNIK_CASTLE = "gnik_castle";
        public const string NIGHT_FOREST = "night_forest";
        public const string ANCIENT_STONES = "ancient_stones";

        /// <summary>
        /// Each ambient's level order is the Resources file "&lt;FF|GC|NF|AS&gt;_AmbientsOrder".
        /// </summary>
        public const string AMBIENTS_ORDER_FILE_NAME = "AmbientsOrder";
        public const string GAME_SAVE_STRUCTURE = "GameSaveStructure";
        public const string TEXT_NOT_FOUND = "TEXT_NOT_FOUND";
        public const string CASTLE_ANIMATION_NAME = "CastleAnimation";

        /// <summary>
        /// Minutes and seconds as "mm:ss", for example 75 gives "01:15"; minutes are not capped.
        /// </summary>
        public static string GetTimeTextString(int seconds)
        {
            return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }
    }
}
