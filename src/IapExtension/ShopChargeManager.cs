/*
 * Keeps the player's gem balance, hourly gem reward, theme expiry dates and per-product buy counts
 * in PlayerPrefs as EncryptedData strings, and turns billing results into rewards. Awake loads the
 * game config and the product table from Resources, seeds the gem balance, and starts a reward
 * poll that reschedules itself. A purchase runs BuyProduct, then CMGCAndroid billing, then
 * HandleOnBillingFinishEvent, then RedeemProduct, which bumps the buy count and either grants gems
 * or extends and selects a theme. The gem and theme accessors share one lock, and state changes
 * are reported through the public events, whose handler exceptions are logged and swallowed.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using Framework;
using Octopus.Android.CMGC;

/// <summary>
/// ShopChargeManager 接入指南：
/// 1. 将 ShopChargeManager.cs 和 ShopChargePopup.cs 文件复制到工程中。
/// 2. ShopChargeManager 和 ShopChargePopup 中引用了 NGUI 的 TableEx 组件（UITableEx.cs）。
///    如果项目中没有引入 NGUI 的 TableEx 组件，请手动将 UITableEx.cs 文件复制到工程中。
///    如果项目中已经引入了 NGUI 的 TableEx 组件，请删除本工程中的 UITableEx.cs 文件，
///    否则会引起编译错误。
/// </summary>
namespace IapExtension
{
    /// <summary>
    /// 储值管理类，其中集成了商店、二级货币、购买确认、计费等功能
    /// 事件回调（任何线程上）：
    ///     请勿在回调函数中直接更新 UI
    /// </summary>
    public class ShopChargeManager : Singleton<ShopChargeManager>
    {
        /// <summary>
        /// The gem callback receives the new balance and the signed amount just applied; SetGem
        /// passes 0 as the change.
        /// </summary>
        public delegate void OnGemChangedCallback(int currentGem, int gemChanged);
        public delegate void OnThemeChangedCallback(string themeName);
        public delegate void OnInsufficientGemCallback();
        public delegate void OnProductBoughtCallback();

        public event OnGemChangedCallback OnGemChangedEvent;
        public event OnThemeChangedCallback OnThemeChangedEvent;
        public event OnInsufficientGemCallback OnInsufficientGemEvent;
        public event OnProductBoughtCallback OnProductBoughtEvent;

        /// <summary>
        /// Smallest gem icon number; ProcessShopChargeDatas clamps computed icon numbers up to this
        /// value.
        /// </summary>
        private const int BEGIN_GEM = 1;

        /// <summary>
        /// Product names ending in this suffix are gem packs and names starting with THEME_PREFIX
        /// are themes; ProcessShopChargeData rejects any other name.
        /// </summary>
        private const string GEM_SUFFIX = "个宝石";
        private const string THEME_PREFIX = "主题";

        private const string GEM_AMOUNT = "gem{0}";
        private const string THEME_AMOUNT = "theme{0}";
        private const string THEME_AMOUNT_FOR_ICON = "theme{0}";
        /// <summary>
        /// Number of gem icon steps; each gem product gets an icon between gem1 and gem6 according
        /// to its rank among gem products.
        /// </summary>
        private const int GEM_ICON_MAX_AMOUNT = 6;

        /// <summary>
        /// PlayerPrefs keys; the templated ones are filled with a theme name or a product Index,
        /// and each value stored under them is an EncryptedData string.
        /// </summary>
        private const string PLAYER_GEM_INFO = "IAP_EXT_GEM";
        private const string PLAYER_THEME_INFO = "IAP_EXT_THEME";
        private const string PLAYER_THEME_EXPIREDATE_INFO = "IAP_EXT_THEME_EXPIREDATE_{0}";
        private const string PLAYER_REWARD_TIMESTAMP = "IAP_EXT_REWARD_TIEMSTAMP";
        private const string PLAYER_BUYCOUNT_INFO = "IAP_EXT_BUYCOUNT_{0}";

        public int StartingGem { get { return _gameConfig.StartingGem; } }
        public int GemsPerRound { get { return _gameConfig.GemsPerRound; } }
        public int ScoresForBonus { get { return _gameConfig.ScoresForBonus; } }
        public int GemsPerBonus { get { return _gameConfig.GemsPerBonus; } }
        public int ThemeProlongDays { get { return _gameConfig.ThemeProlongDays; } }

        /// <summary>
        /// A reward is due once more than 60 minutes have passed since the stored timestamp;
        /// UpdateReward rechecks every REWARD_DELAY_SECONDS.
        /// </summary>
        private const int REWARD_FREQUENCY_MINUTES = 60;
        private const int REWARD_GEM_AMOUNT = 50;
        private const float REWARD_DELAY_SECONDS = 10f;

        /// <summary>
        /// Popups are fetched lazily from PopupManager and cached here; _shopChargeDatas holds the
        /// parsed product rows, the same objects handed to the shop popup.
        /// </summary>
        private static ShopChargePopup _shopChargePopup;
        private static ExitPopup _exitPopup;
        private static MessagePopup _messagePopup;
        private static List<ShopChargeData> _shopChargeDatas;
        private static GameConfig _gameConfig;
        private static string _aboutText;
        /// <summary>
        /// Serialises the gem and theme PlayerPrefs accessors so that a read-modify-write such as
        /// AddGem is not interleaved with another such call.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Unity 回调：GameObject 的 Awake 方法被调用时。
        /// </summary>
        void Awake()
        {
            // Both music and sound follow the single music setting reported by CMGCAndroid.
            bool isMusicEnabled = CMGCAndroid.Instance.IsMusicEnabled();
            AudioManager.Instance.MusicMuted = !isMusicEnabled;
            AudioManager.Instance.SoundMuted = !isMusicEnabled;

            // Billing results arrive through this event; OnDestroy removes the handler again.
            CMGCAndroid.Instance.OnBillingResultEvent += HandleOnBillingFinishEvent;

            // Order matters: on first run GetGem reads StartingGem from the config, so the config
            // must load first, and GetGem then seeds the stored balance before UpdateReward may
            // add to it.
            LoadGameConfig();
            LoadIapData();
            GetGem();
            UpdateReward();
        }

        /// <summary>
        /// Unity 回调：当第一次调用 Update 方法之前。
        /// </summary>
        void Start()
        {
        }

        /// <summary>
        /// Unity 回调：每帧调用一次。
        /// </summary>
        void Update()
        {
            // Unity reports the Android back button as Escape, so pressing back hands exiting over
            // to CMGCAndroid.ExitWithUI.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ExitGame();
            }
        }

        /// <summary>
        /// Unity 回调：当 GameObject.Destroy 被调用之后。
        /// </summary>
        void OnDestroy()
        {
            // The null check lets teardown proceed when the billing singleton is already gone.
            if (CMGCAndroid.Instance != null)
            {
                CMGCAndroid.Instance.OnBillingResultEvent -= HandleOnBillingFinishEvent;
            }
        }

        /// <summary>
        /// 将浮点数转为表示人民币（￥）的字符串（保留两位小数）。
        /// </summary>
        public static string GetRmbString(float value)
        {
            // Always two decimals: 6 gives "￥6.00" and 0.1 gives "￥0.10".
            return "￥" + string.Format("{0:0.00}", value);
        }

        /// <summary>
        /// 将时间差装换为 xx天xx小时xx分xx秒 这样的字符串。
        /// </summary>
        public static string GetTimeSpanString(TimeSpan timeSpan)
        {
            // 由于 timeSpan.ToString() 得到的字符串格式为 dd.hh:mm:ss
            // 不符合需求，因此采用自定义格式
            StringBuilder sb = new StringBuilder();
            // Once a larger unit is printed, every smaller unit is printed too, even when it is
            // zero: 1 day, 0 hours, 5 minutes and 3 seconds gives "1天0小时5分3秒", while 42 seconds
            // alone gives only "42秒". Seconds are always printed.
            bool appended = false;

            // 天
            if (timeSpan.Days > 0)
            {
                appended = true;
                sb.Append(timeSpan.Days).Append("天");
            }
            // 小时
            if (appended || timeSpan.Hours > 0)
            {
                appended = true;
                sb.Append(timeSpan.Hours).Append("小时");
            }
            // 分
            if (appended || timeSpan.Minutes > 0)
            {
                appended = true;
                sb.Append(timeSpan.Minutes).Append("分");
            }
            // 秒
            sb.Append(timeSpan.Seconds).Append("秒");

            return sb.ToString();
        }

        /// <summary>
        /// 显示“关于”面板。
        /// </summary>
        public void About()
        {
            ShowAbout();
        }

        /// <summary>
        /// 退出游戏。
        /// </summary>
        public void ExitGame()
        {
            CMGCAndroid.Instance.ExitWithUI();
        }

        /// <summary>
        /// 玩一次游戏，此时会从当前宝石数中减掉一次消耗的宝石，游戏正常进行；
        /// 如果宝石不够，则会弹出提示，并提示最近的一次奖励时间。
        /// </summary>
        /// <returns>如果宝石足够玩一次游戏，则返回 true；否则返回 false。</returns>
        public bool PlayOnce()
        {
            // With GemsPerRound 5 and a balance of 7, five gems are taken, leaving 2. On a
            // shortfall the remaining-time message is shown before OnInsufficientGemEvent
            // subscribers are told.
            if (GetGem() >= GemsPerRound)
            {
                AddGem(-GemsPerRound);
                return true;
            }
            NotifyRemainingTime();
            OnInsufficientGem();
            return false;
        }

        /// <summary>
        /// 每当玩家得到一次分数时，更新分数信息，在满足条件的情况下联动宝石进账。
        /// </summary>
        /// <param name="currentScore">此次游戏之前的分数（若此次游戏得到 80 分，在 OnGameOver 时则调用新的 80 分 ）。</param>
        public void UpdateScore(int currentScore)
        {
            // A bonus is paid when one more point crosses a multiple of ScoresForBonus. With 10,
            // currentScore 19 tests 20, and 20/10=2 is greater than 19/10=1, so GemsPerBonus is
            // added; 20 tests 21 and pays nothing. The integer division requires ScoresForBonus to
            // be nonzero.
            int scorePerBonus = _gameConfig.ScoresForBonus;
            int testedScore = currentScore + 1;
            if ((testedScore / scorePerBonus) > (currentScore / scorePerBonus))
            {
                AddGem(_gameConfig.GemsPerBonus);
            }
        }

        /// <summary>
        /// 每当玩家连接游戏时，更新是否满足每小时的奖励条件，在满足条件的情况下联动宝石进账。
        /// </summary>
        public void UpdateReward()
        {
            Debug.Log("ShopChargeManager: UpdateReward");
            // On first run there is no timestamp, so the clock starts now and no reward is paid;
            // the next check is scheduled either way.
            string str = PlayerPrefs.GetString(PLAYER_REWARD_TIMESTAMP, string.Empty);
            if (string.IsNullOrEmpty(str))
            {
                EncryptedData<DateTime> now = new EncryptedData<DateTime>(DateTime.Now);
                PlayerPrefs.SetString(PLAYER_REWARD_TIMESTAMP, now.EncryptedString);

                // Invoke by name re-enters this method after REWARD_DELAY_SECONDS, which turns it
                // into a polling loop.
                Invoke("UpdateReward", REWARD_DELAY_SECONDS);
                return;
            }

            EncryptedData<DateTime> last = new EncryptedData<DateTime>(str, false);
            DateTime lastTime = last.Value;
            DateTime nowTime = DateTime.Now;
            TimeSpan timespan = nowTime - lastTime;
            // The elapsed time must be strictly more than 60 minutes. The timestamp is reset to
            // the moment of payment rather than advanced by an hour, so an absence of several
            // hours still yields a single REWARD_GEM_AMOUNT.
            if (timespan.TotalMinutes > REWARD_FREQUENCY_MINUTES)
            {
                Debug.Log("ShopChargeManager: Time is due. Applying reward...");
                AddGem(REWARD_GEM_AMOUNT);
                EncryptedData<DateTime> now = new EncryptedData<DateTime>(DateTime.Now);
                PlayerPrefs.SetString(PLAYER_REWARD_TIMESTAMP, now.EncryptedString);
            }

            Invoke("UpdateReward", REWARD_DELAY_SECONDS);
        }

        /// <summary>
        /// 得到最近的下一次奖励时间到现在的间隔时间。
        /// </summary>
        private TimeSpan GetRewardRemainingTime()
        {
            string str = PlayerPrefs.GetString(PLAYER_REWARD_TIMESTAMP, string.Empty);
            EncryptedData<DateTime> last = new EncryptedData<DateTime>(str, false);
            DateTime lastTime = last.Value;
            DateTime nowTime = DateTime.Now;
            // The result is positive while waiting, e.g. a reward 45 minutes ago gives 15 minutes.
            // It turns negative once the reward is overdue but not yet paid by the poll.
            TimeSpan intervalToLast = TimeSpan.FromMinutes(REWARD_FREQUENCY_MINUTES) - (nowTime - lastTime);
            return intervalToLast;
        }

        /// <summary>
        /// 显示充值面板。
        /// </summary>
        public void ShowShopChargePopup()
        {
            ShopChargePopup shopChargePopup = GetShopChargePopup();
            // The popup is activated only if inactive, so a visible shop is not restarted; the
            // first use also builds and configures it through GetShopChargePopup.
            if (!NGUITools.GetActive(shopChargePopup.gameObject))
            {
                NGUITools.SetActive(shopChargePopup.gameObject, true, false);
            }
        }

        /// <summary>
        /// 隐藏充值面板。
        /// </summary>
        public void HideShopChargePopup()
        {
            ShopChargePopup shopChargePopup = GetShopChargePopup();
            if (NGUITools.GetActive(shopChargePopup.gameObject))
            {
                // This is the same object as shopChargePopup, because GetShopChargePopup caches
                // into this field.
                _shopChargePopup.Hide();
            }
        }

        /// <summary>
        /// 更新“关于”面板的文本。
        /// </summary>
        public void SetAboutText(string text)
        {
            // The text is stored statically and shown by ShowAbout through the message popup; it
            // stays null until set.
            _aboutText = text;
        }

        /// <summary>
        /// 显示“关于”面板。
        /// </summary>
        public void ShowAbout()
        {
            ShowMessagePopup(_aboutText);
        }

        /// <summary>
        /// 显示退出游戏面板。
        /// </summary>
        public void ShowExitPopup()
        {
            ExitPopup exitPopup = GetExitPopup();
            if (!NGUITools.GetActive(exitPopup.gameObject))
            {
                NGUITools.SetActive(exitPopup.gameObject, true, false);
            }
        }

        /// <summary>
        /// 隐藏退出游戏面板。
        /// </summary>
        public void HideExitPopup()
        {
            ExitPopup exitPopup = GetExitPopup();
            if (NGUITools.GetActive(exitPopup.gameObject))
            {
                exitPopup.Hide();
            }
        }

        /// <summary>
        /// 提示最近的下一次奖励时间到现在的间隔时间。
        /// </summary>
        public void NotifyRemainingTime()
        {
            TimeSpan timeSpan = GetRewardRemainingTime();
            string remainingTime;
            // At or below REWARD_DELAY_SECONDS, including overdue negative spans, a fixed "under
            // 10 seconds" phrase replaces the countdown, since the next poll pays within about
            // that time.
            if (timeSpan.TotalSeconds > REWARD_DELAY_SECONDS)
            {
                remainingTime = GetTimeSpanString(timeSpan);
            }
            else
            {
                remainingTime = "不到" + REWARD_DELAY_SECONDS + "秒";
            }
            string msg = "宝石不足请充值" + "\n\n" + 
                "每小时还有宝石奖励哦!" + "\n\n" + 
                "距离下次奖励还有:" + "\n\n" +
                remainingTime;
            ShowMessagePopup(msg);
        }

        /// <summary>
        /// 显示消息面板。
        /// </summary>
        public void ShowMessagePopup(string text)
        {
            MessagePopup messagePopup = GetMessagePopup();
            // An already visible message popup is switched off before it is reconfigured, so it is
            // shown afresh with the new text.
            if (NGUITools.GetActive(messagePopup.gameObject))
            {
                NGUITools.SetActive(messagePopup.gameObject, false);
            }
            messagePopup.Configure(text);
            NGUITools.SetActive(messagePopup.gameObject, true, false);
        }

        /// <summary>
        /// 隐藏消息面板。
        /// </summary>
        public void HideMessagePopup()
        {
            MessagePopup messagePopup = GetMessagePopup();
            if (NGUITools.GetActive(messagePopup.gameObject))
            {
                messagePopup.Hide();
            }
        }

        /// <summary>
        /// 购买道具。
        /// </summary>
        /// <param name="data">要购买的道具的数据，此数据从 ShopChargeManager.ShopChargeDatas 属性中得到。</param>
        public void BuyProduct(ShopChargeData data)
        {
            // The pay code and a freshly generated order id go to CMGCAndroid. The result comes
            // back later through HandleOnBillingFinishEvent, which matches it against PayCode.
            CMGCAndroid.Instance.DoBillingWithUI(data.PayCode, true, CMGCAndroid.GenerateOrderId());
        }

        /// <summary>
        /// 取得当前的宝石数（本地方法，不依赖服务器）。
        /// </summary>
        public int GetGem()
        {
            // When no balance is stored yet, SetGem writes StartingGem (raising OnGemChanged with
            // a change of 0) and the stored string is then read back.
            lock (_lockObj)
            {
                String encryptedString = PlayerPrefs.GetString(PLAYER_GEM_INFO, string.Empty);
                if (string.IsNullOrEmpty(encryptedString))
                {
                    SetGem(StartingGem);
                    encryptedString = PlayerPrefs.GetString(PLAYER_GEM_INFO, string.Empty);
                }

                EncryptedData<int> decryptedData = new EncryptedData<int>(encryptedString, false);
                return decryptedData.Value;
            }
        }

        /// <summary>
        /// 设置宝石数（本地方法，不依赖服务器）。
        /// </summary>
        public void SetGem(int gem)
        {
            lock (_lockObj)
            {
                // Overwrites the balance wholesale; unlike AddGem, it reports a change of 0.
                EncryptedData<int> data = new EncryptedData<int>();
                data.Value = gem;
                PlayerPrefs.SetString(PLAYER_GEM_INFO, data.EncryptedString);
                OnGemChanged(gem, 0);
            }
        }

        /// <summary>
        /// 宝石进账/出账（本地方法，不依赖服务器）。
        /// </summary>
        public int AddGem(int deltaGem)
        {
            lock (_lockObj)
            {
                // Decrypts, adds and re-encrypts under the lock. deltaGem may be negative and no
                // lower bound is applied, so callers such as PlayOnce check the balance first.
                String encryptedString = PlayerPrefs.GetString(PLAYER_GEM_INFO);
                EncryptedData<int> decryptedData = new EncryptedData<int>(encryptedString, false);
                int gem = decryptedData.Value + deltaGem;
                decryptedData.Value = gem;
                PlayerPrefs.SetString(PLAYER_GEM_INFO, decryptedData.EncryptedString);
                OnGemChanged(gem, deltaGem);
                return gem;
            }
        }

        /// <summary>
        /// 取得当前用户使用的主题名（本地方法，不依赖服务器）。
        /// </summary>
        public string GetThemeName()
        {
            lock (_lockObj)
            {
                string encryptedString = PlayerPrefs.GetString(PLAYER_THEME_INFO);
                EncryptedData<string> decryptedData = new EncryptedData<string>(encryptedString, false);
                decryptedData.EncryptedString = PlayerPrefs.GetString(PLAYER_THEME_INFO);
                return decryptedData.Value;
            }
        }

        /// <summary>
        /// 设置当前用户使用的主题名（本地方法，不依赖服务器）。
        /// </summary>
        public void SetThemeName(string themeName)
        {
            lock (_lockObj)
            {
                EncryptedData<string> encryptedData = new EncryptedData<string>();
                encryptedData.Value = themeName;
                PlayerPrefs.SetString(PLAYER_THEME_INFO, encryptedData.EncryptedString);
                OnThemeChanged(themeName);
            }
        }

        /// <summary>
        /// 延长主题的有效期。
        /// </summary>
        /// <param name="themeName">要延长有效期的主题的名字，和计费点配置文件中的 Tag 列一致。</param>
        public void ProlongThemeExpireDate(string themeName)
        {
            // Extends from whichever is later, now or the stored expiry. With ThemeProlongDays 7,
            // an expiry three days ahead moves to ten days ahead, while a lapsed or missing expiry
            // becomes now plus seven days.
            DateTime date = GetExpireDateForTheme(themeName);
            if (DateTime.Now > date)
            {
                date = DateTime.Now;
            }
            date = date.AddDays(ThemeProlongDays);
            SetThemeExpireDate(themeName, date);
        }

        /// <summary>
        /// 取得指定主题的有效期（本地方法，不依赖服务器）。
        /// </summary>
        public DateTime GetExpireDateForTheme(string themeName)
        {
            lock (_lockObj)
            {
                string key = string.Format(PLAYER_THEME_EXPIREDATE_INFO, themeName);
                string encryptedString = PlayerPrefs.GetString(key);
                EncryptedData<string> decryptedData = new EncryptedData<string>(encryptedString, false);
                string str = decryptedData.Value;
                // A missing or empty record reads as now, so a theme that was never bought counts
                // as expiring at this moment.
                if (string.IsNullOrEmpty(str))
                {
                    str = null;
                    return DateTime.Now;
                }

                // The date is written with DateTime.ToString and read with DateTime.Parse, and
                // both use the current culture.
                DateTime expireDate = DateTime.Parse(str);
                return expireDate;
            }
        }

        /// <summary>
        /// 设置指定主题的有效期（本地方法，不依赖服务器）。
        /// </summary>
        public void SetThemeExpireDate(string themeName, DateTime expireDate)
        {
            lock (_lockObj)
            {
                string key = string.Format(PLAYER_THEME_EXPIREDATE_INFO, themeName);
                // Also raises OnThemeChanged, which makes the shop popup refresh; ResetIapData
                // writes DateTime.MinValue through this method.
                EncryptedData<string> data = new EncryptedData<string>(expireDate.ToString());
                PlayerPrefs.SetString(key, data.EncryptedString);
                OnThemeChanged(themeName);
            }
        }

        /// <summary>
        /// 退出游戏（确认退出之后）。
        /// </summary>
        public void TrueExitGame()
        {
            // Quits at once with no confirmation; exit confirmation is expected to have happened
            // before this is called.
            Debug.LogWarning("*******TrueExitGame*******");
            Application.Quit();
        }

        private void LoadGameConfig()
        {
            // Missing or empty text leaves _gameConfig unset and only logs a warning.
            TextAsset textAsset = Resources.Load<TextAsset>(Constants.GameConfigPath);
            if (textAsset == null)
            {
                Debug.LogWarning("Could not load IAP data.");
                return;
            }
            if (string.IsNullOrEmpty(textAsset.text))
            {
                Debug.LogWarning("IAP data invalid.");
                return;
            }

            try
            {
                // Maps each CSV label to the GameConfig property it fills. Only the first parsed
                // object is used, and parser errors are logged and swallowed.
                Dictionary<string, string> directDataKeys = new Dictionary<string, string>();
                directDataKeys.Add("初始二级货币数量", "StartingGem");
                directDataKeys.Add("每局消耗二级货币数量", "GemsPerRound");
                directDataKeys.Add("每得多少分获得一次二级货币奖励", "ScoresForBonus");
                directDataKeys.Add("每次奖励二级货币数量", "GemsPerBonus");
                directDataKeys.Add("每次购买主题延长时间（天）", "ThemeProlongDays");

                GameConfig[] gameConfigs = 
                    SimpleCSVFileParser.ToObject<GameConfig>(textAsset.text, 0, 0, 1, -1, -1, directDataKeys);
                _gameConfig = gameConfigs[0];
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
        }

        private void LoadIapData()
        {
            // Follows the same loading pattern as LoadGameConfig. On failure _shopChargeDatas
            // stays null, which ShopChargePopup.Configure ignores.
            TextAsset textAsset = Resources.Load<TextAsset>(Constants.IapDataPath);
            if (textAsset == null)
            {
                Debug.LogWarning("Could not load IAP data.");
                return;
            }
            if (string.IsNullOrEmpty(textAsset.text))
            {
                Debug.LogWarning("IAP data invalid.");
                return;
            }

            try
            { 
                // Maps CSV labels to ShopChargeData properties; ProcessShopChargeDatas then
                // filters the rows, sorts them and fills the derived fields.
                Dictionary<string, string> directDataKeys = new Dictionary<string,string>();
                directDataKeys.Add("序号", "Index");
                directDataKeys.Add("计费代码", "PayCode");
                directDataKeys.Add("计费点名称", "ProductName");
                directDataKeys.Add("资费（元）", "ProductCost");

                ShopChargeData[] shopChargeDatas =
                    SimpleCSVFileParser.ToObject<ShopChargeData>(textAsset.text, 0, 0, 1, -1, -1, directDataKeys);
                shopChargeDatas = ProcessShopChargeDatas(shopChargeDatas);
                _shopChargeDatas = new List<ShopChargeData>(shopChargeDatas);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
        }

        private ShopChargeData[] ProcessShopChargeDatas(ShopChargeData[] src)
        {
            // Rows that fail ProcessShopChargeData are dropped with a log entry rather than
            // failing the whole table.
            List<ShopChargeData> filteredChargeList = new List<ShopChargeData>();
            for (int i = 0; i < src.Length; i++)
            {
                ShopChargeData data = src[i];
                if (ProcessShopChargeData(data))
                {
                    filteredChargeList.Add(data);
                }
                else
                {
                    Debug.Log("Skipping ShopChargeData #" + i + " due to processing failure.");
                }
            }
            // Sorts ascending by Index, so theme numbering and icon order follow the table's own
            // numbering.
            filteredChargeList.Sort(delegate(ShopChargeData x, ShopChargeData y)
                {
                    return x.Index - y.Index;
                });

            // Counts gem products so icon numbers can be scaled. An unknown type throws, which
            // LoadIapData catches, leaving no product list at all.
            int gemCount = 0;
            int themeCount = 0;
            for (int i = 0; i < filteredChargeList.Count; i++)
            {
                ShopChargeData data = filteredChargeList[i];
                switch (data.ProductType)
                {
                    case ProductType.Gem:
                        gemCount++;
                        break;
                    case ProductType.Theme:
                        themeCount++;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ShopChargeData #" + data.Index +
                            " has invalid ProductType: " + data.ProductType);
                }
            }

            // 设置宝石图片
            int ofThemeIndex = 0;
            int ofGemIndex = 0;
            for (int i = 0; i < filteredChargeList.Count; i++)
            {
                ShopChargeData data = filteredChargeList[i];
                switch (data.ProductType)
                {
                    case ProductType.Gem:
                        // Scales each gem product's rank into 1..6. With 3 gem products the ranks
                        // give (1/3)*6=2, then 4, then 6, so gem2, gem4 and gem6. With 10 products
                        // the first gives 0.6, which truncates to 0 and is clamped to BEGIN_GEM,
                        // so gem1.
                        int gemIndex = Math.Max(BEGIN_GEM,
                            (int)(((float)(ofGemIndex + 1) / gemCount) * GEM_ICON_MAX_AMOUNT));
                        data.ProductIcon = string.Format(GEM_AMOUNT, gemIndex);
                        ofGemIndex++;
                        break;
                    case ProductType.Theme:
                        // Themes are numbered theme1, theme2 and so on in Index order. That string
                        // serves as both the icon and the Tag, which is the name used for expiry
                        // keys and for SetThemeName.
                        string themeAmount = string.Format(THEME_AMOUNT_FOR_ICON, ofThemeIndex + 1);
                        data.ProductIcon = themeAmount;
                        data.Tag = themeAmount;
                        ofThemeIndex++;
                        break;
                }
            }
            return filteredChargeList.ToArray();
        }

        private bool ProcessShopChargeData(ShopChargeData data)
        {
            try
            {
                int productIndex = data.Index;
                // Index must be at least 1; it also keys the persisted buy count.
                if (productIndex < 1)
                {
                    Debug.Log("ProcessShopChargeData: Invalid Index: " + productIndex + ", must >= 1.");
                    return false;
                }

                // 删掉收尾的空格
                string productName = data.ProductName;
                if (productName != null) productName = productName.Trim(' ', '\t', '\n', '\r');
                if (string.IsNullOrEmpty(productName))
                {
                    Debug.Log("ProcessShopChargeData: Empty ProductName.");
                    return false;
                }

                // For a gem product, the text before the suffix must parse as an integer, e.g.
                // "100个宝石" gives Tag "100". RedeemProduct later parses that Tag as the gem amount.
                if (productName.EndsWith(GEM_SUFFIX))
                {
                    data.ProductType = ProductType.Gem;

                    // 截取宝石数量（如果有的话）
                    String tag = productName.Remove(productName.Length - GEM_SUFFIX.Length);
                    int gemAmount;
                    if (string.IsNullOrEmpty(tag) || !int.TryParse(tag, out gemAmount))
                    {
                        Debug.Log("ProcessShopChargeData: Invalid gem amount.");
                        return false;
                    }

                    data.Tag = gemAmount.ToString();
                }
                else if (productName.StartsWith(THEME_PREFIX))
                {
                    data.ProductType = ProductType.Theme;
                }
                else
                {
                    Debug.Log("ProcessShopChargeData: Empty ProductName.");
                    return false;
                }

                // Restores the persisted purchase count onto the row.
                data.BuyCount = GetProductBuyCount(data.Index);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error processing ShopChargeData. Data will be dropped.");
                Debug.LogException(e);
                return false;
            }
        }

        private int GetProductBuyCount(int productIndex)
        {
            string key = string.Format(PLAYER_BUYCOUNT_INFO, productIndex);
            // The null default distinguishes a missing key, which yields 0.
            string encryptedString = PlayerPrefs.GetString(key, null);
            int buyCount = (encryptedString == null) ? 0 :
                new EncryptedData<int>(encryptedString, false).Value;
            return buyCount;
        }

        /// <summary>
        /// Reads the count the way GetProductBuyCount does, adds one, stores it and returns the new
        /// total, e.g. 2 becomes 3.
        /// </summary>
        private int UpdateProductBuyCount(int productIndex)
        {
            string key = string.Format(PLAYER_BUYCOUNT_INFO, productIndex);
            string encryptedString = PlayerPrefs.GetString(key, null);
            int buyCount = (encryptedString == null) ? 0 :
                new EncryptedData<int>(encryptedString, false).Value;
            buyCount++;
            EncryptedData<int> data = new EncryptedData<int>(buyCount);
            PlayerPrefs.SetString(key, data.EncryptedString);
            return buyCount;
        }

        private ShopChargePopup GetShopChargePopup()
        {
            // The popup is created and configured with the product list only once. ResetIapData
            // changes the same row objects in place and calls UpdateUI instead of reconfiguring.
            if (_shopChargePopup == null)
            {
                _shopChargePopup = PopupManager.Instance.GetPopup<ShopChargePopup>(true);
                _shopChargePopup.Configure(_shopChargeDatas);
            }
            return _shopChargePopup;
        }

        private ExitPopup GetExitPopup()
        {
            if (_exitPopup == null)
            {
                _exitPopup = PopupManager.Instance.GetPopup<ExitPopup>(true);
            }
            return _exitPopup;
        }

        private MessagePopup GetMessagePopup()
        {
            if (_messagePopup == null)
            {
                _messagePopup = PopupManager.Instance.GetPopup<MessagePopup>(true);
            }
            return _messagePopup;
        }

        private void RedeemProduct(ShopChargeData data)
        {
            // The buy count is bumped before anything is granted. Gem products add int.Parse(Tag)
            // gems, theme products extend that theme's expiry and make it current, and
            // OnProductBought fires last.
            if (data == null) { throw new ArgumentNullException("data"); }

            data.BuyCount = UpdateProductBuyCount(data.Index);
            switch (data.ProductType)
            {
                case ProductType.Gem:
                    AddGem(int.Parse(data.Tag));
                    break;
                case ProductType.Theme:
                    ProlongThemeExpireDate(data.Tag);
                    SetThemeName(data.Tag);
                    break;
                default:
                    throw new Exception("ShopChargeManager: Invalid ProductType: " + data.ProductType +
                        ". This should never happen.");
            }
            OnProductBought();
        }

        private ShopChargeData GetShopChargeDataByPayCode(string payCode)
        {
            // Searches linearly by PayCode; the first match wins, and null means no product
            // matched.
            foreach (ShopChargeData data in _shopChargeDatas)
            {
                if (data.PayCode == payCode)
                {
                    return data;
                }
            }
            return null;
        }

        private void ResetIapData()
        {
            // Clears the gem balance, which the next GetGem re-seeds to StartingGem, and expires
            // every theme by writing DateTime.MinValue. It then deletes the buy counts and the
            // reward timestamp and refreshes the shop popup if it exists.
            Debug.LogWarning("Resetting IAP data...");

            PlayerPrefs.DeleteKey(PLAYER_GEM_INFO);

            foreach (ShopChargeData data in _shopChargeDatas)
            {
                if (data.ProductType == ProductType.Theme)
                {
                    SetThemeExpireDate(data.Tag, DateTime.MinValue);
                }

                string key = string.Format(PLAYER_BUYCOUNT_INFO, data.Index);
                PlayerPrefs.DeleteKey(key);
                data.BuyCount = 0;
            }

            PlayerPrefs.DeleteKey(PLAYER_REWARD_TIMESTAMP);
            if (_shopChargePopup != null) { _shopChargePopup.UpdateUI(); }
        }

        private void InstantReward()
        {
            Debug.LogWarning("Making instant reward...");
            // Backdates the reward timestamp to 60 minutes minus REWARD_DELAY_SECONDS ago. The
            // reward then falls due about that many seconds later, and the first UpdateReward poll
            // after that pays it.
            EncryptedData<DateTime> now = new EncryptedData<DateTime>(DateTime.Now -
                TimeSpan.FromMinutes(REWARD_FREQUENCY_MINUTES) + TimeSpan.FromSeconds(REWARD_DELAY_SECONDS));
            PlayerPrefs.SetString(PLAYER_REWARD_TIMESTAMP, now.EncryptedString);
        }

        private void OnGemChanged(int currentGem, int gemChanged)
        {
            // Each event raiser invokes its event inside try/catch, so a subscriber's exception is
            // logged and the state already written stays in place. Gem and theme events fire while
            // _lockObj is held.
            if (OnGemChangedEvent != null)
            {
                try { OnGemChangedEvent(currentGem, gemChanged); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnThemeChanged(string themeName)
        {
            if (OnThemeChangedEvent != null)
            {
                try { OnThemeChangedEvent(themeName); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnInsufficientGem()
        {
            if (OnInsufficientGemEvent != null)
            {
                try { OnInsufficientGemEvent(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnProductBought()
        {
            if (OnProductBoughtEvent != null)
            {
                try { OnProductBoughtEvent(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void HandleOnBillingFinishEvent(string result, string index, string orderid)
        {
            // Only a result of "1" redeems, and any other result is ignored. The index argument is
            // matched against PayCode, not against ShopChargeData.Index.
            if (result == "1")
            {
                ShopChargeData data = GetShopChargeDataByPayCode(index);
                if (data == null)
                {
                    Debug.LogError("ShopChargeManager: Unable to find ShopChargeData with matching billing index: " + index);
                    return;
                }
                RedeemProduct(data);
            }
        }
    }

}
