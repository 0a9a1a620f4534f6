using UnityEngine;

using ZenraTra.Plugins.Facebook;
using ZenraTra.Plugins.Flurry;
using ZenraTra.Plugins.GooglePlayServices;
using ZenraTra.Plugins.Social;

/// <summary>
/// Holds the platform plugins: social networks, analytics and ads. It makes itself on first
/// use and stays across scenes; the plain plugin classes run their coroutines on it.
/// </summary>
public class PluginManager : MonoBehaviour
{
	public const string ANDROID_FlurryApiKey = "FLURRY_API_KEY";

	public const string ANDROID_PublicKey = "GOOGLE_PLAY_PUBLIC_KEY";

	/// <summary>
	/// Play Games leaderboard ids, indexed by eLeaderboard.
	/// </summary>
	public static readonly string[] ANDROID_Leaderboards =
	{
		"LEADERBOARD_ID_1",
		"LEADERBOARD_ID_2",
		"LEADERBOARD_ID_3",
	};

	/// <summary>
	/// Play Games achievement ids, indexed by eAchievement.
	/// </summary>
	public static readonly string[] ANDROID_Achievements =
	{
		"ACHIEVEMENT_ID_friend_unlock_01",
		"ACHIEVEMENT_ID_friend_unlock_02",
		"ACHIEVEMENT_ID_friend_unlock_03",
		"ACHIEVEMENT_ID_friend_unlock_04",
		"ACHIEVEMENT_ID_friend_unlock_05",
		"ACHIEVEMENT_ID_friend_unlock_06",
		"ACHIEVEMENT_ID_friend_unlock_07",
		"ACHIEVEMENT_ID_friend_unlock_08",
		"ACHIEVEMENT_ID_friend_unlock_09",
		"ACHIEVEMENT_ID_episode_unlock_01",
		"ACHIEVEMENT_ID_episode_unlock_02",
		"ACHIEVEMENT_ID_episode_unlock_03",
		"ACHIEVEMENT_ID_episode_unlock_04",
		"ACHIEVEMENT_ID_episode_unlock_05",
		"ACHIEVEMENT_ID_episode_unlock_06",
		"ACHIEVEMENT_ID_episode_unlock_07",
	};

	private static PluginManager instance = null;

	public static PluginManager Instance
	{
		get
		{
			if (instance == null)
			{
				// Awake sets instance.
				new GameObject("PluginManager").AddComponent<PluginManager>();
			}
			return instance;
		}
	}

	public static SocialManager social
	{
		get { return Instance._social; }
	}

	public static AnalyticsManager analytics
	{
		get { return Instance._analytics; }
	}

	public static AdsManager ads
	{
		get { return Instance._ads; }
	}

	private SocialManager _social;

	private AnalyticsManager _analytics;

	private AdsManager _ads;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);

		_analytics = new AnalyticsManager(new AnalyticsAdapterFlurry());
		// The first adapter is the default network.
		_social = new SocialManager(new FacebookAdapter(), new PlayServicesAdapter());
		_ads = new AdsManager();
	}
}
