/*
 * Holds shared game settings as static fields: Android ad-network identifiers, help and
 * leaderboard counts, and a client version number. None of the fields are const or readonly, so
 * any code can reassign them at runtime, and every reader sees the new value.
 */
using UnityEngine;

public static class Configs
{
    public static string ADMOB_ANROID_APP_ID = "ADMOB_APP_ID_PLACEHOLDER";
    public static string ADMOB_ANDROID_BANNER_ID = "ADMOB_BANNER_ID_PLACEHOLDER";
    public static string ADMOB_ANDROID_INTERST_ID = "ADMOB_INTERSTITIAL_ID_PLACEHOLDER";
    public static string ADMOB_ANDROID_VIDEO_ID = "ADMOB_VIDEO_ID_PLACEHOLDER";
    public static string ADMOB_ANDROID_VIDEO_ID_6 = "ADMOB_VIDEO_ID_6_PLACEHOLDER";
    public static string APPODEAL_ANDROID_KEY = "APPODEAL_KEY_PLACEHOLDER";
    public static string UNITY_AD_ANDROID_ID = "UNITY_ADS_GAME_ID_PLACEHOLDER";

    public static int HELP_COUNT_FIRST_TIME = 2;
    public static int HELP_VIDEO_INTERVAL = 3600;
    public static int HELP_VIDEO_COUNTDOWN = 4;
    public static int LEADERBOARD_COUNT = 10;

    public static int CLIENT_VERSION = 2;
}
