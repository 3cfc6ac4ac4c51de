/*
 * Holds the channel name, the resource paths built from it, the popup prefab path prefix and
 * message templates with a {0} placeholder for string.Format.
 */
namespace IapExtension
{
    public static class Constants
    {
        public const string ChannelName = "CMGC";

        /// <summary>
        /// These paths are built once at type initialisation; IapDataPath becomes
        /// "IapExtensionPlatformRes/CMGC/IapData". The two paths that end in "/" expect a file name
        /// appended after them.
        /// </summary>
        public static readonly string IapDataPath
            = string.Format("IapExtensionPlatformRes/{0}/IapData", ChannelName);
        
        public static readonly string GameConfigPath
            = string.Format("IapExtensionPlatformRes/{0}/GameConfig", ChannelName);

        public static readonly string ProductIconsPath
            = string.Format("IapExtensionPlatformRes/{0}/ProductIcons/", ChannelName);
        public static readonly string ThemesPath
            = string.Format("IapExtensionPlatformRes/{0}/Themes/", ChannelName);

        public const string PopupPrefabPathPrefix = "IapExtension/Prefabs/Popups/";

        public const string ThemeDeadlineDesc = "剩余{0}天";

        public const string TimeBasedGemRewardMsg = "宝石不足请充值\n\n每小时还有宝石奖励哦!\n\n距离下次奖励还有:\n\n{0}";
    }
}
