/*
 * Holds build-wide constants and connection URLs. APPLI_TYPE selects which branches init and
 * convertExtension take, and the debug flags derive from DEBUG. init must run before any URL field
 * is read, because those fields stay null until init assigns them. The draw counters and timing
 * fields are plain mutable statics shared by whatever code updates them.
 */
namespace mySystem.common
{
    using mySystem.ui;
    using mySystem.util;

    public class Config
    {
        private Config()
        {
        }

        public static readonly int APPLITYPE_DOCOMO = 0;
        public static readonly int APPLITYPE_SOFTBANK = 1;
        public static readonly int APPLITYPE_ANDROID = 2;

        /// <summary>
        /// ドコモはAPPLITYPE_DOCOMO、ソフトバンクはAPPLITYPE_SOFTBANK、android apk はAPPLITYPE_ANDROIDを指定
        /// </summary>
        public static readonly int APPLI_TYPE = APPLITYPE_ANDROID;

        public static readonly bool DEBUG = false;

        /// <summary>
        /// PTW affects only SHOW_DEBUG, which is on when DEBUG is true and PTW is false.
        /// </summary>
        public static readonly bool PTW = false;


        /// <summary>
        /// テスト時のみ利用可
        /// </summary>
        public static readonly bool DEBUG_CMD = DEBUG;

        /// <summary>
        /// デモ時のみ利用可
        /// </summary>
        public static bool SHOW_DEBUG = DEBUG && !PTW;

        /// <summary>
        /// 広告掲載有無
        /// </summary>
        public static bool ADMOB_ENABLE = true;

        public static readonly bool USE_HEAP_STORAGE = true;

        /// <summary>
        /// COUNT_ENABLE, PRINT and DEBUG_FAST copy DEBUG at type initialization, so changing DEBUG
        /// switches them all together.
        /// </summary>
        public static readonly bool COUNT_ENABLE = DEBUG;
        public static readonly bool PRINT = DEBUG;

        public static readonly int LANGUAGE = 0;

        public static readonly bool DEBUG_FAST = DEBUG;
        public static readonly bool REGIST_ENABLE = true;
        public static readonly int PID = 14;
        public static readonly string PID_NAME = "cGlk";




        public static long updataTime_ = 0;
        public static long drawTime_ = 0;
        public static readonly bool TRIAL_VERSION = false;

        /// <summary>
        /// drawImage呼出回数。
        /// </summary>
        public static int drawImageCount_ = 0;
        /// <summary>
        /// drawString呼出回数。
        /// </summary>
        public static int drawStringCount_ = 0;
        public static int drawShapeCount_ = 0;
        /// <summary>
        /// drawImage描画面積。
        /// </summary>
        public static int drawImageArea_ = 0;
        /// <summary>
        /// drawSourceImage描画面積。
        /// </summary>
        public static int drawSourceImageArea_ = 0;
        /// <summary>
        /// createImage生成面積。
        /// </summary>
        public static int createImageArea_ = 0;
        public static int checkCount_ = 0;
        /// <summary>
        /// データファイル置き場のホームディレクトリのURL構築
        /// </summary>
        public static string URL_REGIST, URL_RANKING, URL_REGIST_SCORE, URL_GET_SCORE;
        public static string URL_PHP_HOME, URL_DATA, URL_SITE, URL_VERSIONUP, URL_SP, URL_PACKAGE, URL_FAQ, URL_HOWTO;

        /// <summary>
        /// Query string appended to the CGI URLs built in init. It depends on APPLI_TYPE, which is
        /// declared above, so it is already set when this initializer runs in textual order.
        /// </summary>
        private static readonly string CGI_COMMON_QUERY = APPLI_TYPE == APPLITYPE_DOCOMO ? "uid=NULLGWDOCOMO" : "uid=1&sid=PL91";
        public static readonly string APPLI_NAME = "daishizen_ja";
		
        public static readonly string APPLICATION_NAME = "大自然物语";

        /// <summary>
        /// 各接続先URLの初期化
        /// </summary>
        public static void init(string sourceUrl)
        {
            // A null source becomes empty. For types other than Android it must still contain a
            // scheme and a host, because the host search below starts at index 7.
            if (sourceUrl == null)
            {
                sourceUrl = "";
            }
            string appliName = APPLI_NAME;
            // appliName keeps only the part of APPLI_NAME before the first underscore. It is read
            // only in the conType 2 branch.
            int index = APPLI_NAME.IndexOf('_');
            if (index != -1)
            {
                appliName = appliName.Substring(0, index - 0);
            }

            // conType picks the URL_DATA suffix and which host set the block for application type
            // 1 uses. Here it is -1.
            int conType = -1;

            // On Android the passed URL is replaced by the package URL built from PID and
            // APPLI_NAME, so every URL derived below comes from it.
            if (APPLI_TYPE == APPLITYPE_ANDROID)
            {
                URL_PACKAGE = "http://portal.example/dist/gm" + PID + "/" + APPLI_NAME + ".jar";
                sourceUrl = URL_PACKAGE;
            }

            string HOME_URL = sourceUrl.Substring(0, sourceUrl.LastIndexOf('/') + 1);
            string domain = HOME_URL.Substring(0, HOME_URL.IndexOf('/', 7)) + "/";
            // Android finds the scripts beside the package, while other types reach them two
            // directories up under cgi/.
            string homeUrl = HOME_URL + (APPLI_TYPE == APPLITYPE_ANDROID ? "" : "../../cgi/");
            URL_REGIST = homeUrl + "regist.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_RANKING = homeUrl + "ranking.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_REGIST_SCORE = homeUrl + "regist_score.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_GET_SCORE = homeUrl + "get_score.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_DATA = HOME_URL + (conType != -1 ? "sb/" : "903/"); //SPの時はSB直下の隠しディレクトリを参照
            URL_SITE = domain + "?" + CGI_COMMON_QUERY + "&from=gm" + PID;
            URL_SP = HOME_URL + "save.php?" + CGI_COMMON_QUERY + "&pid=" + PID;
            URL_PACKAGE = sourceUrl;
            URL_PHP_HOME = HOME_URL + "php/";
            URL_HOWTO = "http://portal.example/android/howto/howto_gm" + PID + ".html";
            URL_FAQ = Language.japanese() ? "http://portal.example/android/faq.html" : "http://portal.example/android/en/faq.html";
            // This runs after the generic URL_SITE assignment, so on Android the language-specific
            // site replaces it.
            if (APPLI_TYPE == APPLITYPE_ANDROID)
            {
                URL_SITE = Language.japanese() ? "http://portal.example/android/?pid=" + PID + "&from=on50" : "http://portal.example/android/en/?pid=" + PID + "&from=on50";
            }
            if (APPLI_TYPE == APPLITYPE_SOFTBANK)
            {
                if (conType == 0)
                {
                    URL_SP = "http://mobile-a.example/SB/game/dist/spout/gm" + PID + "/";
                    URL_SITE = "http://mobile-a.example/?uid=1&sid=PL91&from=gm" + PID;
                    URL_VERSIONUP = "http://mobile-a.example/i/f/game.php?cmd=download&" + PID_NAME + "=" + PID + "&v=1";
                }
                else if (conType == 1)
                {
                    URL_SP = "http://mobile-b.example/SB/game/dist/spout/gm" + PID + "/";
                    URL_SITE = "http://mobile-b.example/?uid=1&sid=PL91&from=gm" + PID;
                    URL_VERSIONUP = "http://mobile-b.example/i/f/game.php?cmd=download&" + PID_NAME + "=" + PID + "&v=1";
                }
                else if (conType == 2)
                {
                    URL_SP = "http://studio.example/appli/" + appliName + "/bin/SB/";
                    URL_SITE = "http://vf-dev.appget.com/download/htm/ACCOUNT_ID/" + APPLI_NAME + ".htm";
                    URL_VERSIONUP = "http://vf-dev.appget.com/download/htm/ACCOUNT_ID/" + APPLI_NAME + ".htm";
                }
            }
        }

        /// <summary>
        /// Rewrites resource file extensions for the build's application type by calling
        /// MyCanvas.replace for each pair. Both type 1 and Android map .gif to .png. .mld becomes
        /// .spf for type 1 and .ogg on Android, and .dat becomes .bytes only on Android. Other
        /// types return the name unchanged.
        /// </summary>
        public static string convertExtension(string file)
        {
			if (APPLI_TYPE == APPLITYPE_SOFTBANK) {
				//SOFTBANK
				file = MyCanvas.replace (file, ".gif", ".png");
				file = MyCanvas.replace (file, ".mld", ".spf");
			}
			if (APPLI_TYPE == APPLITYPE_ANDROID) {
				//ANDROID
				file = MyCanvas.replace (file, ".gif", ".png");
				file = MyCanvas.replace (file, ".mld", ".ogg");
				file = MyCanvas.replace (file, ".dat", ".bytes");
			}
            return file;

		}
    }
}
